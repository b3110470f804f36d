/*
 * Base component for show and disappear effects: subclasses override show and disAppear and call
 * showEnd or disAppearEnd to raise the matching events. delayShow and delayDisAppear run the
 * action at once when the delay is 0.01 seconds or less, and otherwise after a WaitForSeconds
 * coroutine. The static DisAppearUI broadcasts one message, and every enabled Effect whose
 * showDisAppearEffect is set schedules its disAppear after its own disappearDelay.
 */
using UnityEngine;
using System;
using System.Collections;

public class Effect : MonoBehaviour {
	public const string EVENT_UI_DISAPPEAR_EFFECT = "event_ui_disappear_effect";

	public Transform effectTarget;
	public float delay;
	public float disappearDelay;
	public bool autoShow = true;
	public bool showDisAppearEffect = true;

	public event Action OnShowEnd;
	public event Action OnDisAppearEnd;

	protected virtual void OnEnable()
	{
		Messenger.AddListener(EVENT_UI_DISAPPEAR_EFFECT, OnDisAppear);
	}

	protected virtual void OnDisable()
	{
		Messenger.RemoveListener(EVENT_UI_DISAPPEAR_EFFECT, OnDisAppear);
	}

	public static void DisAppearUI()
	{
		Messenger.DispatchEvent(EVENT_UI_DISAPPEAR_EFFECT);
	}

	private void OnDisAppear()
	{
		if (!showDisAppearEffect)
			return;

		delayDisAppear(disappearDelay);
	}

	protected virtual void Start()
	{
	}

	public virtual void show()
	{
	}

	public void delayShow(float time)
	{
		if (time > 0.01) {
			// A coroutine needs an active, enabled component; otherwise the delayed show is
			// skipped entirely.
			if (isActiveAndEnabled)
				StartCoroutine(doDelayShow(time));
		} else {
			show();
		}
	}

	IEnumerator doDelayShow(float time)
	{
		yield return new WaitForSeconds(time);
		show();
	}

	public virtual void disAppear()
	{
	}

	public void delayDisAppear(float time)
	{
		if (time > 0.01) {
			StartCoroutine(doDelayDisAppear(time));
		} else {
			disAppear();
		}
	}

	IEnumerator doDelayDisAppear(float time)
	{
		yield return new WaitForSeconds(time);
		disAppear();
	}

	protected void showEnd()
	{
		if (OnShowEnd != null)
			OnShowEnd();
	}

	protected void disAppearEnd()
	{
		if (OnDisAppearEnd != null)
			OnDisAppearEnd();
	}
}
