// Stand-in for the Flurry analytics plug-in (the analytics service is not reachable here): records and logs
// the sessions it is asked to start and the events it is given.
using System.Collections.Generic;
using UnityEngine;

public static class FlurryAndroid
{
	/// <summary>The API keys of the sessions started, in order.</summary>
	public static readonly List<string> Sessions = new List<string>();
	/// <summary>The events logged, in order.</summary>
	public static readonly List<string> Events = new List<string>();

	public static void onStartSession(string apiKey, bool initializeInAppPurchases, bool useTestAds)
	{
		Sessions.Add(apiKey);
		Debug.Log("Flurry: session started");
	}

	public static void logEvent(string eventName, Dictionary<string, string> parameters)
	{
		Events.Add(eventName);
		Debug.Log("Flurry: " + eventName);
	}
}
