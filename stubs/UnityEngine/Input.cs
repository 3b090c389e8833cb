// Stand-in for the Unity engine's Input, Screen and Time (not Unity itself): the host feeds the input between frames.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		Menu = 319,
		Mouse0 = 323
	}

	public static class Input
	{
		internal static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();
		private static bool s_button, s_buttonDown, s_buttonUp;
		private static Vector3 s_mouse;

		public static Vector3 mousePosition { get { return s_mouse; } }
		public static bool GetKeyDown(KeyCode key) { return s_keysDown.Contains(key); }
		public static bool GetMouseButton(int button) { return button == 0 && s_button; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_buttonDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && s_buttonUp; }
		public static int touchCount { get { return s_button ? 1 : 0; } }

		public static void ResetInputAxes()
		{
			s_keysDown.Clear();
			s_buttonDown = s_buttonUp = false;
		}

		internal static void PointerDown(float x, float y) { PointerMove(x, y); s_button = s_buttonDown = true; }
		internal static void PointerUp(float x, float y) { PointerMove(x, y); s_button = false; s_buttonUp = true; }
		internal static void PointerMove(float x, float y) { s_mouse = new Vector3(x, Screen.height - y, 0); }

		// one-frame input; all of it on reset
		internal static void Clear(bool all)
		{
			s_keysDown.Clear();
			s_buttonDown = s_buttonUp = false;
			if (all)
			{
				s_button = false;
				s_mouse = Vector3.zero;
			}
		}
	}

	public static class Screen
	{
		public static int width = 480;
		public static int height = 800;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Time
	{
		public static float deltaTime { get { return 1f / 30f; } }
		public static float time { get; internal set; }
	}
}
