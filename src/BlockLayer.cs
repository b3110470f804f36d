using UnityEngine;
using System.Collections;

/// <summary>
/// A prefab laid over the whole UI that takes every touch while it is shown.
/// </summary>
public class BlockLayer : MonoBehaviour
{
	static BlockLayer m_current;

	public static void Show (string prefabName)
	{
		// One layer at a time; showing again keeps it on top.
		if (m_current != null) {
			m_current.transform.SetAsLastSibling ();
			return;
		}
		Transform prefab = Resources.Load<Transform> (prefabName);
		if (prefab == null) {
			Debug.LogError ("BlockLayer: no prefab " + prefabName);
			return;
		}
		GameObject canvas = GameObject.FindWithTag ("Canvas");
		Transform layer = canvas != null ? Instantiate (prefab, canvas.transform) : Instantiate (prefab);
		layer.name = prefabName;
		layer.SetAsLastSibling ();
		m_current = layer.GetComponent<BlockLayer> ();
		if (m_current == null) {
			m_current = layer.gameObject.AddComponent<BlockLayer> ();
		}
	}

	public static void Remove (float delay = 0f)
	{
		if (m_current == null)
			return;
		BlockLayer layer = m_current;
		m_current = null;
		if (delay > 0f) {
			layer.StartCoroutine (layer.DestroyAfter (delay));
		} else {
			Destroy (layer.gameObject);
		}
	}

	IEnumerator DestroyAfter (float delay)
	{
		yield return new WaitForSeconds (delay);
		Destroy (gameObject);
	}
}
