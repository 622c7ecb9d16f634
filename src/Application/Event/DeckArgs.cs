using System;

namespace Game.Application.Event
{
    /// <summary> デッキの更新のイベント </summary>
    public class DeckArgs : EventArgs
    {
        #region Variable

        /// <summary> イベントの種類 </summary>
        public enum EventKind
        {
            Update,       // 更新
            /// <summary>
            /// Kind used for updates at a fixed frame rate.
            /// </summary>
            FixUpdate,    // フレームレート指定更新
        }

        /// <summary> イベントの種類 </summary>
        public EventKind Event { get; private set; }

        #endregion

        #region Method

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DeckArgs(EventKind eventKind)
        {
            this.Event = eventKind;
        }

        #endregion

    }

}
