/*
 * Plays sound effects through a fixed pool of AudioSources added to one GameObject, with clips
 * loaded by name from a Resources folder. Play takes the first idle source and drops the request
 * if every source is busy. PlayOverwrite may instead restart a source already holding the same
 * clip once it has played far enough, using volume and timing values read from the AudioModifier
 * component. Each source's output volume is the master volume times its own per-play volume, and
 * SetMasterVolume reapplies that product across the whole pool.
 */
using UnityEngine;
using Game.System.Utility;

namespace Game.System
{
	public class SePlayer
	{
		/// <summary>
		/// Pairs a pooled source with the scale it was last played at, so master-volume changes can
		/// be reapplied without losing that scale.
		/// </summary>
		public class SeSourceData
		{
			public AudioSource audioSource;
			public float volume;
		}

		private const string     SE_PATH_DEFAULT       = "Audio/SE";
		private const int        SE_SOURCE_NUM_DEFAULT = 10;
		private const float      SE_VOLUME_DEFAULT     = 1.0f;

		private int              seSourceNum;
		private string           sePath;
		
		// AudioSourcesに設定するボリュームを変更するのは以下の部分だけ
		private float _masterVolume;

		// 同時に再生を続けたいAudioSourceにはvolumeが入る。
		private global::System.Collections.Generic.List<SeSourceData>             seSourceList;

		/// <summary>
		/// Maps clip names to clips. Filled once from sePath.
		/// </summary>
		private global::System.Collections.Generic.Dictionary<string, AudioClip>  seDictionary;

		private AudioModifier	audioModifier;

		public SePlayer(GameObject gameObject, int sourceNum, string path)
		{
			// Requests below the default are raised to it: 4 gives 10 sources, while 16 gives 16.
			seSourceNum = Mathf.Max(sourceNum, SE_SOURCE_NUM_DEFAULT); // 多めに見積もっておく。
			sePath      = path;
			
			Initialize(gameObject);
		}

		public SePlayer(GameObject gameObject, int sourceNum)
			: this(gameObject, sourceNum, SE_PATH_DEFAULT)
		{
		}

		public SePlayer(GameObject gameObject)
			: this(gameObject, SE_SOURCE_NUM_DEFAULT, SE_PATH_DEFAULT)
		{
		}

		public void Play(string seName)
		{
			if(false == seDictionary.ContainsKey(seName))
			{
				Debug.Log(seName + " is nothing");
				return;
			}

			SeSourceData check = GetAvailableAudioSource();
			
			if(null != check)
			{
				check.audioSource.clip   = seDictionary[seName];
				check.volume             = SE_VOLUME_DEFAULT; // 通常再生は常にVOLUME 1.0 で実行
				// _masterVolume is 0 until SetMasterVolume is called, so playback before that is
				// silent.
				check.audioSource.volume = _masterVolume * check.volume;
				check.audioSource.Play();
			}
		}

		// mode 0 : 上書きする。
		public void PlayOverwrite(string seName, int mode)
		{
			float normalVolume = SE_VOLUME_DEFAULT;
			float minVolume = 0f;
			float overwriteElapsedTimeRate = 0.0f;
			
			// The out parameters replace the defaults above with the values AudioModifier holds
			// for this name.
			audioModifier.GetParam(seName, out normalVolume, out minVolume, out overwriteElapsedTimeRate);
			
			float volumeScale = 0;
			// Mode 0 uses the normal volume, and every other mode value uses the minimum volume.
			if(mode == 0) {
				volumeScale = normalVolume;
			}
			else {
				volumeScale = minVolume;
			}

			PlayOverwrite(seName, volumeScale, overwriteElapsedTimeRate);
		}

		public void PlayOverwrite(string seName, float volumeScale, float overwriteElapsedTimeRate)
		{
			if(false == seDictionary.ContainsKey(seName))
			{
				Debug.Log(seName + " is nothing");
				return;
			}
			
			AudioClip clip = seDictionary[seName];
			// Unlike Play, this may cut off and restart a source that is still playing the same
			// clip.
			SeSourceData check = GetAvailableSameAudioSource(clip, overwriteElapsedTimeRate);

			if(null != check)
			{
				check.audioSource.clip   = clip;
				check.volume             = volumeScale; // 指定倍率で再生。
				check.audioSource.volume = _masterVolume * check.volume;
				check.audioSource.Play();
			}
		}

		public void Play(AudioClip clip)
		{
			SeSourceData check = GetAvailableAudioSource();

			if(check != null)
			{
				check.audioSource.clip   = clip;
				check.volume             = SE_VOLUME_DEFAULT; // 通常再生は常にVOLUME 1.0 で実行
				check.audioSource.volume = _masterVolume * check.volume;
				check.audioSource.Play();
			}
		}
		
		public void SetMasterVolume(float masterVolume)
		{
			_masterVolume = masterVolume;
			UpdateVolume();
		}
		
		private void UpdateVolume()
		{
			foreach(SeSourceData data in seSourceList)
			{
				// Idle sources are updated too. For example, master 0.5 with a source at scale 0.8
				// gives 0.4.
				data.audioSource.volume = _masterVolume * data.volume;
			}
		}

		private void Initialize(GameObject gameObject)
		{
			AddAudioListener(gameObject);
			AddAudioSource(gameObject);
			
			LoadAudio();
			// GameObject.Find only returns active objects. Without an active object named
			// AudioModifier, GetComponent is called on null and the constructor throws.
			audioModifier = GameObject.Find("AudioModifier").GetComponent<AudioModifier>();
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
			this.seSourceList = new global::System.Collections.Generic.List<SeSourceData>();
			// 指定した数のAudioSourceをアタッチし、Listで管理する
			// SEプレイヤーがいじるのはこのListにあるデータ
			for (int i = 0; i < this.seSourceNum; i++)
			{
				SeSourceData data    = new SeSourceData();
				
				AudioSource newSource    = gameObject.AddComponent<AudioSource>();
				// The source neither plays on awake nor loops, so it becomes idle again when its
				// clip ends and can be reused.
				newSource.playOnAwake    = false;
				newSource.loop           = false;
				newSource.volume         = 1.0f;
				data.audioSource = newSource;
				
				data.volume      = SE_VOLUME_DEFAULT;
				this.seSourceList.Add(data);
			}
		}
		
		private void LoadAudio()
		{
			this.seDictionary = new global::System.Collections.Generic.Dictionary<string, AudioClip>();
			
			
			Object[] audioObjects = Resources.LoadAll(sePath);
			
			// Every loaded asset is cast to AudioClip, so any other asset type in the folder
			// throws InvalidCastException. When names repeat, the last clip loaded is kept.
			foreach(AudioClip clip in audioObjects)
			{
				this.seDictionary[clip.name] = clip;
			}
		}
		
		private SeSourceData GetAvailableAudioSource()
		{
			foreach(SeSourceData data in this.seSourceList)
			{
				// Earlier sources are always preferred, so a lightly used pool keeps reusing the
				// first few sources.
				if(false == data.audioSource.isPlaying)
				{
					return data;
				}
			}

			return null;
		}
		
		private SeSourceData GetAvailableSameAudioSource(AudioClip clip, float overwriteElapsedTimeRate)
		{
			foreach(SeSourceData data in this.seSourceList)
			{
				if(data.audioSource.clip == clip)
				{
					// 再生一定時間以上？
					if(data.audioSource.time >= clip.length * overwriteElapsedTimeRate)
					{
						return data;
					}
				}
			}
			
			// Otherwise falls back to the first idle source. Returns null when every source is
			// busy, whether with other audio or too early in this clip.
			foreach(SeSourceData data in this.seSourceList)
			{
				if(false == data.audioSource.isPlaying)
				{
					return data;
				}
			}
			
			return null;
		}

		/// <summary>
		/// Returns the first source holding this SE's clip, whether playing or not. Returns null if
		/// the name is unknown or no source has been given that clip yet.
		/// </summary>
		public SeSourceData GetSameAudioSource(string seName)
		{
			if(false == seDictionary.ContainsKey(seName))
			{
				return null;
			}
			
			foreach(SeSourceData data in seSourceList)
			{
				if(data.audioSource.clip == seDictionary[seName])
				{
					return data;
				}
			}

			return null;
		}
	}
}
