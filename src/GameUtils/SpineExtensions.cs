/*
 * Extension methods for Spine SkeletonAnimation: they play or queue animations on track 0, look up
 * animations by name or index, and swap the attachment shown in a slot. The callback overload of
 * PlayAnimation keeps one completion handler per SkeletonAnimation in a shared static dictionary.
 * A new handler replaces any earlier one, and each handler removes itself after its first run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;

namespace GameUtils
{
	public static class SpineExtensions
	{
		/// <summary>
		/// Maps each SkeletonAnimation to its pending one-shot Complete handler; the entry is
		/// removed when that handler fires.
		/// </summary>
		public static Dictionary<SkeletonAnimation, Spine.AnimationState.TrackEntryDelegate> completeEntryDic = new Dictionary<SkeletonAnimation,Spine.AnimationState.TrackEntryDelegate> ();

		public static void PlayAnimation (this SkeletonAnimation anim, string animationName, bool loop = false)
		{
			anim.state.SetAnimation (0, animationName, loop);
		}

		public static void CrossAnimation (this SkeletonAnimation anim, string animationName, bool loop = false, float delay = 0f)
		{
			// Queues the animation after whatever is on track 0, instead of replacing it as
			// PlayAnimation does.
			anim.state.AddAnimation (0, animationName, loop, delay);
		}

		public static void PlayAnimation (this SkeletonAnimation anim, string animationName, Action callBackOnce)
		{
			Spine.AnimationState.TrackEntryDelegate onComplete = trackEntry => {
				if (callBackOnce != null)
					callBackOnce ();

				// The handler unhooks itself through the dictionary entry, so the callback fires
				// at most once.
				anim.state.Complete -= completeEntryDic [anim];
				completeEntryDic.Remove (anim);
				Debug.Log ("remove: " + animationName);
			};

			Spine.AnimationState.TrackEntryDelegate pending;
			// An earlier pending handler is detached first, so starting a new animation drops the
			// previous callback instead of running both.
			if (completeEntryDic.TryGetValue (anim, out pending))
				anim.state.Complete -= pending;
			anim.state.Complete += onComplete;

			completeEntryDic[anim] = onComplete;

			anim.state.SetAnimation (0, animationName, false);
		}

		public static Spine.Animation GetAnimation (this SkeletonAnimation anim, string animName)
		{
			foreach (var item in anim.skeleton.Data.animations) {
				if (item.name == animName)
					return item;
			}
			return null;
		}

		public static string GetAnimationNameByIndex (this SkeletonAnimation anim, int animIndex)
		{
			// An index past the end yields an empty string instead of throwing.
			if (animIndex < anim.skeleton.Data.animations.Count) {
				return anim.skeleton.Data.animations.Items [animIndex].name;
			}
			return string.Empty;
		}

		public static void ChangeSlotDisplay (this SkeletonAnimation anim, string slotName, int attachmentIndex)
		{
			if (slotName == null) {
				throw new ArgumentNullException ("slotName", "slotName cannot be null.");
			}

			var tmpAttachments = new List<Attachment> ();
			var slots = anim.skeleton.Slots;
			for (int i = 0, count = slots.Count; i < count; i++) {
				var slot = slots.Items [i];
				if (slot.data.name == slotName) {
					// Collects every default-skin attachment for this slot. An index of -1 or less
					// clears the slot, an index in range selects that attachment, and any other
					// index throws. Only the first slot with the name is changed, and an unknown
					// name changes nothing.
					anim.skeleton.data.defaultSkin.FindAttachmentsForSlot (i, tmpAttachments);

					if (tmpAttachments.Count == 0) {
						throw new Exception ("Attachment not found, attachmentIndex: " + attachmentIndex + ", for slot: " + slotName);
					}

					if (attachmentIndex < 0) {
						slot.Attachment = null;
					}else if (attachmentIndex < tmpAttachments.Count) {
						slot.Attachment = tmpAttachments [attachmentIndex];
					} else {
						throw new Exception ("AttachmentIndex is out of range, attachmentIndex: " + attachmentIndex + ", for slot: " + slotName);
					}

					return;
				}
			}
		}

		public static void ChangeSlotDisplay (this SkeletonAnimation anim, string slotName, string attachmentName)
		{
			if (slotName == null) {
				throw new ArgumentNullException ("slotName", "slotName cannot be null.");
			}

			var slots = anim.skeleton.Slots;
			for (int i = 0, count = slots.Count; i < count; i++) {
				var slot = slots.Items [i];

				if (slot.data.name == slotName) {
					Attachment attachment = null;
					// A null name clears the slot, and a name with no matching attachment throws.
					if (attachmentName != null) {
						attachment = anim.skeleton.GetAttachment (i, attachmentName);
						if (attachment == null) {
							throw new Exception ("Attachment not found: " + attachmentName + ", for slot: " + slotName);
						}
					}
					slot.Attachment = attachment;
					return;
				}
			}
		}
	}


}
