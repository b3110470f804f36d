/*
 * Bootstraps the app. It sets the frame rate and single touch, points UnlockManager's purchase
 * keys at the iOS IAP ids and loads the saved level. On Android it swaps in the Google Play or
 * Amazon ids, and after a short wait it restores the audio settings and starts loading the home
 * page.
 */
using UnityEngine;
using System.Collections;

public class LaunchPageManager : MonoBehaviour {

	[Header("ios iap id")]
	public string ios_full_version = string.Empty;
	public string ios_all_content = string.Empty;
	public string ios_all_level = string.Empty;
	public string ios_no_ads = string.Empty;
	[Header("google play iap id")]
	public string gp_full_version = string.Empty;
	public string gp_all_content = string.Empty;
	public string gp_all_level = string.Empty;
	public string gp_no_ads = string.Empty;
	[Header("amazon iap id")]
	public string amazon_full_version = string.Empty;
	public string amazon_all_content = string.Empty;
	public string amazon_all_level = string.Empty;
	public string amazon_no_ads = string.Empty;

	[Header("Other")]
	[Range(0.1f,1f)]
	public float bgVolume = 1f;

	IEnumerator Start () {
		Application.targetFrameRate = 60;
		Input.multiTouchEnabled = false;
		// Trim drops stray whitespace typed in the inspector. These ids then also serve as
		// UnlockManager's PlayerPrefs keys for the purchase flags.
		UnlockManager.full_version = ios_full_version.Trim();
		UnlockManager.all_content = ios_all_content.Trim();
		UnlockManager.all_level = ios_all_level.Trim();
		UnlockManager.no_ads = ios_no_ads.Trim();
		UnlockManager.instance.Init();
		if (Application.platform==RuntimePlatform.Android) {
			int store_type = AndroidHelper.getIapManagerAndroidObject().GetStatic<int>("platformCode");
			// Any platform code other than 32 gets the Amazon ids.
			if(store_type == 32)//google play
			{
				UnlockManager.full_version = gp_full_version.Trim();
				UnlockManager.all_content = gp_all_content.Trim();
				UnlockManager.all_level = gp_all_level.Trim();
				UnlockManager.no_ads = gp_no_ads.Trim();
			}
			else//amazon
			{
				UnlockManager.full_version = amazon_full_version.Trim();
				UnlockManager.all_content = amazon_all_content.Trim();
				UnlockManager.all_level = amazon_all_level.Trim();
				UnlockManager.no_ads = amazon_no_ads.Trim();
			}
		}
		yield return new WaitForSeconds (0.12f);
		// The stored int defaults to 1, so the volume is full unless a 0 was saved.
		AudioListener.volume = PlayerPrefs.GetInt ("audio",1);
		AudioManager.Instance.bgMusicVolume = bgVolume;
		Loading loading=Loading.Create ("HomePage",0);
		loading.isLaunchLoading=true;
		loading.nextDelay=2f;
	}
}
