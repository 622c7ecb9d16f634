// RankingManager.cs
// ランキングの情報を保持

using Game.System;
using System;
using UnityEngine;

namespace Game.Application
{
    /// <summary>
    /// ランキング情報を保持
    /// </summary>
    public class RankingManager : MonoBehaviour
    {
        /// <summary>
        /// PlayerPrefs keys for a failed entry's stage and event end date. RankingButtonManager
        /// writes the same key texts as literals.
        /// </summary>
        public const string RANKING_START_STAGE = "RANKING_START_STAGE";
        public const string RANKING_END_DATE = "RANKING_END_DATE";
        
        public string RankingAPI;      // ランキングAPIのURL
        /// <summary>
        /// Overwritten with the server's has_enter on every schedule fetch.
        /// </summary>
        public bool IsEntry;                    // 参加フラグ
        /// <summary>
        /// MinValue until RankingButtonManager.UpdateButton stores the parsed end of a schedule.
        /// </summary>
        public DateTime EndDateTime = DateTime.MinValue;      // 時間

        /// <summary>
        /// Forwards the stage to the network layer together with the player's object id; the
        /// callback receives the server's answer.
        /// </summary>
        public void UpdateRanking(int stageNum, NetworkCommand.RankingServerRequestCallback callback)
        {
            Main.NetworkManager.UpdateRanking(Main.NetworkManager.Param.PlayerObjectId, stageNum, callback);
        }
    }
}
