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
		public static void LogWarning(object message) { Log("Warning: " + message); }
		public static void LogError(object message) { Log("Error: " + message); }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}

	public static class Application
	{
		public static void LoadLevel(string name) { Engine.s_pendingLevel = name; }
		public static void Quit() { Engine.QuitRequested = true; }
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
						else if (p[0] == "f")
							s_values[key] = float.Parse(v, System.Globalization.CultureInfo.InvariantCulture);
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
				string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string v = kv.Value is float ? ((float)kv.Value).ToString("R", System.Globalization.CultureInfo.InvariantCulture) : kv.Value.ToString();
				lines.Add(type + "\t" + Escape(kv.Key) + "\t" + Escape(v));
			}
			File.WriteAllLines(Path, lines, new UTF8Encoding(false));
		}

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? string.Empty); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { object v; return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0); }
		public static float GetFloat(string key, float defaultValue) { object v; return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
		public static string GetString(string key) { return GetString(key, string.Empty); }
		public static string GetString(string key, string defaultValue) { object v; return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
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

		public Ray ScreenPointToRay(Vector3 p)
		{
			float x = (p.x / Screen.width * 2 - 1) * Tan * Aspect, y = (p.y / Screen.height * 2 - 1) * Tan;
			return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1));
		}
	}

	public class AudioClip : Object
	{
		public float length;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		private bool m_playing;
		public bool isPlaying { get { return m_playing; } }
		public void Play() { m_playing = clip != null; }
		public void Stop() { m_playing = false; }
		public void Pause() { m_playing = false; }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volume) { }
	}

	public class Animator : Behaviour
	{
		private readonly Dictionary<string, int> m_integers = new Dictionary<string, int>();
		public void SetInteger(string name, int value) { m_integers[name] = value; }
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
		StopSameLayer = 0,
		StopAll = 4
	}

	public class AnimationState
	{
		public string name;
		public WrapMode wrapMode;
		public float speed = 1f;
		public float time;
		public bool enabled;
	}

	public class Animation : Behaviour
	{
		private readonly Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();
		public WrapMode wrapMode;

		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				if (!m_states.TryGetValue(name, out s))
				{
					s = new AnimationState();
					s.name = name;
					m_states[name] = s;
				}
				return s;
			}
		}

		public bool Play() { return true; }
		public bool Play(string name) { return Play(name, PlayMode.StopSameLayer); }

		public bool Play(string name, PlayMode mode)
		{
			foreach (AnimationState s in m_states.Values)
				s.enabled = false;
			this[name].enabled = true;
			this[name].time = 0;
			return true;
		}

		public void Stop() { foreach (AnimationState s in m_states.Values) s.enabled = false; }
	}

	public class LineRenderer : Component
	{
		public bool enabled = true;
		public Material material;
		public Color startColor, endColor;
		public float startWidth, endWidth;
		public Vector3[] positions = new Vector3[0];
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
		public void SetVertexCount(int count) { Array.Resize(ref positions, count); }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
	}

	public class TextMesh : Component
	{
		public string text = string.Empty;
		public Color color = Color.white;
	}

	public class TextAsset : Object
	{
		private readonly string m_text;
		public TextAsset(string text) : this(string.Empty, text) { }
		public TextAsset(string name, string text) { this.name = name; m_text = text; }
		public static TextAsset FromFile(string path) { return new TextAsset(System.IO.Path.GetFileNameWithoutExtension(path), File.ReadAllText(path)); }
		public string text { get { return m_text; } }
		public override string ToString() { return m_text; }
	}

	public enum FogMode
	{
		Linear = 1,
		Exponential = 2,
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
		public Color color = Color.white;
	}
}
