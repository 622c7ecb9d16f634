// Stand-in of the Unity engine for running the game outside Unity: the runner API through which
// the start program (play/) and the tests play the engine's part – scene and prefab tables, the
// frame loop, input, and a text picture of the screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace StandIn
{
	public static partial class Engine
	{
		static string dataDir;
		static readonly List<KeyValuePair<float, Action>> posts = new List<KeyValuePair<float, Action>>();
		static readonly Queue<Vector2> taps = new Queue<Vector2>();
		static bool releaseNext;
		static readonly List<KeyCode> keysPending = new List<KeyCode>();
		internal static readonly List<KeyValuePair<string, Func<string, Dictionary<string, string>, Dictionary<string, string>, string>>> webHandlers =
			new List<KeyValuePair<string, Func<string, Dictionary<string, string>, Dictionary<string, string>, string>>>();

		/// <summary>Where PlayerPrefs.json lives: GAME_DATA_DIR, else ./.gamedata; created when first used.</summary>
		public static string DataDir
		{
			get
			{
				if (dataDir == null)
				{
					string env = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
					dataDir = string.IsNullOrEmpty(env) ? Path.GetFullPath(".gamedata") : Path.GetFullPath(env);
				}
				Directory.CreateDirectory(dataDir);
				return dataDir;
			}
			set { dataDir = value; }
		}

		public static string ResourcesDir { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static TextWriter Out { get; set; } = Console.Out;
		public static bool NetworkReachable { get; set; } = true;
		public static float Time { get { return (float)(frame / 60.0); } }

		/// <summary>Destroys everything and forgets the tables, clocks, input, web handlers and PlayerPrefs cache.</summary>
		public static void Reset()
		{
			ResetCore();
			lock (posts)
				posts.Clear();
			taps.Clear();
			releaseNext = false;
			keysPending.Clear();
			Input.Clear();
			webHandlers.Clear();
			Resources.ClearCache();
			PlayerPrefs.Forget();
		}

		public static void RegisterScene(string name, Action build)
		{
			sceneBuilders[name] = build;
		}

		public static void RegisterPrefab(string path, Action<GameObject> build)
		{
			prefabBuilders[path] = build;
		}

		public static void RegisterWebHandler(string urlPrefix, Func<string, Dictionary<string, string>, Dictionary<string, string>, string> handler)
		{
			webHandlers.Add(new KeyValuePair<string, Func<string, Dictionary<string, string>, Dictionary<string, string>, string>>(urlPrefix, handler));
		}

		/// <summary>Loads the scene in Single mode, activated at once and made the active scene.</summary>
		public static void LoadFirstScene(string name)
		{
			// the device's clock is in Japan time, as the game's server dates (UTC + 9 h) expect
			Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
			TimeZoneInfo.ClearCachedData();
			SceneData scene = BuildScene(name);
			if (scene != null)
				Activate(scene, LoadSceneMode.Single);
		}

		public static void Step()
		{
			RunFrame();
		}

		public static void Run(float seconds)
		{
			int frames = (int)Math.Round(seconds * 60.0);
			for (int i = 0; i < frames; i++)
				RunFrame();
		}

		/// <summary>The app goes to the background (true) or comes back (false).</summary>
		public static void Pause(bool paused)
		{
			SendApplicationMessage(false, paused);
		}

		/// <summary>The app is quitting.</summary>
		public static void Quit()
		{
			SendApplicationMessage(true, false);
		}

		/// <summary>Runs the action on the main thread at the start of the next frame, or of the first frame after the delay.</summary>
		public static void Post(Action action, float delay = 0f)
		{
			lock (posts)
				posts.Add(new KeyValuePair<float, Action>(Time + delay, action));
		}

		static void RunPosts()
		{
			List<Action> due;
			lock (posts)
			{
				due = posts.Where(p => p.Key <= Time + 1e-4f).Select(p => p.Value).ToList();
				posts.RemoveAll(p => p.Key <= Time + 1e-4f);
			}
			foreach (Action a in due)
			{
				try
				{
					a();
				}
				catch (Exception ex)
				{
					LogException(ex);
				}
			}
		}

		public static void Tap(float x, float y)
		{
			taps.Enqueue(new Vector2(x, y));
		}

		public static void Key(string keyName)
		{
			KeyCode key;
			if (Enum.TryParse(keyName, true, out key))
				keysPending.Add(key);
			else
				Print("[warning] unknown key " + keyName);
		}

		/// <summary>A queued tap holds mouse button 0 down for one frame and releases it the next.</summary>
		static void BeginInput()
		{
			Input.BeginFrame(keysPending);
			keysPending.Clear();
			if (releaseNext)
			{
				Input.Release();
				releaseNext = false;
			}
			else if (taps.Count > 0)
			{
				Input.Press(taps.Dequeue());
				releaseNext = true;
			}
		}

		/// <summary>
		/// Calls a public method of an active enabled component, as a button's persistent listener does:
		/// "Component.Method" or "Object/Component.Method", "Object#N/..." for the Nth active object of that
		/// name, and an optional argument after a space for a handler that takes one.
		/// </summary>
		public static string Press(string target)
		{
			string arg = null;
			int space = target.IndexOf(' ');
			if (space > 0)
			{
				arg = target.Substring(space + 1).Trim();
				target = target.Substring(0, space);
			}
			int slash = target.LastIndexOf('/');
			string objectName = slash >= 0 ? target.Substring(0, slash) : null;
			string call = target.Substring(slash + 1);
			int dot = call.LastIndexOf('.');
			if (dot <= 0)
				return "press: expected Component.Method, got '" + target + "'";
			string typeName = call.Substring(0, dot), methodName = call.Substring(dot + 1);
			IEnumerable<GameObject> where = LiveObjects();
			if (objectName != null)
			{
				int hash = objectName.LastIndexOf('#');
				GameObject go = hash < 0 ? GameObject.Find(objectName)
					: LiveObjects().Where(o => o.name == objectName.Substring(0, hash)).Skip(int.Parse(objectName.Substring(hash + 1)) - 1).FirstOrDefault();
				if (go == null)
					return "press: no active object '" + objectName + "'";
				where = new[] { go };
			}
			foreach (GameObject go in where.ToList())
			{
				foreach (Component c in go.components.ToArray())
				{
					if (!NameMatches(c.GetType(), typeName) || (c is Behaviour b && !b.enabled))
						continue;
					MethodInfo m = c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
						.Where(x => x.Name == methodName && x.GetParameters().Count(p => !p.IsOptional) <= (arg == null ? 0 : 1))
						.OrderByDescending(x => arg == null ? -x.GetParameters().Length : x.GetParameters().Length).FirstOrDefault();
					if (m == null)
						return "press: " + typeName + " has no public method " + methodName + (arg == null ? " without parameters" : " with one parameter");
					ParameterInfo[] ps = m.GetParameters();
					try
					{
						object[] values = ps.Select((p, i) => i == 0 && arg != null ? Convert(arg, p.ParameterType) : p.HasDefaultValue ? p.DefaultValue : global::System.Type.Missing).ToArray();
						m.Invoke(c, values);
					}
					catch (TargetInvocationException ex)
					{
						return "press: " + target + " threw " + Describe(ex);
					}
					catch (FormatException)
					{
						return "press: '" + arg + "' is not a " + ps[0].ParameterType.Name;
					}
					return null;
				}
			}
			return "press: no active enabled " + typeName + (objectName != null ? " on '" + objectName + "'" : "");
		}

		static object Convert(string text, Type type)
		{
			if (type.IsEnum)
				return Enum.Parse(type, text);
			return global::System.Convert.ChangeType(text, type, global::System.Globalization.CultureInfo.InvariantCulture);
		}

		static bool NameMatches(Type type, string name)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				if (t.Name == name)
					return true;
			}
			return false;
		}

		/// <summary>Sets the InputField's text, else the Text's text, of the active object of that name.</summary>
		public static string Type(string objectName, string text)
		{
			GameObject go = GameObject.Find(objectName);
			if (go == null)
				return "type: no active object '" + objectName + "'";
			InputField input = go.GetComponent<InputField>();
			if (input != null)
			{
				input.text = text;
				return null;
			}
			Text label = go.GetComponent<Text>();
			if (label == null)
				return "type: '" + objectName + "' has no InputField or Text";
			label.text = text;
			return null;
		}

		public static string SetToggle(string objectName, bool on)
		{
			GameObject go = GameObject.Find(objectName);
			if (go == null)
				return "toggle: no active object '" + objectName + "'";
			Toggle toggle = go.GetComponent<Toggle>();
			if (toggle == null)
				return "toggle: '" + objectName + "' has no Toggle";
			toggle.isOn = on;
			return null;
		}

		/// <summary>Each loaded scene (and the persistent set) with its active objects as an indented tree.</summary>
		public static string Screen()
		{
			var sb = new StringBuilder();
			foreach (SceneData s in LiveScenes().ToList())
			{
				List<GameObject> roots = Roots(s).Where(r => r.activeSelf).ToList();
				if (s == persistent && roots.Count == 0)
					continue;
				sb.Append("scene ").Append(s.name).AppendLine(s == activeScene ? " (active)" : "");
				foreach (GameObject root in roots)
					Describe(root, 1, sb);
			}
			foreach (string d in GUI.drawn)
				sb.Append("gui ").AppendLine(d);
			return sb.ToString();
		}

		static void Describe(GameObject go, int depth, StringBuilder sb)
		{
			if (!go.activeSelf)
				return;
			sb.Append(' ', depth * 2).Append(go.name);
			var scripts = go.components.Where(c => !IsEngineType(c.GetType()) && !c.destroyed).Select(c => c.GetType().Name).ToList();
			if (scripts.Count > 0)
				sb.Append(" [").Append(string.Join(", ", scripts)).Append(']');
			foreach (Component c in go.components)
			{
				if (c.destroyed || (c is Behaviour b && !b.enabled))
					continue;
				if (c is Text t)
					sb.Append(" text=\"").Append((t.text ?? "").Replace("\n", "\\n")).Append('"');
				else if (c is Image i)
					sb.Append(" image=").Append(i.sprite == null ? "none" : i.sprite.name);
				else if (c is RawImage r)
					sb.Append(" texture=").Append(r.texture == null ? "none" : r.texture.name);
				else if (c is SpriteRenderer sr && sr.enabled)
					sb.Append(" sprite=").Append(sr.sprite == null ? "none" : sr.sprite.name);
				else if (c is Toggle tg)
					sb.Append(" toggle=").Append(tg.isOn ? "on" : "off");
				else if (c is Slider sl)
					sb.Append(" slider=").Append(sl.value.ToString("0.###", global::System.Globalization.CultureInfo.InvariantCulture));
				else if (c is InputField f)
					sb.Append(" input=\"").Append(f.text).Append('"');
				else if (c is Button)
					sb.Append(" (button)");
				else if (c is Animator an)
					sb.Append(an.SetFlags());
			}
			sb.AppendLine();
			foreach (Transform child in go.tr.children)
				Describe(child.go, depth + 1, sb);
		}
	}
}
