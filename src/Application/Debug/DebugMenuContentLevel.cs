/*
 * Each time OnPush is called, for example by a button, adds the inspector-set AddLevel to the
 * alliance level in the registry's battle status.
 */
using UnityEngine;

namespace Game.Application.Debug
{
    /// <summary>
    /// デバッグ用機能：
    /// </summary>
    public class DebugMenuContentLevel : MonoBehaviour
    {
        [SerializeField]
        private int AddLevel;

        public void OnPush()
        {
            Push();
        }

        private void Push()
        {
            Main.Registry.BattleStatus.Status.AddAlliancelevel(AddLevel);        
        }
    }
}
