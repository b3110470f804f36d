// Stand-in for the studio's Android bridge: the Java side of the in-app purchase manager.
using UnityEngine;

public static class AndroidHelper
{
	public static AndroidJavaObject getIapManagerAndroidObject()
	{
		return new AndroidJavaObject("com.iap.IapManager");
	}
}
