using UnityEngine;

/// <summary>
/// A tool with a lock id (UnlockManager.GetToolUnlockStatus / SaveToolUnlock).
/// </summary>
public class BaseTool : MonoBehaviour
{
	public enum LockType
	{
		Video
	}

	public string id;
	public LockType lockType;
}
