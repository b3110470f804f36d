/*
 * Wraps a child UITouchScale that starts disabled and not hit-testable. SetTouchEnable switches
 * both together, and touch-down events reach OnTouchDown only while it is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

public class TouchTool : MonoBehaviour {
	private UITouchScale _touchScale;
	public UnityEvent OnTouchDown;
	// Use this for initialization
	void Start () {
		_touchScale = GetComponentInChildren<UITouchScale> ();
		_touchScale.onTouchDown.AddListener (TouchDown);
		_touchScale.GetComponent<Image> ().raycastTarget = false;
		_touchScale.enabled = false;
	}
	
	private void TouchDown()
	{
		if (!_touchScale.enabled)
						return;
		
		OnTouchDown.Invoke ();
	}

	/// <summary>
	/// Needs Start to have run first, since _touchScale is found there.
	/// </summary>
	public void SetTouchEnable(bool enable)
	{
		_touchScale.enabled = enable;
		_touchScale.GetComponent<Image> ().raycastTarget = enable;
	}
}
