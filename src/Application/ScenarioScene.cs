/*
 * Plays a scenario through the Utage engine as a state machine that advances once per frame. Awake
 * picks the scenario files and loads the engine. Start either begins the scenario at once or first
 * records on the server that a scenario is playing. Update then runs the handler for the current
 * state; the wait states do nothing, and only the network callbacks move the state on from them.
 * The game's flags are pushed into the engine's parameters when a scenario starts, read back when
 * a main scenario ends and saved to the server before goBackScene returns to the previous scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Utage;
using Game.Application.Utility;

namespace Game.Application
{
    public class ScenarioScene : MonoBehaviour
    {
        [SerializeField]
        private AdvEngine AdvEngine;
        [SerializeField]
        private AdvEngineStarter AdvStarter;

        /// <summary>
        /// In debug mode this label is started directly, and its first six characters pick the
        /// character scenario file.
        /// </summary>
        [SerializeField]
        private string DebugScenario;
        [SerializeField]
        private bool IsDebug;
        [SerializeField]
        private bool IsRuntimeDebug;

        /// <summary>
        /// Current step of the flow, which Update dispatches on every frame. Each path that calls
        /// goBackScene sets End first, so no handler runs again while the scene is being left.
        /// </summary>
        private State state;
        private int chapter;
        private int episode;
        private string label;
        /// <summary>
        /// Copied from the scene argument in Start. Play uses it to decide whether the flag save
        /// and server sync happen when the scenario ends.
        /// </summary>
        private bool isCharacterScenario;

        private enum State
        {
            SavePlaying,
            WaitSavePlaying,
            Load,
            Play,
            SaveFlag,
            WaitSaveFlag,
            End,
        }

        private void Awake()
        {
            if (IsDebug)
            {
                var scenarios = new List<string>();
                scenarios.Add("MainScenario");
                // Only the first six characters of the label pick the character scenario file, so
                // the label must be at least six characters long or Substring throws.
                scenarios.Add("CharaScenario_" + this.DebugScenario.Substring(0, 6));
                this.AdvStarter.ModifyScenarios(scenarios);
            }
            else
            {
                // Whoever loaded this scene must have passed a ScenarioSceneArg, or this cast
                // throws.
                var arg = (ScenarioSceneArg)Main.SceneControl.arg;
                var scenarios = new List<string>();
                scenarios.Add("MainScenario");
                scenarios.Add("CharaScenario_" + arg.Label.Substring(0, 6));
                this.AdvStarter.ModifyScenarios(scenarios);

            }
            // Called after ModifyScenarios so the engine loads the replaced scenario list.
            this.AdvStarter.LoadEngine();
        }

        private void Start()
        {
            Main.AudioManager.StopBgm(1f);
            this.SetConfig();

            if (IsDebug)
            {
                this.state = State.Load;
                this.AdvEngine.StartGame(this.DebugScenario);
            }
            else
            {
                var arg = (ScenarioSceneArg)Main.SceneControl.arg;
                this.chapter = arg.Chapter;
                this.episode = arg.Episode;
                this.label = arg.Label;
                this.isCharacterScenario = arg.IsCharacterScenario;

                // Character scenarios, and any scenario played while the synced Prologue flag is
                // false, start at once. Other main scenarios first save the playing mark and are
                // started from ReceivedSavePlaying.
                if (arg.IsCharacterScenario || !Main.SaveManager.SyncData.Prologue)
                {
                    this.state = State.Load;
                    this.AdvEngine.StartGame(arg.Label);
                    // Flags are written into the engine's parameters right after StartGame;
                    // ReceivedSavePlaying keeps the same order.
                    this.OverwriteFlags();
                }
                else
                {
                    this.state = State.SavePlaying;
                }
            }
        }

        private void Update()
        {
            switch (this.state)
            {
                case State.SavePlaying:
                    this.SavePlaying();
                    break;
                case State.WaitSavePlaying:
                    this.WaitSavePlaying();
                    break;
                case State.Load:
                    this.Load();
                    break;
                case State.Play:
                    this.Play();
                    break;
                case State.SaveFlag:
                    this.SaveFlag();
                    break;
                case State.WaitSaveFlag:
                    this.WaitSaveFlag();
                    break;
                case State.End:
                    this.End();
                    break;
                default:
                    break;
            }
        }

        private void SavePlaying()
        {
            // The playing mark is set locally before the save request; SaveFlags clears it again
            // when a main scenario ends.
            Main.SaveManager.SyncData.ScenarioPlaying = true;
            Main.NetworkManager.SaveAsyncPlayerSave(ReceivedSavePlaying);
            // Update does not send the request again from here; ReceivedSavePlaying moves the
            // state on.
            this.state = State.WaitSavePlaying;
        }

        private void WaitSavePlaying()
        {
        }

        private void Load()
        {
            // Waits across frames until the engine reports the scenario has started, then hides
            // the loading indicator and fades in.
            if (this.AdvEngine.IsStarted)
            {
                this.state = State.Play;
                this.StartScenario();
            }
        }

        private void Play()
        {
            if (this.AdvEngine.IsEndScenario)
            {
                // In debug mode the scene stays in Play after the scenario ends and never leaves.
                if (!IsDebug)
                {
                    if (this.isCharacterScenario)
                    {
                        this.state = State.End;
                        this.goBackScene();
                    }
                    else if (IsRuntimeDebug == true)
                    {
                        // Runtime debug saves the flags and marks the episode played locally, but
                        // sends nothing to the server.
                        this.SaveFlags();
                        Main.ScenarioManager.UpdateMainScenarioPlayStatus(chapter, episode, true);
                        this.state = State.End;
                        this.goBackScene();
                    }
                    else
                    {
                        // For an ordinary main scenario, the flag copy and the server save happen
                        // in SaveFlag on the next frame.
                        this.state = State.SaveFlag;
                    }
                }
            }
        }

        private void SaveFlag()
        {
            // The state changes first so Update does not repeat the save. Only ReceivedSaveFlag
            // and the error dialog move it on afterwards.
            this.state = State.WaitSaveFlag;
            SaveFlags();
            Main.ScenarioManager.UpdateMainScenarioPlayStatus(chapter, episode, true);
            Main.NetworkManager.SaveAsyncPlayerSave(ReceivedSaveFlag);
        }

        private void WaitSaveFlag()
        {
        }

        private void End()
        {
        }

        /// <summary>
        /// Returns to the scene that opened this one, added additively, unloads this one and tells
        /// listeners whether a character or main scenario ended.
        /// </summary>
        private void goBackScene()
        {
            var sargs = new Event.ScenarioArgs(
                Event.ScenarioArgs.EventKind.End,
                this.isCharacterScenario ? Event.ScenarioArgs.ScenarioType.Character : Event.ScenarioArgs.ScenarioType.Main
                );
            Main.EventManager.SendScenario(this, sargs);
            Main.FadeManager.FadeOut(0.1f);
            Main.SceneControl.loadBeforeScene(UnityEngine.SceneManagement.LoadSceneMode.Additive, null, true);
            // The battle BGM starts no matter which scene is returned to.
            Main.AudioManager.PlayBgm("BGM_Battle01");
        }

        /// <summary>
        /// The ambience volume follows the sound effect volume.
        /// </summary>
        private void SetConfig()
        {
            // Copies the game's own volume settings into the engine config. It also zeroes the
            // message window transparency and allows unread text to be skipped.
            this.AdvEngine.Config.MessageWindowTransparency = 0f;
            this.AdvEngine.Config.BgmVolume = Main.AudioManager.GetVolumeBgm();
            this.AdvEngine.Config.SeVolume = Main.AudioManager.GetVolumeSe();
            this.AdvEngine.Config.VoiceVolume = Main.AudioManager.GetVolumeVoice();
            this.AdvEngine.Config.AmbienceVolume = Main.AudioManager.GetVolumeSe();
            this.AdvEngine.Config.IsSkipUnread = true;
        }

        private void StartScenario()
        {
            Main.LoadManager.HiddenLoadingIndicator();
            Main.FadeManager.FadeIn(1f);
        }

        private void OverwriteFlags()
        {
            // Copies each flag's value into the engine parameter of the same name, so the scenario
            // starts with the game's current flag values.
            foreach (Flag flag in Main.FlagManager.Flags)
            {
                this.AdvEngine.Param.TrySetParameter(flag.Name, flag.Value);
            }
        }

        private void SaveFlags()
        {
            foreach (Flag flag in Main.FlagManager.Flags)
            {
                // Reads each flag's parameter back after the scenario, so changes made during it
                // reach the flags; the playing mark is cleared afterwards.
                object flagValue = this.AdvEngine.Param.GetParameter(flag.Name);
                flag.UpdateValue(flagValue);
            }
            Main.SaveManager.SyncData.ScenarioPlaying = false;
        }

        public void OnSkipButton()
        {
            // The dialog is looked up by the object name InfoMenuCanvas each time, so that object
            // must exist in a loaded scene.
            GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open(
                "\n\nシナリオをスキップしますか？\n\n選択肢がある場合は、選択肢までスキップします。",
                InfomationMenu.ButtonType.ok_cancel,
                SkipDialogClosedCallBack
                );
        }

        private void SkipDialogClosedCallBack(InfomationMenu.Message msg)
        {
            switch (msg)
            {
                case InfomationMenu.Message.ok:
                    // Only OK turns skipping on; any other result leaves the current skip setting
                    // unchanged.
                    this.AdvEngine.Config.IsSkip = true;
                    break;
                default:
                    break;
            }

        }

        public void OnSelected()
        {
            // Turns skipping off, so skipping again needs the confirmation dialog.
            this.AdvEngine.Config.IsSkip = false;
        }

        private void ReceivedSavePlaying(NetworkCommonMessage msg)
        {
            if (msg == NetworkCommonMessage.success)
            {
                this.state = State.Load;
                this.AdvEngine.StartGame(this.label);
                this.OverwriteFlags();
            }
            else
            {
                // On failure the scenario never starts. The loading indicator is hidden and the
                // screen faded in so the error dialog can be seen, and closing it leaves the
                // scene.
                Main.LoadManager.HiddenLoadingIndicator();
                Main.FadeManager.FadeIn(1f);
                GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open(
                    "接続エラー\n\nサーバーに接続できません。\nインターネットの接続を確認して、再度お試しください。",
                    InfomationMenu.ButtonType.ok,
                    SavePlayingErrorDialogCallBack
                    );
            }
        }

        private void SavePlayingErrorDialogCallBack(InfomationMenu.Message msg)
        {
            // Whatever button closes the dialog, the scene is left without playing the scenario.
            this.state = State.End;
            this.goBackScene();
        }

        private void ReceivedSaveFlag(NetworkCommonMessage msg)
        {
            if (msg == NetworkCommonMessage.success)
            {
                this.state = State.End;
                this.goBackScene();
            }
            else
            {
                GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open(
                    "接続エラー\n\nサーバーに接続できません。\nインターネットの接続を確認して、再度お試しください。",
                    InfomationMenu.ButtonType.ok,
                    SaveFlagErrorDialogCallBack
                    );
            }
        }

        private void SaveFlagErrorDialogCallBack(InfomationMenu.Message msg)
        {
            // Each close of the error dialog resends the save and waits again, with no retry
            // limit, so the scene is left only after a successful save.
            Main.NetworkManager.SaveAsyncPlayerSave(ReceivedSaveFlag);
            this.state = State.WaitSaveFlag;
        }
    }
}
