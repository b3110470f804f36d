using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections.Generic;

/// <summary>
/// A tool dragged by its UGUIDrag onto target colliders. While it is dragged, the moment its
/// position comes over one of its targets it sets currentCollider and raises onHover with itself
/// (once each time it enters a target). A tap raises onClick when its UIToolCompleteCheck is a
/// click tool with touch enabled (the check forwards the tap).
/// </summary>
public class CollisionTriggerTool : MonoBehaviour
{
	[Serializable]
	public class CollisionTriggerToolEvent : UnityEvent<CollisionTriggerTool>
	{
	}

	public Collider2D[] colliders = new Collider2D[0];
	[HideInInspector]
	public Collider2D currentCollider;
	/// <summary>
	/// Shown while the tool is dragged, hidden when the drag ends.
	/// </summary>
	public Transform[] draggingTips = new Transform[0];
	public AudioClip startDragVoice;
	public UGUIDrag drager;
	/// <summary>
	/// Erase progress, 0 to 1 (CommonToolLogicManager.HandleErase*).
	/// </summary>
	[HideInInspector]
	public float progress;

	public CollisionTriggerToolEvent onHover = new CollisionTriggerToolEvent ();
	public CollisionTriggerToolEvent onClick = new CollisionTriggerToolEvent ();

	UGUIDrag m_hooked;
	Collider2D m_inside;

	void Awake ()
	{
		Hook ();
	}

	void OnDestroy ()
	{
		if (m_hooked != null) {
			m_hooked.DragBegan -= OnDragBegan;
			m_hooked.Dragged -= OnDragged;
			m_hooked.DragEnded -= OnDragEnded;
		}
	}

	void Hook ()
	{
		if (drager == null)
			drager = GetComponent<UGUIDrag> ();
		if (drager == null || drager == m_hooked)
			return;
		m_hooked = drager;
		drager.DragBegan += OnDragBegan;
		drager.Dragged += OnDragged;
		drager.DragEnded += OnDragEnded;
	}

	void OnDragBegan ()
	{
		m_inside = null;
		SetTipsActive (true);
		CheckTargets ();
	}

	void OnDragged ()
	{
		CheckTargets ();
	}

	void OnDragEnded ()
	{
		CheckTargets ();
		SetTipsActive (false);
	}

	void SetTipsActive (bool active)
	{
		foreach (Transform tip in draggingTips) {
			if (tip != null)
				tip.gameObject.SetActive (active);
		}
	}

	void CheckTargets ()
	{
		Collider2D found = null;
		Vector2 point = transform.position;
		foreach (Collider2D c in colliders) {
			if (c != null && c.enabled && c.gameObject.activeInHierarchy && c.OverlapPoint (point)) {
				found = c;
				break;
			}
		}
		if (found == null) {
			m_inside = null;
			return;
		}
		if (found == m_inside)
			return;
		m_inside = found;
		currentCollider = found;
		onHover.Invoke (this);
	}

	// Called by the UIToolCompleteCheck on this object when it is tapped as a click tool.
	internal void OnToolClick ()
	{
		onClick.Invoke (this);
	}

	/// <summary>
	/// callBack runs once, when the tool's next drag begins.
	/// </summary>
	internal void OnNextDragBegan (Action callBack)
	{
		Action once = null;
		once = () => {
			drager.DragBegan -= once;
			callBack ();
		};
		drager.DragBegan += once;
	}

	public void SetDragEnable (bool enable)
	{
		Hook ();
		if (drager != null)
			drager.enabled = enable;
	}

	/// <summary>
	/// The reached target stops being one of this tool's targets (its "Arrow" is hidden too when
	/// hideArrow), then onDone.
	/// </summary>
	public void RemoveCurrentCollider (Action onDone, bool hideArrow)
	{
		Collider2D target = currentCollider;
		List<Collider2D> list = new List<Collider2D> (colliders);
		list.Remove (target);
		colliders = list.ToArray ();
		Transform arrow = target.transform.Find ("Arrow");
		if (hideArrow)
			arrow.gameObject.SetActive (false);
		List<Transform> tips = new List<Transform> (draggingTips);
		tips.Remove (arrow);
		draggingTips = tips.ToArray ();
		if (m_inside == target)
			m_inside = null;
		currentCollider = null;
		onDone ();
	}

	/// <summary>
	/// Adds a target; its arrow shows now and while the tool is dragged.
	/// </summary>
	public void AddCollider (Collider2D target, GameObject arrow)
	{
		List<Collider2D> list = new List<Collider2D> (colliders);
		if (!list.Contains (target))
			list.Add (target);
		colliders = list.ToArray ();
		List<Transform> tips = new List<Transform> (draggingTips);
		if (!tips.Contains (arrow.transform))
			tips.Add (arrow.transform);
		draggingTips = tips.ToArray ();
		arrow.SetActive (true);
	}
}
