// Stand-in for the Unity engine's Input (the engine is not on this machine): the keys and touches that the
// typed lines give for one frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<KeyCode> _Down = new HashSet<KeyCode>();
		static readonly List<Touch> _Touches = new List<Touch>();

		internal static void Reset() { _Down.Clear(); _Touches.Clear(); }
		internal static void EndFrame() { Reset(); }

		/// <summary>The key counts as pressed during the next frame.</summary>
		public static void PressKey(KeyCode key) { _Down.Add(key); }
		/// <summary>A touch at that screen point during the next frame.</summary>
		public static void AddTouch(Vector2 position) { _Touches.Add(new Touch { position = position, phase = TouchPhase.Began, fingerId = _Touches.Count }); }

		public static bool GetKeyDown(KeyCode key) { return _Down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return false; }
		public static bool GetKey(KeyCode key) { return _Down.Contains(key); }
		public static bool anyKeyDown { get { return _Down.Count > 0; } }
		public static bool anyKey { get { return _Down.Count > 0; } }
		public static float GetAxis(string axisName) { return 0f; }
		public static int touchCount { get { return _Touches.Count; } }
		public static Touch GetTouch(int index) { return _Touches[index]; }
		public static bool GetMouseButton(int button) { return false; }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }
		public static Vector3 mousePosition { get { return Vector3.zero; } }
	}

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
		public int tapCount;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, BackQuote = 96,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		Menu = 319, Mouse0 = 323, Mouse1, Mouse2
	}
}
