// Stand-in of the Spine runtime (spine-csharp and spine-unity) for running the game outside Unity.
// No skeleton is drawn: each animation is a clock of 1 s. At the middle of an animation that carries an
// event (the skeleton's data, set on the prefab) it raises Event, at its end Complete, and a looping one
// starts again. TimeScale scales the clock; 0 pauses it.
using System;
using System.Collections.Generic;
using System.Linq;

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
		private readonly Dictionary<string, string> midEvents;

		/// <summary>
		/// A state with its own clock and listeners; midEvents: animation name → the event it raises at its middle.
		/// </summary>
		internal AnimationState(Dictionary<string, string> midEvents)
		{
			TimeScale = 1f;
			this.midEvents = midEvents;
		}

		public float TimeScale { get; set; }

		/// <summary>
		/// Replaces what plays on the track; the replaced entry raises nothing more.
		/// </summary>
		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			var entry = new TrackEntry(new Animation(animationName, 1f), loop);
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
			midEvents.TryGetValue(entry.Animation.Name, out eventName);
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
		[Serializable]
		public class MidEvent
		{
			public string animation;
			public string name;
		}

		/// <summary>
		/// The events raised at the middle of an animation: the skeleton's data, set on the prefab.
		/// </summary>
		public List<MidEvent> midEvents = new List<MidEvent>();

		public Spine.AnimationState state;

		private void Awake()
		{
			state = new Spine.AnimationState(midEvents.ToDictionary(e => e.animation, e => e.name));
		}

		private void Update()
		{
			state.Update(UnityEngine.Time.deltaTime);
		}
	}
}
