using UnityEngine;

/// <summary>
/// The canvas a ScribbleCleanTool paints on. It keeps how much of it is painted, 0 to 1; the area
/// is its Collider2D.
/// </summary>
public class RenderTexturePainter : MonoBehaviour
{
	float m_coverage;

	internal float coverage {
		get { return m_coverage; }
	}

	internal bool Covers (Vector3 worldPos)
	{
		return GetComponent<Collider2D> ().OverlapPoint (worldPos);
	}

	internal void Paint (float amount)
	{
		m_coverage = Mathf.Clamp01 (m_coverage + amount);
	}

	public void ClearCanvas ()
	{
		m_coverage = 0f;
	}
}
