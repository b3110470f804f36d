using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using DG.Tweening;

/// <summary>
/// The level's UI on "Canvas": the tool bar (whose children are the level's tools), the second
/// bars (choice bars, each closed by its button named "Confirm"), the book button and the two hand
/// hints. The bars, the book button and the hints start hidden; ShowUI brings in the tool bar and
/// the book button.
/// </summary>
public class BaseGameUIController : MonoBehaviour
{
	const float HandTipTime = 1f;

	public Transform toolBar;
	public Transform[] secondBars = new Transform[0];
	public Transform bookBtn;
	public Transform handClickTip;
	public Transform handTip;

	protected virtual void Awake ()
	{
		toolBar.gameObject.SetActive (false);
		bookBtn.gameObject.SetActive (false);
		handClickTip.gameObject.SetActive (false);
		handTip.gameObject.SetActive (false);
		for (int i = 0; i < secondBars.Length; i++) {
			Transform bar = secondBars [i];
			bar.gameObject.SetActive (false);
			foreach (Button button in bar.GetComponentsInChildren<Button> (true)) {
				if (button.name == "Confirm")
					button.onClick.AddListener (() => bar.gameObject.SetActive (false));
			}
		}
	}

	public IEnumerator ShowUI (float delay)
	{
		yield return new WaitForSeconds (delay);
		toolBar.gameObject.SetActive (true);
		bookBtn.gameObject.SetActive (true);
	}

	public void HideFirstBar ()
	{
		toolBar.gameObject.SetActive (false);
	}

	/// <summary>
	/// Opens choice bar `index`; its items and its confirm button are wired to the view.
	/// </summary>
	public void ShowSecondBar (int index)
	{
		secondBars [index].gameObject.SetActive (true);
	}

	public void HideBookBtn (Action cb = null, float delay = 0)
	{
		bookBtn.gameObject.SetActive (false);
	}

	public void ShowHandClickTip (Vector3 worldPos)
	{
		handClickTip.position = worldPos;
		handClickTip.gameObject.SetActive (true);
	}

	public void HideHandClickTip ()
	{
		handClickTip.gameObject.SetActive (false);
	}

	/// <summary>
	/// The hand shows at `from` and, after delay, keeps moving from `from` to `to`.
	/// </summary>
	public void ShowHandTip (Vector3 from, Vector3 to, float delay = 0)
	{
		handTip.DOKill ();
		handTip.position = from;
		handTip.gameObject.SetActive (true);
		handTip.DOMove (to, HandTipTime).SetEase (Ease.InOutSine).SetLoops (-1, LoopType.Restart).SetDelay (delay);
	}

	public void HideHandTip ()
	{
		handTip.DOKill ();
		handTip.gameObject.SetActive (false);
	}

	public T ShowSecondPopup<T> (string prefabName, Transform from) where T : BasePopUp
	{
		return BasePopUp.Show<T> (prefabName, from);
	}

	public void UnlockToolsAndDecoras ()
	{
		RefreshLocks ();
	}

	public void UnlockLevels ()
	{
		RefreshLocks ();
	}

	// A purchase may open either kind of lock (the full version opens all), so both refresh all.
	void RefreshLocks ()
	{
		foreach (ToolIconButton icon in GetComponentsInChildren<ToolIconButton> (true)) {
			if (UnlockManager.instance.GetSideIconUnlockStatus (icon))
				icon.Unlock (false);
		}
		foreach (SpriteTouchLock sprite in FindObjectsOfType<SpriteTouchLock> ()) {
			if (UnlockManager.instance.GetSpriteUnlockStatus (sprite))
				sprite.Unlock (false);
		}
	}
}
