using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// An area to rub: isMoving is true in the frames in which the player drags in it.
/// </summary>
public class TouchEvent : MonoBehaviour, IDragHandler
{
	[HideInInspector]
	public bool isMoving;

	bool m_draggedThisFrame;

	public void OnDrag (PointerEventData eventData)
	{
		isMoving = true;
		m_draggedThisFrame = true;
	}

	void LateUpdate ()
	{
		if (!m_draggedThisFrame)
			isMoving = false;
		m_draggedThisFrame = false;
	}
}
