// Stand-in for DOTween (DG.Tweening): the tween types (Tween, Tweener, Sequence), their delegates and enums.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();
	public delegate T DOGetter<T>();
	public delegate void DOSetter<T>(T pNewValue);

	public enum Ease
	{
		Linear, OutQuad, InOutSine, OutCubic, OutQuart, InOutQuart, OutCirc, InBack, OutBack, InElastic, OutElastic
	}

	public enum LoopType { Restart, Yoyo }

	public enum RotateMode { Fast, FastBeyond360 }

	// A tween runs on its own clock: `delay`, then `loops` times `duration` (-1 loops: forever).
	public abstract class Tween
	{
		internal object target;
		internal float duration;
		internal float delay;
		internal int loops = 1;
		internal LoopType loopType = LoopType.Restart;
		internal Ease ease = Ease.OutQuad;
		internal bool isRelative;
		internal TweenCallback onComplete;
		internal Sequence parent;
		internal float elapsed;
		internal bool started;
		internal bool completed;
		internal bool killed;

		// Reads the start value (once, when the delay is over).
		internal abstract void Startup();

		// Sets the target at the eased position (0 = start, 1 = end; may overshoot).
		internal abstract void Apply(float easedPosition);

		internal float FullDuration
		{
			get { return delay + duration * (loops < 0 ? 1 : loops); }
		}

		internal virtual bool TargetDestroyed()
		{
			UnityEngine.Object o = target as UnityEngine.Object;
			return !ReferenceEquals(o, null) && o == null;
		}

		// Moves the tween to `time` seconds after its creation (delay included). OnComplete runs once, at the end.
		internal void Goto(float time)
		{
			if (killed || completed || time < delay)
				return;
			if (!started) {
				started = true;
				Startup();
			}
			float play = time - delay;
			bool done = false;
			int loop;
			float frac;
			if (duration <= 0f) {
				done = loops >= 0;
				loop = loops > 0 ? loops - 1 : 0;
				frac = 1f;
			} else if (loops >= 0 && play >= duration * loops - 0.00001f) {
				done = true;
				loop = loops - 1;
				frac = 1f;
			} else {
				loop = (int)(play / duration);
				frac = (play - loop * duration) / duration;
				if (frac > 1f) frac = 1f;
			}
			if (loopType == LoopType.Yoyo && (loop & 1) == 1)
				frac = 1f - frac;
			Apply(Easing.Evaluate(ease, frac));
			if (done) {
				completed = true;
				if (onComplete != null)
					onComplete();
			}
		}

		// Stops the tween where it is; with complete it jumps to its end first (and OnComplete runs).
		public void Kill(bool complete = false)
		{
			if (killed || completed)
				return;
			if (complete)
				Goto(float.PositiveInfinity);
			killed = true;
		}

		public bool IsActive()
		{
			return !killed && !completed;
		}
	}

	public abstract class Tweener : Tween
	{
	}

	// A value tween between what `getter` gives at start and the end value.
	internal sealed class ValueTweener<T> : Tweener
	{
		readonly DOGetter<T> getter;
		readonly DOSetter<T> setter;
		readonly Func<T, T, float, T> lerp;
		readonly Func<T, T, T> add;
		readonly T endValue;
		T from;
		T to;

		// Turns (start, end) into the start actually used, for non-relative tweens (shortest rotations).
		internal Func<T, T, T> adjustStart;

		internal ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
		{
			this.getter = getter;
			this.setter = setter;
			this.endValue = endValue;
			this.duration = duration;
			this.lerp = lerp;
			this.add = add;
		}

		internal override void Startup()
		{
			from = getter();
			to = isRelative ? add(from, endValue) : endValue;
			if (adjustStart != null && !isRelative)
				from = adjustStart(from, to);
		}

		internal override void Apply(float e)
		{
			setter(lerp(from, to, e));
		}
	}

	// Tweens played one after the other; the sequence's ease maps its own time (Linear unless set).
	public sealed class Sequence : Tween
	{
		readonly List<Tween> children = new List<Tween>();
		readonly List<float> starts = new List<float>();

		internal Sequence()
		{
			ease = Ease.Linear;
		}

		public Sequence Append(Tween t)
		{
			if (t == null || t.parent != null)
				return this;
			DOTween.Detach(t);
			t.parent = this;
			if (t.loops < 0)
				t.loops = 1;
			children.Add(t);
			starts.Add(duration);
			duration += t.FullDuration;
			return this;
		}

		internal override void Startup()
		{
		}

		internal override void Apply(float e)
		{
			float pos = e * duration;
			for (int i = 0; i < children.Count; i++) {
				if (e >= 1f)
					children[i].Goto(float.PositiveInfinity);
				else if (pos >= starts[i])
					children[i].Goto(pos - starts[i]);
			}
		}

		internal override bool TargetDestroyed()
		{
			if (base.TargetDestroyed())
				return true;
			foreach (Tween t in children) {
				if (t.TargetDestroyed())
					return true;
			}
			return false;
		}
	}

	// What WaitForCompletion returns: a coroutine waits on it until the tween completes or is killed.
	public sealed class WaitForTweenCompletion : CustomYieldInstruction
	{
		readonly Tween tween;

		internal WaitForTweenCompletion(Tween tween)
		{
			this.tween = tween;
		}

		public override bool keepWaiting
		{
			get { return !tween.completed && !tween.killed; }
		}
	}
}
