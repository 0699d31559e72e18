// Stand-in for the MobileAppTracking plug-in (the tracking service is not reachable here): records and
// logs what it is asked to measure.
using System.Collections.Generic;
using UnityEngine;

public static class MATBinding
{
	/// <summary>Every call, as "Method arguments", in order.</summary>
	public static readonly List<string> Calls = new List<string>();

	static void Record(string call)
	{
		Calls.Add(call);
		Debug.Log("MAT: " + call);
	}

	public static void Init(string advertiserId, string conversionKey) { Record("Init " + advertiserId); }
	public static void SetPackageName(string packageName) { Record("SetPackageName " + packageName); }
	public static void MeasureSession() { Record("MeasureSession"); }
	public static void SetUserId(string userId) { Record("SetUserId " + userId); }
	public static void MeasureActionWithRefId(string eventName, string refId) { Record("MeasureActionWithRefId " + eventName + " " + refId); }
}
