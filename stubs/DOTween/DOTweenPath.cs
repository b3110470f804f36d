// Stand-in for DOTween Pro's DOTweenPath component: moves its object along its waypoints (straight segments).
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public class DOTweenPath : MonoBehaviour
	{
		// Waypoints after the start point (the object's position when the component woke up).
		public List<Vector3> wps = new List<Vector3>();

		bool hasOrigin;
		Vector3 origin;

		void Awake()
		{
			RecordOrigin();
		}

		// Plays the path again from its start point (fromHere: from where the object is, the path shifted with it),
		// in world space, over 1 s with OutQuad (the component's defaults).
		public void DORestart(bool fromHere = false)
		{
			RecordOrigin();
			DOTween.Kill(this);
			Vector3 position = transform.position;
			Vector3 shift = fromHere ? new Vector3(position.x - origin.x, position.y - origin.y, position.z - origin.z) : new Vector3(0f, 0f, 0f);
			List<Vector3> points = new List<Vector3>();
			points.Add(DOTween.AddVector3(origin, shift));
			foreach (Vector3 p in wps)
				points.Add(DOTween.AddVector3(p, shift));
			DOTween.To(() => 0f, d => transform.position = PointAt(points, d), 1f, 1f).SetTarget(this).SetEase(Ease.OutQuad);
		}

		void RecordOrigin()
		{
			if (!hasOrigin) {
				origin = transform.position;
				hasOrigin = true;
			}
		}

		// The point at fraction `d` of the path's length.
		static Vector3 PointAt(List<Vector3> points, float d)
		{
			float total = 0f;
			for (int i = 1; i < points.Count; i++)
				total += Distance(points[i - 1], points[i]);
			if (total <= 0f || d <= 0f)
				return points[0];
			float left = d * total;
			for (int i = 1; i < points.Count; i++) {
				float len = Distance(points[i - 1], points[i]);
				if (left <= len || i == points.Count - 1)
					return DOTween.LerpVector3(points[i - 1], points[i], len > 0f ? left / len : 1f);
				left -= len;
			}
			return points[points.Count - 1];
		}

		static float Distance(Vector3 a, Vector3 b)
		{
			float x = a.x - b.x, y = a.y - b.y, z = a.z - b.z;
			return (float)System.Math.Sqrt(x * x + y * y + z * z);
		}
	}
}
