using UnityEngine;

/// <summary>
/// The gift shown after a level while something is left to unlock. Closing it goes on to the map.
/// </summary>
public class PresentPopupController : BasePopUp
{
	/// <summary>
	/// When true, the level end goes straight to the map.
	/// </summary>
	public static bool AllPresentGot;

	protected override void OnClose ()
	{
		base.OnClose ();
		Loading.Create ("MapPage", 0.5f);
	}
}
