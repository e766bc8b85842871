// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: parts of a GameObject; a MonoBehaviour
// gets the engine's messages (Awake, OnEnable, Start, Update ...) from EngineLoop and runs coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform { get { return gameObject.transform; } }

		public override string name
		{
			get { return gameObject != null ? gameObject.name : base.name; }
			set { if (gameObject != null) gameObject.name = value; else base.name = value; }
		}

		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }

		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }

		public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
	}

	public class Behaviour : Component
	{
		internal bool enabledField = true;
		internal bool awoken;
		internal bool started;
		internal bool enabledCalled;

		public bool enabled
		{
			get { return enabledField; }
			set
			{
				if (enabledField == value)
					return;
				enabledField = value;
				EngineLoop.RefreshEnabled(this);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return EngineLoop.StartCoroutine(this, routine); }

		public void Invoke(string methodName, float time) { EngineLoop.Invoke(this, methodName, time); }
	}

	// Calls a component's method by name, as the engine does for its messages and SendMessage.
	static class Messages
	{
		static readonly Dictionary<string, MethodInfo> cache = new Dictionary<string, MethodInfo>();

		internal static MethodInfo Find(Type type, string name, int argCount)
		{
			string key = type.AssemblyQualifiedName + ":" + name + ":" + argCount;
			MethodInfo found;
			if (cache.TryGetValue(key, out found))
				return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount && !m.IsGenericMethod);
			cache[key] = found;
			return found;
		}

		// Calls the message if the component has it; a returned IEnumerator runs as a coroutine.
		internal static bool Call(Component c, string name)
		{
			MethodInfo m = Find(c.GetType(), name, 0);
			if (m == null)
				return false;
			Invoke(c, m, null);
			return true;
		}

		internal static bool Send(Component c, string name, object value)
		{
			MethodInfo m = Find(c.GetType(), name, 1);
			object[] args = new[] { value };
			if (m == null || (value != null && !m.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
			{
				m = Find(c.GetType(), name, 0);
				args = null;
			}
			if (m == null)
				return false;
			Invoke(c, m, args);
			return true;
		}

		static void Invoke(Component c, MethodInfo m, object[] args)
		{
			try
			{
				object result = m.Invoke(c, args);
				if (result is IEnumerator && c is MonoBehaviour)
					EngineLoop.StartCoroutine((MonoBehaviour)c, (IEnumerator)result);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}
	}
}
