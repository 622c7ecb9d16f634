// Stand-in of the Unity engine for running the game outside Unity: Object (with Unity's fake
// null), GameObject, Component, Transform, Behaviour and MonoBehaviour. The lifecycle itself lives
// in EngineCore.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
	public class Object
	{
		static int lastId;
		internal int id = NextId();
		internal bool destroyed;
		string objectName = "";

		public string name
		{
			get { return this is Component c && (object)c.go != null ? c.go.name : objectName; }
			set
			{
				if (this is Component c && (object)c.go != null)
					c.go.name = value;
				else
					objectName = value;
			}
		}

		internal static int NextId()
		{
			return global::System.Threading.Interlocked.Increment(ref lastId);
		}

		static bool IsAlive(Object o)
		{
			return (object)o != null && !o.destroyed;
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = (object)x == null, yNull = (object)y == null;
			if (xNull && yNull)
				return true;
			if (yNull)
				return !IsAlive(x);
			if (xNull)
				return !IsAlive(y);
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public static implicit operator bool(Object o)
		{
			return IsAlive(o);
		}

		public override bool Equals(object other)
		{
			return other is Object o ? this == o : (other == null && !IsAlive(this));
		}

		public override int GetHashCode()
		{
			return id;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Engine.Clone(original, null, false, Vector3.zero, Quaternion.identity);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Engine.Clone(original, parent, false, Vector3.zero, Quaternion.identity);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Engine.Clone(original, null, true, position, rotation);
		}

		/// <summary>Takes effect at the end of the frame (after t seconds if given).</summary>
		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if ((object)obj != null)
				Engine.QueueDestroy(obj, t);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			Engine.KeepOnLoad(target);
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in Engine.FindLive(type))
				return o;
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var list = new List<T>();
			foreach (Object o in Engine.FindLive(typeof(T)))
				list.Add((T)o);
			return list.ToArray();
		}
	}

	public class ScriptableObject : Object
	{
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform tr;
		internal bool activeSelfFlag = true;
		internal SceneData scene;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			tr = new Transform();
			tr.go = this;
			components.Add(tr);
			Engine.Register(this);
		}

		public Transform transform { get { return tr; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelfFlag; } }

		public bool activeInHierarchy
		{
			get { return activeSelfFlag && (tr.parentT == null || tr.parentT.go.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (activeSelfFlag == value)
				return;
			activeSelfFlag = value;
			Engine.RefreshTree(this);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		/// <summary>Unity's AddComponent(Type); also used by the start program's scene builders.</summary>
		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (type == typeof(RectTransform))
					EnsureRectTransform();
				return tr;
			}
			if (type.IsAbstract || type.IsInterface || !typeof(Component).IsAssignableFrom(type))
			{
				Debug.LogError("Cannot add component of type " + type.Name + " to " + name);
				return null;
			}
			if (typeof(EventSystems.UIBehaviour).IsAssignableFrom(type))
				EnsureRectTransform();
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (req.m_Type0 != null && GetComponent(req.m_Type0) == null)
					AddComponent(req.m_Type0);
			}
			// DisallowMultipleComponent is not checked here, so a second instance is added,
			// whereas Unity refuses it and logs an error.
			var c = (Component)Activator.CreateInstance(type, true);
			AttachRaw(c);
			Engine.RefreshComponent(c);
			return c;
		}

		internal void AttachRaw(Component c)
		{
			c.go = this;
			components.Add(c);
			Engine.Register(c);
		}

		/// <summary>UI objects carry a RectTransform; it takes the plain Transform's place.</summary>
		internal void EnsureRectTransform()
		{
			if (tr is RectTransform)
				return;
			var old = tr;
			var rt = new RectTransform();
			rt.go = this;
			rt.CopyPose(old);
			rt.parentT = old.parentT;
			if (old.parentT != null)
				old.parentT.children[old.parentT.children.IndexOf(old)] = rt;
			rt.children.AddRange(old.children);
			foreach (Transform child in rt.children)
				child.parentT = rt;
			old.children.Clear();
			old.replacedBy = rt;
			components[components.IndexOf(old)] = rt;
			Engine.Replace(old, rt);
			tr = rt;
		}

		public T GetComponent<T>()
		{
			Component c = GetComponent(typeof(T));
			return c == null ? default(T) : (T)(object)c;
		}

		internal Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c) && !c.destroyed)
					return c;
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>()
		{
			var list = new List<T>();
			Collect(this, typeof(T), list, false);
			return list.ToArray();
		}

		internal static bool Collect<T>(GameObject go, Type type, List<T> list, bool firstOnly)
		{
			if (!go.activeInHierarchy)
				return false;
			foreach (Component c in go.components)
			{
				if (type.IsInstanceOfType(c) && !c.destroyed)
				{
					list.Add((T)(object)c);
					if (firstOnly)
						return true;
				}
			}
			foreach (Transform child in go.tr.children.ToArray())
			{
				if (Collect(child.go, type, list, firstOnly))
					return true;
			}
			return false;
		}

		/// <summary>Active objects of the loaded scenes by name, or by a path "A/B" ("/A/B": A is a root).</summary>
		public static GameObject Find(string name)
		{
			return Engine.FindByPath(name);
		}
	}

	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go == null ? null : go.tr; } }

		public T GetComponent<T>()
		{
			return go.GetComponent<T>();
		}

		public Component GetComponent(Type type)
		{
			return go.GetComponent(type);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return go.GetComponentsInChildren<T>();
		}

		public T GetComponentInChildren<T>()
		{
			var list = new List<T>();
			GameObject.Collect(go, typeof(T), list, true);
			return list.Count > 0 ? list[0] : default(T);
		}
	}

	public class Behaviour : Component
	{
		internal bool enabledSelf = true;
		internal bool awoken;
		internal bool started;
		internal bool enabledNotified;

		public bool enabled
		{
			get { return enabledSelf; }
			set
			{
				if (enabledSelf == value)
					return;
				enabledSelf = value;
				Engine.RefreshComponent(this);
			}
		}

		internal virtual void EngineEnabled()
		{
		}

		internal virtual void EngineDisabled()
		{
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Engine.StartRoutine(this, routine, null);
		}

		/// <summary>Starts the (private) method of that name, passing value when it takes one parameter.</summary>
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var method = Engine.FindMethod(GetType(), methodName, true);
			if (method == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] args = method.GetParameters().Length == 1 ? new object[] { value } : null;
			return Engine.StartRoutine(this, (IEnumerator)Engine.Call(this, method, args), methodName);
		}

		public void StopCoroutine(string methodName)
		{
			Engine.StopRoutines(this, methodName);
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null)
				routine.done = true;
		}

		public void Invoke(string methodName, float time)
		{
			Engine.ScheduleInvoke(this, methodName, time);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform parentT;
		internal Transform replacedBy;
		internal readonly List<Transform> children = new List<Transform>();
		internal Vector3 localPos = Vector3.zero;
		internal Quaternion localRot = Quaternion.identity;
		internal Vector3 localScl = Vector3.one;

		internal Transform Live { get { return replacedBy != null ? replacedBy.Live : this; } }

		internal virtual void CopyPose(Transform from)
		{
			localPos = from.localPos;
			localRot = from.localRot;
			localScl = from.localScl;
		}

		public Transform parent
		{
			get { return parentT; }
			set { SetParent(value, true); }
		}

		public int childCount { get { return children.Count; } }

		public Vector3 localPosition
		{
			get { return localPos; }
			set { localPos = value; }
		}

		public Vector3 localScale
		{
			get { return localScl; }
			set { localScl = value; }
		}

		Vector3 LossyScale
		{
			get { return parentT == null ? localScl : Vector3.Scale(parentT.LossyScale, localScl); }
		}

		public Vector3 position
		{
			get { return parentT == null ? localPos : parentT.ToWorld(localPos); }
			set { localPos = parentT == null ? value : parentT.ToLocal(value); }
		}

		public Quaternion rotation
		{
			get { return parentT == null ? localRot : Quaternion.Multiply(parentT.rotation, localRot); }
			set { localRot = parentT == null ? value : Quaternion.Multiply(Quaternion.Inverse(parentT.rotation), value); }
		}

		Vector3 ToWorld(Vector3 local)
		{
			return position + Quaternion.Rotate(rotation, Vector3.Scale(LossyScale, local));
		}

		Vector3 ToLocal(Vector3 world)
		{
			Vector3 v = Quaternion.Rotate(Quaternion.Inverse(rotation), world - position);
			Vector3 s = LossyScale;
			return new Vector3(s.x == 0f ? 0f : v.x / s.x, s.y == 0f ? 0f : v.y / s.y, s.z == 0f ? 0f : v.z / s.z);
		}

		public void SetParent(Transform parent)
		{
			SetParent(parent, true);
		}

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			parent = parent == null ? null : parent.Live;
			if (parent == parentT)
				return;
			Vector3 pos = position;
			Quaternion rot = rotation;
			SetParentRaw(parent);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
			}
			Engine.RefreshTree(go);
		}

		internal void SetParentRaw(Transform parent)
		{
			if (parentT != null)
			{
				go.scene = Engine.SceneOf(go);
				parentT.children.Remove(this);
			}
			parentT = parent;
			if (parent != null)
				parent.children.Add(this);
		}

		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in t.children)
				{
					if (child.go.name == part)
					{
						next = child;
						break;
					}
				}
				if (next == null)
					return null;
				t = next;
			}
			return t;
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}

		public void DetachChildren()
		{
			foreach (Transform child in children.ToArray())
				child.SetParent(null, true);
		}

		/// <summary>
		/// A root object keeps its place in this stub, unlike Unity, which reorders it among the
		/// scene's root objects.
		/// </summary>
		public void SetSiblingIndex(int index)
		{
			if (parentT == null)
				return;
			var list = parentT.children;
			list.Remove(this);
			list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}
	}

	public class RectTransform : Transform
	{
		internal Vector2 anchoredPos;
		internal Vector2 size = new Vector2(100f, 100f);

		public Vector2 anchoredPosition
		{
			get { return anchoredPos; }
			set { anchoredPos = value; }
		}

		public Vector2 sizeDelta
		{
			get { return size; }
			set { size = value; }
		}

		internal override void CopyPose(Transform from)
		{
			base.CopyPose(from);
			if (from is RectTransform r)
			{
				anchoredPos = r.anchoredPos;
				size = r.size;
			}
		}
	}
}
