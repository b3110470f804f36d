using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part of the start: loads Launch and runs the frame loop, driven by typed commands:
///   wait SECONDS    run frames for that long
///   tap PATH        a pointer click on the object at PATH (e.g. Canvas/BtnPlay)
///   key KEYCODE     one frame with that key down (e.g. Escape)
///   quit            end
/// With no input it runs the intro and ends. It also ends when the game quits.
/// Besides the game's own lines, it prints "[screen] open NAME \"TEXT\"" / "[screen] close NAME" when
/// a popup comes onto or leaves the canvas, as a screen would show it.
/// </summary>
class Program
{
	const float IntroSeconds = 16f;

	public static int Main (string[] args)
	{
		Scenes.Register ();
		Host.LoadScene ("Launch");

		bool anyInput = false;
		string line;
		while (!Host.quit && (line = Console.In.ReadLine ()) != null) {
			line = line.Trim ();
			if (line.Length == 0 || line.StartsWith ("#"))
				continue;
			anyInput = true;
			if (!Run (line))
				break;
		}
		if (!anyInput)
			Wait (IntroSeconds);
		return 0;
	}

	// Runs one command; false when the session should end.
	static bool Run (string line)
	{
		string[] parts = line.Split (new char[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
		string arg = parts.Length > 1 ? parts [1].Trim () : "";
		switch (parts [0]) {
		case "wait":
			float seconds;
			if (!float.TryParse (arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0) {
				Console.Error.WriteLine ("wait: expected seconds, got '" + arg + "'");
				return true;
			}
			Wait (seconds);
			return true;
		case "tap":
			GameObject go = Host.Find (arg);
			if (go == null) {
				Console.Error.WriteLine ("tap: no object at '" + arg + "'");
				return true;
			}
			Host.Click (go);
			WatchCanvas ();
			return true;
		case "key":
			KeyCode key;
			if (!Enum.TryParse (arg, true, out key)) {
				Console.Error.WriteLine ("key: unknown key code '" + arg + "'");
				return true;
			}
			Host.Key (key);
			WatchCanvas ();
			return true;
		case "quit":
			return false;
		default:
			Console.Error.WriteLine ("unknown command '" + parts [0] + "' (wait SECONDS, tap PATH, key KEYCODE, quit)");
			return true;
		}
	}

	// Frames until that many seconds passed, or the game quit.
	static void Wait (float seconds)
	{
		int frames = (int)Math.Ceiling (seconds * 60f - 1e-3);
		for (int i = 0; i < frames && !Host.quit; i++) {
			Host.Step ();
			WatchCanvas ();
		}
	}

	static GameObject canvas;
	static List<GameObject> shown = new List<GameObject> ();

	// Popups are the canvas's children that came after its scene was built.
	static void WatchCanvas ()
	{
		GameObject now = GameObject.FindWithTag ("Canvas");
		if (canvas == null || !ReferenceEquals (now, canvas)) {
			canvas = now;
			shown = Children ();
			return;
		}
		List<GameObject> children = Children ();
		foreach (GameObject child in shown) {
			if (!children.Contains (child))
				Console.Out.WriteLine ("[screen] close " + child.name);
		}
		foreach (GameObject child in children) {
			if (shown.Contains (child))
				continue;
			Text text = child.GetComponentInChildren<Text> ();
			Console.Out.WriteLine ("[screen] open " + child.name + (text != null ? " \"" + text.text + "\"" : ""));
		}
		shown = children;
	}

	static List<GameObject> Children ()
	{
		List<GameObject> list = new List<GameObject> ();
		if (canvas != null) {
			foreach (Transform child in canvas.transform)
				list.Add (child.gameObject);
		}
		return list;
	}
}
