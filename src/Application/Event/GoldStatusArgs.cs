using System;
using System.Numerics;

namespace Game.Application.Event
{
    /// <summary> ゴールド関連のイベント </summary>
    public class GoldStatusArgs : EventArgs
    {

        #region
        /// <summary> イベントの種類 </summary>
        public enum EventKind
        {
            /// <summary>
            /// Gold is a BigInteger amount, and whether it was gained or spent is given by Event.
            /// </summary>
            Get,
            Use,
        }

        /// <summary> イベントの種類 </summary>
        public EventKind Event { get; private set; }

        /// <summary> ゴールド数 </summary>
        public BigInteger Gold { get; private set; }


        #endregion

        #region Method

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public GoldStatusArgs(EventKind eventKind, BigInteger gold)
        {
            // The amount is stored exactly as passed. No sign check is made against the kind.
            this.Event = eventKind;
            this.Gold = gold;
        }

        #endregion
    }
}
