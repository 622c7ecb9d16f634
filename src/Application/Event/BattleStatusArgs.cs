using System;

namespace Game.Application.Event
{
    /// <summary> バトル関連のイベント </summary>
    public class BattleStatusArgs : EventArgs
    {

        #region Variable

        /// <summary> イベントの種類 </summary>
        public enum EventKind
        {
            None,
            Analyze,
        }

        /// <summary> イベントの種類 </summary>
        public EventKind Event { get; private set; }


        #endregion

        #region Method

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public BattleStatusArgs()
        {
            // The parameterless constructor gives None, so the event carries no kind.
            this.Event = EventKind.None;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public BattleStatusArgs(EventKind eventKind)
        {
            this.Event = eventKind;
        }
        #endregion

    }

}
