// Stand-in of the Unity engine for running the game outside Unity: assets (blank placeholders for
// art and sound), Resources (prefab table, text files under Engine.ResourcesDir), PlayerPrefs kept
// in a file, JsonUtility over System.Text.Json, and WWW/Caching/AssetBundle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Serialization;
using StandIn;

namespace UnityEngine
{
	public class Texture : Object
	{
		internal int w = 100;
		internal int h = 100;

		public int width { get { return w; } }
		public int height { get { return h; } }
	}

	public class Texture2D : Texture
	{
		readonly Dictionary<long, Color> pixels = new Dictionary<long, Color>();

		public Texture2D(int width, int height)
		{
			w = width;
			h = height;
		}

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height)
		{
		}

		public void SetPixel(int x, int y, Color color)
		{
			pixels[(long)y * w + x] = color;
		}

		/// <summary>
		/// Does nothing here, unlike Unity, where Apply uploads the pixels set since the last call
		/// to the GPU; SetPixel values only sit in the dictionary.
		/// </summary>
		public void Apply()
		{
		}

		/// <summary>
		/// Leaves the texture unchanged, unlike Unity, which copies the given rectangle of the
		/// active render target into the texture at destX, destY.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
		}
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth)
		{
			w = width;
			h = height;
		}

		public static RenderTexture active { get; set; }
	}

	public class Sprite : Object
	{
		internal Texture2D tex;
		internal Rect rect;

		internal Sprite()
		{
		}

		public Bounds bounds { get { return new Bounds(new Vector3(rect.width / 100f, rect.height / 100f, 0f)); } }

		/// <summary>A blank sprite over the texture's rect (100 pixels per unit).</summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			// The pivot is ignored here, unlike Unity, where it places the sprite's origin.
			return new Sprite { tex = texture, rect = rect, name = texture == null ? "" : texture.name };
		}
	}

	public class Material : Object
	{
		internal readonly Dictionary<string, object> values = new Dictionary<string, object>();

		internal Material()
		{
		}

		public void SetColor(string name, Color value)
		{
			values[name] = value;
		}

		public void SetFloat(string name, float value)
		{
			values[name] = value;
		}
	}

	public class AudioClip : Object
	{
		internal float seconds = 1f;

		internal AudioClip()
		{
		}

		public float length { get { return seconds; } }
	}

	public class TextAsset : Object
	{
		internal string content = "";

		internal TextAsset()
		{
		}

		public string text { get { return content; } }
	}

	public class RuntimeAnimatorController : Object
	{
		internal RuntimeAnimatorController()
		{
		}
	}

	public class AssetBundle : Object
	{
		internal AssetBundle()
		{
		}

		/// <summary>
		/// Always null here, unlike Unity, which returns the named asset stored in the bundle.
		/// </summary>
		public Object LoadAsset(string name)
		{
			return null;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			destroyed = true;
		}
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		internal static void ClearCache()
		{
			cache.Clear();
		}

		/// <summary>A blank asset of the given type named as given.</summary>
		internal static Object Placeholder(Type type, string name)
		{
			Object o;
			if (type == typeof(Sprite))
				o = Sprite.Create(new Texture2D(100, 100) { name = name }, new Rect(0f, 0f, 100f, 100f), Vector2.zero);
			else if (type == typeof(Texture) || type == typeof(Texture2D))
				o = new Texture2D(100, 100);
			else if (type == typeof(AudioClip))
				o = new AudioClip();
			else if (type == typeof(Material))
				o = new Material();
			else if (type == typeof(TextAsset))
				o = new TextAsset();
			else if (type == typeof(RuntimeAnimatorController))
				o = new RuntimeAnimatorController();
			else
				return null;
			o.name = name;
			return o;
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		/// <summary>Registered prefab, else text file as TextAsset, else a blank Sprite/AudioClip/Texture when that type is asked for.</summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance ?? typeof(Object);
			string key = path + "|" + type.FullName;
			Object found;
			if (cache.TryGetValue(key, out found) && found != null)
				return found;
			found = Find(path, type);
			cache[key] = found;
			return found;
		}

		static Object Find(string path, Type type)
		{
			if (Engine.prefabBuilders.ContainsKey(path))
			{
				GameObject template = Template(path);
				if (type.IsInstanceOfType(template))
					return template;
				if (typeof(Component).IsAssignableFrom(type))
					return template.GetComponent(type);
			}
			if (type.IsAssignableFrom(typeof(TextAsset)) || type == typeof(AudioClip))
			{
				string file = FindFile(path);
				if (file != null && IsSound(file))
					return type.IsAssignableFrom(typeof(AudioClip)) || type == typeof(AudioClip) ? Placeholder(typeof(AudioClip), Path.GetFileNameWithoutExtension(file)) : null;
				if (file != null && type != typeof(AudioClip))
					return TextFile(file);
			}
			if (type == typeof(Sprite) || type == typeof(AudioClip) || type == typeof(Texture) || type == typeof(Texture2D))
				return Placeholder(type, path.Substring(path.LastIndexOf('/') + 1));
			// an image loaded with no type gives its main asset, the texture
			if (type == typeof(Object) && path.StartsWith("Sprite/"))
				return Placeholder(typeof(Texture2D), path.Substring(path.LastIndexOf('/') + 1));
			return null;
		}

		static GameObject Template(string path)
		{
			string key = path + "|template";
			Object t;
			if (!cache.TryGetValue(key, out t))
			{
				t = Engine.Template(path);
				cache[key] = t;
			}
			return (GameObject)t;
		}

		static TextAsset TextFile(string file)
		{
			return new TextAsset { name = Path.GetFileNameWithoutExtension(file), content = File.ReadAllText(file) };
		}

		/// <summary>The file under ResourcesDir whose path without extension matches (case-insensitively).</summary>
		/// <summary>A blank placeholder sound file (its name is the clip's name).</summary>
		static bool IsSound(string file)
		{
			string ext = Path.GetExtension(file).ToLowerInvariant();
			return ext == ".ogg" || ext == ".wav" || ext == ".mp3";
		}

		static string FindFile(string path)
		{
			string dir = Engine.ResourcesDir;
			string[] parts = path.Split('/');
			for (int i = 0; i < parts.Length; i++)
			{
				if (!Directory.Exists(dir))
					return null;
				if (i == parts.Length - 1)
				{
					return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
						.FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), parts[i], StringComparison.OrdinalIgnoreCase));
				}
				dir = Directory.GetDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase));
				if (dir == null)
					return null;
			}
			return null;
		}

		/// <summary>Registered prefabs and text files under that folder (subfolders included).</summary>
		public static Object[] LoadAll(string path)
		{
			string folder = path.TrimEnd('/');
			var all = new List<Object>();
			foreach (string prefab in Engine.prefabBuilders.Keys.ToList())
			{
				if (prefab.StartsWith(folder + "/", StringComparison.OrdinalIgnoreCase))
					all.Add(Load(prefab));
			}
			string dir = Path.Combine(Engine.ResourcesDir, folder);
			if (Directory.Exists(dir))
			{
				foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
				{
					string rel = Path.GetRelativePath(Engine.ResourcesDir, file).Replace('\\', '/');
					all.Add(Load(rel.Substring(0, rel.Length - Path.GetExtension(rel).Length), IsSound(file) ? typeof(AudioClip) : typeof(TextAsset)));
				}
			}
			return all.Where(o => o != null).ToArray();
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			// Frees nothing and gives an operation already done, unlike Unity, which unloads
			// unreferenced assets over the following frames.
			return new AsyncOperation { isDone = true, progress = 1f };
		}
	}

	/// <summary>Kept in DataDir/PlayerPrefs.json, read on first use and written on every change.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static readonly object gate = new object();

		static string FilePath { get { return Path.Combine(Engine.DataDir, "PlayerPrefs.json"); } }

		internal static void Forget()
		{
			lock (gate)
				values = null;
		}

		sealed class Stored
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}

		static Dictionary<string, object> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, object>();
					if (File.Exists(FilePath))
					{
						var stored = JsonSerializer.Deserialize<Stored>(File.ReadAllText(FilePath)) ?? new Stored();
						foreach (var kv in stored.ints ?? new Dictionary<string, int>())
							values[kv.Key] = kv.Value;
						foreach (var kv in stored.floats ?? new Dictionary<string, float>())
							values[kv.Key] = kv.Value;
						foreach (var kv in stored.strings ?? new Dictionary<string, string>())
							values[kv.Key] = kv.Value;
					}
				}
				return values;
			}
		}

		static T Get<T>(string key, T defaultValue)
		{
			lock (gate)
			{
				object v;
				return Values.TryGetValue(key, out v) && v is T t ? t : defaultValue;
			}
		}

		static void Set(string key, object value)
		{
			lock (gate)
			{
				Values[key] = value;
				Write();
			}
		}

		static void Write()
		{
			var stored = new Stored();
			foreach (var kv in Values)
			{
				if (kv.Value is int i)
					stored.ints[kv.Key] = i;
				else if (kv.Value is float f)
					stored.floats[kv.Key] = f;
				else
					stored.strings[kv.Key] = (string)kv.Value;
			}
			File.WriteAllText(FilePath, JsonSerializer.Serialize(stored, new JsonSerializerOptions { WriteIndented = true }));
		}

		public static bool HasKey(string key)
		{
			lock (gate)
				return Values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			lock (gate)
			{
				if (Values.Remove(key))
					Write();
			}
		}

		public static int GetInt(string key) { return Get(key, 0); }
		public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
		public static string GetString(string key) { return Get(key, ""); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }

		public static void Save()
		{
			lock (gate)
				Write();
		}
	}

	public static class JsonUtility
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions
		{
			IncludeFields = true,
			NumberHandling = JsonNumberHandling.AllowReadingFromString | JsonNumberHandling.AllowNamedFloatingPointLiterals,
		};

		public static T FromJson<T>(string json)
		{
			if (string.IsNullOrEmpty(json))
				throw new ArgumentException("JSON parse error: The document is empty.");
			return JsonSerializer.Deserialize<T>(json, options);
		}
	}

	public static class Caching
	{
		public static bool ready { get { return true; } }
		public static int expirationDelay { get; set; }
		public static long maximumAvailableDiskSpace { get; set; }

		public static bool CleanCache()
		{
			// Returns true without deleting anything, unlike Unity, where it removes the cached
			// asset bundles.
			return true;
		}
	}

	/// <summary>Downloads with HttpClient in the background; completes on the main thread through Engine.Post.</summary>
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient();
		byte[] data;

		public bool isDone { get; private set; }
		public string error { get; private set; }
		/// <summary>
		/// Only 0 or 1 here, while Unity reports the fraction downloaded so far.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		/// <summary>
		/// A new empty bundle on each read, not built from the downloaded bytes as in Unity, so its
		/// LoadAsset gives null.
		/// </summary>
		public AssetBundle assetBundle { get { return isDone && error == null ? new AssetBundle { name = "bundle" } : null; } }

		WWW(string url)
		{
			client.GetByteArrayAsync(url).ContinueWith(task => Engine.Post(() =>
			{
				if (task.IsFaulted)
					error = task.Exception.GetBaseException().Message;
				else
					data = task.Result;
				isDone = true;
			}));
		}

		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			// The version is ignored and every call downloads anew, unlike Unity, which serves a
			// cached copy of that version when it has one.
			return new WWW(url);
		}

		/// <summary>
		/// Does nothing here, unlike Unity, where Dispose aborts a running download.
		/// </summary>
		public void Dispose()
		{
		}
	}
}
