// Stand-in of the Unity engine API for running the game off-engine: input and time, both fed by the player.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Return = 13, Escape = 27,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, PageUp = 280, PageDown = 281,
		F1 = 282, F2, F3, F4, F5, F6,
		RightShift = 303, LeftShift = 304, Menu = 319,
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public TouchPhase phase { get; set; }
		public Vector2 position { get; set; }
	}

	// The player sets keys, buttons, axes and touches, and calls NextFrame after each frame so that
	// Down/Up report the change since the previous frame.
	public static class Input
	{
		static HashSet<KeyCode> keys = new HashSet<KeyCode>(), lastKeys = new HashSet<KeyCode>();
		static HashSet<string> buttons = new HashSet<string>(), lastButtons = new HashSet<string>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static Touch[] touches = new Touch[0];

		public static void SetKey(KeyCode key, bool down) { if (down) keys.Add(key); else keys.Remove(key); }
		public static void SetButton(string name, bool down) { if (down) buttons.Add(name); else buttons.Remove(name); }
		public static void SetAxis(string name, float value) { axes[name] = value; }
		public static void SetTouches(Touch[] list) { touches = list ?? new Touch[0]; }
		public static void NextFrame()
		{
			lastKeys = new HashSet<KeyCode>(keys);
			lastButtons = new HashSet<string>(buttons);
		}

		public static bool GetKey(KeyCode key) { return keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && !lastKeys.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !keys.Contains(key) && lastKeys.Contains(key); }
		public static bool GetButton(string name) { return buttons.Contains(name); }
		public static bool GetButtonDown(string name) { return buttons.Contains(name) && !lastButtons.Contains(name); }
		public static bool GetButtonUp(string name) { return !buttons.Contains(name) && lastButtons.Contains(name); }
		/// <summary>
		/// An axis that was never set reads 0 here, whereas Unity throws an ArgumentException for
		/// an axis missing from its input settings.
		/// </summary>
		public static float GetAxisRaw(string name) { return axes.TryGetValue(name, out float v) ? v : 0f; }
		/// <summary>
		/// The mouse is never pressed here and mousePosition is always zero, while Unity reports
		/// the real mouse.
		/// </summary>
		public static bool GetMouseButton(int button) { return false; }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }
		public static Vector3 mousePosition { get { return Vector3.zero; } }
		public static int touchCount { get { return touches.Length; } }
		public static Touch GetTouch(int index) { return touches[index]; }
	}

	// A frame clock: the player calls Advance once a frame (1/60 s).
	public static class Time
	{
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		/// <summary>
		/// realtimeSinceStartup moves only through Advance here, in step with time, while Unity's
		/// follows the wall clock.
		/// </summary>
		public static void Advance(float seconds) { time += seconds; realtimeSinceStartup += seconds; }
	}
}
