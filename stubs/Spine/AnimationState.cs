// Stand-in for the Spine runtime (spine-csharp 3.x): AnimationState (entries per track, queue, Complete) and TrackEntry.
using System;
using System.Collections.Generic;

namespace Spine
{
	public class TrackEntry
	{
		internal TrackEntry next;
		internal bool ended;

		public Animation Animation { get; internal set; }
		public bool Loop { get; set; }
		// Seconds still to wait before the entry starts playing.
		public float Delay { get; set; }
		public float TrackTime { get; set; }
	}

	public class AnimationState
	{
		public delegate void TrackEntryDelegate(TrackEntry trackEntry);

		// Raised when an entry reaches its duration: once for a non-looping one, at every loop for a looping one.
		public event TrackEntryDelegate Complete;

		readonly SkeletonData data;
		readonly List<TrackEntry> tracks = new List<TrackEntry>();

		public AnimationState(SkeletonData data)
		{
			this.data = data;
		}

		public TrackEntry GetCurrent(int trackIndex)
		{
			return trackIndex < tracks.Count ? tracks[trackIndex] : null;
		}

		// Plays the animation at once on the track, dropping what played or waited there (no Complete for them).
		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			TrackEntry entry = NewEntry(trackIndex, animationName, loop);
			while (tracks.Count <= trackIndex)
				tracks.Add(null);
			tracks[trackIndex] = entry;
			return entry;
		}

		// Queues the animation: it starts `delay` seconds after the last queued entry ends (after `delay` on an empty track).
		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
		{
			TrackEntry entry = NewEntry(trackIndex, animationName, loop);
			entry.Delay = delay < 0f ? 0f : delay;
			TrackEntry last = GetCurrent(trackIndex);
			if (last == null || (last.ended && !last.Loop && last.next == null)) {
				while (tracks.Count <= trackIndex)
					tracks.Add(null);
				tracks[trackIndex] = entry;
				return entry;
			}
			while (last.next != null)
				last = last.next;
			last.next = entry;
			return entry;
		}

		public void ClearTracks()
		{
			tracks.Clear();
		}

		// Advances every track by `delta` seconds (SkeletonAnimation passes deltaTime x timeScale).
		public void Update(float delta)
		{
			for (int i = 0; i < tracks.Count; i++)
				UpdateTrack(i, delta);
		}

		void UpdateTrack(int index, float delta)
		{
			for (int guard = 0; guard < 1000; guard++) {
				TrackEntry e = GetCurrent(index);
				if (e == null || delta <= 0f)
					return;
				if (e.Delay > 0f) {
					if (delta < e.Delay) {
						e.Delay -= delta;
						return;
					}
					delta -= e.Delay;
					e.Delay = 0f;
				}
				float duration = e.Animation.duration;
				float before = e.TrackTime;
				e.TrackTime += delta;
				float leftover;
				if (e.Loop) {
					int laps = duration > 0f ? (int)(e.TrackTime / duration) - (int)(before / duration) : 1;
					if (laps <= 0)
						return;
					for (int n = 0; n < laps && GetCurrent(index) == e; n++)
						RaiseComplete(e);
					leftover = duration > 0f ? e.TrackTime % duration : 0f;
				} else {
					if (e.ended || e.TrackTime < duration)
						return;
					e.ended = true;
					RaiseComplete(e);
					leftover = e.TrackTime - duration;
				}
				// A queued entry takes over when the current one ends (or ends a loop).
				if (GetCurrent(index) != e || e.next == null)
					return;
				tracks[index] = e.next;
				delta = leftover;
			}
		}

		void RaiseComplete(TrackEntry e)
		{
			TrackEntryDelegate handler = Complete;
			if (handler != null)
				handler(e);
		}

		TrackEntry NewEntry(int trackIndex, string animationName, bool loop)
		{
			Animation animation = data.FindAnimation(animationName);
			if (animation == null)
				throw new ArgumentException("Animation not found: " + animationName, "animationName");
			TrackEntry entry = new TrackEntry();
			entry.Animation = animation;
			entry.Loop = loop;
			return entry;
		}
	}
}
