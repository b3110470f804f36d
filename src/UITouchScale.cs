using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using DG.Tweening;

/// <summary>
/// A UI button that dips in scale when pressed and raises onTouchDown, while enabled.
/// </summary>
public class UITouchScale : MonoBehaviour, IPointerDownHandler
{
	const float PressScale = 0.9f;
	const float PressTime = 0.08f;

	public UnityEvent onTouchDown = new UnityEvent ();

	Tween m_press;

	public void OnPointerDown (PointerEventData eventData)
	{
		if (m_press != null && m_press.IsActive ())
			m_press.Kill (true);
		m_press = transform.DOScale (transform.localScale * PressScale, PressTime).SetLoops (2, LoopType.Yoyo);
		onTouchDown.Invoke ();
	}
}
