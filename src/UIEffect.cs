using UnityEngine;
using DG.Tweening;

/// <summary>
/// Appear and disappear of a UI element: its target (effectTarget, or this object) grows from
/// nothing to its own scale and shrinks back.
/// </summary>
public class UIEffect : Effect
{
	public float duration = 0.5f;

	Vector3 m_scale;
	bool m_inited;

	Transform target {
		get { return effectTarget != null ? effectTarget : transform; }
	}

	// The target starts hidden; its scale at that time is the one it appears with.
	void Init ()
	{
		if (m_inited)
			return;
		m_inited = true;
		m_scale = target.localScale;
		target.localScale = Vector3.zero;
	}

	protected override void Start ()
	{
		base.Start ();
		Init ();
		if (autoShow)
			delayShow (delay);
	}

	public override void show ()
	{
		Init ();
		target.DOKill ();
		target.DOScale (m_scale, duration).SetEase (Ease.OutBack).OnComplete (() => {
			showEnd ();
		});
	}

	public override void disAppear ()
	{
		Init ();
		target.DOKill ();
		target.DOScale (Vector3.zero, duration).SetEase (Ease.InBack).OnComplete (() => {
			disAppearEnd ();
		});
	}
}
