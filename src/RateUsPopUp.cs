using UnityEngine;

/// <summary>
/// Asks for a rating. Rating opens the store page and is remembered; either way the popup closes.
/// </summary>
public class RateUsPopUp : BasePopUp
{
	public void OnClickRate ()
	{
		Application.OpenURL (UnlockManager.downloadLink);
		UnlockManager.instance.SaveRateused ();
		Close ();
	}
}
