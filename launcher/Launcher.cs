// The launcher: Unity's part. It makes the first scene's objects, runs the frames, and reads input events
// from standard input, one a line:
//   frames N                      run N frames
//   call Type[#i] Method [arg…]   call the handler of the (i-th) live component of that type, as NGUI
//                                 would from the prefab's wiring (#-1: the newest; Type.field: the component it
//                                 holds in that field); an argument may name a component too
//                                 (or, for a GameObject parameter, the object holding it); Type{field=value,…}
//                                 is the sender a prefab's button hands over: an object holding that component
//                                 with the prefab's values (a gate button's Tag{intValue=2})
//   screen                        print the active widgets with their text and sprite names
//   quit
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

static class Launcher
{
	// The screens that UISystem holds in the first scene; the others come with their own scenes. Of these,
	// the ones that register themselves in their Start sit under UISystem without its reference until then.
	static readonly Type[] SelfRegistering = { typeof(FamilyUI), typeof(WorldMapUI), typeof(NoticeUI) };
	static readonly Type[] FirstSceneScreens = SelfRegistering.Concat(new[] { typeof(InputNameUI), typeof(InputFamilyIconStringUI),
		typeof(RewardDialog), typeof(RewardHeroSoulDialog), typeof(HeroDescDialog), typeof(ProvicyDialog) }).ToArray();

	static void Main()
	{
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("POMELO_REPLIES")))
			Environment.SetEnvironmentVariable("POMELO_REPLIES", Path.Combine(Checkout(), "stubs", "Pomelo", "start.json"));
		foreach (Type manager in new[] { typeof(GameSystem), typeof(SoundSystem), typeof(NetworkWaitingMask), typeof(VFXManager), typeof(ParticleSimpleManager), typeof(CellPhoneOutLog) })
			SceneLoader.Create(manager, manager.Name, false);
		GameObject ui = SceneLoader.Create(typeof(UISystem), "UISystem", false, field => typeof(BaseUI).IsAssignableFrom(field.FieldType)
			&& !typeof(FixedDialog).IsAssignableFrom(field.FieldType) && !FirstSceneScreens.Except(SelfRegistering).Contains(field.FieldType));
		foreach (Type screen in SelfRegistering)
			SceneLoader.Create(screen, char.ToLower(screen.Name[0]) + screen.Name.Substring(1), false).transform.parent = ui.transform;
		// the first scene holds its screens' pages hidden until they are shown
		foreach (BaseUI screen in ui.GetComponentsInChildren<BaseUI>(true).Where(s => FirstSceneScreens.Contains(s.GetType())))
			screen.pageGameObject.SetActive(false);
		SceneLoader.Create(typeof(GameManager), "GameManager", false);

		string line;
		while (!Application.QuitRequested && (line = Console.ReadLine()) != null)
		{
			string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				continue;
			try
			{
				switch (words[0])
				{
					case "frames":
						EngineLoop.RunFrames(int.Parse(words[1]));
						break;
					case "call":
						Call(words[1], words[2], words.Skip(3).ToArray());
						break;
					case "screen":
						foreach (GameObject root in EngineLoop.SceneObjects().Where(g => g.transform.parent == null))
							Print(root, root.name);
						break;
					case "quit":
						return;
					default:
						Console.WriteLine("? " + line);
						break;
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("! " + (e is TargetInvocationException ? e.InnerException : e));
			}
		}
	}

	static string Checkout()
	{
		for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
			if (Directory.Exists(Path.Combine(dir.FullName, "002_Assets")))
				return dir.FullName;
		return Directory.GetCurrentDirectory();
	}

	// Type[#i] names a live component; Type[#i].field[.field…] the component or object that one holds in that field.
	static object Find(string spec)
	{
		if (spec.EndsWith("}"))
			return Sender(spec);
		string[] path = spec.Split('.');
		object found = Live(path[0]);
		foreach (string field in path.Skip(1))
			found = found.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(found);
		return found;
	}

	static Component Live(string spec)
	{
		string[] parts = spec.Split('#');
		List<Component> found = EngineLoop.SceneObjects().Where(g => g.activeInHierarchy)
			.SelectMany(g => g.GetComponents<Component>()).Where(c => c.GetType().Name == parts[0]).ToList();
		int index = parts.Length > 1 ? int.Parse(parts[1]) : 0;
		if (index < 0)
			index += found.Count;
		if (index >= found.Count)
			throw new ArgumentException("no live " + spec);
		return found[index];
	}

	// The object a prefab's button hands its handler, holding a component with the values the prefab gave it.
	static Component Sender(string spec)
	{
		int brace = spec.IndexOf('{');
		Type type = SceneLoader.FindBehaviour(spec.Substring(0, brace));
		Component part = new GameObject(spec).AddComponent(type);
		foreach (string pair in spec.Substring(brace + 1, spec.Length - brace - 2).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
		{
			string[] field = pair.Split('=');
			FieldInfo f = type.GetField(field[0]);
			f.SetValue(part, Convert(field[1], f.FieldType));
		}
		return part;
	}

	static void Call(string spec, string method, string[] args)
	{
		object target = Find(spec);
		MethodInfo m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
			.First(x => x.Name == method && x.GetParameters().Count(p => !p.IsOptional) <= args.Length && x.GetParameters().Length >= args.Length);
		ParameterInfo[] ps = m.GetParameters();
		object[] values = ps.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
		if (target is Component)
			SceneLoader.ClickTab((Component)target, method);
		object result = m.Invoke(target, values);
		if (m.ReturnType != typeof(void))
			Console.WriteLine("= " + result);
	}

	static object Convert(string arg, Type type)
	{
		if (typeof(Component).IsAssignableFrom(type))
			return Find(arg);
		if (type == typeof(GameObject))
			return Find(arg) is Component part ? part.gameObject : Find(arg);
		if (type.IsEnum)
			return Enum.Parse(type, arg);
		return System.Convert.ChangeType(arg, type);
	}

	// A page's widgets would sit under its page object, so a hidden page shows none of them.
	static bool HiddenPage(GameObject go)
	{
		var page = (BaseUI)go.GetComponent(typeof(BaseUI));
		var loading = (EnterGameLoadUI)go.GetComponent(typeof(EnterGameLoadUI));
		GameObject pageObject = page != null ? page.pageGameObject : loading != null ? loading.loadingPage : null;
		return pageObject != null && !pageObject.activeSelf;
	}

	static void Print(GameObject go, string path)
	{
		if (!go.activeInHierarchy || HiddenPage(go))
			return;
		var label = (UILabel)go.GetComponent(typeof(UILabel));
		var sprite = (UISprite)go.GetComponent(typeof(UISprite));
		if (label != null && !string.IsNullOrEmpty(label.text))
			Console.WriteLine(path + " : \"" + label.text + "\"");
		if (sprite != null && !string.IsNullOrEmpty(sprite.spriteName))
			Console.WriteLine(path + " : [" + sprite.spriteName + "]");
		foreach (Transform child in go.transform)
			Print(child.gameObject, path + "/" + child.name);
	}
}
