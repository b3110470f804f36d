using UnityEngine;

/// <summary>
/// A tool icon that can be locked. Its lock mark is the child named "Lock"; it is hidden once the
/// icon is unlocked (UnlockManager.GetSideIconUnlockStatus).
/// </summary>
public class ToolIconButton : MonoBehaviour
{
	public enum LockType
	{
		Video
	}

	public string id;
	public LockType lockType;
	public IapPopUp.IapShopType iapShopType;

	void Start ()
	{
		if (UnlockManager.instance.GetSideIconUnlockStatus (this))
			Unlock (false);
	}

	/// <summary>
	/// Hides the lock mark (every caller passes save false).
	/// </summary>
	public void Unlock (bool save)
	{
		transform.Find ("Lock").gameObject.SetActive (false);
	}
}
