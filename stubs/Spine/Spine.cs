// Stand-in of the Spine runtime (spine-csharp and spine-unity) for running the game outside Unity.
// No skeleton is drawn: each animation is a clock of a fixed length (1 s, or a length a caller sets
// per name). At the middle of an animation that carries an event (the attacks carry "hit") it raises
// Event, at its end Complete, and a looping one starts again. TimeScale scales the clock; 0 pauses it.
using System.Collections.Generic;

namespace Spine
{
	public class Animation
	{
		public Animation(string name, float duration)
		{
			Name = name;
			Duration = duration;
		}

		public string Name { get; private set; }

		public float Duration { get; private set; }
	}

	public class TrackEntry
	{
		internal bool loop;
		internal float time;
		internal bool ended;

		internal TrackEntry(Animation animation, bool loop)
		{
			Animation = animation;
			this.loop = loop;
		}

		public Animation Animation { get; private set; }
	}

	public class Event
	{
		public Event(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
	}

	public class AnimationState
	{
		public delegate void TrackEntryDelegate(TrackEntry trackEntry);

		public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Spine.Event e);

		public event TrackEntryDelegate Complete;

		public event TrackEntryEventDelegate Event;

		private readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();

		public AnimationState()
		{
			TimeScale = 1f;
			DefaultLength = 1f;
			Lengths = new Dictionary<string, float>();
			MidEvents = new Dictionary<string, string>
			{
				{ "Attack1", "hit" },
				{ "Attack2", "hit" },
				{ "Attack3", "hit" },
			};
		}

		/// <summary>
		/// A new state (own clock and listeners) with the lengths and events of another.
		/// </summary>
		public AnimationState(AnimationState settings) : this()
		{
			DefaultLength = settings.DefaultLength;
			Lengths = new Dictionary<string, float>(settings.Lengths);
			MidEvents = new Dictionary<string, string>(settings.MidEvents);
		}

		public float TimeScale { get; set; }

		/// <summary>
		/// Length in seconds of an animation not listed in Lengths.
		/// </summary>
		public float DefaultLength { get; set; }

		/// <summary>
		/// Length in seconds per animation name.
		/// </summary>
		public Dictionary<string, float> Lengths { get; private set; }

		/// <summary>
		/// Animation name → name of the event it raises at its middle.
		/// </summary>
		public Dictionary<string, string> MidEvents { get; private set; }

		/// <summary>
		/// Replaces what plays on the track; the replaced entry raises nothing more.
		/// </summary>
		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			float length;
			if (!Lengths.TryGetValue(animationName, out length))
			{
				length = DefaultLength;
			}
			var entry = new TrackEntry(new Animation(animationName, length), loop);
			tracks[trackIndex] = entry;
			return entry;
		}

		public void Update(float delta)
		{
			foreach (int track in new List<int>(tracks.Keys))
			{
				Advance(track, tracks[track], delta * TimeScale);
			}
		}

		private void Advance(int track, TrackEntry entry, float delta)
		{
			float length = System.Math.Max(entry.Animation.Duration, 0.001f);
			string eventName;
			MidEvents.TryGetValue(entry.Animation.Name, out eventName);
			while (!entry.ended && delta > 0f)
			{
				float after = entry.time + delta;
				if (eventName != null && entry.time < length / 2f && after >= length / 2f)
				{
					entry.time = length / 2f;
					Event?.Invoke(entry, new Spine.Event(eventName));
					if (tracks[track] != entry)
					{
						return;
					}
				}
				if (after < length)
				{
					entry.time = after;
					return;
				}
				delta = after - length;
				entry.time = length;
				Complete?.Invoke(entry);
				if (tracks[track] != entry)
				{
					return;
				}
				if (entry.loop)
				{
					entry.time = 0f;
				}
				else
				{
					entry.ended = true;
				}
			}
		}
	}
}

namespace Spine.Unity
{
	public class SkeletonAnimation : UnityEngine.MonoBehaviour
	{
		/// <summary>
		/// Set lengths and events here (also on a prefab); each instance gets its own copy in Awake.
		/// </summary>
		public Spine.AnimationState state = new Spine.AnimationState();

		private void Awake()
		{
			state = new Spine.AnimationState(state);
		}

		private void Update()
		{
			state.Update(UnityEngine.Time.deltaTime);
		}
	}
}
