/*
 * Loads every clip under a Resources folder into a name-keyed dictionary once at construction.
 * Clips play on a fixed number of BgmPlayerUnit channels, each with its own AudioSource on the
 * given GameObject. Play, Stop and ChangeVolume log and return on an unknown name or too-high
 * channel index; otherwise they pass the request to one channel. Update must run every frame so
 * the channels can carry out their fades.
 */
using UnityEngine;
using System.Collections.Generic;
using Game.System.Utility;

namespace Game.System
{
	/// <summary>
	/// BGM再生を制御するクラス
	/// </summary>
	public class BgmPlayer
	{
		// 定数
		const string	BGM_PATH_DEFAULT	= "Audio/BGM";
        const float     BGM_FADE_TIME		= 5.0f;
        const int		BGM_PLAYER_NUM_DEFAULT = 1;

        // 変数
		private int bgmPlayerNum;
		private string bgmPath;
		private List<BgmPlayerUnit> bgmPlayerUnitList;
		private Dictionary<string, AudioClip> bgmDictionary;

		//
		public BgmPlayer(GameObject gameObject, int playerNum, string path) 
		{
            // At least one channel is made: asking for 0 or -2 channels yields 1.
            bgmPlayerNum = Mathf.Max(playerNum, BGM_PLAYER_NUM_DEFAULT);
			bgmPath = path;
			Initialize(gameObject);
		}
		public BgmPlayer(GameObject gameObject, int playerNum)
			: this(gameObject, playerNum, BGM_PATH_DEFAULT)
		{
		}
		public BgmPlayer(GameObject gameObject)
			: this(gameObject, BGM_PLAYER_NUM_DEFAULT, BGM_PATH_DEFAULT)
		{
		}
		public void Update()
		{
			foreach (BgmPlayerUnit bgmPlayerUnit in bgmPlayerUnitList)
			{
				bgmPlayerUnit.Update();
			}
		}
		/// <summary>
		/// BGMを再生する
		/// </summary>
		public void Play(string bgmName, float fadeTime = BGM_FADE_TIME, int playerIndex = 0)
		{
			if (bgmDictionary.ContainsKey(bgmName) == false)
			{
				Debug.Log(bgmName + " is nothing");
				return;
			}
			if (bgmPlayerUnitList.Count <= playerIndex)
			{
				Debug.Log("Player index is invalid");
				return;
			}
			// Names are asset names without folder or extension, as stored by LoadAudio; a missing
			// name only logs.
			bgmPlayerUnitList[playerIndex].Play(bgmDictionary[bgmName], fadeTime);
		}
		public void Stop(float fadeTime, int playerIndex = 0)
		{
			if (bgmPlayerUnitList.Count <= playerIndex)
			{
				Debug.Log("Player index is invalid");
				return;
			}
			bgmPlayerUnitList[playerIndex].Stop(fadeTime);
		}
		public void ChangeVolume(float newVolume, int playerIndex = 0)
		{
			if (bgmPlayerUnitList.Count <= playerIndex)
			{
				Debug.Log("Player index is invalid");
				return;
			}
			bgmPlayerUnitList[playerIndex].ChangeVolume(newVolume);
		}

		private void Initialize(GameObject gameObject)
		{
			AddAudioListener(gameObject);
			AddAudioSource(gameObject);
			LoadAudio();
		}
		private void AddAudioListener(GameObject gameObject)
		{
			// A listener is added only if none is enabled in the loaded scenes.
			if( !gameObject.HasComponentAndEnabled<AudioListener>() )
			{
				gameObject.AddComponent<AudioListener>();
			}
		}
		private void AddAudioSource(GameObject gameObject)
		{
			bgmPlayerUnitList = new List<BgmPlayerUnit>();
			for (int i = 0; i < bgmPlayerNum; ++i)
			{
				bgmPlayerUnitList.Add(new BgmPlayerUnit(gameObject));
			}
		}
		private void LoadAudio()
		{
			bgmDictionary = new Dictionary<string, AudioClip>();

			object[] bgmArray = Resources.LoadAll(bgmPath);
			// The loop casts every asset found to AudioClip, so the folder must hold only audio
			// clips; a later clip with the same name replaces an earlier one.
			foreach (AudioClip bgm in bgmArray)
			{
				bgmDictionary[bgm.name] = bgm;
			}
		}
	}
}
