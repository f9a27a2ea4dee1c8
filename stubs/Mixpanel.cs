// Stand-in for the analytics service: sends nothing, prints one line per event.
using System.Collections.Generic;
using UnityEngine;

public static class Mixpanel
{
	public static string Token;
	public static string DistinctID;

	public static void SendEvent(string eventName, Dictionary<string, object> properties)
	{
		List<string> parts = new List<string>();
		if (properties != null) foreach (KeyValuePair<string, object> p in properties) parts.Add(p.Key + "=" + p.Value);
		Debug.Log("analytics: " + eventName + " " + string.Join(" ", parts));
	}
}
