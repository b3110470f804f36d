/*
 * Animates a two-part tool made of left and right RectTransforms. Pick and put rotate the halves,
 * while move and use slide them apart and report completion through the callback.
 */
using UnityEngine;
using DG.Tweening;

public class SperateTool : MonoBehaviour {

	public RectTransform left;
	public RectTransform right;

	// Use this for initialization
	void Start () {
	
	}

	public void OnPick()
	{
		left.DOLocalRotate (new Vector3 (0, 0, 0), 0.5f, RotateMode.Fast);
		right.DOLocalRotate (new Vector3 (0, 0, 180), 0.5f, RotateMode.Fast);
	}

	public void OnPut()
	{
		left.DOLocalRotate (new Vector3 (0, 0, 123.5f), 0.5f, RotateMode.Fast);
		right.DOLocalRotate (new Vector3 (0, 0, 55.7f), 0.5f, RotateMode.Fast);
	}

	public void OnMoveToTarget(System.Action callBack)
	{
		// The moves are relative: the halves part by 38 each here and 80 more in OnUse, and
		// OnReset slides back 118, which undoes both.
		left.DOAnchorPosX (-38, 0.5f).SetRelative ();
		// Both tweens share one duration, so the callback on the right half fires as both finish.
		right.DOAnchorPosX (38, 0.5f).SetRelative ().OnComplete (()=>{
			callBack();
		});
	}

	public void OnUse(System.Action callBack)
	{
		left.DOAnchorPosX (-80, 2.5f).SetRelative ();
		right.DOAnchorPosX (80, 2.5f).SetRelative ().OnComplete (()=>{
			callBack();
		});
	}

	public void OnReset()
	{
		left.DOAnchorPosX (118, 0.5f).SetRelative ();
		right.DOAnchorPosX (-118, 0.5f).SetRelative ();
		// Also returns the halves to the OnPut angles.
		left.DOLocalRotate (new Vector3 (0, 0, 123.5f), 0.5f, RotateMode.Fast);
		right.DOLocalRotate (new Vector3 (0, 0, 55.7f), 0.5f, RotateMode.Fast);
	}
}
