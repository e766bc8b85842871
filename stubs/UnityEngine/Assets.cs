// Stand-in for the engine's assets: Resources, AssetBundle, WWW and the asset types. Text files and data
// bundles are read from the files shipped with the code; missing art (textures, atlases, fonts, audio
// clips, particle prefabs) is a blank placeholder object.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
	}

	public class TextAsset : Object
	{
		internal byte[] data;

		public string text { get { return System.Text.Encoding.UTF8.GetString(data); } }
	}

	public class Texture : Object
	{
		public int width { get; set; }
		public int height { get; set; }
		public FilterMode filterMode { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public byte[] EncodeToPNG() { return new byte[0]; }
	}

	public enum FilterMode
	{
		Bilinear = 1,
	}

	public class Shader : Object
	{
	}

	public class Material : Object
	{
		public Material(Shader shader) { this.shader = shader; }

		public Material(Material source) { shader = source.shader; }

		public Shader shader { get; set; }

		public Texture mainTexture { get; set; }

		public void SetFloat(string propertyName, float value) { }

		public void SetVector(string propertyName, Vector4 vector) { }

		public void SetTexture(string propertyName, Texture texture) { }

		public void SetTextureOffset(string propertyName, Vector2 offset) { }

		public void SetTextureScale(string propertyName, Vector2 scale) { }

		public void CopyPropertiesFromMaterial(Material mat) { mainTexture = mat.mainTexture; }
	}

	public sealed class AudioClip : Object
	{
		// Setting: UNITY_AUDIO_CLIP_LENGTH, the seconds that a placeholder clip lasts (default 60).
		public float length { get; } = float.Parse(Environment.GetEnvironmentVariable("UNITY_AUDIO_CLIP_LENGTH") ?? "60", System.Globalization.CultureInfo.InvariantCulture);
	}

	public static class Resources
	{
		// Setting: UNITY_RESOURCES_PATH, the folder of the text files that Resources.Load reads.
		static string Folder
		{
			get { return Application.Setting("UNITY_RESOURCES_PATH", Path.Combine(Application.CheckoutPath, "002_Assets", "Resources")); }
		}

		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, null); }

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type type)
		{
			string key = path + "|" + type;
			Object asset;
			if (!loaded.TryGetValue(key, out asset) || asset == null)
				loaded[key] = asset = Find(path, type ?? typeof(Object));
			return asset;
		}

		static Object Find(string path, Type type)
		{
			foreach (string extension in new[] { ".txt", ".json", ".bytes", ".xml" })
			{
				string file = Path.Combine(Folder, path + extension);
				if (File.Exists(file) && type.IsAssignableFrom(typeof(TextAsset)))
					return new TextAsset { name = Path.GetFileName(path), data = File.ReadAllBytes(file) };
			}
			return Placeholder.Make(path, type);
		}

		public static void UnloadUnusedAssets() { }
	}

	static class Placeholder
	{
		// A prefab (holding the game's script named after the path, else blank) for GameObject and
		// component types, an audio clip for sounds, else an empty asset of the asked type.
		internal static Object Make(string path, Type type)
		{
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (type == typeof(Object) && path.StartsWith("Sound/"))
				type = typeof(AudioClip);
			if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				Type script = typeof(Component).IsAssignableFrom(type) ? type : SceneLoader.FindBehaviour(path);
				GameObject prefab = script != null && !script.IsAbstract ? SceneLoader.Create(script, name, true) : new GameObject(name, true) { standIn = true };
				return typeof(Component).IsAssignableFrom(type) ? (Object)prefab.GetComponent(type) : prefab;
			}
			if (type.IsAbstract || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
				return null;
			var asset = (Object)Activator.CreateInstance(type, true);
			asset.name = name;
			return asset;
		}
	}

	// A data bundle is a JSON file: each asset's name holds its fields, and "$type" names its class when
	// the name does not (a class is found by its name in any namespace). Loading an asset that the file lacks gives a blank placeholder (missing art).
	public class AssetBundle : Object
	{
		readonly JsonObject assets;

		AssetBundle(JsonObject assets) { this.assets = assets; }

		internal static AssetBundle FromBytes(string name, byte[] data)
		{
			try
			{
				var assets = JsonNode.Parse(data) as JsonObject;
				return assets == null ? null : new AssetBundle(assets) { name = name };
			}
			catch (JsonException)
			{
				return null;
			}
		}

		public static AssetBundle CreateFromFile(string path)
		{
			return File.Exists(path) ? FromBytes(Path.GetFileName(path), File.ReadAllBytes(path)) : null;
		}

		public Object Load(string name) { return Load(name, typeof(Object)); }

		public Object Load(string name, Type type)
		{
			JsonNode node;
			if (!assets.TryGetPropertyValue(name, out node) || !(node is JsonObject))
				return Placeholder.Make(name, type);
			string typeName = node["$type"] != null ? (string)node["$type"] : name;
			Type assetType = AppDomain.CurrentDomain.GetAssemblies().SelectMany(Types)
				.FirstOrDefault(t => t.FullName == typeName || t.Name == typeName);
			if (assetType == null || !type.IsAssignableFrom(assetType))
				return null;
			var asset = (Object)node.Deserialize(assetType, JsonOptions);
			asset.name = name;
			if (asset is ISerializationCallbackReceiver)
				((ISerializationCallbackReceiver)asset).OnAfterDeserialize();
			return asset;
		}

		public void Unload(bool unloadAllLoadedObjects) { }

		static IEnumerable<Type> Types(Assembly a)
		{
			try { return a.GetTypes(); }
			catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
		}

		static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { IncludeFields = true };
	}

	// Reads a file:// URL or a path at once; other URLs fail, as this machine has no network.
	public class WWW : IDisposable
	{
		readonly byte[] data;

		public WWW(string url)
		{
			this.url = url;
			string path = url.StartsWith("file://") ? url.Substring("file://".Length) : url;
			if (url.Contains("://") && !url.StartsWith("file://"))
				error = "Couldn't resolve host: " + url;
			else if (!File.Exists(path))
				error = "Couldn't open file " + path;
			else
				data = File.ReadAllBytes(path);
		}

		public string url { get; private set; }

		public string error { get; private set; }

		public bool isDone { get { return true; } }

		public byte[] bytes { get { return data; } }

		public string text { get { return data == null ? "" : System.Text.Encoding.UTF8.GetString(data); } }

		public Texture2D texture { get { return new Texture2D(2, 2); } }

		AssetBundle bundle;

		public AssetBundle assetBundle
		{
			get
			{
				if (bundle == null && data != null)
					bundle = AssetBundle.FromBytes(Path.GetFileName(url), data);
				return bundle;
			}
		}

		public void Dispose() { }
	}
}
