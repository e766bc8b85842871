// Stand-in for UnityEngine.GameObject: a named object with a Transform, an active flag and components.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfField = true;
		internal bool asset;
		// Made in place of a prefab's or scene's object: it holds whatever component the code asks it for.
		internal bool standIn;
		// how deep a part made up on it is wired: no deeper than the wiring that made the object
		internal int wiring = SceneLoader.WiringDepth;
		readonly Transform transformField;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, false) { }

		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type t in components)
				AddComponent(t);
		}

		internal GameObject(string name, bool asset)
		{
			this.name = name;
			this.asset = asset;
			tag = "Untagged";
			transformField = new Transform();
			transformField.gameObject = this;
			components.Add(transformField);
			EngineLoop.Register(this);
		}

		public Transform transform { get { return transformField; } }

		public GameObject gameObject { get { return this; } }

		public string tag { get; set; }

		public int layer { get; set; }

		public bool activeSelf { get { return activeSelfField; } }

		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || !activeSelfField)
					return false;
				Transform parent = transformField.parent;
				return parent == null || parent.gameObject.activeInHierarchy;
			}
		}

		internal bool IsAsset { get { return transformField.root.gameObject.asset; } }

		internal bool InScene { get { return !destroyed && !IsAsset; } }

		public void SetActive(bool value)
		{
			if (activeSelfField == value)
				return;
			EngineLoop.ChangeActivation(this, () => activeSelfField = value);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		/// <summary>
		/// Components named by a RequireComponent attribute on the type are not added with it, as
		/// Unity would add them.
		/// </summary>
		public Component AddComponent(Type componentType)
		{
			Component c = AddComponentRaw(componentType);
			EngineLoop.ComponentAdded(c);
			return c;
		}

		internal Component AddComponentRaw(Type componentType)
		{
			var c = (Component)Activator.CreateInstance(componentType, true);
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }

		// On a stand-in for a prefab's object, a component that the code asks for and the object lacks is
		// added, as the prefab would have held it.
		public T GetComponent<T>() { return (T)(object)(GetComponent(typeof(T)) ?? StandInPart(typeof(T))); }

		Component StandInPart(Type type)
		{
			if (!standIn || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Transform))
				return null;
			return SceneLoader.AddPart(this, type);
		}

		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

		public Component GetComponentInChildren(Type type)
		{
			return Hierarchy(false).SelectMany(g => g.components).FirstOrDefault(type.IsInstanceOfType);
		}

		public T GetComponentInChildren<T>() { return (T)(object)(GetComponentInChildren(typeof(T)) ?? StandInPart(typeof(T))); }

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			return Hierarchy(includeInactive).SelectMany(g => g.components).Where(type.IsInstanceOfType).ToArray();
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return Hierarchy(includeInactive).SelectMany(g => g.components).OfType<T>().ToArray();
		}

		/// <summary>
		/// Inactive parents are searched too, unlike Unity's GetComponentInParent(Type), which
		/// returns only components on active objects.
		/// </summary>
		public Component GetComponentInParent(Type type)
		{
			for (Transform t = transformField; t != null; t = t.parent)
			{
				Component c = t.gameObject.GetComponent(type);
				if (c != null)
					return c;
			}
			return null;
		}

		public T GetComponentInParent<T>() { return (T)(object)(GetComponentInParent(typeof(T)) ?? StandInPart(typeof(T))); }

		// This object and its children, depth first; inactive ones only when asked.
		internal IEnumerable<GameObject> Hierarchy(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy)
				yield break;
			yield return this;
			foreach (Transform child in transformField.children.ToList())
				foreach (GameObject g in child.gameObject.Hierarchy(includeInactive))
					yield return g;
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in components.ToList())
				received |= Messages.Send(c, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName, object parameter)
		{
			bool received = false;
			foreach (GameObject g in Hierarchy(false).ToList())
				foreach (Component c in g.components.ToList())
					received |= Messages.Send(c, methodName, parameter);
			if (!received)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		internal override void OnDestroyObject()
		{
			base.OnDestroyObject();
			foreach (Component c in components)
				c.destroyed = true;
		}
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1,
	}
}
