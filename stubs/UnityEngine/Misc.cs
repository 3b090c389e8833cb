// Stand-in for the rest of the Unity engine the scripts use (not Unity itself): Debug, Application, PlayerPrefs (kept in a file),
// Camera, and components that only hold their values (audio, animation, renderers, text, lights, fog).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Engine.Print(message == null ? "Null" : message.ToString()); }
		public static void LogError(object message) { Log("Error: " + message); }
		/// <summary>
		/// Draws nothing; Unity draws the ray in the Scene view.
		/// </summary>
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}

	public static class Application
	{
		public static void LoadLevel(string name) { Engine.s_pendingLevel = name; }
		public static void Quit() { Engine.QuitRequested = true; }
		/// <summary>
		/// Only prints the script; in Unity's web player it runs the script in the page that holds
		/// the player.
		/// </summary>
		public static void ExternalEval(string script) { Engine.Print("eval: " + script); }
	}

	// kept in the file named by ZOMBIE_PREFS (default zombiebowling.prefs), one "type key value" line each, written on every change
	public static class PlayerPrefs
	{
		private static Dictionary<string, object> s_values;

		private static string Path { get { return Environment.GetEnvironmentVariable("ZOMBIE_PREFS") ?? "zombiebowling.prefs"; } }

		internal static void Unload() { s_values = null; }

		private static Dictionary<string, object> Values
		{
			get
			{
				if (s_values != null)
					return s_values;
				s_values = new Dictionary<string, object>();
				if (File.Exists(Path))
					foreach (string line in File.ReadAllLines(Path, Encoding.UTF8))
					{
						string[] p = line.Split('\t');
						if (p.Length != 3)
							continue;
						string key = Unescape(p[1]), v = Unescape(p[2]);
						if (p[0] == "i")
							s_values[key] = int.Parse(v, System.Globalization.CultureInfo.InvariantCulture);
						else
							s_values[key] = v;
					}
				return s_values;
			}
		}

		private static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

		private static string Unescape(string s)
		{
			StringBuilder b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\\' && i + 1 < s.Length)
				{
					char c = s[++i];
					b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
				}
				else
					b.Append(s[i]);
			}
			return b.ToString();
		}

		private static void Set(string key, object value)
		{
			Values[key] = value;
			Save();
		}

		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, object> kv in Values)
			{
				lines.Add((kv.Value is int ? "i" : "s") + "\t" + Escape(kv.Key) + "\t" + Escape(kv.Value.ToString()));
			}
			File.WriteAllLines(Path, lines, new UTF8Encoding(false));
		}

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? string.Empty); }
		public static int GetInt(string key, int defaultValue) { object v; return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
		public static string GetString(string key, string defaultValue) { object v; return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
		public static void DeleteAll() { Values.Clear(); Save(); }
	}

	// a 60 degree perspective over the whole screen
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;

		public static Camera main
		{
			get
			{
				GameObject go = GameObject.FindGameObjectWithTag("MainCamera");
				return go != null ? go.GetComponent<Camera>() : null;
			}
		}

		private float Tan { get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }
		private float Aspect { get { return Screen.height > 0 ? Screen.width / (float)Screen.height : 1f; } }

		/// <summary>
		/// The ray starts at the camera's position, not on the near clip plane as in Unity.
		/// </summary>
		public Ray ScreenPointToRay(Vector3 p)
		{
			float x = (p.x / Screen.width * 2 - 1) * Tan * Aspect, y = (p.y / Screen.height * 2 - 1) * Tan;
			return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1));
		}
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		private bool m_playing;
		public bool isPlaying { get { return m_playing; } }
		/// <summary>
		/// isPlaying then stays true until Stop, whereas in Unity it turns false once a non-looping
		/// clip has finished.
		/// </summary>
		public void Play() { m_playing = clip != null; }
		public void Stop() { m_playing = false; }
		/// <summary>
		/// Plays nothing; Unity plays the clip once over whatever is already playing.
		/// </summary>
		public void PlayOneShot(AudioClip clip) { }
	}

	public class Animator : Behaviour
	{
		public void SetInteger(string name, int value) { }
	}

	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public enum PlayMode
	{
		StopAll = 4
	}

	public class AnimationState
	{
		public WrapMode wrapMode;
	}

	public class Animation : Behaviour
	{
		/// <summary>
		/// Every read gives a fresh state, so a wrapMode set on it is lost; Unity returns the
		/// clip's stored state, or null for an unknown name.
		/// </summary>
		public AnimationState this[string name] { get { return new AnimationState(); } }
		public bool Play(string name, PlayMode mode) { return true; }
	}

	public class LineRenderer : Component
	{
		public bool enabled = true;
		public Material material;
		public void SetColors(Color start, Color end) { }
		public void SetWidth(float start, float end) { }
		public void SetVertexCount(int count) { }
		public void SetPosition(int index, Vector3 position) { }
	}

	public class TextMesh : Component
	{
		public string text = string.Empty;
	}

	public class TextAsset : Object
	{
		private readonly string m_text;
		public TextAsset(string name, string text) { this.name = name; m_text = text; }
		public static TextAsset FromFile(string path) { return new TextAsset(System.IO.Path.GetFileNameWithoutExtension(path), File.ReadAllText(path)); }
		public string text { get { return m_text; } }
	}

	public enum FogMode
	{
		Linear = 1,
		ExponentialSquared = 3
	}

	public static class RenderSettings
	{
		public static bool fog;
		public static Color fogColor;
		public static float fogDensity;
		public static float fogStartDistance;
		public static float fogEndDistance;
		public static FogMode fogMode = FogMode.ExponentialSquared;
	}

	public class Light : Behaviour
	{
	}
}
