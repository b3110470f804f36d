using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// What a tool does on its target, shared by the views and popups: move onto the target, fade
/// slots and armatures, erase a slot or an image by dragging over it.
/// </summary>
public class CommonToolLogicManager : MonoBehaviour
{
	static CommonToolLogicManager m_instance;

	public static CommonToolLogicManager Instance {
		get {
			if (m_instance == null) {
				GameObject go = new GameObject ("CommonToolLogicManager");
				DontDestroyOnLoad (go);
				m_instance = go.AddComponent<CommonToolLogicManager> ();
			}
			return m_instance;
		}
	}

	class Erase
	{
		public Action onDone;
		public float step;
		public bool repeat;
		public bool backWhenDone;
		public bool isImage;
	}

	Dictionary<CollisionTriggerTool, Erase> m_erases = new Dictionary<CollisionTriggerTool, Erase> ();

	/// <summary>
	/// Dragging stops and the tool tweens onto its current target (plus offset, in world units),
	/// then onDone. Dragging stays off; callers send the tool back or re-enable it.
	/// </summary>
	public void HandleMoveToTarget (CollisionTriggerTool tool, Action onDone, float duration = 0.2f, Vector3 offset = default(Vector3))
	{
		tool.SetDragEnable (false);
		Vector3 target = tool.currentCollider.transform.position + offset;
		target.z = tool.transform.position.z;
		tool.transform.DOMove (target, duration).OnComplete (() => {
			if (onDone != null)
				onDone ();
		});
	}

	/// <summary>
	/// Tweens the colour of every slot of the armature to `to`, then onDone.
	/// </summary>
	public void HandleArmatureAlphaChange (Bone2D.Armature arm, Color to, float duration, Action onDone = null)
	{
		Bone2D.Slot[] slots = arm.GetComponentsInChildren<Bone2D.Slot> (true);
		Color[] from = new Color[slots.Length];
		for (int i = 0; i < slots.Length; i++) {
			DOTween.Kill (slots [i]);
			from [i] = slots [i].color;
		}
		float t = 0f;
		DOTween.To (() => t, v => {
			t = v;
			for (int i = 0; i < slots.Length; i++)
				slots [i].color = Color.Lerp (from [i], to, v);
		}, 1f, duration).SetTarget (arm).OnComplete (() => {
			if (onDone != null)
				onDone ();
		});
	}

	/// <summary>
	/// Tweens the slot's colour to `to`, then onDone.
	/// </summary>
	public void HandleSlotAlphaChange (Bone2D.Slot slot, Color to, float duration, Action onDone = null)
	{
		DOTween.Kill (slot);
		DOTween.To (() => slot.color, c => slot.color = c, to, duration).SetTarget (slot).OnComplete (() => {
			if (onDone != null)
				onDone ();
		});
	}

	/// <summary>
	/// Each frame the tool is dragged over its current target, its progress grows by step and the
	/// target's slot (found upwards from the collider) fades to alpha 1 - progress. At progress 1,
	/// onDone. With repeat the erasing goes on and onDone comes again on every later frame of
	/// dragging over the erased target; with backWhenDone the drag ends at progress 1 and the tool
	/// goes back to its place (dragging on again once it is there).
	/// </summary>
	public void HandleEraseSlot (CollisionTriggerTool tool, Action onDone, float step, bool repeat = false, bool backWhenDone = false)
	{
		StartErase (tool, onDone, step, repeat, backWhenDone, false);
	}

	/// <summary>
	/// As HandleEraseSlot, fading the target's Image (found upwards from the collider).
	/// </summary>
	public void HandleEraseImage (CollisionTriggerTool tool, Action onDone, float step)
	{
		StartErase (tool, onDone, step, false, false, true);
	}

	void StartErase (CollisionTriggerTool tool, Action onDone, float step, bool repeat, bool backWhenDone, bool isImage)
	{
		Erase erase;
		bool running = m_erases.TryGetValue (tool, out erase);
		if (!running) {
			// An erased tool stays erased until its progress is cleared.
			if (!repeat && tool.progress >= 1f)
				return;
			erase = new Erase ();
		}
		erase.onDone = onDone;
		erase.step = step;
		erase.repeat = repeat;
		erase.backWhenDone = backWhenDone;
		erase.isImage = isImage;
		if (!running) {
			m_erases [tool] = erase;
			StartCoroutine (EraseRoutine (tool, erase));
		}
	}

	IEnumerator EraseRoutine (CollisionTriggerTool tool, Erase erase)
	{
		while (tool != null) {
			Collider2D target = tool.currentCollider;
			if (tool.drager.isDragging && target.OverlapPoint (tool.transform.position)) {
				bool wasDone = tool.progress >= 1f;
				tool.progress = Mathf.Min (1f, tool.progress + erase.step);
				SetTargetAlpha (target, erase.isImage, 1f - tool.progress);
				if (tool.progress >= 1f) {
					if (!wasDone && erase.backWhenDone)
						SendBack (tool);
					if (erase.onDone != null)
						erase.onDone ();
					if (!erase.repeat)
						break;
				}
			}
			yield return null;
		}
		m_erases.Remove (tool);
	}

	static void SetTargetAlpha (Collider2D target, bool isImage, float alpha)
	{
		if (isImage) {
			Image image = target.GetComponentInParent<Image> ();
			Color c = image.color;
			c.a = alpha;
			image.color = c;
		} else {
			Bone2D.Slot slot = target.GetComponentInParent<Bone2D.Slot> ();
			Color c = slot.color;
			c.a = alpha;
			slot.color = c;
		}
	}

	static void SendBack (CollisionTriggerTool tool)
	{
		UGUIDrag drager = tool.drager;
		Action<GameObject> back = null;
		back = go => {
			drager.OnTweenOverAction -= back;
			tool.SetDragEnable (true);
		};
		drager.OnTweenOverAction += back;
		tool.SetDragEnable (false);
		drager.BackPosition ();
	}
}
