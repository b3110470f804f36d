using UnityEngine;

/// <summary>
/// A lock on a sprite. Its lock mark is the child named "Lock"; it is hidden once the sprite is
/// unlocked (UnlockManager.GetSpriteUnlockStatus).
/// </summary>
public class SpriteTouchLock : MonoBehaviour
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
		if (UnlockManager.instance.GetSpriteUnlockStatus (this))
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
