/*
 * Settings screen. Each time it is enabled it fades in and loads the background sprite named by
 * its SettingsSceneArg. Both buttons fade out and load the Stage scene additively, and the battle
 * button also passes a StageSceneArg asking for the battle transition.
 */
using UnityEngine;
using Game.Application.Utility;

namespace Game.Application
{
    public class SettingsScene : MonoBehaviour
    {
        [SerializeField]
        public SpriteRenderer BG;

        private void OnEnable()
        {
            Main.FadeManager.FadeIn(0.1f);

            // The cast throws unless the opener passed a SettingsSceneArg.
            var arg = (SettingsSceneArg)Main.SceneControl.arg;
            this.BG.sprite = Main.LoadManager.Load<Sprite>(PathGenerator.GetBgImagePath(arg.BgFileName));
        }

        void Start()
        {
        }

        void Update()
        {
        }

        public void OnBackButton()
        {
            this.GoBackScene();
        }

        public void OnBattleButton()
        {
            this.GoBackBattle();
        }

        private void GoBackScene()
        {
            Main.FadeManager.FadeOut(0.1f);
            Main.SceneControl.loadScene("Stage", UnityEngine.SceneManagement.LoadSceneMode.Additive);
        }

        private void GoBackBattle()
        {
            Main.FadeManager.FadeOut(0.1f);
            Main.SceneControl.loadScene("Stage", UnityEngine.SceneManagement.LoadSceneMode.Additive, new StageSceneArg(StageSceneArg.TransitionType.Battle));
        }
    }
}
