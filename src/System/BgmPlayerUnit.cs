/*
 * Serves as one BGM channel: it owns a looping AudioSource added to the given GameObject and a
 * BgmTaskScheduler, and turns play, stop and volume calls into scheduler requests that run as
 * Update is called each frame.
 */
using UnityEngine;

namespace Game.System
{
public class BgmPlayerUnit
{
	private const float BGM_VOLUME_DEFAULT = 1.0f;
	private float bgmVolume;
    //
    private AudioSource bgmAudioSource;
	private BgmTaskScheduler bgmTaskScheduer;

	public BgmPlayerUnit(GameObject gameObject, float volume = BGM_VOLUME_DEFAULT)
	{
        Initialize(gameObject, volume);
    }
	public void Update()
	{
		if (null != bgmTaskScheduer)
		{
			bgmTaskScheduer.Update();
		}
	}
	public void Play(AudioClip audioClip, float fadeTime)
	{
		if (null != bgmTaskScheduer)
		{
			bgmTaskScheduer.RequestPlay(bgmAudioSource, audioClip, bgmVolume, fadeTime);
		}
	}
	public void Stop(float fadeTime)
	{
		if (null != bgmTaskScheduer)
		{
			bgmTaskScheduer.RequestStop(bgmAudioSource, fadeTime);
		}
	}
	public void ChangeVolume(float newVolume)
	{
		// Kept so later Play requests fade up to this volume, besides being sent to the scheduler
		// now.
		bgmVolume = newVolume;
		if (null != bgmTaskScheduer)
		{
			bgmTaskScheduer.RequestChangeVolume(bgmAudioSource, bgmVolume);
		}
	}

	private void Initialize(GameObject gameObject, float volume)
	{
		// Set before AddAudioSource, which copies it into the new source's volume.
		bgmVolume			= volume;
		bgmTaskScheduer		= new BgmTaskScheduler();
		AddAudioSource(gameObject);
	}
	private void AddAudioSource(GameObject gameObject)
	{
        bgmAudioSource		= gameObject.AddComponent<AudioSource>();
		bgmAudioSource.playOnAwake		= false;
		bgmAudioSource.loop				= true;
		bgmAudioSource.volume			= bgmVolume;
	}
}
}
