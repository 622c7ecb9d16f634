// Stand-in of the Unity engine for running the game outside Unity: Application, Input, Screen,
// Time, Debug, the immediate-mode GUI (inert), yield instructions, attributes and Android bridges.
using System;
using System.Collections;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, PS3 = 9, XBOX360 = 10
	}

	public enum NetworkReachability
	{
		NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork
	}

	public enum KeyCode
	{
		None, Tab, Space, S
	}

	public enum TouchPhase
	{
		Began, Moved, Stationary, Ended, Canceled
	}

	public enum TextAnchor
	{
		UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight
	}

	public enum TextureFormat
	{
		RGB24 = 3
	}

	public static class Application
	{
		/// <summary>
		/// Always LinuxPlayer in this stub, unlike Unity, which reports the platform the player
		/// actually runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

		public static NetworkReachability internetReachability
		{
			get { return Engine.NetworkReachable ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
		}

		public static void OpenURL(string url)
		{
			Engine.Print("[browser] " + url);
		}

		public static void CaptureScreenshot(string filename)
		{
			Engine.Print("[screenshot] " + filename);
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Engine.Print(message == null ? "Null" : message.ToString());
		}

		public static void LogWarning(object message)
		{
			Engine.Print("[warning] " + (message == null ? "Null" : message.ToString()));
		}

		public static void LogError(object message)
		{
			Engine.Print("[error] " + (message == null ? "Null" : message.ToString()));
		}
	}

	public static class Time
	{
		/// <summary>
		/// Fixed at one sixtieth of a second, unlike Unity, which gives the measured time of the
		/// last frame.
		/// </summary>
		public static float deltaTime { get { return 1f / 60f; } }
		public static float unscaledDeltaTime { get { return 1f / 60f; } }
		public static float time { get { return Engine.Time; } }
	}

	public struct Touch
	{
		public int fingerId { get; internal set; }
		public Vector2 position { get; internal set; }
		public Vector2 deltaPosition { get; internal set; }
		public float deltaTime { get; internal set; }
		public TouchPhase phase { get; internal set; }
	}

	public sealed class Gyroscope
	{
		public bool enabled { get; set; }
		public Quaternion attitude { get { return Quaternion.identity; } }
	}

	/// <summary>Fed by Engine.Tap/Key: mouse button 0 and keys only; no touches on this platform.</summary>
	public static class Input
	{
		static Vector3 mousePos;
		static bool down, up, held;
		static readonly List<KeyCode> keysDown = new List<KeyCode>();
		static readonly Gyroscope gyroscope = new Gyroscope();

		public static Vector3 mousePosition { get { return mousePos; } }
		public static bool touchSupported { get { return false; } }
		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return new Touch[0]; } }
		public static Gyroscope gyro { get { return gyroscope; } }

		/// <summary>
		/// Only button 0 is ever reported, unlike Unity, which also tracks the right and middle
		/// buttons.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

		internal static void BeginFrame(List<KeyCode> keys)
		{
			down = false;
			up = false;
			keysDown.Clear();
			keysDown.AddRange(keys);
		}

		internal static void Press(Vector2 at)
		{
			mousePos = new Vector3(at.x, at.y, 0f);
			down = true;
			held = true;
		}

		internal static void Release()
		{
			up = true;
			held = false;
		}

		internal static void Clear()
		{
			BeginFrame(new List<KeyCode>());
			held = false;
			mousePos = Vector3.zero;
			gyroscope.enabled = false;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 750 by 1334 pixels, unlike Unity, which gives the real window or display size.
		/// </summary>
		public static int width { get { return 750; } }
		public static int height { get { return 1334; } }
		public static int sleepTimeout { get; set; }
		public static Resolution currentResolution { get { return new Resolution { width = 750, height = 1334 }; } }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class SystemInfo
	{
		public static bool supportsGyroscope { get { return false; } }
		public static string deviceModel { get { return "StandIn"; } }
	}

	// ---- immediate-mode GUI and drawing: inert, values kept ----

	public static class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static int depth { get; set; }
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		/// <summary>What OnGUI drew this frame, for the runner's Screen().</summary>
		internal static readonly global::System.Collections.Generic.List<string> drawn = new global::System.Collections.Generic.List<string>();

		public static void DrawTexture(Rect position, Texture image)
		{
			drawn.Add("texture " + (image == null ? "none" : image.name) + " alpha=" + color.a.ToString("0.00", global::System.Globalization.CultureInfo.InvariantCulture));
		}

		public static void Label(Rect position, string text, GUIStyle style)
		{
			drawn.Add("label \"" + text + "\"");
		}
	}

	public enum EventType { Repaint = 7 }

	/// <summary>The GUI event being handled: the engine calls OnGUI once a frame, to repaint.</summary>
	public sealed class Event
	{
		public static Event current { get; } = new Event();
		public EventType type { get { return EventType.Repaint; } }
	}

	public sealed class GUIStyleState
	{
		public Color textColor { get; set; }
		public Texture2D background { get; set; }
	}

	public sealed class GUIStyle
	{
		public GUIStyleState normal { get; } = new GUIStyleState();
		public int fontSize { get; set; }
	}

	public static class GUIUtility
	{
		/// <summary>
		/// GUI.matrix is left unchanged here, unlike Unity, which multiplies it by a scaling about
		/// the pivot.
		/// </summary>
		public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint)
		{
		}
	}

	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest)
		{
		}
	}

	// ---- yield instructions ----

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string name;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal int waitFrame;
		internal float until;
		internal bool done;
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
	}

	// ---- attributes ----

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public abstract class PropertyAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public sealed class RangeAttribute : PropertyAttribute
	{
		public readonly float min;
		public readonly float max;

		public RangeAttribute(float min, float max)
		{
			this.min = min;
			this.max = max;
		}
	}

	/// <summary>
	/// Takes one type only, unlike Unity's attribute, which also has constructors for two and three
	/// types.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;

		public RequireComponent(Type requiredComponent)
		{
			m_Type0 = requiredComponent;
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class DisallowMultipleComponent : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName, int order)
		{
		}
	}

	// ---- Android bridges: no Java here; calls give defaults (an empty object where one is asked for) ----

	public class AndroidJavaObject : IDisposable
	{
		public FieldType Get<FieldType>(string fieldName)
		{
			return Blank<FieldType>();
		}

		public FieldType GetStatic<FieldType>(string fieldName)
		{
			return Blank<FieldType>();
		}

		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			return Blank<ReturnType>();
		}

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			return Blank<ReturnType>();
		}

		static T Blank<T>()
		{
			return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject() : default(T);
		}

		public void Dispose()
		{
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className)
		{
		}
	}
}

namespace UnityEngine.Internal
{
	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field)]
	public sealed class DefaultValueAttribute : Attribute
	{
		public DefaultValueAttribute(string value)
		{
			Value = value;
		}

		public object Value { get; }
	}
}
