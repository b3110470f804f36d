using UnityEngine;

/// <summary>
/// A prefab laid over the whole UI that takes every touch while it is shown.
/// </summary>
public class BlockLayer : MonoBehaviour
{
	static GameObject m_current;

	public static void Show (string prefabName)
	{
		// One layer at a time; showing again keeps it on top.
		if (m_current != null) {
			m_current.transform.SetAsLastSibling ();
			return;
		}
		Transform layer = Instantiate (Resources.Load<Transform> (prefabName), GameObject.FindWithTag ("Canvas").transform);
		layer.name = prefabName;
		layer.SetAsLastSibling ();
		m_current = layer.gameObject;
	}

	public static void Remove (float delay = 0f)
	{
		if (m_current == null)
			return;
		Destroy (m_current);
		m_current = null;
	}
}
