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

		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

		public Component GetComponent(string type) { return gameObject.GetComponent(type); }

		public Component[] GetComponents(Type type) { return gameObject.GetComponents(type); }

		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }

		public Component GetComponentInChildren(Type type) { return gameObject.GetComponentInChildren(type); }

		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }

		public Component[] GetComponentsInChildren(Type type) { return gameObject.GetComponentsInChildren(type); }

		public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return gameObject.GetComponentsInChildren(type, includeInactive); }

		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }

		public Component GetComponentInParent(Type type) { return gameObject.GetComponentInParent(type); }

		public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }

		public bool CompareTag(string tag) { return gameObject.CompareTag(tag); }

		public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }

		public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }

		public void SendMessage(string methodName, object value, SendMessageOptions options) { gameObject.SendMessage(methodName, value, options); }

		public void BroadcastMessage(string methodName) { gameObject.BroadcastMessage(methodName); }

		public void BroadcastMessage(string methodName, object parameter) { gameObject.BroadcastMessage(methodName, parameter); }

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { gameObject.BroadcastMessage(methodName, parameter, options); }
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

		public bool isActiveAndEnabled { get { return enabledField && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public bool useGUILayout { get; set; }

		public Coroutine StartCoroutine(IEnumerator routine) { return EngineLoop.StartCoroutine(this, routine); }

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Messages.Find(GetType(), methodName, value == null ? 0 : 1);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			var routine = (IEnumerator)m.Invoke(this, value == null ? null : new[] { value });
			return EngineLoop.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(string methodName) { EngineLoop.StopCoroutines(this, c => c.methodName == methodName); }

		public void StopCoroutine(IEnumerator routine) { EngineLoop.StopCoroutines(this, c => c.Runs(routine)); }

		public void StopCoroutine(Coroutine routine) { EngineLoop.StopCoroutines(this, c => c == routine); }

		public void StopAllCoroutines() { EngineLoop.StopCoroutines(this, c => true); }

		public void Invoke(string methodName, float time) { EngineLoop.Invoke(this, methodName, time, -1f); }

		public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineLoop.Invoke(this, methodName, time, repeatRate); }

		public void CancelInvoke() { EngineLoop.CancelInvoke(this, null); }

		public void CancelInvoke(string methodName) { EngineLoop.CancelInvoke(this, methodName); }

		public bool IsInvoking(string methodName) { return EngineLoop.IsInvoking(this, methodName); }

		public static void print(object message) { Debug.Log(message); }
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
