/*
 * Event data for an evolution, holding the UID, ID and evolution number passed to the constructor;
 * none of them can be changed afterwards.
 */
using System;

namespace Game.Application.Event
{
    /// <summary> 進化時に発火するイベント </summary>
    public class EvolutionArgs : EventArgs
    {
        #region Property

        public int UID { get ; private set ; }
        public int ID { get ; private set ; }
        public int EvolutionNum { get; private set; }

        #endregion

        #region Method

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public EvolutionArgs(int uid, int id, int evolution)
        {
            this.UID = uid;
            this.ID = id;
            this.EvolutionNum = evolution;
        }
        #endregion

    }

}
