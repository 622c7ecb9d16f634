// Stand-in of the Unity engine for running the game outside Unity: renderers (values only),
// Animator and AudioSource with clocks that follow game time, and Camera with a plain
// orthographic mapping.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material shared;

		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";

		public Material material
		{
			get
			{
				if (shared == null)
					shared = new Material { name = name + " (Instance)" };
				return shared;
			}
		}

		/// <summary>
		/// Always one element, the single material, whereas Unity returns every material of the
		/// renderer.
		/// </summary>
		public Material[] materials { get { return new[] { material }; } }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class MeshRenderer : Renderer
	{
	}

	public class ParticleSystem : Component
	{
		public float duration { get; internal set; } = 5f;
	}

	public struct AnimatorStateInfo
	{
		internal string state;
		internal float time;

		public float normalizedTime { get { return time; } }
		public int fullPathHash { get { return Animator.Hash(state); } }

		public bool IsName(string name)
		{
			return name == state || name == "Base Layer." + state;
		}
	}

	/// <summary>One layer; the current state's normalizedTime grows by speed per second (each state lasts 1 s).</summary>
	public class Animator : Behaviour
	{
		static readonly Dictionary<int, string> names = new Dictionary<int, string>();
		readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
		string state = "";
		float baseTime;
		float since = Engine.Time;
		float speedValue = 1f;

		internal static int Hash(string name)
		{
			unchecked
			{
				int h = (int)2166136261;
				foreach (char c in name ?? "")
					h = (h ^ c) * 16777619;
				lock (names)
					names[h] = name;
				return h;
			}
		}

		float Current { get { return baseTime + (Engine.Time - since) * speedValue; } }

		public float speed
		{
			get { return speedValue; }
			set
			{
				baseTime = Current;
				since = Engine.Time;
				speedValue = value;
			}
		}

		/// <summary>
		/// Always 1 here; the layer argument of Play is ignored.
		/// </summary>
		public int layerCount { get { return 1; } }

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			float start = float.IsNegativeInfinity(normalizedTime) ? (stateName == state ? Current : 0f) : normalizedTime;
			state = stateName ?? "";
			baseTime = start;
			since = Engine.Time;
		}

		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			string n;
			lock (names)
				names.TryGetValue(stateNameHash, out n);
			Play(n ?? "", layer, normalizedTime);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { state = state, time = Current };
		}

		T Get<T>(int id)
		{
			object v;
			return parameters.TryGetValue(id, out v) && v is T t ? t : default(T);
		}

		public bool GetBool(int id) { return Get<bool>(id); }
		public float GetFloat(int id) { return Get<float>(id); }
		public int GetInteger(int id) { return Get<int>(id); }
		public void SetBool(int id, bool value) { parameters[id] = value; }
		public void SetBool(string name, bool value) { parameters[Hash(name)] = value; }
		public void SetFloat(int id, float value) { parameters[id] = value; }
		public void SetInteger(int id, int value) { parameters[id] = value; }
		/// <summary>
		/// The trigger stays set for good, unlike Unity, where the transition that consumes it
		/// resets it; no parameter here ever changes the state.
		/// </summary>
		public void SetTrigger(string name) { parameters[Hash(name)] = true; }

		/// <summary>The bools and triggers that are set, for the runner's Screen().</summary>
		internal string SetFlags()
		{
			lock (names)
				return string.Concat(parameters.Where(p => p.Value is true).Select(p => " " + names[p.Key] + "=on"));
		}
	}

	/// <summary>Plays by game time: isPlaying turns false clip.length seconds after Play unless looping.</summary>
	public class AudioSource : Behaviour
	{
		float startedAt;
		bool playing;
		float oneShotEnd = -1f;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;

		float Elapsed { get { return Engine.Time - startedAt; } }
		float ClipLength { get { return clip == null ? 0f : clip.length; } }

		public bool isPlaying
		{
			get { return (playing && (loop || Elapsed < ClipLength)) || Engine.Time < oneShotEnd; }
		}

		public float time
		{
			get
			{
				if (!playing || ClipLength <= 0f)
					return 0f;
				// a clip that has played to its end is back at 0, as in Unity
				return loop ? Elapsed % ClipLength : Elapsed < ClipLength ? Elapsed : 0f;
			}
		}

		public void Play()
		{
			if (clip == null)
				return;
			Engine.Print("[audio] play " + clip.name);
			playing = true;
			startedAt = Engine.Time;
		}

		public void PlayOneShot(AudioClip clip)
		{
			if (clip == null)
				return;
			Engine.Print("[audio] play " + clip.name);
			oneShotEnd = Math.Max(oneShotEnd, Engine.Time + clip.length);
		}

		public void Stop()
		{
			playing = false;
			oneShotEnd = -1f;
		}

		internal override void EngineEnabled()
		{
			if (playOnAwake && clip != null)
				Play();
		}

		internal override void EngineDisabled()
		{
			Stop();
		}
	}

	public class AudioListener : Behaviour
	{
	}

	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5f;
		public RenderTexture targetTexture { get; set; }

		static IEnumerable<Camera> Live { get { return Engine.FindLive(typeof(Camera)).Cast<Camera>().Where(c => c.enabled); } }

		/// <summary>The first enabled camera of the loaded scenes; one persistent "Main Camera" is made when there is none.</summary>
		public static Camera main
		{
			get
			{
				// Takes any enabled camera, unlike Unity, which gives only an enabled camera
				// tagged MainCamera and null when there is none instead of making one.
				Camera cam = Live.FirstOrDefault();
				if (cam == null)
				{
					cam = Engine.NewObject(Engine.persistent, "Main Camera").AddComponent<Camera>();
				}
				return cam;
			}
		}

		public static Camera[] allCameras { get { return Live.ToArray(); } }
		public static int allCamerasCount { get { return Live.Count(); } }

		float HalfWidth { get { return orthographicSize * Screen.width / Screen.height; } }

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			return new Vector3(
				(position.x - c.x) / HalfWidth * Screen.width / 2f + Screen.width / 2f,
				(position.y - c.y) / orthographicSize * Screen.height / 2f + Screen.height / 2f,
				position.z - c.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (position.x - 0.5f) * 2f * HalfWidth, c.y + (position.y - 0.5f) * 2f * orthographicSize, c.z + position.z);
		}

		/// <summary>
		/// Draws nothing, unlike Unity, which renders the camera's view into targetTexture or the
		/// screen.
		/// </summary>
		public void Render()
		{
		}
	}
}
