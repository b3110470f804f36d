using UnityEngine;
using UnityEngine.Events;
using System;

/// <summary>
/// The targets of the SpriteDrag on the same object. onHover gets (dragged object, target object)
/// when the dragged sprite comes over one of them.
/// </summary>
public class SpriteDragHoverListener : MonoBehaviour
{
	[Serializable]
	public class SpriteDragHoverEvent : UnityEvent<GameObject, GameObject>
	{
	}

	public Collider2D[] specifiedTargets = new Collider2D[0];
	public SpriteDragHoverEvent onHover = new SpriteDragHoverEvent ();
}
