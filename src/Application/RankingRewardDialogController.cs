/*
 * Fills a scrollable dialog with one RankingRewardGroup row per entry of a ranking's reward_list.
 * Rows are pooled: the serialized RewardSource is the first row, and clones are added only when
 * more rows are needed. Surplus rows are hidden rather than destroyed, so Initialize can be called
 * again with a shorter or longer list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Main;
using SimpleJsonParser;
using BackendDefinitions;

namespace Game.Application {
    public class RankingRewardDialogController : MonoBehaviour {

        [SerializeField]
        Text DescText;

        /// <summary>
        /// ランキング報酬設定
        /// </summary>
        [SerializeField]
        Transform RewardListParent;

        [SerializeField]
        RankingRewardGroup RewardSource;

        [SerializeField]
        ScrollRect ScrollArea;

        /// <summary>
        /// Pool of rows created so far; row i displays reward_list[i].
        /// </summary>
        List<RankingRewardGroup> generatedRewardDisp = new List<RankingRewardGroup>();


        /// <summary>
        /// ランキング報酬を作成
        /// </summary>
        /// <param name="rankingList"></param>
        public void Initialize(RankingDecodedList rankingList) {
            // Reads the first entry, so reward_list must hold at least one entry.
            DescText.text = rankingList.reward_list[0].d;
            if (generatedRewardDisp.Count < rankingList.reward_list.Length) {
                if (generatedRewardDisp.Count == 0) {
                    generatedRewardDisp.Add(RewardSource);
                }
                // Example: 3 entries on the first call add RewardSource and then clone 2 more; a
                // later call with 5 entries clones 2 more.
                int createCount = rankingList.reward_list.Length - generatedRewardDisp.Count;
                for (int i = 0; i < createCount; i++) {
                    var item = Instantiate(RewardSource.gameObject, RewardListParent);
                    generatedRewardDisp.Add(item.GetComponent<RankingRewardGroup>());
                }
            }
            for (int i = 0; i < generatedRewardDisp.Count; i++) {
                if (rankingList.reward_list.Length > i) {
                    generatedRewardDisp[i].Initialize(rankingList.reward_list[i]);
                    generatedRewardDisp[i].gameObject.SetActive(true);
                } else {
                    generatedRewardDisp[i].gameObject.SetActive(false);
                }
            }
        }

        public void Open() {
            // In a ScrollRect, 1 is the top of the list, so each opening starts scrolled up.
            ScrollArea.verticalNormalizedPosition = 1.0f;
            gameObject.SetActive(true);
        }
        public void Close() {
            gameObject.SetActive(false);
        }
    }

}
