/*
 * Listeners are kept per event name as plain delegates in one static table, and only parameterless
 * handlers can be added. Each DispatchEvent overload walks a copy of that name's list and calls
 * just the delegates that cast to its own Action type; others are skipped.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// String-keyed event bus. A dispatch reaches the listeners whose parameters fit its arguments
/// and skips the others.
/// </summary>
public static class Messenger
{
	static Dictionary<string, List<Delegate>> m_eventTable = new Dictionary<string, List<Delegate>> ();

	public static void AddListener (string eventType, Action handler)
	{
		Add (eventType, handler);
	}

	public static void RemoveListener (string eventType, Action handler)
	{
		Remove (eventType, handler);
	}

	public static void DispatchEvent (string eventType)
	{
		foreach (Delegate d in Listeners (eventType)) {
			Action a = d as Action;
			if (a != null)
				a ();
		}
	}

	public static void DispatchEvent<T> (string eventType, T arg1)
	{
		foreach (Delegate d in Listeners (eventType)) {
			// T must match the listener's parameter type, so a parameterless listener never runs
			// here.
			Action<T> a = d as Action<T>;
			if (a != null)
				a (arg1);
		}
	}

	public static void DispatchEvent<T, U> (string eventType, T arg1, U arg2)
	{
		foreach (Delegate d in Listeners (eventType)) {
			Action<T, U> a = d as Action<T, U>;
			if (a != null)
				a (arg1, arg2);
		}
	}

	static void Add (string eventType, Delegate handler)
	{
		List<Delegate> list;
		if (!m_eventTable.TryGetValue (eventType, out list)) {
			list = new List<Delegate> ();
			m_eventTable.Add (eventType, list);
		}
		// A handler added twice is stored twice and runs twice per dispatch.
		list.Add (handler);
	}

	static void Remove (string eventType, Delegate handler)
	{
		List<Delegate> list;
		if (!m_eventTable.TryGetValue (eventType, out list))
			return;
		// Removes one occurrence only; an unknown handler leaves the list as it is.
		list.Remove (handler);
		if (list.Count == 0)
			m_eventTable.Remove (eventType);
	}

	// A copy, so listeners may add or remove listeners while the event is dispatched.
	static Delegate[] Listeners (string eventType)
	{
		List<Delegate> list;
		if (!m_eventTable.TryGetValue (eventType, out list))
			return new Delegate[0];
		return list.ToArray ();
	}
}
