using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections;

/// <summary>
/// The loading screen. It survives the scene change, loads the scene after its delay, and stays
/// until the new page removes it.
/// </summary>
public class Loading : MonoBehaviour
{
	public static Loading current;

	public bool isLaunchLoading;
	/// <summary>
	/// Extra wait before the scene loads, added to the delay given to Create.
	/// </summary>
	public float nextDelay;
	const float RemoveTime = 0.3f;

	public event Action<Loading> OnRemoved;

	string m_sceneName;
	float m_delay;

	public static Loading Create (string sceneName, float delay)
	{
		// A newer loading screen replaces one still showing.
		if (current != null) {
			Destroy (current.gameObject);
		}
		GameObject go = new GameObject ("Loading");
		DontDestroyOnLoad (go);
		Loading loading = go.AddComponent<Loading> ();
		loading.m_sceneName = sceneName;
		loading.m_delay = delay;
		current = loading;
		return loading;
	}

	// nextDelay is read here, so a caller may set it right after Create.
	IEnumerator Start ()
	{
		yield return new WaitForSeconds (m_delay + nextDelay);
		SceneManager.LoadScene (m_sceneName);
	}

	public void Remove ()
	{
		StartCoroutine (DoRemove ());
	}

	IEnumerator DoRemove ()
	{
		yield return new WaitForSeconds (RemoveTime);
		if (current == this) {
			current = null;
		}
		OnRemoved (this);
		Destroy (gameObject);
	}
}
