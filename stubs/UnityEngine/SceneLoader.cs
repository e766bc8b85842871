// Stand-in for scene and prefab loading. Scenes and prefabs are not written: a scene or prefab named
// "BuildingUIScene" or "Prefab/GiftBagItem" gives a new object holding the game's MonoBehaviour of that
// name (case ignored, a trailing "Scene" dropped, "UI" added where needed). Its null serialized fields of a
// GameObject or Component type get a fresh child object holding one, to a bounded depth: what the
// prefab's references would have held, as do the empty slots of an array the code sizes; its null
// serialized arrays are made as long as the prefab's (002_Assets/PrefabArrays.json, else empty), and its
// serialized lists, null or empty, hold as many wired items as the prefab's (the same file, else none).
// Where the prefab holds a referenced component on another field's object (a UIWrapContent on its UIGrid's
// object), the same file names that field and the component goes there; where it is that field's own part (an
// input's label) or sits on that part's object (a button's pressed look), the file names the two
// ("exchangeInput.label"), and "this" is the script's own object; an array named so holds that one part (a sprite
// list for the atlas that is the item's own sprite: "dynamicSprites": "outlineSprite").
// Where the prefab holds a field's object inactive, or its component disabled, until the code shows it, the same file says so for the field
// ({ "active": false }, { "enabled": false }), and names the tab whose click shows it ({ "tab": "ShopTabOnClick" })
// or the atlas its sprite was linked to ({ "atlas": "Atlas/Person" }), or the field whose object it sits under
// ({ "under": "pageGameObject" }); for an array's slots or a list's items, that object also gives their count
// ({ "length": 9, "under": "citiesObj" }).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class SceneLoader
	{
		// deep enough for a screen that UISystem holds, its content, the content's item and the item's parts
		// (FamilyUI.familyAttackCityContent.arrowIndicatorItem.arrowLeftSprite)
		internal const int WiringDepth = 4;

		// Loads a scene now: its root object, awake. Returns null when no script is named after it.
		public static GameObject Load(string sceneName)
		{
			Type type = FindBehaviour(sceneName);
			if (type == null)
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: no script is named after it");
				return null;
			}
			// The scene's object is made and returned at once, awake; Unity's
			// SceneManager.LoadScene returns nothing and finishes the load in the next frame.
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

		// A component added to a stand-in object, wired as the prefab would have held it.
		internal static Component AddPart(GameObject go, Type type)
		{
			Component part;
			using (EngineLoop.HoldAwake())
				Wire(part = go.AddComponentRaw(type), go.wiring);
			EngineLoop.AwakeHierarchy(go);
			return part;
		}

		static void Wire(Component c, int depth, Func<FieldInfo, bool> leaveEmpty = null)
		{
			foreach (FieldInfo f in Cloner.SerializedFields(c.GetType()))
			{
				Type t = f.FieldType;
				object value = f.GetValue(c);
				bool skip = depth <= 0 || f.IsDefined(typeof(HideInInspector), true) || (leaveEmpty != null && leaveEmpty(f));
				// a serialized array or list is never null, as the engine's serializer makes it; the slots of an
				// array that the code sizes hold what the prefab's references would have held
				if (t.IsArray && t.GetArrayRank() == 1)
				{
					if (value == null)
						f.SetValue(c, value = Array.CreateInstance(t.GetElementType(), ArrayLength(c.GetType(), f.Name)));
					if (!skip && Wireable(t.GetElementType()))
						for (int i = 0; i < ((Array)value).Length; i++)
							if (((Array)value).GetValue(i) == null)
								((Array)value).SetValue(HeldOff(c, f.Name, SameObject(c, f.Name, t.GetElementType(), depth) ?? Part(c, f.Name + i, t.GetElementType(), depth), depth), i);
					continue;
				}
				// a list's items, like an array's slots, are the prefab's when PrefabArrays.json sizes it
				if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				{
					var list = (System.Collections.IList)(value ?? Activator.CreateInstance(t));
					f.SetValue(c, list);
					if (!skip && list.Count == 0 && Wireable(t.GetGenericArguments()[0]))
						for (int i = 0; i < ArrayLength(c.GetType(), f.Name); i++)
							list.Add(HeldOff(c, f.Name, Part(c, f.Name + i, t.GetGenericArguments()[0], depth), depth));
					continue;
				}
				if (value == null && !skip && Wireable(t))
					f.SetValue(c, HeldOff(c, f.Name, SameObject(c, f.Name, t, depth) ?? Part(c, f.Name, t, depth), depth));
			}
		}

		// The field's object held inactive, or its component disabled, as PrefabArrays.json says the prefab held
		// it until the code shows it ({ "CityUI": { "randomEventItem": { "active": false } } }); a sprite's atlas
		// the art the prefab linked it to ({ "atlas": "Atlas/Person" }); the object of another field that it sits
		// under, hidden with it ({ "CityUI": { "randomEventTigerMachine": { "under": "pageGameObject" } } }); each of an
		// array's slots or a list's items alike.
		static object HeldOff(Component c, string field, object part, int depth)
		{
			System.Text.Json.JsonElement held = Prefab(c.GetType(), field), flag;
			if (held.ValueKind != System.Text.Json.JsonValueKind.Object)
				return part;
			if (held.TryGetProperty("active", out flag))
				ObjectOf(part).activeSelfField = flag.GetBoolean();
			if (held.TryGetProperty("enabled", out flag))
				((Behaviour)part).enabledField = flag.GetBoolean();
			if (held.TryGetProperty("atlas", out flag))
				part.GetType().GetProperty("atlas").SetValue(part, Resources.Load(flag.GetString(), part.GetType().GetProperty("atlas").PropertyType));
			if (held.TryGetProperty("under", out flag))
			{
				object host = Held(c, Cloner.SerializedFields(c.GetType()).First(x => x.Name == flag.GetString()), depth);
				ObjectOf(part).transform.SetParentRaw(ObjectOf(host).transform);
			}
			return part;
		}

		// A click on a screen's tab, as the prefab's toggles did: the contents that PrefabArrays.json gives a tab
		// ({ "FamilyUI": { "familyShopContent": { "active": false, "tab": "ShopTabOnClick" } } }) are shown by their
		// tab's click and hidden by another of those tabs'.
		public static void ClickTab(Component screen, string handler)
		{
			List<FieldInfo> contents = Cloner.SerializedFields(screen.GetType()).Where(f => Tab(screen.GetType(), f.Name) != null).ToList();
			if (contents.Any(f => Tab(screen.GetType(), f.Name) == handler))
				foreach (FieldInfo f in contents)
					ObjectOf(f.GetValue(screen)).SetActive(Tab(screen.GetType(), f.Name) == handler);
		}

		static string Tab(Type type, string field)
		{
			System.Text.Json.JsonElement held = Prefab(type, field), tab;
			return held.ValueKind == System.Text.Json.JsonValueKind.Object && held.TryGetProperty("tab", out tab) ? tab.GetString() : null;
		}

		// The field's part on the object of the field that PrefabArrays.json names for it ({ "TaskUI": { "wrapContent": "grid" } }),
		// or that field's own part, or the part on that part's object ({ "ActivityUI": { "exchangeCodeLabel": "exchangeInput.label" } }), or the component's own
		// object ({ "RandomEventTigerMachine": { "closeScript": "this" } }).
		static object SameObject(Component c, string field, Type t, int depth)
		{
			string[] host = Prefab(c.GetType(), field).ValueKind == System.Text.Json.JsonValueKind.String ? Prefab(c.GetType(), field).GetString().Split('.') : null;
			FieldInfo hostField = host == null ? null : Cloner.SerializedFields(c.GetType()).FirstOrDefault(x => x.Name == host[0] && Wireable(x.FieldType));
			if (hostField == null && (host == null || host[0] != "this"))
				return null;
			object value = hostField != null ? Held(c, hostField, depth) : c.gameObject;
			if (host.Length > 1)
				value = value.GetType().GetField(host[1]).GetValue(value);
			GameObject go = ObjectOf(value);
			if (t == typeof(GameObject))
				return go;
			Component part = go.GetComponent(t);
			if (part == null)
				Wire(part = go.AddComponentRaw(t), depth - 1);
			return part;
		}

		// What another field of the component holds, wired now if it is not yet.
		static object Held(Component c, FieldInfo f, int depth)
		{
			if (f.GetValue(c) == null)
				f.SetValue(c, Part(c, f.Name, f.FieldType, depth));
			return f.GetValue(c);
		}

		// The prefabs' arrays that the code indexes: for a script's array field, how many slots its prefab
		// holds ({ "CityContent": { "cityLevelTextures": 3 } }, in 002_Assets/PrefabArrays.json, or "length" beside its holds, or
		// one for another field's part); others are empty.
		static Dictionary<string, Dictionary<string, System.Text.Json.JsonElement>> arrayLengths;

		static int ArrayLength(Type type, string field)
		{
			System.Text.Json.JsonElement length = Prefab(type, field);
			if (length.ValueKind == System.Text.Json.JsonValueKind.Object)
				length.TryGetProperty("length", out length);
			return length.ValueKind == System.Text.Json.JsonValueKind.Number ? length.GetInt32() : length.ValueKind == System.Text.Json.JsonValueKind.String ? 1 : 0;
		}

		static System.Text.Json.JsonElement Prefab(Type type, string field)
		{
			if (arrayLengths == null)
			{
				string file = System.IO.Path.Combine(Application.CheckoutPath, "002_Assets", "PrefabArrays.json");
				arrayLengths = System.IO.File.Exists(file)
					? System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, System.Text.Json.JsonElement>>>(System.IO.File.ReadAllText(file))
					: new Dictionary<string, Dictionary<string, System.Text.Json.JsonElement>>();
			}
			Dictionary<string, System.Text.Json.JsonElement> fields;
			System.Text.Json.JsonElement value;
			return arrayLengths.TryGetValue(type.Name, out fields) && fields.TryGetValue(field, out value) ? value : default(System.Text.Json.JsonElement);
		}

		// A part's object: the part itself when it is one, else the object holding the component.
		static GameObject ObjectOf(object part)
		{
			return part as GameObject ?? ((Component)part).gameObject;
		}

		static bool Wireable(Type t)
		{
			return t == typeof(GameObject) || (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract);
		}

		// A fresh child of the component's object, named after the field, holding a wired part of the type.
		static object Part(Component c, string name, Type t, int depth)
		{
			var child = new GameObject(name) { standIn = true, wiring = depth - 1 };
			child.transform.SetParentRaw(c.transform);
			if (t == typeof(GameObject))
				return child;
			if (t == typeof(Transform))
				return child.transform;
			Component part = child.AddComponentRaw(t);
			Wire(part, depth - 1);
			return part;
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
