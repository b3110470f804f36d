using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base of the scene page managers. It has no Awake or Start of its own, because subclasses
/// declare theirs; they call StartPreLoad when they are ready.
/// </summary>
public class BasePageManager : MonoBehaviour
{
	/// <summary>
	/// Values handed from one page to the next, e.g. "UnlockedMap".
	/// </summary>
	public static Dictionary<string, object> sharedData = new Dictionary<string, object> ();

	[HideInInspector]
	public bool preLoaded;

	public void StartPreLoad ()
	{
		preLoaded = false;
		displayPreLoadTextures ();
	}

	/// <summary>
	/// Prepares the page's assets. Nothing here needs loading, so preloading completes at once.
	/// </summary>
	protected virtual void displayPreLoadTextures ()
	{
		PreLoadComplete ();
	}

	protected virtual void PreLoadComplete ()
	{
		preLoaded = true;
	}

	protected virtual void OnDestroy ()
	{
	}
}
