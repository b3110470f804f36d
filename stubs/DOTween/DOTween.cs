// Stand-in for DOTween (DG.Tweening): the static entry point, the running tweens and the hidden updater that drives them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public static class DOTween
	{
		static readonly List<Tween> running = new List<Tween>();
		static DOTweenComponent updater;

		public static Sequence Sequence()
		{
			Sequence s = new Sequence();
			Register(s);
			return s;
		}

		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return Register(new ValueTweener<float>(getter, setter, endValue, duration, LerpFloat, AddFloat));
		}

		public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
		{
			return Register(new ValueTweener<Vector3>(getter, setter, endValue, duration, LerpVector3, AddVector3));
		}

		public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
		{
			return Register(new ValueTweener<Color>(getter, setter, endValue, duration, LerpColor, AddColor));
		}

		// Kills the running tweens whose target is `target` (nested tweens go with their sequence). Returns how many.
		public static int Kill(object target, bool complete = false)
		{
			int n = 0;
			foreach (Tween t in running.ToArray()) {
				if (t.IsActive() && t.target != null && t.target.Equals(target)) {
					t.Kill(complete);
					n++;
				}
			}
			running.RemoveAll(IsOver);
			return n;
		}

		internal static T Register<T>(T t) where T : Tween
		{
			if (updater == null) {
				GameObject go = new GameObject("[DOTween]");
				UnityEngine.Object.DontDestroyOnLoad(go);
				updater = go.AddComponent<DOTweenComponent>();
			}
			running.Add(t);
			return t;
		}

		internal static void Detach(Tween t)
		{
			running.Remove(t);
		}

		// One frame: every running tween advances by the scaled frame time; those whose target is gone die silently.
		internal static void Tick(float deltaTime)
		{
			foreach (Tween t in running.ToArray()) {
				if (!t.IsActive() || t.parent != null)
					continue;
				if (t.TargetDestroyed()) {
					t.killed = true;
					continue;
				}
				t.elapsed += deltaTime;
				t.Goto(t.elapsed);
			}
			running.RemoveAll(IsOver);
		}

		internal static void UpdaterDestroyed(DOTweenComponent c)
		{
			if (!ReferenceEquals(c, updater))
				return;
			foreach (Tween t in running)
				t.killed = true;
			running.Clear();
			updater = null;
		}

		static bool IsOver(Tween t)
		{
			return !t.IsActive() || t.parent != null;
		}

		internal static float LerpFloat(float a, float b, float t)
		{
			return a + (b - a) * t;
		}

		static float AddFloat(float a, float b)
		{
			return a + b;
		}

		internal static Vector3 LerpVector3(Vector3 a, Vector3 b, float t)
		{
			return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
		}

		internal static Vector3 AddVector3(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		static Color LerpColor(Color a, Color b, float t)
		{
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}

		static Color AddColor(Color a, Color b)
		{
			return new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a);
		}
	}

	// The hidden object that runs the tweens each frame; it survives scene loads and is made again when destroyed.
	public class DOTweenComponent : MonoBehaviour
	{
		void Update()
		{
			DOTween.Tick(Time.deltaTime);
		}

		void OnDestroy()
		{
			DOTween.UpdaterDestroyed(this);
		}
	}
}
