// Stand-in for the CSharpMessenger plug-in (Messenger, Callback): string-named events with listeners.
using System;
using System.Collections.Generic;

public delegate void Callback();

public static class Messenger
{
	private static readonly Dictionary<string, Delegate> mEvents = new Dictionary<string, Delegate>();

	public static void AddListener(string eventType, Callback handler)
	{
		Delegate d;
		mEvents.TryGetValue(eventType, out d);
		mEvents[eventType] = Delegate.Combine(d, handler);
	}

	public static void RemoveListener(string eventType, Callback handler)
	{
		Delegate d;
		if (!mEvents.TryGetValue(eventType, out d))
			return;
		d = Delegate.Remove(d, handler);
		if (d == null)
			mEvents.Remove(eventType);
		else
			mEvents[eventType] = d;
	}

	public static void Broadcast(string eventType)
	{
		Delegate d;
		if (mEvents.TryGetValue(eventType, out d))
			((Callback)d)();
	}

	public static void Cleanup()
	{
		mEvents.Clear();
	}
}
