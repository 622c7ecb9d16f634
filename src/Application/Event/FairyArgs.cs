using System;

namespace Game.Application.Event
{
    /// <summary> ボーナス関連のイベント </summary>
    public class FairyArgs : EventArgs
    {
        #region Variable

        /// <summary> イベントの種類 </summary>
        public enum EventKind
        {
            /// <summary>
            /// Kinds for a bonus being received or the bonus object being destroyed.
            /// </summary>
            GetBonus,
            Destroy,
        }

        /// <summary> イベントの種類 </summary>
        public EventKind Event { get; private set; }
        #endregion

        #region Method

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FairyArgs(EventKind eventKind)
        {
            this.Event = eventKind;
        }

        #endregion
    }

}
