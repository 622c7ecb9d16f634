/*
 * Sound settings panel with on/off buttons for BGM, sound effects and voice. Start reads each
 * current volume and shows on for any value above 0 and off otherwise. Each press updates that
 * button's display and sets the volume through the audio manager, to 1 for on or 0 for off.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.Application
{
    public class SettingsSoundMenu : MonoBehaviour
    {
        [SerializeField]
        private SettingsMenuButton BgmButton;
        [SerializeField]
        private SettingsMenuButton SeButton;
        [SerializeField]
        private SettingsMenuButton VoiceButton;

        void Start()
        {
            // A saved volume such as 0.3 shows as on, but pressing on later sets it to 1, so
            // partial levels are not kept.
            if (0 < Main.AudioManager.GetVolumeBgm())
            {
                this.BgmButton.TurnON();
            }
            else
            {
                this.BgmButton.TurnOFF();
            }
            if (0 < Main.AudioManager.GetVolumeSe())
            {
                this.SeButton.TurnON();
            }
            else
            {
                this.SeButton.TurnOFF();
            }
            if (0 < Main.AudioManager.GetVolumeVoice())
            {
                this.VoiceButton.TurnON();
            }
            else
            {
                this.VoiceButton.TurnOFF();
            }
        }

        public void OnPushBgmOnButton()
        {
            this.BgmButton.TurnON();
            SetBgmVolume(1f);
        }

        public void OnPushBgmOffButton()
        {
            this.BgmButton.TurnOFF();
            SetBgmVolume(0f);
        }

        public void OnPushSeOnButton()
        {
            this.SeButton.TurnON();
            SetSeVolume(1f);
        }

        public void OnPushSeOffButton()
        {
            this.SeButton.TurnOFF();
            SetSeVolume(0f);
        }

        public void OnPushVoiceOnButton()
        {
            this.VoiceButton.TurnON();
            SetVoiceVolume(1f);
        }

        public void OnPushVoiceOffButton()
        {
            this.VoiceButton.TurnOFF();
            SetVoiceVolume(0f);
        }

        private void SetBgmVolume(float vol)
        {
            Main.AudioManager.ChangeVolumeBgm(vol);
        }

        private void SetSeVolume(float vol)
        {
            // Sound effects go through the master SE volume setter, unlike BGM and voice.
            Main.AudioManager.ChangeMasterVolumeSe(vol);
        }

        private void SetVoiceVolume(float vol)
        {
            Main.AudioManager.ChangeVolumeVoice(vol);
        }
    }
}
