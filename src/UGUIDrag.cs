using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using DG.Tweening;

/// <summary>
/// Drags its object with the pointer. A tool let go anywhere goes back to where the drag began,
/// unless something disabled the drag meanwhile (a tool taken over by its target stays there).
/// A UIToolCompleteCheck on the same object gates the drag: only while touchEnable and not clickTool.
/// </summary>
public class UGUIDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	const float BackTime = 0.3f;

	/// <summary>
	/// Raised when the tween of BackPosition ends, with the dragged object.
	/// </summary>
	public event Action<GameObject> OnTweenOverAction;

	[HideInInspector]
	public bool isDragging;

	// For the tools on the same object.
	internal event Action DragBegan;
	internal event Action Dragged;
	internal event Action DragEnded;

	Vector3 m_home;
	Vector3 m_offset;
	Tween m_backTween;

	void Start ()
	{
		m_home = transform.position;
	}

	bool CanDrag ()
	{
		UIToolCompleteCheck check = GetComponent<UIToolCompleteCheck> ();
		if (check != null && (!check.touchEnable || check.clickTool))
			return false;
		Image image = GetComponent<Image> ();
		if (image != null && !image.raycastTarget)
			return false;
		return true;
	}

	public void OnBeginDrag (PointerEventData eventData)
	{
		if (!CanDrag ())
			return;
		if (m_backTween != null && m_backTween.IsActive ()) {
			// Caught on its way back: home stays where it was.
			m_backTween.Kill ();
			m_backTween = null;
		} else {
			m_home = transform.position;
		}
		m_offset = transform.position - Camera.main.ScreenToWorldPoint (eventData.position);
		m_offset.z = 0;
		isDragging = true;
		if (DragBegan != null)
			DragBegan ();
	}

	public void OnDrag (PointerEventData eventData)
	{
		if (!isDragging)
			return;
		Vector3 pointer = Camera.main.ScreenToWorldPoint (eventData.position) + m_offset;
		pointer.z = transform.position.z;
		transform.position = pointer;
		if (Dragged != null)
			Dragged ();
	}

	public void OnEndDrag (PointerEventData eventData)
	{
		if (!isDragging)
			return;
		isDragging = false;
		if (DragEnded != null)
			DragEnded ();
		if (enabled && gameObject.activeInHierarchy)
			BackPosition ();
	}

	void OnDisable ()
	{
		if (!isDragging)
			return;
		isDragging = false;
		if (DragEnded != null)
			DragEnded ();
	}

	/// <summary>
	/// Tweens the object back to where its last drag began, then raises OnTweenOverAction.
	/// </summary>
	public void BackPosition ()
	{
		if (m_backTween != null && m_backTween.IsActive ())
			m_backTween.Kill ();
		m_backTween = transform.DOMove (m_home, BackTime).SetEase (Ease.OutQuad).OnComplete (() => {
			m_backTween = null;
			if (OnTweenOverAction != null)
				OnTweenOverAction (gameObject);
		});
	}
}
