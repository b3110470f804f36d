// Stand-in for the studio's native plug-in bridge (ads, in-app purchase, quit): nothing is paid here.
using System;
using UnityEngine;

public class PluginManager
{
	static PluginManager instance;

	public static PluginManager Instance
	{
		get {
			if (instance == null)
				instance = new PluginManager();
			return instance;
		}
	}

	public event Action<AdType> OnAdsShowHandler;
	public event Action<AdType> OnAdsRemoveHandler;

	// No store stands behind this: nothing here makes the ad-removal purchase.
	bool adRemoved;

	public bool IsAdRemovedByIAP
	{
		get { return adRemoved; }
	}

	public void QuitGame()
	{
		Application.Quit();
	}

	// An ad has come on screen.
	public void RaiseAdsShow(AdType type)
	{
		Action<AdType> handler = OnAdsShowHandler;
		if (handler != null)
			handler(type);
	}

	// An ad has gone away.
	public void RaiseAdsRemove(AdType type)
	{
		Action<AdType> handler = OnAdsRemoveHandler;
		if (handler != null)
			handler(type);
	}
}
