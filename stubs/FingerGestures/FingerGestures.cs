// Stands in for the FingerGestures plug-in: the host reports the finger (bottom-left screen pixels) to the
// FingerGestures component, which sends OnFingerDown / OnFingerMove / OnFingerUp with the finger's event
// to every active and enabled script in the scene having such a method, as the plug-in's messages do.
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

public class FingerEvent
{
	private Vector2 m_position;

	public Vector2 Position
	{
		get { return m_position; }
		internal set { m_position = value; }
	}
}

public class FingerDownEvent : FingerEvent
{
}

public class FingerMotionEvent : FingerEvent
{
}

public class FingerUpEvent : FingerEvent
{
}

public class FingerGestures : MonoBehaviour
{
	public void FingerDown(Vector2 position)
	{
		FingerDownEvent e = new FingerDownEvent();
		e.Position = position;
		Send("OnFingerDown", e);
	}

	public void FingerMove(Vector2 position)
	{
		FingerMotionEvent e = new FingerMotionEvent();
		e.Position = position;
		Send("OnFingerMove", e);
	}

	public void FingerUp(Vector2 position)
	{
		FingerUpEvent e = new FingerUpEvent();
		e.Position = position;
		Send("OnFingerUp", e);
	}

	private void Send(string methodName, FingerEvent e)
	{
		// a destroyed or switched off FingerGestures reports nothing
		if (this == null || !enabled || !gameObject.activeInHierarchy)
			return;
		Object[] scripts = Object.FindObjectsOfType(typeof(MonoBehaviour));
		foreach (Object script in scripts)
		{
			MonoBehaviour behaviour = script as MonoBehaviour;
			if (behaviour == null || !behaviour.enabled || !behaviour.gameObject.activeInHierarchy)
				continue;
			MethodInfo method = FindMethod(behaviour.GetType(), methodName, e.GetType());
			if (method == null)
				continue;
			try
			{
				method.Invoke(behaviour, new object[] { e });
			}
			catch (TargetInvocationException ex)
			{
				ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
			}
		}
	}

	// The method taking this event, looked up through the base classes too (private ones included).
	private static MethodInfo FindMethod(System.Type type, string methodName, System.Type eventType)
	{
		for (; type != null && type != typeof(MonoBehaviour); type = type.BaseType)
		{
			foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (method.Name != methodName)
					continue;
				ParameterInfo[] parameters = method.GetParameters();
				if (parameters.Length == 1 && parameters[0].ParameterType.IsAssignableFrom(eventType))
					return method;
			}
		}
		return null;
	}
}
