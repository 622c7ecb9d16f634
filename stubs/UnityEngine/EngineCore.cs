// Stand-in of the Unity engine for running the game outside Unity: the machinery behind the
// runner API – object registry, scenes, lifecycle messages found by reflection, coroutines,
// invokes, deferred destroys, scene-load fill-in of serialized fields, and Instantiate's copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace StandIn
{
	/// <summary>A scene (or the DontDestroyOnLoad set, or the prefab templates' hidden store).</summary>
	internal sealed class SceneData
	{
		internal string name;
		internal bool loaded;
		internal bool unloaded;

		internal SceneData(string name, bool loaded)
		{
			this.name = name;
			this.loaded = loaded;
		}
	}

	internal sealed class PendingLoad
	{
		internal SceneData scene;
		internal AsyncOperation op;
		internal LoadSceneMode mode;
	}

	public static partial class Engine
	{
		sealed class Messages
		{
			/// <summary>
			/// No LateUpdate is looked up, so a behaviour's LateUpdate is never called here, unlike
			/// Unity, which calls it after Update on every frame.
			/// </summary>
			internal MethodInfo Awake, OnEnable, OnDisable, Start, Update, FixedUpdate, OnGUI, OnApplicationPause, OnApplicationQuit, OnDestroy;
		}

		sealed class Invocation
		{
			internal MonoBehaviour owner;
			internal MethodInfo method;
			internal float due;
		}

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Component> components = new List<Component>();
		internal static readonly List<SceneData> scenes = new List<SceneData>();
		static readonly List<PendingLoad> pendingLoads = new List<PendingLoad>();
		static readonly List<Coroutine> routines = new List<Coroutine>();
		static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<Type, Messages> messageCache = new Dictionary<Type, Messages>();
		static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
		internal static readonly Dictionary<string, Action<GameObject>> prefabBuilders = new Dictionary<string, Action<GameObject>>();
		internal static SceneData activeScene;
		internal static SceneData persistent = new SceneData("DontDestroyOnLoad", true);
		internal static SceneData templates = new SceneData("(prefab templates)", false);
		static SceneData building;
		static int frame;
		static readonly object outLock = new object();

		internal static void Print(string line)
		{
			lock (outLock)
			{
				Out.WriteLine(line);
				Out.Flush();
			}
		}

		internal static void LogException(Exception ex)
		{
			Print("[error] " + Describe(ex));
		}

		/// <summary>The exception behind any reflection wrapper, without the reflection frames.</summary>
		internal static string Describe(Exception ex)
		{
			while (ex is TargetInvocationException && ex.InnerException != null)
				ex = ex.InnerException;
			return string.Join("\n", ex.ToString().Split('\n').Where(l => !l.Contains(" System.Reflection.") && !l.Contains(" System.RuntimeMethodHandle.")));
		}

		// ---- registry ----

		internal static void Register(GameObject go)
		{
			go.scene = building ?? ActiveScene;
			objects.Add(go);
		}

		/// <summary>A new object placed in the given scene (rather than the active one).</summary>
		internal static GameObject NewObject(SceneData scene, string name)
		{
			SceneData saved = building;
			building = scene;
			try
			{
				return new GameObject(name);
			}
			finally
			{
				building = saved;
			}
		}

		internal static void Register(Component c)
		{
			components.Add(c);
		}

		internal static void Replace(Component old, Component now)
		{
			int i = components.IndexOf(old);
			if (i >= 0)
				components[i] = now;
		}

		internal static SceneData ActiveScene
		{
			get
			{
				if (activeScene == null)
				{
					activeScene = new SceneData("Untitled", true);
					scenes.Add(activeScene);
				}
				return activeScene;
			}
		}

		internal static SceneData SceneOf(GameObject go)
		{
			Transform t = go.tr;
			while (t.parentT != null)
				t = t.parentT;
			return t.go.scene;
		}

		internal static bool IsLive(GameObject go)
		{
			SceneData s = SceneOf(go);
			return !go.destroyed && s != null && s.loaded;
		}

		internal static IEnumerable<SceneData> LiveScenes()
		{
			foreach (SceneData s in scenes)
			{
				if (s.loaded)
					yield return s;
			}
			yield return persistent;
		}

		internal static List<GameObject> Roots(SceneData s)
		{
			return objects.Where(o => o.tr.parentT == null && o.scene == s && !o.destroyed).ToList();
		}

		static IEnumerable<GameObject> Walk(GameObject go)
		{
			yield return go;
			foreach (Transform child in go.tr.children.ToArray())
			{
				foreach (GameObject g in Walk(child.go))
					yield return g;
			}
		}

		/// <summary>Active objects of live scenes, in scene order then hierarchy order.</summary>
		internal static IEnumerable<GameObject> LiveObjects()
		{
			foreach (SceneData s in LiveScenes().ToList())
			{
				foreach (GameObject root in Roots(s))
				{
					foreach (GameObject g in Walk(root))
					{
						if (g.activeInHierarchy)
							yield return g;
					}
				}
			}
		}

		internal static IEnumerable<Object> FindLive(Type type)
		{
			foreach (GameObject g in LiveObjects())
			{
				if (type.IsInstanceOfType(g))
					yield return g;
				foreach (Component c in g.components.ToArray())
				{
					if (type.IsInstanceOfType(c) && !c.destroyed)
						yield return c;
				}
			}
		}

		internal static GameObject FindByPath(string path)
		{
			bool rootOnly = path.StartsWith("/");
			string[] parts = path.Trim('/').Split('/');
			foreach (GameObject g in LiveObjects())
			{
				if (g.name != parts[parts.Length - 1])
					continue;
				Transform t = g.tr;
				bool ok = true;
				for (int i = parts.Length - 2; i >= 0 && ok; i--)
				{
					t = t.parentT;
					ok = t != null && t.go.name == parts[i];
				}
				if (ok && (!rootOnly || t.parentT == null))
					return g;
			}
			return null;
		}

		internal static void KeepOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.go;
			if ((object)go == null)
				return;
			if (go.tr.parentT != null)
			{
				Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
				return;
			}
			go.scene = persistent;
			RefreshTree(go);
		}

		// ---- lifecycle ----

		static Messages MessagesOf(Type type)
		{
			Messages m;
			if (!messageCache.TryGetValue(type, out m))
			{
				m = new Messages
				{
					Awake = FindMethod(type, "Awake", false),
					OnEnable = FindMethod(type, "OnEnable", false),
					OnDisable = FindMethod(type, "OnDisable", false),
					Start = FindMethod(type, "Start", false),
					Update = FindMethod(type, "Update", false),
					FixedUpdate = FindMethod(type, "FixedUpdate", false),
					OnGUI = FindMethod(type, "OnGUI", false),
					OnApplicationPause = FindMethod(type, "OnApplicationPause", true),
					OnApplicationQuit = FindMethod(type, "OnApplicationQuit", false),
					OnDestroy = FindMethod(type, "OnDestroy", false),
				};
				messageCache[type] = m;
			}
			return m;
		}

		/// <summary>A method of that name declared by the type or a base below MonoBehaviour, public or not.</summary>
		internal static MethodInfo FindMethod(Type type, string name, bool oneParameterAllowed)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(flags))
				{
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= (oneParameterAllowed ? 1 : 0))
						return m;
				}
			}
			return null;
		}

		/// <summary>Sends OnApplicationPause(paused) or OnApplicationQuit to every live behaviour, as the player does.</summary>
		internal static void SendApplicationMessage(bool quit, bool paused)
		{
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList())
			{
				if (!b.destroyed && b.started)
				{
					Messages m = MessagesOf(b.GetType());
					if (quit)
						Call(b, m.OnApplicationQuit);
					else
						Call(b, m.OnApplicationPause, new object[] { paused });
				}
			}
		}

		internal static object Call(MonoBehaviour target, MethodInfo method, object[] args = null)
		{
			if (method == null)
				return null;
			try
			{
				return method.Invoke(target, args);
			}
			catch (Exception ex)
			{
				LogException(ex);
				return null;
			}
		}

		internal static void RefreshComponent(Component c)
		{
			if (c is Behaviour b)
				Refresh(b);
		}

		/// <summary>Awake once the object is live and active; OnEnable/OnDisable as active-and-enabled changes.</summary>
		static void Refresh(Behaviour b)
		{
			if (b.destroyed || (object)b.go == null)
				return;
			bool on = IsLive(b.go) && b.go.activeInHierarchy;
			if (on && !b.awoken)
			{
				b.awoken = true;
				if (b is MonoBehaviour mb)
					Call(mb, MessagesOf(b.GetType()).Awake);
				if (b.destroyed || b.go.destroyed)
					return;
				on = IsLive(b.go) && b.go.activeInHierarchy;
			}
			bool want = on && b.enabledSelf;
			if (want == b.enabledNotified)
				return;
			b.enabledNotified = want;
			if (want)
			{
				b.EngineEnabled();
				if (b is MonoBehaviour mb)
					Call(mb, MessagesOf(b.GetType()).OnEnable);
			}
			else
			{
				if (b is MonoBehaviour mb)
					Call(mb, MessagesOf(b.GetType()).OnDisable);
				b.EngineDisabled();
			}
		}

		internal static void RefreshTree(GameObject go)
		{
			if (go.destroyed)
				return;
			foreach (Component c in go.components.ToArray())
				RefreshComponent(c);
			foreach (Transform child in go.tr.children.ToArray())
				RefreshTree(child.go);
		}

		// ---- destroy ----

		internal static void QueueDestroy(Object obj, float delay)
		{
			destroys.Add(new KeyValuePair<Object, float>(obj, Time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed)
				return;
			if (obj is GameObject go)
			{
				Kill(go);
				if (go.tr.parentT != null)
					go.tr.parentT.children.Remove(go.tr);
			}
			else if (obj is Transform)
			{
				Debug.LogWarning("Destroying the transform component is not permitted.");
			}
			else if (obj is Component c)
			{
				KillComponent(c);
				c.go.components.Remove(c);
			}
			else
			{
				obj.destroyed = true;
			}
		}

		static void Kill(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
				KillComponent(c);
			foreach (Transform child in go.tr.children.ToArray())
				Kill(child.go);
			go.destroyed = true;
			objects.Remove(go);
		}

		static void KillComponent(Component c)
		{
			if (c.destroyed)
				return;
			if (c is Behaviour b)
			{
				if (b.enabledNotified)
				{
					b.enabledNotified = false;
					if (b is MonoBehaviour mb)
						Call(mb, MessagesOf(b.GetType()).OnDisable);
					b.EngineDisabled();
				}
				if (b.awoken && b is MonoBehaviour mb2)
					Call(mb2, MessagesOf(b.GetType()).OnDestroy);
			}
			c.destroyed = true;
			components.Remove(c);
		}

		// ---- coroutines and invokes ----

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null)
				return null;
			if (!owner.go.activeInHierarchy || owner.destroyed)
			{
				Debug.LogWarning("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, name = name };
			c.stack.Push(routine);
			routines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopRoutines(MonoBehaviour owner, string name)
		{
			foreach (Coroutine c in routines)
			{
				if (c.owner == owner && c.name == name)
					c.done = true;
			}
		}

		/// <summary>Runs the routine to its next yield; a yielded IEnumerator runs nested at once.</summary>
		static void Advance(Coroutine c)
		{
			while (!c.done)
			{
				if (c.stack.Count == 0)
				{
					c.done = true;
					return;
				}
				IEnumerator top = c.stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception ex)
				{
					LogException(ex);
					c.done = true;
					return;
				}
				if (!moved)
				{
					c.stack.Pop();
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested)
				{
					c.stack.Push(nested);
					continue;
				}
				c.wait = y;
				c.waitFrame = frame;
				c.until = y is WaitForSeconds w ? Time + w.seconds : 0f;
				return;
			}
		}

		static bool Ready(Coroutine c)
		{
			if (frame <= c.waitFrame)
				return false;
			if (c.wait is WaitForSeconds)
				return Time >= c.until - 1e-4f;
			if (c.wait is AsyncOperation op)
				return op.isDone;
			if (c.wait is Coroutine other)
				return other.done;
			if (c.wait is WWW www)
				return www.isDone;
			return true;
		}

		internal static void ScheduleInvoke(MonoBehaviour owner, string name, float delay)
		{
			MethodInfo m = FindMethod(owner.GetType(), name, false);
			if (m == null)
			{
				Debug.LogWarning("Trying to Invoke method: " + owner.GetType().Name + "." + name + " couldn't be called.");
				return;
			}
			invokes.Add(new Invocation { owner = owner, method = m, due = Time + delay });
		}

		// ---- the frame ----

		static void RunFrame()
		{
			RunPosts();
			BeginInput();
			var live = components.OfType<MonoBehaviour>().ToList();
			foreach (MonoBehaviour b in live)
			{
				if (b.enabledNotified && !b.started && !b.destroyed)
				{
					b.started = true;
					object r = Call(b, MessagesOf(b.GetType()).Start);
					if (r is IEnumerator e)
						StartRoutine(b, e, "Start");
				}
			}
			foreach (MonoBehaviour b in live)
			{
				if (b.enabledNotified && b.started && !b.destroyed)
					Call(b, MessagesOf(b.GetType()).FixedUpdate);
			}
			foreach (MonoBehaviour b in live)
			{
				if (b.enabledNotified && b.started && !b.destroyed)
					Call(b, MessagesOf(b.GetType()).Update);
			}
			foreach (Coroutine c in routines.ToList())
			{
				if (c.done || c.owner.destroyed)
				{
					c.done = true;
					routines.Remove(c);
				}
				else if (c.owner.enabledNotified && Ready(c))
				{
					// A routine whose owner is disabled or inactive is only paused here and
					// carries on once its owner is enabled again. Unity behaves differently: it
					// keeps a disabled behaviour's coroutines running, and ends them for good when
					// the GameObject is deactivated.
					Advance(c);
				}
			}
			foreach (Invocation inv in invokes.ToList())
			{
				if (inv.owner.destroyed)
				{
					invokes.Remove(inv);
				}
				else if (Time >= inv.due - 1e-4f)
				{
					invokes.Remove(inv);
					Call(inv.owner, inv.method);
				}
			}
			ProgressLoads();
			GUI.drawn.Clear();
			foreach (MonoBehaviour b in live)
			{
				if (b.enabledNotified && b.started && !b.destroyed)
					Call(b, MessagesOf(b.GetType()).OnGUI);
			}
			foreach (var d in destroys.ToList())
			{
				if (Time >= d.Value - 1e-4f)
				{
					destroys.Remove(d);
					DestroyNow(d.Key);
				}
			}
			frame++;
		}

		// ---- scenes ----

		static SceneData BuildScene(string name)
		{
			Action build;
			if (!sceneBuilders.TryGetValue(name, out build))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
				return null;
			}
			var scene = new SceneData(name, false);
			scenes.Add(scene);
			RunBuilder(scene, build, () => objects.Where(o => SceneOf(o) == scene));
			return scene;
		}

		/// <summary>Runs a builder with lifecycle held back, then fills the serialized fields it left null.</summary>
		static void RunBuilder(SceneData target, Action build, Func<IEnumerable<GameObject>> built)
		{
			SceneData saved = building;
			building = target;
			try
			{
				build();
				var made = built().SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
				foreach (MonoBehaviour mb in made)
					Fill(mb, 1);
			}
			finally
			{
				building = saved;
			}
		}

		internal static AsyncOperation LoadAsync(string name, LoadSceneMode mode)
		{
			SceneData scene = BuildScene(name);
			if (scene == null)
				return null;
			var op = new AsyncOperation();
			pendingLoads.Add(new PendingLoad { scene = scene, op = op, mode = mode });
			return op;
		}

		/// <summary>Progress rises by 0.3 a frame up to 0.9; loads activate in request order once allowed.</summary>
		static void ProgressLoads()
		{
			bool blocked = false;
			foreach (PendingLoad p in pendingLoads.ToList())
			{
				p.op.progress = Math.Min(0.9f, p.op.progress + 0.3f);
				if (blocked || p.op.progress < 0.9f - 1e-4f || !p.op.allowSceneActivation)
				{
					blocked = true;
					continue;
				}
				pendingLoads.Remove(p);
				Activate(p.scene, p.mode);
				p.op.progress = 1f;
				p.op.isDone = true;
			}
		}

		static void Activate(SceneData scene, LoadSceneMode mode)
		{
			if (scene.unloaded)
				return;
			if (mode == LoadSceneMode.Single)
			{
				foreach (SceneData other in scenes.ToList())
				{
					if (other != scene && other.loaded)
						Unload(other, false);
				}
			}
			scene.loaded = true;
			Print("[scene] loaded " + scene.name);
			if (mode == LoadSceneMode.Single || activeScene == null || !activeScene.loaded)
				SetActive(scene);
			var made = objects.Where(o => SceneOf(o) == scene).SelectMany(o => o.components).OrderBy(c => c.id).ToList();
			foreach (Component c in made)
				RefreshComponent(c);
			foreach (GameObject root in Roots(scene))
				RefreshTree(root);
		}

		internal static void SetActive(SceneData scene)
		{
			if (activeScene == scene)
				return;
			activeScene = scene;
			Print("[scene] active " + scene.name);
		}

		internal static void Unload(SceneData scene, bool pickActive)
		{
			foreach (GameObject root in Roots(scene))
				Kill(root);
			scene.loaded = false;
			scene.unloaded = true;
			scenes.Remove(scene);
			Print("[scene] unloaded " + scene.name);
			if (activeScene == scene)
			{
				activeScene = null;
				SceneData next = scenes.FirstOrDefault(s => s.loaded);
				if (pickActive && next != null)
					SetActive(next);
			}
		}

		// ---- prefabs ----

		internal static GameObject Template(string path)
		{
			Action<GameObject> build;
			if (!prefabBuilders.TryGetValue(path, out build))
				return null;
			GameObject template = null;
			RunBuilder(templates, () =>
			{
				template = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
				build(template);
			}, () => Walk(template));
			return template;
		}

		// ---- serialized fields ----

		internal static bool IsEngineType(Type t)
		{
			return t.Assembly == typeof(Object).Assembly && t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
		}

		/// <summary>A field Unity serializes: public or [SerializeField], not [NonSerialized], of a serializable type.</summary>
		static bool IsSerialized(FieldInfo f)
		{
			return !f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)
				&& (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && SerializableType(f.FieldType);
		}

		static bool SerializableType(Type t)
		{
			if (t.IsArray)
				return SerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return SerializableType(t.GetGenericArguments()[0]);
			return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsUserSerializable(t);
		}

		/// <summary>Serialized fields of the game's classes, all fields of engine classes (which game levels only leaves out).</summary>
		static IEnumerable<FieldInfo> FieldsOf(Type type, bool gameLevelsOnly)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				bool engine = IsEngineType(t);
				if (engine && gameLevelsOnly)
					yield break;
				foreach (FieldInfo f in t.GetFields(flags))
				{
					if (engine ? !f.IsInitOnly : IsSerialized(f))
						yield return f;
				}
			}
		}

		static void Fill(MonoBehaviour mb, int depth)
		{
			if (IsEngineType(mb.GetType()))
				return;
			foreach (FieldInfo f in FieldsOf(mb.GetType(), true))
			{
				if (!f.FieldType.IsValueType && f.GetValue(mb) == null)
				{
					object v = MakeValue(f.FieldType, f.Name, mb.go, depth);
					if (v != null)
						f.SetValue(mb, v);
				}
			}
		}

		static readonly Type[] placeholderTypes = { typeof(Sprite), typeof(AudioClip), typeof(Texture), typeof(Texture2D), typeof(Material), typeof(TextAsset), typeof(RuntimeAnimatorController) };

		/// <summary>What Unity's loading gives an unset serialized field (owner null: no objects are made).</summary>
		static object MakeValue(Type t, string name, GameObject owner, int depth)
		{
			if (t == typeof(string))
				return "";
			if (t.IsArray)
				return Array.CreateInstance(t.GetElementType(), 0);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return Activator.CreateInstance(t);
			if (Array.IndexOf(placeholderTypes, t) >= 0)
				return Resources.Placeholder(t, name);
			// Unity leaves an unassigned GameObject reference null. Here the field instead gets
			// the owner's direct child of the field's name, or a new empty child of that name when
			// there is none.
			if (owner != null && t == typeof(GameObject))
			{
				Transform named = owner.tr.Find(name);
				return named != null ? named.go : ChildNamed(owner, name);
			}
			if (owner != null && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters)
			{
				Transform named = owner.tr.Find(name);
				Component found = named == null ? null : named.go.GetComponent(t);
				if (found != null)
					return found;
				// Unity leaves an unassigned component reference null. Here the field gets a newly
				// added component of the field's type. It goes on the child named after the field,
				// which is made first if missing, and its own fields are filled one level deeper.
				Component c = (named != null ? named.go : ChildNamed(owner, name)).AddComponent(t);
				if (depth < 2 && c is MonoBehaviour mb)
					Fill(mb, depth + 1);
				return c;
			}
			if (IsUserSerializable(t) && depth < 4 && t.GetConstructor(global::System.Type.EmptyTypes) != null)
			{
				object inst = Activator.CreateInstance(t);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (IsSerialized(f) && !f.FieldType.IsValueType && f.GetValue(inst) == null)
						f.SetValue(inst, MakeValue(f.FieldType, f.Name, null, depth + 1));
				}
				return inst;
			}
			return null;
		}

		/// <summary>A [Serializable] class of the game's own (not a BCL or engine type), as Unity serializes inline.</summary>
		static bool IsUserSerializable(Type t)
		{
			return t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
				&& t.Assembly != typeof(object).Assembly && !(t.Namespace ?? "").StartsWith("System");
		}

		static GameObject ChildNamed(GameObject owner, string name)
		{
			var child = new GameObject(name);
			child.tr.SetParentRaw(owner.tr);
			return child;
		}

		// ---- Instantiate ----

		internal static Object Clone(Object original, Transform parent, bool placed, Vector3 pos, Quaternion rot)
		{
			if ((object)original == null || original.destroyed)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.go;
			if ((object)source == null)
			{
				var copy = (Object)memberwiseClone.Invoke(original, null);
				copy.id = Object.NextId();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CloneTree(source, map, pairs);
			root.name = source.name + "(Clone)";
			foreach (var p in pairs)
			{
				if (p.Key is Behaviour sb)
					((Behaviour)p.Value).enabledSelf = sb.enabledSelf;
				foreach (FieldInfo f in FieldsOf(p.Key.GetType(), false))
					f.SetValue(p.Value, CopyValue(f.GetValue(p.Key), map, 0));
			}
			if (parent != null)
				root.tr.SetParentRaw(parent.Live);
			if (placed)
			{
				root.tr.position = pos;
				root.tr.rotation = rot;
			}
			RefreshTree(root);
			object result;
			return map.TryGetValue(original, out result) ? (Object)result : root;
		}

		static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var dst = new GameObject(src.name);
			dst.activeSelfFlag = src.activeSelfFlag;
			if (src.tr is RectTransform)
				dst.EnsureRectTransform();
			dst.tr.CopyPose(src.tr);
			map[src] = dst;
			map[src.tr] = dst.tr;
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed)
					continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				dst.AttachRaw(copy);
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in src.tr.children)
				CloneTree(child.go, map, pairs).tr.SetParentRaw(dst.tr);
			return dst;
		}

		static object CopyValue(object v, Dictionary<object, object> map, int depth)
		{
			object mapped;
			if (v == null || v is string || v.GetType().IsValueType)
				return v;
			if (v is Object)
				return map.TryGetValue(v, out mapped) ? mapped : v;
			Type t = v.GetType();
			if (v is Array a)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
					copy.SetValue(CopyValue(a.GetValue(i), map, depth), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)v)
					list.Add(CopyValue(item, map, depth));
				return list;
			}
			if (IsUserSerializable(t) && depth < 4)
			{
				object copy = memberwiseClone.Invoke(v, null);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
				return copy;
			}
			return v;
		}

		// ---- reset ----

		static void ResetCore()
		{
			foreach (GameObject go in objects)
				go.destroyed = true;
			foreach (Component c in components)
				c.destroyed = true;
			objects.Clear();
			components.Clear();
			scenes.Clear();
			pendingLoads.Clear();
			routines.Clear();
			invokes.Clear();
			destroys.Clear();
			sceneBuilders.Clear();
			prefabBuilders.Clear();
			activeScene = null;
			persistent = new SceneData("DontDestroyOnLoad", true);
			templates = new SceneData("(prefab templates)", false);
			building = null;
			frame = 0;
			UnityEngine.Random.Reseed();
		}
	}
}
