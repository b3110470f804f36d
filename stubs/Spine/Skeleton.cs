// Stand-in for the Spine runtime (spine-csharp 3.x): skeleton data, skeleton, slots, skins, attachments, animations.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Spine
{
	public class ExposedList<T> : IEnumerable<T>
	{
		public T[] Items = new T[4];
		public int Count;

		public void Add(T item)
		{
			if (Count == Items.Length)
				Array.Resize(ref Items, Items.Length * 2);
			Items[Count++] = item;
		}

		public IEnumerator<T> GetEnumerator()
		{
			for (int i = 0; i < Count; i++)
				yield return Items[i];
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	// An animation: only its name and length matter here (no timelines).
	public class Animation
	{
		public string name;
		public float duration;

		public Animation(string name, float duration)
		{
			this.name = name;
			this.duration = duration;
		}
	}

	public class Attachment
	{
		public Attachment(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
	}

	public class SlotData
	{
		public int index;
		public string name;
		// Attachment the slot shows in the setup pose (null: none).
		public string attachmentName;

		public SlotData(int index, string name, string attachmentName = null)
		{
			this.index = index;
			this.name = name;
			this.attachmentName = attachmentName;
		}
	}

	public class Skin
	{
		readonly List<KeyValuePair<int, Attachment>> attachments = new List<KeyValuePair<int, Attachment>>();

		// Adds (or replaces) the attachment named `attachmentName` for the slot.
		public void AddAttachment(int slotIndex, string attachmentName, Attachment attachment)
		{
			for (int i = 0; i < attachments.Count; i++) {
				if (attachments[i].Key == slotIndex && attachments[i].Value.Name == attachmentName) {
					attachments[i] = new KeyValuePair<int, Attachment>(slotIndex, attachment);
					return;
				}
			}
			attachments.Add(new KeyValuePair<int, Attachment>(slotIndex, attachment));
		}

		public Attachment GetAttachment(int slotIndex, string attachmentName)
		{
			foreach (KeyValuePair<int, Attachment> p in attachments) {
				if (p.Key == slotIndex && p.Value.Name == attachmentName)
					return p.Value;
			}
			return null;
		}

		// Adds the slot's attachments to the list, in the order they were added to the skin.
		public void FindAttachmentsForSlot(int slotIndex, List<Attachment> attachments)
		{
			foreach (KeyValuePair<int, Attachment> p in this.attachments) {
				if (p.Key == slotIndex)
					attachments.Add(p.Value);
			}
		}
	}

	// What a skeleton is made from: animations, slots (in draw order, index = position) and the default skin.
	public class SkeletonData
	{
		public string name;
		public ExposedList<Animation> animations = new ExposedList<Animation>();
		public ExposedList<SlotData> slots = new ExposedList<SlotData>();
		public Skin defaultSkin = new Skin();

		public Animation FindAnimation(string animationName)
		{
			foreach (Animation a in animations) {
				if (a.name == animationName)
					return a;
			}
			return null;
		}
	}

	public class Slot
	{
		public SlotData data;

		public Slot(SlotData data)
		{
			this.data = data;
		}

		public Attachment Attachment { get; set; }
	}

	public class Skeleton
	{
		public SkeletonData data;
		public ExposedList<Slot> slots = new ExposedList<Slot>();

		public Skeleton(SkeletonData data)
		{
			if (data == null)
				throw new ArgumentNullException("data");
			this.data = data;
			foreach (SlotData sd in data.slots) {
				Slot slot = new Slot(sd);
				if (sd.attachmentName != null)
					slot.Attachment = GetAttachment(sd.index, sd.attachmentName);
				slots.Add(slot);
			}
		}

		public SkeletonData Data { get { return data; } }
		public ExposedList<Slot> Slots { get { return slots; } }

		public Attachment GetAttachment(int slotIndex, string attachmentName)
		{
			return data.defaultSkin == null ? null : data.defaultSkin.GetAttachment(slotIndex, attachmentName);
		}
	}
}
