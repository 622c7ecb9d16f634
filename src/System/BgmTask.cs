/*
 * Carries out one fade request on an AudioSource: either play a clip fading up to a target volume,
 * or fade out and stop. Update is called once per frame and moves from an Init step to a Fade
 * step. It returns 1 when the fade is done, 0 while it continues, and -1 only for an order or step
 * with no case. The play fade adds volume/fadeTime per second up to the target; the stop fade uses
 * the source's volume at creation as its rate.
 */
using UnityEngine;

namespace Game.System
{
	public class BgmTask
	{
		public const int UPDATE_RESULT_SUCCESS = 1;
		public const int UPDATE_RESULT_CONTINUE = 0;
		public const int UPDATE_RESULT_ERROR = -1;

		public enum Order
		{
			Play,
			Stop,
		}
		private enum Step
		{
			Init,
			Fade,
		}
		private Step step;

		public Order order { get; private set; }

		private AudioSource audioSource;
		public AudioClip audioClip { get; private set; }
		private float volume;
		private float fadeTime;

		private BgmTask(Order order, AudioSource audioSource, AudioClip audioClip, float volume, float fadeTime)
		{
			this.order		= order;
			this.step		= Step.Init;
			this.audioSource	= audioSource;
			this.audioClip	= audioClip;
			this.volume		= volume;
			this.fadeTime	= fadeTime;
		}
		private BgmTask(Order order, AudioSource audioSource, float fadeTime)
		{
			this.order		= order;
			this.step		= Step.Init;
			this.audioSource	= audioSource;
			this.audioClip	= null;
			// A stop task takes the source's current volume as its rate base, so fading out from
			// any level takes about fadeTime seconds.
			this.volume		= audioSource.volume;
			this.fadeTime	= fadeTime;
		}
		public static BgmTask CreatePlayTask(AudioSource audioSource, AudioClip audioClip, float volume, float fadeTime)
		{
			return new BgmTask(Order.Play, audioSource, audioClip, volume, fadeTime);
		}
		public static BgmTask CreateStopTask(AudioSource audioSource, float fadeTime)
		{
			return new BgmTask(Order.Stop, audioSource, fadeTime);
		}

		public int Update()
		{
			int result = -1;

			switch (order)
			{
				case Order.Play:
					result = UpdatePlay();
					break;

				case Order.Stop:
					result = UpdateStop();
					break;
			}

			return result;
		}
		public void ChangeVolume(float newVolume)
		{
			if (Order.Play == order)
			{
				// Only a play task takes the new target; a stop task keeps fading at its captured
				// rate.
				volume = newVolume;
			}
		}

		private void NextStep()
		{
			// Used only to move from Init to Fade, once per task.
			step = step + 1;
		}
		private int UpdatePlay()
		{
			int result = -1;

			switch (step)
			{
				case Step.Init:
					result = UpdatePlaySubInit();
					break;

				case Step.Fade:
					result = UpdatePlaySubFade();
					break;
			}

			return result;
		}
		private int UpdatePlaySubInit()
		{
			NextStep();
			// If the same clip is already playing it keeps running at its current volume and the
			// fade continues from there; otherwise the new clip starts silent. The short-circuit
			// means clip is read only while the source is playing.
			if(audioSource.isPlaying == false || audioSource.clip.name != audioClip.name)
			{
				audioSource.clip	= audioClip;
				audioSource.volume	= 0.0f;
				audioSource.Play();
			}
			return UPDATE_RESULT_CONTINUE;
		}
		private int UpdatePlaySubFade()
		{
			if (0.0f >= fadeTime)
			{
				audioSource.volume	= volume;
			}
			else
			{
				// Example: target 1.0 and fadeTime 5 add 0.2 per second, about 0.0033 per frame at
				// 60 fps, reaching full from 0 in 5 s; a source already above the target is
				// dropped to it at once by the Min below.
				float newVolume		= audioSource.volume + Time.deltaTime * volume / fadeTime;
				newVolume	= Mathf.Min(newVolume, volume);
				audioSource.volume	= newVolume;
			}
			if (volume <= audioSource.volume)
			{
				return UPDATE_RESULT_SUCCESS;
			}
			return UPDATE_RESULT_CONTINUE;
		}
		private int UpdateStop()
		{
			int result = -1;

			switch (step)
			{
				case Step.Init:
					result = UpdateStopSubInit();
					break;

				case Step.Fade:
					result = UpdateStopSubFade();
					break;
			}

			return result;
		}
		private int UpdateStopSubInit()
		{
			// The stop Init step only advances, so the volume starts falling on the next Update.
			NextStep();
            return UPDATE_RESULT_CONTINUE;
		}
		private int UpdateStopSubFade()
		{
			if (0.0f >= fadeTime)
			{
				audioSource.volume	= 0.0f;
			}
			else
			{
				// Example: stopping from 0.5 with fadeTime 1 lowers the volume by 0.5 per second
				// and reaches 0 after one second; Max keeps it from going negative.
				float newVolume		= audioSource.volume - Time.deltaTime * volume / fadeTime;
				newVolume	= Mathf.Max(newVolume, 0.0f);
				audioSource.volume	= newVolume;
			}
			if (0.0f >= audioSource.volume)
			{
				// The source is stopped once silent and its clip stays assigned.
				audioSource.Stop();
				return UPDATE_RESULT_SUCCESS;
			}
			return UPDATE_RESULT_CONTINUE;
		}
	}
}
