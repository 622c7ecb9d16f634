/*
 * While its Toggle is on, this adds the stage's current gold back through AddGold every fifth
 * frame, using the StageScene on the "Scene" object. OnClick, wired to the toggle, resets the
 * frame counter when switched on and adds 1 gold if the player has none, so the repeated additions
 * have something to grow from. Switching off does nothing extra, because Update stops as soon as
 * isOn is false.
 */
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Application.Debug
{
    /// <summary>
    /// ゴールド加算を切り替え
    /// </summary>///
    public class DebugMenuContentGold : MonoBehaviour
    {
        private Toggle toggle;

        private int counter = 0;

        #region Method

        /// <summary> 初期化 </summary>
        private void Start()
        {
            toggle = GetComponent<Toggle>();
        }

        /// <summary> 毎フレーム実行 </summary>
        private void Update()
        {
            if (toggle.isOn == true)
            {
                var scene = GameObject.Find("Scene");
                if (scene != null)
                {
                    StageScene stageScene = scene.GetComponent<StageScene>();

                    counter++;
                    // For example, starting from 1 gold, frames 5, 10 and 15 give 2, 4 and 8.
                    if (counter % 5 == 0)
                    {
                        stageScene.GoldManager.AddGold(stageScene.GoldManager.GetGold());
                    }
                }
            }
        }

        /// <summary> クリックイベント </summary>
        public void OnClick()
        {
            if (toggle != null)
            {
                if (toggle.isOn == true)
                {
                    On();
                }
                else
                {
                    Off();
                }
            }
        }

        private void On()
        {
            counter = 0;
            var scene = GameObject.Find("Scene");
            if (scene != null)
            {
                StageScene stageScene = scene.GetComponent<StageScene>();

                if (stageScene.GoldManager.HaveGold(1) == false)
                {
                    stageScene.GoldManager.AddGold(1);
                }
            }
        }

        private void Off()
        {

        }
        #endregion
    }
}
