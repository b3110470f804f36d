using System;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Every test starts from an empty engine (no objects, scenes, prefabs, prefs or printed lines) and
// from the store keys and level that Launch rewrites.
public abstract class GameTest : IDisposable
{
	protected GameTest()
	{
		Host.Reset();
		UnlockManager.full_version = "full_version";
		UnlockManager.all_content = "all_content";
		UnlockManager.all_level = "all_level";
		UnlockManager.no_ads = "no_ads";
		UnlockManager.currentLv = 1;
	}

	public void Dispose()
	{
		Host.Reset();
	}

	protected static bool Printed(string line)
	{
		return Host.Lines.Contains(line);
	}

	protected static void NoErrors()
	{
		Assert.DoesNotContain(Host.Lines, l => l.StartsWith("[error]"));
	}

	protected static T Add<T>(string name, Transform parent = null) where T : Component
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.SetParent(parent, false);
		return go.AddComponent<T>();
	}
}
