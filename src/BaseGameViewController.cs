using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// Base of the level views on "GameView". Preloading (which may end at once) fills allToolsDic
/// from the UI controller's tool bar and raises OnPreloaded. SetToolDone marks tools done and calls
/// OnAllToolsDone once every tool is. Subclasses declare their own Awake, so nothing here relies on
/// one.
/// </summary>
public class BaseGameViewController : BasePageManager
{
	public event Action OnPreloaded;

	public BaseGameUIController baseUIController;
	/// <summary>
	/// Root of the level's play objects.
	/// </summary>
	public Transform container;
	public Transform bg;

	/// <summary>
	/// Tool name → tool, the children of the tool bar.
	/// </summary>
	protected Dictionary<string, GameObject> allToolsDic = new Dictionary<string, GameObject> ();
	protected Transform currentShakeTarget;

	HashSet<string> m_doneTools = new HashSet<string> ();
	bool m_allToolsDone;

	// The level views call base.Start ().
	protected virtual void Start ()
	{
	}

	protected override void PreLoadComplete ()
	{
		FillTools ();
		base.PreLoadComplete ();
		if (OnPreloaded != null)
			OnPreloaded ();
	}

	void FillTools ()
	{
		allToolsDic.Clear ();
		foreach (Transform tool in baseUIController.toolBar)
			allToolsDic [tool.name] = tool.gameObject;
	}

	/// <summary>
	/// After delay, marks the tool done: its "Done" child shows, its touch is set to touchEnable,
	/// the full-screen effect plays when showEffect, a praise when playSound. When every tool of
	/// allToolsDic is done, OnAllToolsDone.
	/// </summary>
	protected void SetToolDone (string toolName, bool touchEnable = false, bool showEffect = false, float delay = 0, bool playSound = false)
	{
		if (delay > 0f)
			StartCoroutine (DelayCallBack (delay, () => ToolDone (toolName, touchEnable, showEffect, playSound)));
		else
			ToolDone (toolName, touchEnable, showEffect, playSound);
	}

	void ToolDone (string toolName, bool touchEnable, bool showEffect, bool playSound)
	{
		m_doneTools.Add (toolName);
		GameObject tool;
		if (allToolsDic.TryGetValue (toolName, out tool) && tool != null) {
			tool.transform.Find ("Done").gameObject.SetActive (true);
			tool.GetComponent<UIToolCompleteCheck> ().SetTouchEnable (touchEnable);
		}

		GamePageManager page = GamePageManager.gamePageInstance;
		if (showEffect)
			page.quanpingParticle.Play ();
		if (playSound)
			page.PlayRandomSound ();

		if (m_allToolsDone || allToolsDic.Count == 0)
			return;
		foreach (string name in allToolsDic.Keys) {
			if (!m_doneTools.Contains (name))
				return;
		}
		m_allToolsDone = true;
		OnAllToolsDone ();
	}

	protected virtual void OnAllToolsDone ()
	{
	}

	protected virtual void OnGameDone ()
	{
		GamePageManager.gamePageInstance.SetLevelComplete ();
	}

	protected IEnumerator DelayCallBack (float delay, Action callBack)
	{
		return GameUtils.Util.DelayCall (delay, callBack);
	}

	/// <summary>
	/// The background music becomes `path` (looping), replacing the music playing; restart plays
	/// it from the beginning even when it is already the one playing.
	/// </summary>
	protected void PlayBgMusicGently (string path, bool restart = false)
	{
		if (restart)
			AudioManager.Instance.StopMusicByPath (path);
		AudioManager.Instance.PlayMusic (path, 1f, true, true);
	}

	/// <summary>
	/// Squash and stretch of target (as ShakeEvent.Shake), then callBack. The target stays
	/// currentShakeTarget afterwards, and a shake of the currentShakeTarget is ignored until someone
	/// clears it.
	/// </summary>
	protected void Shake (Transform target, Action callBack = null)
	{
		if (target == currentShakeTarget)
			return;
		currentShakeTarget = target;
		Sequence sequence = BasePopUp.Squash (target, 0.15f, 1f);
		sequence.OnComplete (() => {
			if (callBack != null)
				callBack ();
		});
	}

	/// <summary>
	/// The drag hint, from the tool to its first target, until the tool's drag begins.
	/// </summary>
	protected void ShowToolTip (CollisionTriggerTool tool)
	{
		foreach (Collider2D target in tool.colliders) {
			if (target != null) {
				baseUIController.ShowHandTip (tool.transform.position, target.transform.position);
				tool.OnNextDragBegan (baseUIController.HideHandTip);
				return;
			}
		}
	}

	/// <summary>
	/// Turns the touch on (with the tapping hand on it) or off.
	/// </summary>
	protected void EnableSpriteTouch (SpriteTouch touch, bool enable)
	{
		touch.touchEnable = enable;
		if (enable)
			baseUIController.ShowHandClickTip (touch.transform.position);
		else
			baseUIController.HideHandClickTip ();
	}
}
