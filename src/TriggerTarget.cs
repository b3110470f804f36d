/*
 * Forwards each 2D trigger entry on this object to OnTriggerEnter subscribers.
 */
using UnityEngine;
using System;

public class TriggerTarget : MonoBehaviour {
	public event Action<Collider2D> OnTriggerEnter;

	private void OnTriggerEnter2D(Collider2D col){
		if(OnTriggerEnter != null){
            OnTriggerEnter(col);
		}
	}
}
