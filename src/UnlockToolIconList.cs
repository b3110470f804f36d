/*
 * While enabled, listens for the event_unlock_content message and calls Unlock(false) on each
 * direct child holding a ToolIconButton. Grandchildren are skipped.
 */
using UnityEngine;

public class UnlockToolIconList : MonoBehaviour {
	// Use this for initialization
	void Start () {
		
	}
	
	void OnEnable() {
		Messenger.AddListener ("event_unlock_content", OnUnlockContents);
	}
	void OnDisable() {
		Messenger.RemoveListener("event_unlock_content", OnUnlockContents);
	}
	void OnUnlockContents()
	{
		for (int i=0; i<transform.childCount; i++) {
			Transform child=transform.GetChild(i);
			ToolIconButton iconButton=child.GetComponent<ToolIconButton>();
			if(iconButton!=null)
			{
				iconButton.Unlock(false);
			}
			
		}
	}
}
