// Stand-in for UnityEngine.Object: the base of every engine object, with Instantiate, Destroy and Unity's
// "destroyed objects equal null" comparison.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextId = 1;
		readonly int instanceId = nextId++;
		internal bool destroyed;

		string nameField;

		public virtual string name { get { return nameField; } set { nameField = value; } }
		public HideFlags hideFlags { get; set; }

		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && destroyed); }

		public override int GetHashCode() { return instanceId; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b))
				return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static Object Instantiate(Object original) { return Cloner.Clone(original); }

		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj))
				return;
			if (t <= 0f)
				EngineLoop.DestroyAtFrameEnd(obj);
			else
				EngineLoop.DestroyLater(obj, t);
		}

		public static void DestroyImmediate(Object obj) { EngineLoop.DestroyNow(obj); }

		public static void DestroyObject(Object obj) { Destroy(obj); }

		/// <summary>
		/// Does nothing in this stub. In Unity, the target is kept alive when a new scene loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { }

		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in EngineLoop.SceneObjects())
			{
				if (!go.activeInHierarchy)
					continue;
				if (type.IsAssignableFrom(typeof(GameObject)))
					found.Add(go);
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c) && (!(c is Behaviour) || ((Behaviour)c).enabled))
						found.Add(c);
			}
			return found.ToArray();
		}

		internal virtual void OnDestroyObject() { destroyed = true; }
	}

	public enum HideFlags
	{
		HideAndDontSave = 13,
	}

	// Instantiate: a new hierarchy with the same components; the serialized fields are copied and the
	// references that point into the original hierarchy are pointed at their copies.
	static class Cloner
	{
		internal static Transform TransformOf(Object o)
		{
			if (o is GameObject)
				return ((GameObject)o).transform;
			if (o is Component)
				return ((Component)o).transform;
			return null;
		}

		internal static Object Clone(Object original)
		{
			if (ReferenceEquals(original, null))
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject root = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (root == null)
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				copy.name = original.name + "(Clone)";
				CopyFields(original, copy, new Dictionary<Object, Object>());
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			GameObject clone;
			using (EngineLoop.HoldAwake())
			{
				clone = CopyHierarchy(root, null, map);
				clone.name = root.name + "(Clone)";
				foreach (var pair in map)
					if (pair.Key is Component && !(pair.Key is Transform))
						CopyFields(pair.Key, pair.Value, map);
			}
			EngineLoop.AwakeHierarchy(clone);
			return original is GameObject ? clone : map[original];
		}

		static GameObject CopyHierarchy(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(source.name, false);
			go.activeSelfField = source.activeSelf;
			go.standIn = source.standIn;
			go.tag = source.tag;
			go.layer = source.layer;
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.CopyLocal(source.transform);
			if (parent != null)
				go.transform.SetParentRaw(parent);
			foreach (Component c in source.components)
			{
				if (c is Transform)
					continue;
				Component copy = go.AddComponentRaw(c.GetType());
				if (c is Behaviour)
					((Behaviour)copy).enabledField = ((Behaviour)c).enabled;
				map[c] = copy;
			}
			foreach (Transform child in source.transform.children.ToList())
				CopyHierarchy(child.gameObject, go.transform, map);
			return go;
		}

		internal static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly || f.IsLiteral)
						continue;
					if (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
						yield return f;
				}
			}
		}

		static void CopyFields(Object source, Object target, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in SerializedFields(source.GetType()))
				f.SetValue(target, Remap(f.GetValue(source), map));
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			if (value is Object)
			{
				Object copy;
				return map.TryGetValue((Object)value, out copy) ? copy : value;
			}
			if (value is Array)
			{
				var array = (Array)((Array)value).Clone();
				for (int i = 0; i < array.Length; i++)
					array.SetValue(Remap(array.GetValue(i), map), i);
				return array;
			}
			if (value is IList && value.GetType().IsGenericType)
			{
				var list = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in (IList)value)
					list.Add(Remap(item, map));
				return list;
			}
			return value;
		}
	}
}
