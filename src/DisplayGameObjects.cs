using UnityEngine;

/// <summary>
/// Helpers for the items of a choice bar.
/// </summary>
public static class DisplayGameObjects
{
	/// <summary>
	/// Index of go among its siblings (0 for a root object).
	/// </summary>
	public static int GetIndexInParent (GameObject go)
	{
		return go.transform.GetSiblingIndex ();
	}
}
