/*
 * Shows or hides the debug log through DebugGUI.DispLog to match its Toggle. OnClick reads isOn at
 * the time of the click, so it belongs on the toggle's event; before Start caches the Toggle,
 * clicks do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.Application.Debug
{
    /// <summary>
    /// デバッグログ表示を切り替え
    /// </summary>
    public class DebugMenuContentLog : MonoBehaviour
    {
        private Toggle toggle;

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
            System.DebugGUI.DispLog(true);
        }

        private void Off()
        {
            System.DebugGUI.DispLog(false);
        }
        #endregion
    }
}
