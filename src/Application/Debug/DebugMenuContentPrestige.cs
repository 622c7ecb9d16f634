/*
 * Each push sets the flag manager's "flag_timebackopen" flag to true; nothing here sets it back to
 * false.
 */
using UnityEngine;
using Game.Application;
using Game.Application.Event;

namespace Game.Application.Debug
{
    /// <summary>
    /// デバッグ用機能：タイムバックオープン
    /// </summary>
    public class DebugMenuContentPrestige : MonoBehaviour
    {
        public void OnPush()
        {
            Push();
        }

        private void Push()
        {
            Flag f = Main.FlagManager.GetFlag("flag_timebackopen");
            f.Value = true;
        }

    }
}
