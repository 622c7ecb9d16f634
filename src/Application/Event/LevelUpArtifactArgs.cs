/*
 * Event data for a level-up, carrying an ID and the new level passed to the constructor; both are
 * read-only afterwards.
 */
using System;

namespace Game.Application.Event
{
    /// <summary> レベルアップ時に発火するイベント </summary>
    public class LevelUpArtifactArgs : EventArgs
    {

        #region Property

        public int ID { get ; private set; }
        public int NewLevel { get; private set; }

        #endregion

        #region Method

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LevelUpArtifactArgs(int id, int newLevel)
        {
            this.ID = id;
            this.NewLevel = newLevel;
        }
        #endregion
    }
}
