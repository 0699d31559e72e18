// Stand-in for the Unity engine's Debug (the engine is not on this machine): messages go to the console
// and to the callback set by Application.RegisterLogCallback.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		/// <summary>
		/// Always true in this stub, whereas Unity gives false in a player that is not a
		/// development build.
		/// </summary>
		public static bool isDebugBuild { get { return true; } }

		public static void Log(object message) { Write(LogType.Log, message); }
		public static void Log(object message, Object context) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
		/// <summary>
		/// These three do nothing here, unlike Unity, which draws the line or ray in the editor's
		/// Scene view and pauses the editor on Break.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void Break() { }

		static void Write(LogType type, object message, string stack = null)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.WriteLine(type + ": " + text);
			if (Application._LogCallback != null) Application._LogCallback(text, stack ?? Environment.StackTrace, type);
		}
	}
}
