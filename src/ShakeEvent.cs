/*
 * Gives a transform a repeating squash-and-stretch wobble. After BeginShake, Update counts down
 * time and, whenever it reaches zero, restarts the countdown and plays one DOTween scale sequence.
 * StopShake halts the countdown and kills tweens on the transform. Shake can also be called
 * directly with a completion callback.
 */
using UnityEngine;
using DG.Tweening;
using System;

public class ShakeEvent : MonoBehaviour 
{
	/// <summary>
	/// Seconds between automatic shakes while needShake is true.
	/// </summary>
	public float time = 3f;
	float curTime;
	bool needShake = false;


	Transform currentShakeTarget;
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(!needShake)
		{
			return;
		}

		curTime -= Time.deltaTime;

		// Resetting before Shake means the next shake comes a full time after this one starts;
		// with time 3 and during 1, a 0.83 s wobble plays every 3 s.
		if (curTime <= 0f)
		{
			ResetShake();
			Shake();
		}
	}

	public void BeginShake()
	{
		needShake = true;
		ResetShake();
	}

	public void StopShake()
	{
		needShake = false;
		this.transform.DOKill();
	}

	public void ResetShake()
	{
		curTime = time;
	}
		
	public void Shake(Action callBack = null, float changeScale = 0.15f, float during = 1f)
	{
		// The current scale is taken as the rest pose, and the last step tweens back to it.
		var scale = transform.localScale;
		var sequence = DOTween.Sequence();
		// The product is positive when x and y share a sign; a mirrored transform, with one axis
		// negative, takes the other branch, which grows and shrinks both axes together.
		if(scale.x * scale.y > 0.0f)
		{
			sequence.Append(transform.DOScale(new Vector3 (scale.x+changeScale, scale.y -changeScale, scale.z), during / 4));
			sequence.Append(transform.DOScale(new Vector3 (scale.x-changeScale, scale.y+changeScale, scale.z), during / 4));
		}
		else
		{
			sequence.Append(transform.DOScale(new Vector3 (scale.x-changeScale, scale.y -changeScale, scale.z), during / 4));
			sequence.Append(transform.DOScale(new Vector3 (scale.x+changeScale, scale.y+changeScale, scale.z), during / 4));
		}
		// Steps take during/4, during/4 and during/3, so during 1 gives 0.25 + 0.25 + 0.33 ≈ 0.83
		// s.
		sequence.Append(transform.DOScale(new Vector3 (scale.x, scale.y, scale.z), during / 3));
		sequence.Play();
		sequence.OnComplete(() => 
		{
			if (callBack != null) callBack();
		});
	}
}
