using UnityEngine;
using System;

/// <summary>
/// The lock over a level scene. It goes away only when the level has been unlocked (the
/// unlock-level event, then UnlockManager's check), and then calls removed.
/// </summary>
public class ScenLockedController : MonoBehaviour
{
	public string unlockId;
	public Action removed;

	void Awake ()
	{
		Messenger.AddListener (GameManager.EVENT_UNLOCK_LEVEL, OnUnlockLevel);
	}

	void OnDestroy ()
	{
		Messenger.RemoveListener (GameManager.EVENT_UNLOCK_LEVEL, OnUnlockLevel);
	}

	void OnUnlockLevel ()
	{
		if (!UnlockManager.instance.GetMapSceneUnlockStatus (unlockId))
			return;
		Messenger.RemoveListener (GameManager.EVENT_UNLOCK_LEVEL, OnUnlockLevel);
		Destroy (gameObject);
		removed ();
	}
}
