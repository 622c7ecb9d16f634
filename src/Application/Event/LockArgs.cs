/*
 * Event data carrying only a UID, set by the constructor and read-only afterwards.
 */
using System;

namespace Game.Application.Event
{
    public class LockArgs : EventArgs
    {

        #region Property

        public int UID { get; private set; }

        #endregion

        #region Method

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LockArgs(int uid)
        {
            this.UID= uid;
        }

        #endregion
    }

}
