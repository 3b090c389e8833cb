// Stand-in for the Unity engine's Input, Screen and Time (not Unity itself): the host feeds the input between frames.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		Escape = 27
	}

	public static class Input
	{
		internal static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();
		private static Vector3 s_mouse;

		public static Vector3 mousePosition { get { return s_mouse; } }
		public static bool GetKeyDown(KeyCode key) { return s_keysDown.Contains(key); }

		public static void ResetInputAxes()
		{
			s_keysDown.Clear();
		}

		internal static void PointerMove(float x, float y) { s_mouse = new Vector3(x, Screen.height - y, 0); }

		// one-frame input; all of it on reset
		internal static void Clear(bool all)
		{
			s_keysDown.Clear();
			if (all)
				s_mouse = Vector3.zero;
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
		public const int SystemSetting = -2;
	}

	public static class Time
	{
		public static float deltaTime { get { return 1f / 30f; } }
		public static float time { get; internal set; }
	}
}
