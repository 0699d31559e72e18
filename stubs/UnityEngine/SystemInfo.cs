// Stand-in for the Unity engine's SystemInfo (the engine is not on this machine): the device id is made once
// and kept in the file device-id under Application.persistentDataPath.
using System;
using System.IO;

namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			get
			{
				string file = Path.Combine(Application.persistentDataPath, "device-id");
				if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
				return File.ReadAllText(file).Trim();
			}
		}

		public static string deviceModel { get { return "console"; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
	}
}
