/*
 * Event data for items with a single kind, ResetCoolTime. The constructor stores it in the Event
 * property, which stays fixed after construction.
 */
using System;

namespace Game.Application.Event
{
    public class ItemArgs : EventArgs
    {
        #region Variable

        /// <summary> イベントの種類 </summary>
        public enum EventKind
        {
            ResetCoolTime,
        }

        /// <summary> イベントの種類 </summary>
        public EventKind Event { get; private set; }

        #endregion

        #region Method

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ItemArgs(EventKind eventKind)
        {
            this.Event = eventKind;
        }

        #endregion
    }
}
