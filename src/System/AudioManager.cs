/*
 * Acts as the front end for game audio on one GameObject. Awake builds a one-channel BGM player,
 * an SE player and a voice player, and each public call forwards to the matching player when it
 * exists. Update drives the BGM player every frame, which is what advances its fades. Volumes for
 * the three categories are clamped to 0–1, pushed to the player, and written to PlayerPrefs and
 * saved at once. Initialize reads those stored values back, so volumes carry over between runs.
 */
using UnityEngine;

/// <summary>
/// オーディオ再生を管理するクラス
/// シングルトン化する
/// </summary>
namespace Game.System
{
    public class AudioManager : MonoBehaviour
{
	// 定数
	const string	BGM_VOLUME_KEY		= "BGM_VOLUME_KEY";
	const string	SE_VOLUME_KEY		= "SE_VOLUME_KEY";
	const string    VOICE_VOLUME_KEY	= "VOICE_VOLUME_KEY";
	const float		BGM_VOLUME_DEFULT	= 1.0f;
	const float		SE_VOLUME_DEFULT	= 1.0f;
	const float		VOICE_VOLUME_DEFULT	= 1.0f;
	const int		BGM_PLAYER_NUM		= 1;
	/// <summary>
	/// Only index 0 exists because BGM_PLAYER_NUM is 1; any other index is rejected with a log
	/// inside BgmPlayer.
	/// </summary>
	public const int MAIN_BGM_PLAYER_INDEX = 0;
	/// <summary>
	/// Default fade of one second for calls through this class, replacing BgmPlayer's own
	/// five-second default.
	/// </summary>
	const float     BGM_FADE_TIME		= 1.0f;
	// 変数
	private BgmPlayer	bgmPlayer;
	private SePlayer	sePlayer;
	private VoicePlayer voicePlayer;
	/// <summary>
	/// Initialize sets these to 1.0 even when PlayerPrefs holds other values; ChangeVolumeBgm and
	/// ChangeMasterVolumeSe overwrite the first two with the clamped new volume.
	/// </summary>
	public float	masterVolumeBgm;
	public float	masterVolumeSe;
	public float	masterVolumeVoice;

	// パブリック
	/// <summary>
	/// 再生するBGMを指定する
	/// </summary>
	/// <param name="bgmName"></param>
	/// <param name="fadeTime"></param>
	/// <param name="playerIndex"></param>
	public void PlayBgm(string bgmName, float fadeTime = BGM_FADE_TIME, int playerIndex = MAIN_BGM_PLAYER_INDEX)
	{
		if (null != bgmPlayer)
		{
			bgmPlayer.Play(bgmName, fadeTime, playerIndex);
		}
	}
	/// <summary>
	/// BGMを指定した時間で停止する
	/// </summary>
	/// <param name="fadeTime"></param>
	/// <param name="playerIndex"></param>
	public void StopBgm(float fadeTime = BGM_FADE_TIME, int playerIndex = MAIN_BGM_PLAYER_INDEX)
	{
		if (null != bgmPlayer)
		{
			bgmPlayer.Stop(fadeTime, playerIndex);
		}
	}
	/// <summary>
	/// BGMのボリュームを取得する
	/// </summary>
	/// <returns></returns>
	public float GetVolumeBgm()
	{
		// Reads the stored preference, not masterVolumeBgm, and gives 1.0 when nothing has been
		// saved yet.
		return PlayerPrefs.GetFloat(BGM_VOLUME_KEY, BGM_VOLUME_DEFULT);
	}
	/// <summary>
	/// BGMのボリュームを変更する
	/// </summary>
	/// <param name="newVolume"></param>
	/// <param name="playerIndex"></param>
	public void ChangeVolumeBgm(float newVolume, int playerIndex = MAIN_BGM_PLAYER_INDEX)
	{
		// Mathf.Lerp clamps its third argument to 0–1, so with a default of 1.0 the input is
		// simply clamped: 0.4 stays 0.4, 1.5 becomes 1.0, -0.2 becomes 0.
		masterVolumeBgm = Mathf.Lerp(0.0f, BGM_VOLUME_DEFULT, newVolume);

		if (null != bgmPlayer)
		{
			bgmPlayer.ChangeVolume(masterVolumeBgm, playerIndex);
		}

		// Stored even when no BGM player exists, and PlayerPrefs.Save writes preferences out on
		// every call.
		PlayerPrefs.SetFloat(BGM_VOLUME_KEY, masterVolumeBgm);
		PlayerPrefs.Save();
	}
	/// <summary>
	/// SEを再生する
	/// </summary>
	/// <param name="seName"></param>
	public void PlaySe(string seName)
	{
		if (null != sePlayer)
		{
			sePlayer.Play(seName);
		}
	}

	public void PlaySeOverwrite(string seName,float volumeScale,float overwriteElapsedTimeRate)
	{
		if (null != sePlayer)
		{
			sePlayer.PlayOverwrite(seName, volumeScale, overwriteElapsedTimeRate);
		}
	}

	public void PlaySeOverwrite(string seName, int mode)
	{
		if (null != sePlayer)
		{
			sePlayer.PlayOverwrite(seName, mode);
		}
	}
	public void PlaySe(AudioClip clip)
	{
		if (null != sePlayer)
		{
			sePlayer.Play(clip);
		}
	}

	/// <summary>
	/// SEのボリュームを取得する
	/// </summary>
	/// <returns></returns>
	public float GetVolumeSe()
	{
		return PlayerPrefs.GetFloat(SE_VOLUME_KEY, SE_VOLUME_DEFULT);
	}
	/// <summary>
	/// SEのマスターボリュームを変更する
	/// </summary>
	/// <param name="newVolume"></param>
	public void ChangeMasterVolumeSe(float newVolume)
	{
		masterVolumeSe = Mathf.Lerp(0.0f, SE_VOLUME_DEFULT, newVolume);

		if (null != sePlayer)
		{
			sePlayer.SetMasterVolume(masterVolumeSe);
		}

		PlayerPrefs.SetFloat(SE_VOLUME_KEY, masterVolumeSe);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// 再生中のSEのパラメータを取得する
	/// </summary>
	/// <returns></returns>
	public SePlayer.SeSourceData GetSameAudioSource(string seName)
	{
		return (sePlayer.GetSameAudioSource(seName));
	}

	/// <summary>
	/// ボイスを再生する
	/// </summary>
	/// <param name="voiceName"></param>
	public AudioSource PlayVoice(string voiceName)
	{
		if (null != voicePlayer)
		{
			return voicePlayer.Play(voiceName);
		}
        return null;
    }

	public AudioSource PlayVoice(string voiceName,int sourceIndex)
	{
		if (null != voicePlayer)
		{
			return voicePlayer.Play(voiceName,sourceIndex);
		}
        return null;
    }

	public void PlayVoice(AudioClip clip)
	{
		if (null != voicePlayer)
		{
			voicePlayer.Play(clip);
		}
	}

	public void StopVoice(int sourceIndex)
	{
		if (null != voicePlayer)
		{
			voicePlayer.Stop(sourceIndex);
		}
	}

	/// <summary>
	/// ボイスのボリュームを取得する
	/// </summary>
	/// <returns></returns>
	public float GetVolumeVoice()
	{
		return PlayerPrefs.GetFloat(VOICE_VOLUME_KEY, VOICE_VOLUME_DEFULT);
	}
	/// <summary>
	/// ボイスのボリュームを変更する
	/// </summary>
	/// <param name="newVolume"></param>
	public void ChangeVolumeVoice(float newVolume)
	{
		// Same clamp as the BGM path; the clamped value is what gets stored.
		newVolume = Mathf.Lerp(0.0f, VOICE_VOLUME_DEFULT, newVolume);

		if (null != voicePlayer)
		{
			voicePlayer.ChangeVolume(newVolume);
		}

		PlayerPrefs.SetFloat(VOICE_VOLUME_KEY, newVolume);
		PlayerPrefs.Save();
	}

	// プライベート
	private void Awake()
	{
		Initialize();
	}
	private void Update()
	{
		// BGM fades advance only through this per-frame call; the SE and voice players get no
		// update here.
		if (null != bgmPlayer)
		{
			bgmPlayer.Update();
		}
	}

	private void Initialize()
	{
		masterVolumeBgm		= BGM_VOLUME_DEFULT;
		masterVolumeSe		= SE_VOLUME_DEFULT;
		masterVolumeVoice	= VOICE_VOLUME_DEFULT;

		// All three players attach to this GameObject, and BgmPlayer also adds an AudioListener
		// when no enabled one exists.
		bgmPlayer	= new BgmPlayer(gameObject, BGM_PLAYER_NUM);
		sePlayer	= new SePlayer(gameObject);
		voicePlayer	= new VoicePlayer(gameObject);

		if (null != bgmPlayer)
		{
			for (int i = 0; i < BGM_PLAYER_NUM; ++i)
			{
				// Applies the saved BGM volume, or 1.0, to each channel; masterVolumeBgm keeps its
				// default here.
				bgmPlayer.ChangeVolume(PlayerPrefs.GetFloat(BGM_VOLUME_KEY, BGM_VOLUME_DEFULT), i);
			}
		}
		if (null != sePlayer)
		{
			sePlayer.SetMasterVolume(PlayerPrefs.GetFloat(SE_VOLUME_KEY, SE_VOLUME_DEFULT));
		}
		if (null != voicePlayer)
		{
			voicePlayer.ChangeVolume(PlayerPrefs.GetFloat(VOICE_VOLUME_KEY, VOICE_VOLUME_DEFULT));
		}
	}
}
}
