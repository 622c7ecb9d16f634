/*
 * Shows one rank bracket: a rank label and one RankingReward item per element of rewards.i. It
 * uses the same pooling as the dialog: the serialized RewardSource is the first slot, clones are
 * added under this object only when needed, and extra slots are hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Main;
using SimpleJsonParser;
using BackendDefinitions;

namespace Game.Application {
    public class RankingRewardGroup : MonoBehaviour {

        [SerializeField]
        Text RankText;

        [SerializeField]
        RankingReward RewardSource;

        List<RankingReward> generatedRewardDisp = new List<RankingReward>();


        /// <summary>
        /// ランキング報酬を作成
        /// </summary>
        /// <param name="rewards"></param>
        /// <param name="playerRank"></param>
        public void Initialize(JsonRankingReward rewards, int playerRank = 0) {
            if (generatedRewardDisp.Count < rewards.i.Length) {
                if (generatedRewardDisp.Count == 0) {
                    generatedRewardDisp.Add(RewardSource);
                }
                int createCount = rewards.i.Length - generatedRewardDisp.Count;
                for (int i = 0; i < createCount; i++) {
                    var item = Instantiate(RewardSource.gameObject, this.transform);
                    item.transform.localScale = Vector3.one;
                    generatedRewardDisp.Add(item.GetComponent<RankingReward>());
                }
            }
            // A nonzero playerRank replaces the bracket, e.g. 5 gives 【5位】. Otherwise f=4, t=10
            // gives 【4～10位】 and f=t=1 gives 【1位】.
            if (playerRank != 0) {
                RankText.text = "【" + playerRank + "位】";
            } else if (rewards.f != rewards.t) {
                RankText.text = "【" + rewards.f + "～" + rewards.t + "位】";
            } else {
                RankText.text = "【" + rewards.f + "位】";
            }
            // Slot i shows rewards.i[i]; slots past the array's length stay in the pool but are
            // hidden.
            for (int i = 0; i < generatedRewardDisp.Count; i++) {
                if (rewards.i.Length > i) {
                    generatedRewardDisp[i].Initialize(rewards.i[i]);
                    generatedRewardDisp[i].gameObject.SetActive(true);
                } else {
                    generatedRewardDisp[i].gameObject.SetActive(false);
                }
            }
        }
    }

}
