// Stand-in for the studio's ads plug-in: no ad network, so a request shows an interstitial that closes at once.
using UnityEngine;

public class AdsManager
{
	static AdsManager instance;

	public static AdsManager Instance
	{
		get {
			if (instance == null)
				instance = new AdsManager();
			return instance;
		}
	}

	public void ShowAds(AdType type)
	{
		Host.Print("[ads] show " + type);
		PluginManager.Instance.RaiseAdsShow(AdType.AdTypeInterstitial);
		PluginManager.Instance.RaiseAdsRemove(AdType.AdTypeInterstitial);
	}
}
