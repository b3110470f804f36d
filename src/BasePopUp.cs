using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections;
using DG.Tweening;

/// <summary>
/// Base of the popups: loaded from a prefab onto the canvas, shown with a scale tween once the
/// game view has preloaded, closed with the reverse tween and then destroyed.
/// Subclasses declare their own Awake, so nothing here relies on one.
/// </summary>
public class BasePopUp : MonoBehaviour
{
	const float ShowTime = 0.3f;
	const float HideTime = 0.25f;

	/// <summary>
	/// When set, the popup waits for this view to finish preloading before it shows.
	/// </summary>
	protected BaseGameViewController checkViewLoaded;

	public Transform handUITip;
	public GameObject handClickTip;
	public ParticleSystem doneParticle;
	public Transform container;
	public UnityEvent onCloseEvent = new UnityEvent ();

	protected Transform currentShakeTarget;

	bool m_hasOrigin;
	Vector3 m_origin;
	bool m_closing;

	/// <summary>
	/// Instantiates the prefab as the last child of the object tagged "Canvas" and names it after
	/// the prefab. The popup grows out of `from` when given.
	/// </summary>
	public static T Show<T> (string prefabName, Transform from = null) where T : BasePopUp
	{
		T popup = Instantiate (Resources.Load<T> (prefabName), GameObject.FindWithTag ("Canvas").transform);
		popup.name = prefabName;
		popup.transform.SetAsLastSibling ();
		if (from != null) {
			BasePopUp basePopUp = popup;
			basePopUp.m_hasOrigin = true;
			basePopUp.m_origin = from.position;
		}
		return popup;
	}

	Transform animTarget {
		get { return container != null ? container : transform; }
	}

	protected virtual IEnumerator Start ()
	{
		Messenger.AddListener (GameManager.EVENT_UNLOCK_CONTENT, OnUnlockContents);

		while (checkViewLoaded != null && !checkViewLoaded.preLoaded) {
			yield return null;
		}
		if (m_closing)
			yield break;

		OnStart ();

		Transform target = animTarget;
		Vector3 scale = target.localScale;
		target.localScale = Vector3.zero;
		if (m_hasOrigin) {
			Vector3 position = target.position;
			target.position = m_origin;
			target.DOMove (position, ShowTime).SetEase (Ease.OutQuad);
		}
		target.DOScale (scale, ShowTime).SetEase (Ease.OutBack).OnComplete (() => {
			if (!m_closing)
				OnShow ();
		});
	}

	protected virtual void OnStart ()
	{
	}

	protected virtual void OnShow ()
	{
	}

	public virtual void Close ()
	{
		if (m_closing)
			return;
		m_closing = true;

		Transform target = animTarget;
		target.DOKill ();
		target.DOScale (Vector3.zero, HideTime).SetEase (Ease.InBack).OnComplete (() => {
			OnClose ();
			onCloseEvent.Invoke ();
			Destroy (gameObject);
		});
	}

	protected virtual void OnClose ()
	{
	}

	protected virtual void OnUnlockContents ()
	{
	}

	protected virtual void OnDestroy ()
	{
		Messenger.RemoveListener (GameManager.EVENT_UNLOCK_CONTENT, OnUnlockContents);
	}

	/// <summary>
	/// The page's small burst at pos, with its sound.
	/// </summary>
	protected void ShowParticle (Vector3 pos)
	{
		GamePageManager.gamePageInstance.PlayQuanpingsmallParticleAt (pos);
	}

	/// <summary>
	/// The hand keeps moving from the tool to its first target until the tool's drag begins.
	/// </summary>
	protected void ShowToolTip (CollisionTriggerTool tool)
	{
		if (tool.colliders.Length == 0)
			return;
		ShowHandTip (tool.transform.position, tool.colliders [0].transform.position);
		tool.OnNextDragBegan (HideHandTip);
	}

	protected void ShowHandTip (Vector3 from, Vector3 to, float duration = 1f)
	{
		handUITip.DOKill ();
		handUITip.position = from;
		handUITip.gameObject.SetActive (true);
		handUITip.DOMove (to, duration).SetEase (Ease.InOutSine).SetLoops (-1, LoopType.Restart);
	}

	protected void HideHandTip ()
	{
		handUITip.DOKill ();
		handUITip.gameObject.SetActive (false);
	}

	protected void ShowHandClickTip (Vector3 worldPos)
	{
		handClickTip.transform.position = worldPos;
		handClickTip.SetActive (true);
	}

	protected void HideHandClickTip ()
	{
		handClickTip.SetActive (false);
	}

	protected IEnumerator DelayCallFunc (float delay, Action callBack)
	{
		return GameUtils.Util.DelayCall (delay, callBack);
	}

	/// <summary>
	/// Squash and stretch of the target (as ShakeEvent.Shake), then callBack. A shake of the target
	/// that is shaking now is ignored; the mark is cleared when the shake ends (callers may clear
	/// it themselves too).
	/// </summary>
	protected void Shake (Transform target, Action callBack, float changeScale = 0.15f, float during = 1f)
	{
		if (currentShakeTarget == target)
			return;
		currentShakeTarget = target;

		Sequence sequence = Squash (target, changeScale, during);
		sequence.Play ();
		sequence.OnComplete (() => {
			if (currentShakeTarget == target)
				currentShakeTarget = null;
			callBack ();
		});
	}

	/// <summary>
	/// The squash and stretch of ShakeEvent.Shake on target, back to its scale at the end.
	/// </summary>
	internal static Sequence Squash (Transform target, float changeScale, float during)
	{
		Vector3 scale = target.localScale;
		Sequence sequence = DOTween.Sequence ();
		if (scale.x * scale.y > 0.0f) {
			sequence.Append (target.DOScale (new Vector3 (scale.x + changeScale, scale.y - changeScale, scale.z), during / 4));
			sequence.Append (target.DOScale (new Vector3 (scale.x - changeScale, scale.y + changeScale, scale.z), during / 4));
		} else {
			sequence.Append (target.DOScale (new Vector3 (scale.x - changeScale, scale.y - changeScale, scale.z), during / 4));
			sequence.Append (target.DOScale (new Vector3 (scale.x + changeScale, scale.y + changeScale, scale.z), during / 4));
		}
		sequence.Append (target.DOScale (scale, during / 3));
		return sequence;
	}

	/// <summary>
	/// The tool starts again with no erase progress.
	/// </summary>
	protected void ClearToolProgress (CollisionTriggerTool tool)
	{
		tool.progress = 0f;
	}
}
