// Stand-in for the Unity engine's Application (the engine is not on this machine): scenes by name,
// the data folders, the platform and language, Quit, OpenURL and the log callback.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// Answers the engine's application queries from the host process. Level loads and Quit go
	/// through Engine. The data paths come from the working folder, the program folder,
	/// GAME_DATA_DIR or the home folder. Platform and language come from the operating system and
	/// its UI culture.
	/// </summary>
	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		internal static LogCallback _LogCallback;
		static bool? _IsEditor;

		internal static void Reset() { _LogCallback = null; _IsEditor = null; targetFrameRate = -1; }

		public static void LoadLevel(string name) { Engine.RequestLevel(name); }
		public static string loadedLevelName { get { return Engine.LoadedLevel; } }

		/// <summary>Sends OnApplicationQuit to every active behaviour, then ends the player's loop.</summary>
		public static void Quit()
		{
			if (Engine.QuitRequested) return;
			Engine.QuitRequested = true;
			foreach (GameObject go in Engine.SceneObjects())
				foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
					if (go.activeInHierarchy && mb._Enabled && mb._Awoken) Engine.Call(mb, "OnApplicationQuit");
		}
		/// <summary>
		/// This stub only logs the address, unlike Unity, which opens it.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
		public static void RegisterLogCallback(LogCallback handler) { _LogCallback = handler; }

		/// <summary>The project's Assets folder: the nearest "Assets" folder above the program or the working folder.</summary>
		public static string dataPath
		{
			get
			{
				foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
					for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
						if (Directory.Exists(Path.Combine(d.FullName, "Assets"))) return Path.Combine(d.FullName, "Assets");
				return Path.Combine(Directory.GetCurrentDirectory(), "Assets");
			}
		}
		public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }

		/// <summary>GAME_DATA_DIR, else a folder in the user's home.</summary>
		public static string persistentDataPath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(dir))
					dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-data");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}
		public static string temporaryCachePath { get { return Path.GetTempPath(); } }

		/// <summary>False for the player; the editor holders' runner sets it.</summary>
		public static bool isEditor { get { return _IsEditor ?? false; } set { _IsEditor = value; } }
		public static bool isPlaying { get { return true; } }

		public static RuntimePlatform platform
		{
			get
			{
				if (OperatingSystem.IsWindows()) return isEditor ? RuntimePlatform.WindowsEditor : RuntimePlatform.WindowsPlayer;
				if (OperatingSystem.IsMacOS()) return isEditor ? RuntimePlatform.OSXEditor : RuntimePlatform.OSXPlayer;
				return RuntimePlatform.LinuxPlayer;
			}
		}

		/// <summary>The language of the operating system's culture.</summary>
		public static SystemLanguage systemLanguage
		{
			get
			{
				switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
				{
					case "ru": return SystemLanguage.Russian;
					case "be": return SystemLanguage.Belarusian;
					case "uk": return SystemLanguage.Ukrainian;
					case "de": return SystemLanguage.German;
					case "fr": return SystemLanguage.French;
					case "es": return SystemLanguage.Spanish;
					case "en": return SystemLanguage.English;
					default: return SystemLanguage.Unknown;
				}
			}
		}

		/// <summary>
		/// This stub always reports a local network, unlike Unity, which reports the device's
		/// actual connection.
		/// </summary>
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		public static string unityVersion { get { return "4.6.0"; } }
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish,
		Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown = 42
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public enum LogType { Error, Assert, Warning, Log, Exception }
}
