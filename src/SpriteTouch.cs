using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System;

/// <summary>
/// A tap on a sprite. onDown and onTouch (carrying this touch) fire on pointer down, onClick on the
/// click; each only while touchEnable.
/// </summary>
public class SpriteTouch : MonoBehaviour, IPointerDownHandler, IPointerClickHandler
{
	[Serializable]
	public class SpriteTouchEvent : UnityEvent<SpriteTouch>
	{
	}

	public bool touchEnable = true;
	/// <summary>
	/// Layers the touch is tested on; the pointer events come from the event system here.
	/// </summary>
	public int layerMask = -1;
	public UnityEvent onDown = new UnityEvent ();
	public UnityEvent onClick = new UnityEvent ();
	public SpriteTouchEvent onTouch = new SpriteTouchEvent ();

	public void OnPointerDown (PointerEventData eventData)
	{
		if (!touchEnable)
			return;
		onDown.Invoke ();
		onTouch.Invoke (this);
	}

	public void OnPointerClick (PointerEventData eventData)
	{
		if (!touchEnable)
			return;
		onClick.Invoke ();
	}
}
