/*
 * Keeps game progress and unlock state in PlayerPrefs behind a lazily created singleton. Purchases
 * are int flags stored under keys held in the static full_version, all_content, all_level and
 * no_ads fields, and launch code replaces these keys with store product ids. Video unlocks store
 * the DateTime.Now tick count as a string under an item id and stay valid for 24 hours. The
 * full-version flag passes every check, while the narrower flags unlock only matching content.
 */
using UnityEngine;
using System;
public class UnlockManager
{
	private static UnlockManager m_instance;

	public const string Level1 = "Level1";
	public const string Level2 = "Level2";
	public const string Level3 = "Level3";
	public const string Level4 = "Level4";
	public const string Level5 = "Level5";
	public const string Level6 = "Level6";

	public static string downloadLink = string.Empty;

	public static UnlockManager instance {
		get {
			if (m_instance == null) {
				m_instance = new UnlockManager ();
			}
			return m_instance;
		}
	}
	/// <summary>
	/// Static and shared. Init loads it from PlayerPrefs and SaveCurrentlv writes it back.
	/// </summary>
	public static int currentLv = 1;

	public void Init ()
	{
		currentLv = PlayerPrefs.GetInt ("CurrentLv", 1);
	}

	public void SaveCurrentlv ()
	{
		PlayerPrefs.SetInt ("CurrentLv", currentLv);
		PlayerPrefs.Save ();
	}

	public  int GetUnlockMapLevel ()
	{
		return PlayerPrefs.GetInt ("UnlockMapLevel", 1);
	}

	public void SetMapLevel (int value)
	{
		// The map level only rises: with 5 stored, SetMapLevel(3) leaves 5.
		if (GetUnlockMapLevel () < value) {
			PlayerPrefs.SetInt ("UnlockMapLevel", value);
			PlayerPrefs.Save ();
		}
	}

	public void ResetMapLevel ()
	{
		PlayerPrefs.SetInt ("UnlockMapLevel", 1);// reset map level
		PlayerPrefs.SetInt ("CurrentLv", 1);//current continue level
		PlayerPrefs.Save ();
		// Purchase flags, video timestamps, the rating flag and the completion count are left
		// untouched.
		currentLv = 1;//current continue level
	}

	// 解锁 full_version
	public static string full_version = "full_version";
	public bool GetUnlockFullVersion ()
	{
		if (PlayerPrefs.GetInt (full_version, 0) == 1)
			return true;
		else {
			// Owning all three narrower purchases together counts as the full version even without
			// its own flag.
			if (PlayerPrefs.GetInt (all_content, 0) == 1 && PlayerPrefs.GetInt (all_level, 0) == 1 && PluginManager.Instance.IsAdRemovedByIAP)
				return true;
		}
		return false;
	}

	public void SaveUnlockFullVersion ()
	{
		PlayerPrefs.SetInt (full_version, 1);
		PlayerPrefs.Save ();
		// Raising the level to 6 opens every map level.
		SetMapLevel (6); //last scene = 6
	}

	//解锁 costume
	public static string all_content = "all_content";
	public bool GetUnlockAllContent ()
	{
		if (PlayerPrefs.GetInt (full_version, 0) == 1)
			return true;
		if (PlayerPrefs.GetInt (all_content, 0) == 1)
			return true;
		return false;
	}

	public void SaveUnlockAllContent ()
	{
		PlayerPrefs.SetInt (all_content, 1);
		PlayerPrefs.Save ();
	}

	// 解锁 map
	public static string all_level = "all_level";
	public bool GetUnlockAllLevel ()
	{
		if (PlayerPrefs.GetInt (full_version, 0) == 1)
			return true;
		if (PlayerPrefs.GetInt (all_level, 0) == 1)
			return true;
		return false;
	}

	public void SaveUnlockAllLevel ()
	{
		PlayerPrefs.SetInt (all_level, 1);
		PlayerPrefs.Save ();
		SetMapLevel (6);
	}

	public static string no_ads = "no_ads";

	public bool GetMapSceneUnlockStatus (string id)
	{
		if (GetUnlockFullVersion ())
			return true;
		if (GetUnlockAllLevel ())
			return true;
		// Without a bulk unlock, a scene needs its own int flag, as set by SaveMapSceneUnlocked.
		return PlayerPrefs.GetInt (id, 0) > 0;
	}

	public void SaveMapSceneUnlocked (string id)
	{
		PlayerPrefs.SetInt (id, 1);
		PlayerPrefs.Save ();
	}

	public bool GetSideIconUnlockStatus (ToolIconButton icon)
	{
		if (PlayerPrefs.GetInt (full_version, 0) == 1)
			return true;
		// Content-type purchases unlock only icons of the matching shop type.
		if (icon.iapShopType == IapPopUp.IapShopType.Full_Decora && PlayerPrefs.GetInt (all_content, 0) == 1)
			return true;
		if (icon.iapShopType == IapPopUp.IapShopType.Full_Level && PlayerPrefs.GetInt (all_level, 0) == 1)
			return true;
		if ((icon.lockType == ToolIconButton.LockType.Video) && (!string.IsNullOrEmpty (icon.id)) && (PlayerPrefs.HasKey (icon.id))) { //video
			long time = long.Parse (PlayerPrefs.GetString (icon.id));
			// Ticks count 100-nanosecond units, so multiplying by 1e-7 gives seconds. A timestamp
			// saved 10 hours ago gives 36000 seconds, which is 10 hours, under 24, so it unlocks.
			float sec = (DateTime.Now.Ticks - time) * 1.0e-7f;

			var resourceHourDif = sec / 3600;
			if (resourceHourDif < 24) {
				return true;
			}
		}
		return false;
	}

	public bool GetSpriteUnlockStatus (SpriteTouchLock icon)
	{
		if (PlayerPrefs.GetInt (full_version, 0) == 1)
			return true;
		if (icon.iapShopType == IapPopUp.IapShopType.Full_Decora && PlayerPrefs.GetInt (all_content, 0) == 1)
			return true;
		if (icon.iapShopType == IapPopUp.IapShopType.Full_Level && PlayerPrefs.GetInt (all_level, 0) == 1)
			return true;
		if ((icon.lockType == SpriteTouchLock.LockType.Video) && (!string.IsNullOrEmpty (icon.id)) && (PlayerPrefs.HasKey (icon.id))) { //video
			long time = long.Parse (PlayerPrefs.GetString (icon.id));
			float sec = (DateTime.Now.Ticks - time) * 1.0e-7f;

			var resourceHourDif = sec / 3600;
			if (resourceHourDif < 24) {
				return true;
			}
		}
		return false;
	}

	public void SaveSideIconUnlock (ToolIconButton icon)
	{
		if (!string.IsNullOrEmpty (icon.id)) {
			PlayerPrefs.SetString (icon.id, DateTime.Now.Ticks.ToString ());
			PlayerPrefs.Save ();
		}
	}

	public void SaveSpriteIconUnlock (SpriteTouchLock icon)
	{
		if (!string.IsNullOrEmpty (icon.id)) {
			PlayerPrefs.SetString (icon.id, DateTime.Now.Ticks.ToString ());
			PlayerPrefs.Save ();
		}
	}

	public bool GetIDUnlockStatus(string id)
	{
		// Expects the key to hold a tick string as written by SaveById, because long.Parse throws
		// on anything else.
		if(PlayerPrefs.HasKey(id))// video
		{
			long time = long.Parse(PlayerPrefs.GetString(id));
			float sec = (DateTime.Now.Ticks-time)*1.0e-7f;
			
			var resourceHourDif = sec/3600;
			if(resourceHourDif<24)
			{
				return true;
			}
		}
		return  false;
	}
	
	public void SaveById(string id)
	{
		if(!string.IsNullOrEmpty(id))
		{
			PlayerPrefs.SetString(id, DateTime.Now.Ticks.ToString());
			PlayerPrefs.Save();
		}
	}
	
	public bool GetToolUnlockStatus(BaseTool icon)
	{
		if (PlayerPrefs.GetInt (full_version, 0) == 1)
			return true;
		// Tools unlock with the all-level purchase, not the all-content one.
		if (PlayerPrefs.GetInt (all_level, 0) == 1)
			return true;
		if ((icon.lockType == BaseTool.LockType.Video) && (!string.IsNullOrEmpty (icon.id)) && (PlayerPrefs.HasKey (icon.id))) { //video
			long time = long.Parse(PlayerPrefs.GetString(icon.id));
			float sec = (DateTime.Now.Ticks - time) * 1.0e-7f;

			var resourceHourDif = sec / 3600;
			if (resourceHourDif < 24) {
				return true;
			}
		}
		return false;
	}

	public void SaveToolUnlock (BaseTool icon)
	{
		if (!string.IsNullOrEmpty (icon.id)) {
			PlayerPrefs.SetString (icon.id, DateTime.Now.Ticks.ToString ());
			PlayerPrefs.Save ();
		}
	}

	public void SaveRateused(){
		PlayerPrefs.SetInt ("rate_us", 1);
		PlayerPrefs.Save ();
	}
	public bool GetRateused(){
		return PlayerPrefs.GetInt ("rate_us", 0)==1;
	}
	public void SaveLvCompleteCount(){
		// Adds one to the stored count, which starts at 0.
		PlayerPrefs.SetInt ("lv_complete_count", GetLvCompleteCount()+1);
		PlayerPrefs.Save ();
	}
	public void ResetLvCompleteCount(){
		PlayerPrefs.SetInt ("lv_complete_count", 0);
		PlayerPrefs.Save ();
	}
	public int GetLvCompleteCount(){
		return PlayerPrefs.GetInt ("lv_complete_count", 0);
	}
}
