// Stand-in for the Unity engine's player loop (not Unity itself): the host's machinery that runs the scripts' frames headless.
// Host API (the fixed contract with play/ and tests/):
//   RegisterScene(name, build), LoadScene(name), CurrentScene, Frame(), QuitRequested, MakePrefab(go), Reset(),
//   PointerMove(x, y), Tap(x, y), Key(key), Type(text)   (GUI pixels, origin top-left),
//   Drawn (what the last frame's OnGUI drew), Output (where Debug.Log, ExternalEval and scene changes print).
// Additions: FrameCount (frames run since Reset). Printed lines: "scene: NAME" on every LoadScene, "eval: SCRIPT" for
//   Application.ExternalEval, "Error: " before Debug.LogError.
//   Exceptions thrown by scripts' messages and coroutines are logged as in the engine ("Exception: TYPE: MESSAGE at ...")
//   and the frame goes on.
// Frame order: Start (behaviours not yet started), Update, coroutines (not those started this frame),
//   OnTriggerEnter checks, OnGUI (fresh GUI state for each behaviour), destroy queue, pending LoadLevel, one-frame input cleared.
// Tap also moves the pointer (Input.mousePosition). Reset also sets Screen back to 480 x 800.
// Host-made assets: new Texture2D(name, width, height), new Font(name), new TextAsset(name, text), TextAsset.FromFile(path);
//   a WWW can be awaited with Wait(milliseconds).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Drawn
	{
		public string Kind;		// "text" | "button" | "picture" | "field"
		public string Text;		// the text, the button's label, the picture's (texture's) name, the field's text
		public Rect Rect;		// in screen pixels (after GUI.matrix and scroll views), origin top-left
		internal bool m_glyphs;	// a text being put together from glyph draws
	}

	public static class Engine
	{
		internal static readonly List<GameObject> s_objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		internal static readonly List<Object> s_destroyQueue = new List<Object>();
		private static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
		private static readonly HashSet<long> s_touching = new HashSet<long>();
		private static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();
		private static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
		internal static string s_pendingLevel;

		public static string CurrentScene;
		public static bool QuitRequested;
		public static int FrameCount;
		public static List<Drawn> Drawn = new List<Drawn>();
		public static Action<string> Output = Console.WriteLine;

		public static void RegisterScene(string name, Action build) { s_scenes[name] = build; }

		public static void LoadScene(string name)
		{
			foreach (GameObject go in s_objects.ToArray())
				if (!go.m_prefab)
					go.DestroyNow();
			s_behaviours.RemoveAll(b => b.m_destroyed || b.m_gameObject == null);
			s_coroutines.Clear();
			s_destroyQueue.Clear();
			s_touching.Clear();
			s_pendingLevel = null;
			CurrentScene = name;
			Print("scene: " + name);
			Action build;
			if (s_scenes.TryGetValue(name, out build))
				build();
		}

		public static void MakePrefab(GameObject go)
		{
			go.m_prefab = true;
			foreach (Transform child in go.transform.m_children)
				MakePrefab(child.gameObject);
		}

		public static void Reset()
		{
			foreach (GameObject go in s_objects.ToArray())
				go.DestroyNow();
			s_objects.Clear();
			s_behaviours.Clear();
			s_coroutines.Clear();
			s_destroyQueue.Clear();
			s_scenes.Clear();
			s_touching.Clear();
			s_pendingLevel = null;
			CurrentScene = null;
			QuitRequested = false;
			FrameCount = 0;
			Time.time = 0;
			Physics.gravity = new Vector3(0, -9.81f, 0);
			Screen.width = 480;
			Screen.height = 800;
			Input.Clear(true);
			GUI.Clear();
			Drawn = new List<Drawn>();
			PlayerPrefs.Unload();
		}

		public static void PointerMove(float x, float y) { Input.PointerMove(x, y); }
		public static void Key(KeyCode key) { Input.s_keysDown.Add(key); }
		public static void Type(string text) { GUI.s_typed = text; }

		public static void Tap(float x, float y)
		{
			GUI.s_tap = new Vector2(x, y);
			Input.PointerMove(x, y);
		}

		public static void Frame()
		{
			FrameCount++;
			Time.time += Time.deltaTime;
			foreach (MonoBehaviour b in Live())
				if (!b.m_started)
				{
					b.m_started = true;
					Send(b, "Start");
				}
			foreach (MonoBehaviour b in Live())
				if (b.m_started && b.enabled)
					Send(b, "Update");
			foreach (Coroutine co in s_coroutines.ToArray())
			{
				if (co.m_frame == FrameCount && !co.m_done)
					continue;
				bool running;
				try
				{
					running = !co.m_done && !co.m_owner.m_destroyed && co.Step();
				}
				catch (Exception e)
				{
					Fail(e);
					running = false;
				}
				if (!running)
					s_coroutines.Remove(co);
			}
			Physics.CheckTriggers(s_touching);
			GUI.Clear();
			Drawn = GUI.s_drawn;
			foreach (MonoBehaviour b in Live())
				if (b.m_started && b.enabled)
				{
					GUI.BeginBehaviour();
					Send(b, "OnGUI");
				}
			foreach (Object o in s_destroyQueue.ToArray())
				o.DestroyNow();
			s_destroyQueue.Clear();
			s_behaviours.RemoveAll(b => b.m_destroyed);
			if (s_pendingLevel != null)
				LoadScene(s_pendingLevel);
			Input.Clear(false);
			GUI.s_tap = null;
			GUI.s_typed = null;
		}

		// active, enabled behaviours in the scene, in creation order
		private static List<MonoBehaviour> Live()
		{
			return s_behaviours.FindAll(b => !b.m_destroyed && b.m_gameObject != null && !b.m_gameObject.m_prefab && b.m_gameObject.activeInHierarchy && b.enabled);
		}

		internal static void Print(string s)
		{
			if (Output != null)
				Output(s);
		}

		// calls a script's message method (private ones too), if it has one
		internal static void Send(Component target, string method, params object[] args)
		{
			Type type = target.GetType();
			string key = type.FullName + "." + method + "/" + args.Length;
			MethodInfo m;
			if (!s_methods.TryGetValue(key, out m))
			{
				for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (MethodInfo c in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (c.Name == method && c.GetParameters().Length == args.Length)
						{
							m = c;
							break;
						}
				s_methods[key] = m;
			}
			if (m == null)
				return;
			try
			{
				m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Fail(e.InnerException);
			}
		}

		// as the engine does, a script's exception is logged and the frame goes on
		internal static void Fail(Exception e)
		{
			Print("Exception: " + e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n')[0].Trim());
		}

		// a script or engine type by its class name
		internal static Type FindType(string name)
		{
			Type found;
			if (s_types.TryGetValue(name, out found))
				return found;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name) ?? a.GetType("UnityEngine." + name);
				if (t != null)
				{
					s_types[name] = t;
					return t;
				}
			}
			throw new ArgumentException("no component type " + name);
		}
	}
}
