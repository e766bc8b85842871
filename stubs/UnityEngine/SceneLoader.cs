// Stand-in for scene and prefab loading. Scenes and prefabs are not written: a scene or prefab named
// "BuildingUIScene" or "Prefab/GiftBagItem" gives a new object holding the game's MonoBehaviour of that
// name (case ignored, a trailing "Scene" dropped, "UI" added where needed). Its null serialized fields of a
// GameObject or Component type get a fresh child object holding one, to a bounded depth: what the
// prefab's references would have held.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class SceneLoader
	{
		const int WiringDepth = 3;

		// Loads a scene now: its root object, awake. Returns null when no script is named after it.
		public static GameObject Load(string sceneName)
		{
			Type type = FindBehaviour(sceneName);
			if (type == null)
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: no script is named after it");
				return null;
			}
			return Create(type, sceneName, false);
		}

		// A wired object holding a new component of the type, awake unless it is an asset (a prefab); the
		// component's own fields that leaveEmpty picks are not wired.
		public static GameObject Create(Type type, string name, bool asset, Func<FieldInfo, bool> leaveEmpty = null)
		{
			GameObject go;
			using (EngineLoop.HoldAwake())
			{
				go = new GameObject(name, asset) { standIn = true };
				Wire(go.AddComponentRaw(type), WiringDepth, leaveEmpty);
			}
			EngineLoop.AwakeHierarchy(go);
			return go;
		}

		static void Wire(Component c, int depth, Func<FieldInfo, bool> leaveEmpty = null)
		{
			if (depth <= 0)
				return;
			foreach (FieldInfo f in Cloner.SerializedFields(c.GetType()))
			{
				Type t = f.FieldType;
				if (f.IsDefined(typeof(HideInInspector), true) || f.GetValue(c) != null || (leaveEmpty != null && leaveEmpty(f)))
					continue;
				if (t != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract))
					continue;
				var child = new GameObject(f.Name) { standIn = true };
				child.transform.SetParentRaw(c.transform);
				if (t == typeof(GameObject))
					f.SetValue(c, child);
				else if (t == typeof(Transform))
					f.SetValue(c, child.transform);
				else
				{
					Component part = child.AddComponentRaw(t);
					f.SetValue(c, part);
					Wire(part, depth - 1);
				}
			}
		}

		static readonly Dictionary<string, Type> behaviours = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
		static int assemblyCount;

		// The MonoBehaviour named after a scene or a prefab path's last part.
		public static Type FindBehaviour(string path)
		{
			Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
			if (assemblies.Length != assemblyCount)
			{
				assemblyCount = assemblies.Length;
				behaviours.Clear();
				foreach (Assembly a in assemblies)
				{
					Type[] types;
					try { types = a.GetTypes(); }
					catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
					foreach (Type t in types)
						if (typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition)
							behaviours[t.Name] = t;
				}
			}
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (name.EndsWith("Scene", StringComparison.OrdinalIgnoreCase))
				name = name.Substring(0, name.Length - "Scene".Length);
			Type found;
			if (behaviours.TryGetValue(name, out found) || behaviours.TryGetValue(name + "UI", out found))
				return found;
			return null;
		}
	}
}
