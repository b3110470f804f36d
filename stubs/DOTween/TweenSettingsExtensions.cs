// Stand-in for DOTween (DG.Tweening): the fluent settings and controls, returning the same tween so chains go on.
using UnityEngine;

namespace DG.Tweening
{
	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			if (t != null)
				t.ease = ease;
			return t;
		}

		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			if (t != null && !t.started)
				t.delay = delay;
			return t;
		}

		public static T SetLoops<T>(this T t, int loops) where T : Tween
		{
			if (t != null && !t.started)
				t.loops = loops == 0 ? 1 : loops;
			return t;
		}

		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
		{
			if (t != null && !t.started)
				t.loopType = loopType;
			return SetLoops(t, loops);
		}

		public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
		{
			if (t != null && !t.started)
				t.isRelative = isRelative;
			return t;
		}

		public static T SetTarget<T>(this T t, object target) where T : Tween
		{
			if (t != null)
				t.target = target;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null)
				t.onComplete = action;
			return t;
		}

		// Tweens play as soon as they are made; Play only gives the tween back.
		public static T Play<T>(this T t) where T : Tween
		{
			return t;
		}

		public static CustomYieldInstruction WaitForCompletion(this Tween t)
		{
			return new WaitForTweenCompletion(t);
		}
	}
}
