/*
 * While enabled, listens for the configurable unlock event and calls Unlock(false) on each direct
 * child that carries a SpriteTouchLock. Deeper descendants are not visited.
 */
using UnityEngine;

public class UnlockSpriteLockList : MonoBehaviour {
	public string unlockEventName = "event_unlock_level";
	// Use this for initialization
	void Start () {
		
	}
	
	void OnEnable() {
		Messenger.AddListener (unlockEventName, OnUnlockEvent);
	}
	void OnDisable() {
		Messenger.RemoveListener(unlockEventName, OnUnlockEvent);
	}
	void OnUnlockEvent()
	{
		for (int i=0; i<transform.childCount; i++) {
			Transform child=transform.GetChild(i);
			SpriteTouchLock touchLock=child.GetComponent<SpriteTouchLock>();
			if(touchLock!=null)
			{
				touchLock.Unlock(false);
			}
			
		}
	}
}
