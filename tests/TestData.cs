/*
 * Resets private static state through reflection so tests can reload the config database and
 * localization, and collects the error texts logged while the database loads.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Game.Tests
{
	/// <summary>The shipped config database and localization, loaded afresh, with the errors logged meanwhile.</summary>
	public static class TestData
	{
		public static List<string> LoadDatabase()
		{
			typeof(DataBase).GetField("_Initialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
			var errors = new List<string>();
			// Registered before Init so errors logged during loading reach the returned list;
			// warnings and plain messages are dropped.
			Application.RegisterLogCallback((text, stack, type) =>
			{
				if (type == LogType.Error || type == LogType.Exception) errors.Add(text);
			});
			DataBase.Init();
			return errors;
		}

		public static void ForgetLocalization()
		{
			typeof(Localization).GetField("_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		}
	}
}
