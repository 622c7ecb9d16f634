/*
 * Looks up per-clip volume and overwrite settings from an Inspector list: GetParam first fills its
 * outputs with the component's defaults, then replaces all three with the first entry whose
 * clipName equals the given name exactly.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Game.System
{
public class AudioModifier : MonoBehaviour
{
	[global::System.Serializable]
	public class ClipModifierParam
	{
		public string clipName;
		public float mainCharaVolume;
		public float supportCharaVolume;
		public float overwriteRate;
	}

	public float _mainVolumeDefault;
	public float _supportVolumeDefault;
	public float _overwriteRate;

	public List<ClipModifierParam> clipModifierParam;
		
	public void GetParam(string clipName,out float mainCharaVolume, out float supportCharaVolume, out float overwriteRate)
	{
		mainCharaVolume = _mainVolumeDefault;
		supportCharaVolume = _supportVolumeDefault;
		overwriteRate = _overwriteRate;

		// The list must be non-null; an empty list just leaves the defaults.
		foreach( var param in clipModifierParam )
		{
			if( param.clipName == clipName )
			{
				mainCharaVolume = param.mainCharaVolume;
				supportCharaVolume = param.supportCharaVolume;
				overwriteRate = param.overwriteRate;
				// Stopping at the first match means later entries with the same clip name are
				// never used.
				break;
			}
		}
	}


}
}
