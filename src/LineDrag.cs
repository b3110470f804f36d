using UnityEngine;
using UnityEngine.EventSystems;
using System;

/// <summary>
/// Dragging along a line, from where the object first was to its sibling "targetPos", while its
/// own Collider2D is enabled. OnFirstDrag is raised on the first drag, OnFinished when the end is
/// reached; after that it no longer moves.
/// </summary>
public class LineDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	const float EndReached = 0.95f;

	public event Action OnFirstDrag;
	public event Action OnFinished;

	Transform m_end;
	bool m_hasStart;
	Vector3 m_start;
	bool m_dragging;
	bool m_dragged;
	bool m_finished;
	Vector3 m_grab;

	void Awake ()
	{
		m_end = transform.parent.Find ("targetPos");
	}

	public void OnBeginDrag (PointerEventData eventData)
	{
		if (m_finished || !GetComponent<Collider2D> ().enabled)
			return;
		if (!m_hasStart) {
			m_start = transform.position;
			m_hasStart = true;
		}
		m_grab = Camera.main.ScreenToWorldPoint (eventData.position) - transform.position;
		m_dragging = true;
	}

	public void OnDrag (PointerEventData eventData)
	{
		if (!m_dragging)
			return;
		if (!m_dragged) {
			m_dragged = true;
			if (OnFirstDrag != null)
				OnFirstDrag ();
		}
		Vector3 end = m_end.position;
		end.z = m_start.z;
		Vector3 line = end - m_start;
		Vector3 p = Camera.main.ScreenToWorldPoint (eventData.position) - m_grab;
		p.z = m_start.z;
		float t = Mathf.Clamp01 (Vector3.Dot (p - m_start, line) / line.sqrMagnitude);
		if (t >= EndReached) {
			transform.position = end;
			m_dragging = false;
			m_finished = true;
			if (OnFinished != null)
				OnFinished ();
			return;
		}
		transform.position = m_start + line * t;
	}

	public void OnEndDrag (PointerEventData eventData)
	{
		m_dragging = false;
	}
}
