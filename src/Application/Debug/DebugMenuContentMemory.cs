/*
 * Turns the DebugGUI memory usage display on or off to match its Toggle. Start caches the Toggle
 * on the same object; OnClick then reads isOn and calls On or Off, and does nothing if no Toggle
 * was cached.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.Application.Debug
{
    /// <summary>
    /// メモリ使用量表示を切り替え
    /// </summary>///
    public class DebugMenuContentMemory : MonoBehaviour
    {
        #region Variable

        private Toggle toggle;

        #endregion

        #region Method

        /// <summary> 初期化 </summary>
        private void Start()
        {
            toggle = GetComponent<Toggle>();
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
            System.DebugGUI.DispMemory(true);
        }

        private void Off()
        {
            System.DebugGUI.DispMemory(false);
        }
        #endregion
    }
}
