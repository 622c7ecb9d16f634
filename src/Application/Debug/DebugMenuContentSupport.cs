using Game.Application.Event;
using UnityEngine;

namespace Game.Application.Debug
{
    public class DebugMenuContentSupport : MonoBehaviour
    {
        private int slotNo;

        /// <summary>
        /// Slot numbers start at 0 each time this object is created.
        /// </summary>
        private void Awake()
        {
            slotNo = 0;
        }

        /// <summary>
        /// ボタンが押されたときに呼び出す関数
        /// </summary>
        public void OnPush()
        {
            Push();
        }

        /// <summary>
        /// 押された時の処理
        /// </summary>
        private void Push()
        {
            // Each press sends the next slot number, so successive presses attack from slots 0, 1,
            // 2 and so on.
            SupportStatusArgs arg = new SupportStatusArgs(SupportStatusArgs.EventKind.Attack, slotNo++);
            Main.EventManager.SendUpdateSupportStatus(this, arg);
        }
    }

}
