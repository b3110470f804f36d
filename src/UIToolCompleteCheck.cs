using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System;

/// <summary>
/// Gates a tool: it can be dragged only while touchEnable and not clickTool. A click tool with
/// touch enabled raises onClick (and its CollisionTriggerTool's onClick) when tapped.
/// </summary>
public class UIToolCompleteCheck : MonoBehaviour, IPointerClickHandler
{
	[Serializable]
	public class UIToolCompleteCheckEvent : UnityEvent<UIToolCompleteCheck>
	{
	}

	public bool clickTool;
	public bool touchEnable;
	public UIToolCompleteCheckEvent onClick = new UIToolCompleteCheckEvent ();

	public void SetTouchEnable (bool enable)
	{
		touchEnable = enable;
	}

	public void OnPointerClick (PointerEventData eventData)
	{
		if (!clickTool || !touchEnable)
			return;
		onClick.Invoke (this);
		GetComponent<CollisionTriggerTool> ().OnToolClick ();
	}
}
