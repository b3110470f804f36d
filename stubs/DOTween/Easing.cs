// Stand-in for DOTween (DG.Tweening): the ease curves the game names (Robert Penner's equations, DOTween's defaults).
using System;

namespace DG.Tweening
{
	/// <summary>
	/// Evaluate returns 0 for t at or below 0 and 1 for t at or above 1; between them it gives the
	/// curve of the named ease, and moves linearly for an ease without a case.
	/// </summary>
	internal static class Easing
	{
		const float Overshoot = 1.70158f;
		const float Period = 0.3f;
		const float TwoPi = (float)(Math.PI * 2);

		// t in 0..1 to the eased position (0 at 0, 1 at 1, Back and Elastic overshoot in between).
		internal static float Evaluate(Ease ease, float t)
		{
			if (t <= 0f)
				return 0f;
			if (t >= 1f)
				return 1f;
			float u;
			switch (ease) {
			case Ease.OutQuad:
				return -t * (t - 2f);
			case Ease.InOutSine:
				return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
			case Ease.OutCubic:
				u = t - 1f;
				return u * u * u + 1f;
			case Ease.OutQuart:
				u = t - 1f;
				return -(u * u * u * u - 1f);
			case Ease.InOutQuart:
				u = t * 2f;
				if (u < 1f)
					return 0.5f * u * u * u * u;
				u -= 2f;
				return -0.5f * (u * u * u * u - 2f);
			case Ease.OutCirc:
				u = t - 1f;
				return (float)Math.Sqrt(1f - u * u);
			case Ease.InBack:
				return t * t * ((Overshoot + 1f) * t - Overshoot);
			case Ease.OutBack:
				u = t - 1f;
				return u * u * ((Overshoot + 1f) * u + Overshoot) + 1f;
			case Ease.InElastic:
				u = t - 1f;
				return -(Overshoot * (float)Math.Pow(2, 10 * u) * (float)Math.Sin((u - ElasticShift()) * TwoPi / Period));
			case Ease.OutElastic:
				return Overshoot * (float)Math.Pow(2, -10 * t) * (float)Math.Sin((t - ElasticShift()) * TwoPi / Period) + 1f;
			default:
				return t;
			}
		}

		static float ElasticShift()
		{
			return Period / TwoPi * (float)Math.Asin(1f / Overshoot);
		}
	}
}
