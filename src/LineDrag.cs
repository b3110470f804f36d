using UnityEngine;
using UnityEngine.EventSystems;
using System;

/// <summary>
/// Dragging along a line, from where the object first was to endPoint (by default its sibling
/// "targetPos"), while its own Collider2D is enabled. OnFirstDrag is raised on the first drag,
/// OnFinished when the end is reached; after that it no longer moves.
/// </summary>
public class LineDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	const float EndReached = 0.95f;

	public Transform endPoint;

	public event Action OnFirstDrag;
	public event Action OnFinished;

	bool m_hasStart;
	Vector3 m_start;
	bool m_dragging;
	bool m_dragged;
	bool m_finished;
	Vector3 m_grab;

	void Awake ()
	{
		if (endPoint == null && transform.parent != null)
			endPoint = transform.parent.Find ("targetPos");
	}

	bool CanDrag ()
	{
		if (m_finished || endPoint == null || !enabled || !gameObject.activeInHierarchy)
			return false;
		Collider2D own = GetComponent<Collider2D> ();
		return own == null || own.enabled;
	}

	public void OnBeginDrag (PointerEventData eventData)
	{
		if (m_dragging || !CanDrag ())
			return;
		if (!m_hasStart) {
			m_start = transform.position;
			m_hasStart = true;
		}
		m_grab = PointerWorld (eventData.position) - transform.position;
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
		Vector3 end = endPoint.position;
		end.z = m_start.z;
		Vector3 line = end - m_start;
		float t = 1f;
		if (line.sqrMagnitude > 0f) {
			Vector3 p = PointerWorld (eventData.position) - m_grab;
			p.z = m_start.z;
			t = Mathf.Clamp01 (Vector3.Dot (p - m_start, line) / line.sqrMagnitude);
		}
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

	static Vector3 PointerWorld (Vector2 screen)
	{
		Camera cam = Camera.main;
		Vector3 p = new Vector3 (screen.x, screen.y, 0);
		if (cam != null)
			p = cam.ScreenToWorldPoint (p);
		return p;
	}
}
