using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

/// <summary>
/// Drags a world-space sprite while its own Collider2D is enabled. Over one of the targets of its
/// SpriteDragHoverListener it raises the listener's onHover (once per entering). Let go elsewhere,
/// it goes back to where the drag began.
/// </summary>
public class SpriteDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	const float BackTime = 0.3f;

	bool m_dragging;
	Vector3 m_home;
	Vector3 m_offset;
	Collider2D m_inside;

	public void OnBeginDrag (PointerEventData eventData)
	{
		if (!GetComponent<Collider2D> ().enabled)
			return;
		m_home = transform.position;
		m_offset = transform.position - Camera.main.ScreenToWorldPoint (eventData.position);
		m_offset.z = 0;
		m_inside = null;
		m_dragging = true;
	}

	public void OnDrag (PointerEventData eventData)
	{
		if (!m_dragging)
			return;
		Vector3 p = Camera.main.ScreenToWorldPoint (eventData.position) + m_offset;
		p.z = transform.position.z;
		transform.position = p;
		CheckTargets ();
	}

	public void OnEndDrag (PointerEventData eventData)
	{
		if (!m_dragging)
			return;
		m_dragging = false;
		transform.DOMove (m_home, BackTime).SetEase (Ease.OutQuad);
	}

	/// <summary>
	/// Ends the current drag where the sprite is; the rest of the gesture is ignored.
	/// </summary>
	public void PauseDragState ()
	{
		m_dragging = false;
	}

	void CheckTargets ()
	{
		SpriteDragHoverListener listener = GetComponent<SpriteDragHoverListener> ();
		Collider2D found = null;
		Vector2 point = transform.position;
		foreach (Collider2D c in listener.specifiedTargets) {
			if (c.enabled && c.gameObject.activeInHierarchy && c.OverlapPoint (point)) {
				found = c;
				break;
			}
		}
		if (found == m_inside)
			return;
		m_inside = found;
		if (found != null)
			listener.onHover.Invoke (gameObject, found.gameObject);
	}
}
