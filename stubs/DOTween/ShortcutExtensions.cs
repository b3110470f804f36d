// Stand-in for DOTween (DG.Tweening): the shortcut tweens on Transform, RectTransform and UI Graphic, and DOKill.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	/// <summary>
	/// Each shortcut makes a tween through DOTween.To, using getter and setter lambdas on the
	/// target, and sets that component as the tween's target, so DOKill on the component stops its
	/// tweens. DOJump instead wraps a JumpTweener in a sequence.
	/// </summary>
	public static class ShortcutExtensions
	{
		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return DOTween.To(() => target.localScale, x => target.localScale = x, endValue, duration).SetTarget(target);
		}

		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
		}

		public static Tweener DOScaleY(this Transform target, float endValue, float duration)
		{
			return DOTween.To(() => target.localScale.y, y => {
				Vector3 v = target.localScale;
				v.y = y;
				target.localScale = v;
			}, endValue, duration).SetTarget(target);
		}

		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
		{
			return DOTween.To(() => target.position, x => target.position = x, endValue, duration).SetTarget(target);
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
		{
			return DOTween.To(() => target.localPosition, x => target.localPosition = x, endValue, duration).SetTarget(target);
		}

		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
		{
			return DOTween.To(() => target.localPosition.x, x => {
				Vector3 v = target.localPosition;
				v.x = x;
				target.localPosition = v;
			}, endValue, duration).SetTarget(target);
		}

		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
		{
			return DOTween.To(() => target.localPosition.y, y => {
				Vector3 v = target.localPosition;
				v.y = y;
				target.localPosition = v;
			}, endValue, duration).SetTarget(target);
		}

		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			Tweener t = DOTween.To(() => target.eulerAngles, x => target.eulerAngles = x, endValue, duration).SetTarget(target);
			return Rotation(t, mode);
		}

		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			Tweener t = DOTween.To(() => target.localEulerAngles, x => target.localEulerAngles = x, endValue, duration).SetTarget(target);
			return Rotation(t, mode);
		}

		// Fast takes the shortest way on each axis to the end given; FastBeyond360 and relative rotations turn by the full difference.
		static Tweener Rotation(Tweener t, RotateMode mode)
		{
			if (mode == RotateMode.Fast) {
				((ValueTweener<Vector3>)t).adjustStart = (from, to) => new Vector3(
					to.x - DeltaAngle(from.x, to.x), to.y - DeltaAngle(from.y, to.y), to.z - DeltaAngle(from.z, to.z));
			}
			return t;
		}

		static float DeltaAngle(float from, float to)
		{
			float d = (to - from) % 360f;
			if (d > 180f) d -= 360f;
			if (d < -180f) d += 360f;
			return d;
		}

		// `numJumps` arcs of height `jumpPower` on the way from the position at start to `endValue` (or start + it, relative).
		public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
		{
			// The snapping argument is ignored in this stub, unlike DOTween, where true snaps the
			// tweened values to whole numbers.
			Sequence s = DOTween.Sequence();
			s.Append(new JumpTweener(target, endValue, jumpPower, numJumps < 1 ? 1 : numJumps, duration));
			return s.SetTarget(target).SetEase(Ease.OutQuad);
		}

		public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
		{
			return DOTween.To(() => target.anchoredPosition.x, x => {
				Vector2 v = target.anchoredPosition;
				v.x = x;
				target.anchoredPosition = v;
			}, endValue, duration).SetTarget(target);
		}

		public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
		{
			return DOTween.To(() => target.anchoredPosition.y, y => {
				Vector2 v = target.anchoredPosition;
				v.y = y;
				target.anchoredPosition = v;
			}, endValue, duration).SetTarget(target);
		}

		public static Tweener DOFade(this Graphic target, float endValue, float duration)
		{
			return DOTween.To(() => target.color.a, a => {
				Color c = target.color;
				c.a = a;
				target.color = c;
			}, endValue, duration).SetTarget(target);
		}

		public static Tweener DOColor(this Graphic target, Color endValue, float duration)
		{
			return DOTween.To(() => target.color, c => target.color = c, endValue, duration).SetTarget(target);
		}

		public static int DOKill(this Component target, bool complete = false)
		{
			return DOTween.Kill(target, complete);
		}
	}

	internal sealed class JumpTweener : Tweener
	{
		readonly Transform transform;
		readonly Vector3 endValue;
		readonly float power;
		readonly int jumps;
		Vector3 from;
		Vector3 to;

		internal JumpTweener(Transform target, Vector3 endValue, float power, int jumps, float duration)
		{
			this.transform = target;
			this.endValue = endValue;
			this.power = power;
			this.jumps = jumps;
			this.duration = duration;
			this.ease = Ease.Linear;
			this.target = target;
		}

		internal override void Startup()
		{
			from = transform.position;
			bool relative = isRelative || (parent != null && parent.isRelative);
			to = relative ? DOTween.AddVector3(from, endValue) : endValue;
		}

		internal override void Apply(float e)
		{
			Vector3 p = DOTween.LerpVector3(from, to, e);
			float phase = e * jumps;
			phase -= (float)Math.Floor(phase);
			p.y += power * 4f * phase * (1f - phase);
			transform.position = p;
		}
	}
}
