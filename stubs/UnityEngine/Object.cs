// Stand-in for the Unity engine's object model (not Unity itself): Object, GameObject, Component, Behaviour, MonoBehaviour, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		private static int s_nextId;
		internal bool m_destroyed;
		internal readonly int m_id = ++s_nextId;
		private string m_name = string.Empty;

		public virtual string name { get { return m_name; } set { m_name = value; } }

		private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }
		public static bool operator ==(Object a, Object b) { bool an = IsNull(a), bn = IsNull(b); return an || bn ? an && bn : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return o == null ? IsNull(this) : o is Object && this == (Object)o; }
		public override int GetHashCode() { return m_id; }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		// take effect at the end of the frame
		public static void Destroy(Object obj) { if (!ReferenceEquals(obj, null)) Engine.s_destroyQueue.Add(obj); }
		public static void DestroyObject(Object obj) { Destroy(obj); }
		internal virtual void DestroyNow() { m_destroyed = true; }

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in FindObjectsOfType(type))
				return o;
			return null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.s_objects.ToArray())
			{
				if (!go || go.m_prefab || !go.activeInHierarchy)
					continue;
				if (type.IsInstanceOfType(go))
					found.Add(go);
				foreach (Component c in go.m_components)
					if (type.IsInstanceOfType(c) && c)
						found.Add(c);
			}
			return found.ToArray();
		}

		public static Object Instantiate(Object original) { return Clone(original, null); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Clone(original, t => { t.position = position; t.rotation = rotation; });
		}

		/// <summary>
		/// Only a GameObject or a Component can be cloned here, since anything else fails the cast;
		/// Unity's Instantiate also copies other objects such as materials.
		/// </summary>
		private static Object Clone(Object original, Action<Transform> place)
		{
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<Component> made = new List<Component>();
			GameObject copy = CloneTree(src, null, map, made);
			copy.name = src.name + "(Clone)";
			if (place != null)
				place(copy.transform);
			foreach (Component c in made)
				CopyFields(c, map[c], map);
			return map[original];
		}

		private static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component> made)
		{
			GameObject go = new GameObject(src.name);
			go.tag = src.tag;
			go.m_activeSelf = src.m_activeSelf;
			Transform t = go.transform, st = src.transform;
			t.m_parent = parent;
			if (parent != null)
				parent.m_children.Add(t);
			t.m_localPosition = st.m_localPosition;
			t.m_localRotation = st.m_localRotation;
			t.m_localScale = st.m_localScale;
			map[src] = go;
			map[st] = t;
			foreach (Component c in src.m_components)
			{
				if (c is Transform || !c)
					continue;
				Component n = go.Attach(c.GetType());
				map[c] = n;
				made.Add(c);
			}
			foreach (Transform child in st.m_children.ToArray())
				CloneTree(child.gameObject, t, map, made);
			return go;
		}

		// user scripts: public fields (as the engine serialises them); engine components: all their own state
		private static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
		{
			bool engineType = to.GetType().Assembly == typeof(Object).Assembly;
			for (Type type = to.GetType(); type != typeof(Component) && type != null; type = type.BaseType)
			{
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// For user scripts, private fields marked SerializeField are not copied,
					// although Unity serialises and so copies them.
					if (f.IsInitOnly || !(f.IsPublic || engineType) || typeof(Delegate).IsAssignableFrom(f.FieldType))
						continue;
					object v = f.GetValue(from);
					Object o = v as Object;
					if (!ReferenceEquals(o, null) && map.ContainsKey(o))
						v = map[o];
					else if (v is Array)
						v = ((Array)v).Clone();
					else if (v != null && f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
						v = Activator.CreateInstance(f.FieldType, v);
					f.SetValue(to, v);
				}
			}
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		internal bool m_prefab;
		private readonly Transform m_transform;

		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			Engine.s_objects.Add(this);
			m_transform = (Transform)Attach(typeof(Transform));
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeInHierarchy { get { return m_activeSelf && (m_transform.m_parent == null || m_transform.m_parent.gameObject.activeInHierarchy); } }
		public void SetActive(bool value) { m_activeSelf = value; }

		internal Component Attach(Type type)
		{
			Component.s_pendingOwner = this;
			Component c;
			try
			{
				c = (Component)Activator.CreateInstance(type, true);
			}
			finally
			{
				Component.s_pendingOwner = null;
			}
			c.m_gameObject = this;
			m_components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
				Engine.s_behaviours.Add(mb);
			return c;
		}

		public Component AddComponent(Type type) { return Attach(type); }
		public T AddComponent<T>() where T : Component { return (T)Attach(typeof(T)); }
		public Component AddComponent(string className) { return Attach(Engine.FindType(className)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
				if (type.IsInstanceOfType(c) && !c.m_destroyed)
					return c;
			return null;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component GetComponent(string type) { return GetComponent(Engine.FindType(type)); }

		public Component[] GetComponents(Type type)
		{
			List<Component> list = new List<Component>();
			foreach (Component c in m_components)
				if (type.IsInstanceOfType(c) && !c.m_destroyed)
					list.Add(c);
			return list.ToArray();
		}

		public T[] GetComponents<T>() where T : Component { return Array.ConvertAll(GetComponents(typeof(T)), c => (T)c); }

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		/// <summary>
		/// A tag that no object carries gives an empty array here (and null from
		/// FindGameObjectWithTag), whereas Unity throws for a tag that is not defined.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Engine.s_objects.FindAll(go => go.tag == tag && go && !go.m_prefab && go.activeInHierarchy).ToArray();
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}


		internal override void DestroyNow()
		{
			if (m_destroyed)
				return;
			m_destroyed = true;
			foreach (Transform child in m_transform.m_children.ToArray())
				child.gameObject.DestroyNow();
			foreach (Component c in m_components)
				c.m_destroyed = true;
			if (m_transform.m_parent != null)
				m_transform.m_parent.m_children.Remove(m_transform);
			Engine.s_objects.Remove(this);
		}
	}

	public class Component : Object
	{
		[ThreadStatic] internal static GameObject s_pendingOwner;
		internal GameObject m_gameObject;

		public Component()
		{
			m_gameObject = s_pendingOwner;
			s_pendingOwner = null;
		}

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject != null ? m_gameObject.transform : null; } }
		public override string name { get { return m_gameObject != null ? m_gameObject.name : base.name; } set { if (m_gameObject != null) m_gameObject.name = value; else base.name = value; } }
		public Collider collider { get { return m_gameObject.collider; } }
		public AudioSource audio { get { return m_gameObject.audio; } }
		public Camera camera { get { return m_gameObject.camera; } }
		public T GetComponent<T>() where T : Component { return m_gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() where T : Component { return m_gameObject.GetComponents<T>(); }

		internal override void DestroyNow()
		{
			m_destroyed = true;
			if (m_gameObject != null)
				m_gameObject.m_components.Remove(this);
		}
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// A plain field: setting it runs no OnEnable or OnDisable, unlike the Unity property.
		/// </summary>
		public bool enabled = true;
	}

	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal IEnumerator m_routine;
		internal MonoBehaviour m_owner;
		internal bool m_done;
		internal int m_frame = Engine.FrameCount;

		// one step; false when finished
		internal bool Step()
		{
			object current = m_routine.Current;
			// the host's frames run faster than real time: a yielded WWW is waited for, and its page comes in
			// WWW.FRAMES_TO_ANSWER frames after it was asked for (as over a network, so "sending"/"loading" shows)
			if (current is WWW && (Engine.FrameCount - ((WWW)current).m_frame < WWW.FRAMES_TO_ANSWER || !((WWW)current).Wait(20000)))
				return true;
			return Advance();
		}

		internal bool Advance()
		{
			if (m_routine.MoveNext())
				return true;
			m_done = true;
			return false;
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine co = new Coroutine();
			co.m_routine = routine;
			co.m_owner = this;
			if (co.Advance())
				Engine.s_coroutines.Add(co);
			return co;
		}

	}
}
