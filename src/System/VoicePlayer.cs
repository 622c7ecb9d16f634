/*
 * Plays voice clips through a fixed pool of AudioSources on one GameObject, with clips loaded by
 * name from a Resources folder. Callers either let it pick the first idle source, or address a
 * source by its pool index, which lets them stop that source later. Volume is kept as one scale
 * shared by the whole pool, and ChangeVolume writes it to every source.
 */
using UnityEngine;
using Game.System.Utility;

namespace Game.System
{
	/// <summary>
	/// Same pool design as SePlayer. voiceVolume starts at the default until ChangeVolume is called.
	/// </summary>
	public class VoicePlayer
	{
		private const string VOICE_PATH_DEFAULT           = "Audio/VOICE";
		private const int    VOICE_SOURCE_NUM_DEFAULT     = 10;
		private const float  VOICE_VOLUME_DEFAULT         = 1.0f;

		private int                                voiceSourceNum;
		private string                             voicePath;
		private float                              voiceVolume;
		private global::System.Collections.Generic.List<AudioSource> voiceSourceList;
		private global::System.Collections.Generic.Dictionary<string, AudioClip>  voiceDictionary;

		public VoicePlayer(GameObject gameObject, int sourceNum, string path)
		{
			// Requests below ten are raised to ten, and larger requests are kept as given.
			this.voiceSourceNum = Mathf.Max(sourceNum, VOICE_SOURCE_NUM_DEFAULT); // 多めに見積もっておく。
			this.voicePath      = path;
			this.voiceVolume    = VOICE_VOLUME_DEFAULT;

			this.Initialize(gameObject);
		}

		public VoicePlayer(GameObject gameObject, int sourceNum)
			: this(gameObject, sourceNum, VOICE_PATH_DEFAULT)
		{
		}

		public VoicePlayer(GameObject gameObject)
			: this(gameObject, VOICE_SOURCE_NUM_DEFAULT, VOICE_PATH_DEFAULT)
		{
		}

		public AudioSource Play(string voiceName)
		{
			if(false == voiceDictionary.ContainsKey(voiceName))
			{
				Debug.Log(voiceName + " is nothing");
				// An unknown name logs a message and returns null, the same result as when no
				// source is idle.
				return null;
			}

			AudioSource check = GetAvailableAudioSource();

			if(null != check)
			{
				// PlayOneShot leaves the source's clip unchanged and plays at whatever volume the
				// source currently has.
				check.PlayOneShot(voiceDictionary[voiceName]);
			}

			return check;
		}

		public AudioSource Play(string voiceName, int sourceIndex)
		{
			if(false == voiceDictionary.ContainsKey(voiceName))
			{
				Debug.Log(voiceName + " is nothing");
				return null;
			}

			// The source at this index is used even if it is playing. Assigning the clip and
			// calling Play restarts it with the new voice.
			AudioSource audioSource = GetAudioSource(sourceIndex);

			if(null != audioSource)
			{
				audioSource.clip   = voiceDictionary[voiceName];
				// With the default of 1.0 this equals voiceVolume, for example 0.4 after
				// ChangeVolume(0.4).
				audioSource.volume = VOICE_VOLUME_DEFAULT * voiceVolume;

				audioSource.Play();
			}

			return audioSource;
		}

		public void Play(AudioClip clip)
		{
			AudioSource check = GetAvailableAudioSource();

			if(check != null)
			{
				check.clip   = clip;
				check.volume = VOICE_VOLUME_DEFAULT * voiceVolume;
				check.Play();
			}
		}

		public void Stop(int sourceIndex)
		{
			AudioSource audioSource = GetAudioSource(sourceIndex);

			if(null != audioSource)
			{
				// Pairs with Play(name, index), cutting off whatever that source is playing.
				audioSource.Stop();
			}
		}

		public void ChangeVolume(float newVolume)
		{
			voiceVolume = newVolume;

			foreach(AudioSource source in voiceSourceList)
			{
				// Busy sources change volume immediately, in the middle of their clip.
				source.volume = newVolume;
			}
		}

		private void Initialize(GameObject gameObject)
		{
			AddAudioListener(gameObject);
			AddAudioSource(gameObject);

			LoadAudio();
		}

		// ゲームオブジェクトにAudioListenerがアタッチされていない場合は、アタッチする
		private void AddAudioListener(GameObject gameObject)
		{
			if(false == gameObject.HasComponentAndEnabled<AudioListener>())
			{
				gameObject.AddComponent<AudioListener>();
			}
		}
		
		private void AddAudioSource(GameObject gameObject)
		{
			voiceSourceList = new global::System.Collections.Generic.List<AudioSource>();

			for (int i = 0; i < voiceSourceNum; i++)
			{
				AudioSource newSource = gameObject.AddComponent<AudioSource>();
				
				newSource.playOnAwake = false;
				newSource.loop        = false;
				newSource.volume      = VOICE_VOLUME_DEFAULT;

				// The list order fixes the indices used by Play(name, index) and Stop.
				voiceSourceList.Add(newSource);
			}
		}

		private void LoadAudio()
		{
			voiceDictionary = new global::System.Collections.Generic.Dictionary<string, AudioClip>();
			
			Object[] audioObjects = Resources.LoadAll(voicePath);
			
			// Each asset is cast to AudioClip, so a non-clip asset in the folder throws
			// InvalidCastException. When names repeat, the last clip loaded is kept.
			foreach(AudioClip clip in audioObjects)
			{
				voiceDictionary[clip.name] = clip;
			}
		}

		private AudioSource GetAvailableAudioSource()
		{
			foreach(AudioSource source in voiceSourceList)
			{
				if(false == source.isPlaying)
				{
					return source;
				}
			}

			return null;
		}

		private AudioSource GetAudioSource(int index)
		{
			// An index outside 0 to count-1 throws ArgumentOutOfRangeException rather than
			// returning null.
			return voiceSourceList[index];
		}
	}
}
