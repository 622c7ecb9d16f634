// RankingMenuController.cs
// ランキング画面

using Game.Application.Utility;
using Game.System;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Application
{
    /// <summary>
    /// ランキング画面
    /// </summary>
    public class RankingMenuController : MonoBehaviour
    {
        [SerializeField]
        Text DescText;                                  // 説明文
        [SerializeField]
        Text RestTimeText;                              // 残り時間
        [SerializeField]
        GameObject RewardArea;                          // 報酬エリア
        [SerializeField]
        GameObject ResultArea;                          // ランキング終了エリア
        [SerializeField]
        RankingRewardGroup CurrentReward;               // 現在もらえる報酬
        [SerializeField]
        RankingRewardGroup NextReward;                  // 次に貰える報酬
        [SerializeField]
        Transform RankingParent;                        //ランキング表示親
        [SerializeField]
        GameObject RankingSource;                       // ランキング複製元
        [SerializeField]
        Transform RankingEllipsis;                      // ランキング省略記号
        [SerializeField]
        Text ResultRank;                                // 終了画面のランキング順位
        [SerializeField]
        Text ResultPoint;                               // 終了画面のランキング得点
        [SerializeField]
        Image ResultIcon;                               // 終了画面のユニットアイコン
        [SerializeField]
        RankingRewardGroup ResultReward;                // 終了画面の報酬

        /// <summary>
        /// Reusable row views. On the first Initialize, the source row plus seven clones make
        /// eight, which caps the rows shown. Later calls reinitialize and hide these rows instead
        /// of creating more.
        /// </summary>
        List<RankingRanker> generatedRanker = new List<RankingRanker>();    // 生成済みランキングアイコン

        /// <summary>
        /// ダイアログを初期化
        /// </summary>
        /// <param name="rankingList">ランキングリスト</param>
        public void Initialize(RankingDecodedList rankingList)
        {
            DescText.text = rankingList.description;

            int rank = -1;     // 順位
            int sortedOffset = -1;      // ソートしてない場合は指定した箇所。ソートしてる場合は保存したソートされた添え字

            // サーバーがよく落ちて、一回でも整列すると、以後サーバーが落ちても有効になるのがウザいので…
            if (rankingList.sortedListOffset == -1)
            {
                sortedOffset = rankingList.offset;
            }
            else
            {
                sortedOffset = rankingList.sortedListOffset;
            }

            // The player's score and registration date are read before sorting. The pair
            // identifies the player's row afterwards, as in RankingButtonManager.UpdateButton.
            int point = rankingList.ranking_list[sortedOffset].s;
            string regDate = rankingList.ranking_list[sortedOffset].d;

            // 表示はハイスコアの降順→投稿時間の昇順
            Array.Sort(rankingList.ranking_list, (a, b) =>
            {
                // Higher score first, with ties broken by the earlier date. RankingButtonManager
                // uses the same order, so both show the same rank.
                int ret = b.s - a.s;
                return ret == 0 ? DateTime.Parse(a.d).CompareTo(DateTime.Parse(b.d)) : ret;
            });

            // 生成済みデータの不足分生成
            if (generatedRanker.Count == 0)
            {
                // The source object itself serves as the first row.
                generatedRanker.Add(RankingSource.GetComponent<RankingRanker>());
                for (int i = 0; i < 7; i++)
                {
                    GameObject source = (GameObject)Instantiate(RankingSource, RankingParent);
                    source.transform.localScale = Vector3.one;
                    generatedRanker.Add(source.GetComponent<RankingRanker>());
                }
                // Puts the ellipsis marker at child index 5 under its parent, fixing its place
                // among the row objects.
                RankingEllipsis.SetSiblingIndex(5);
            }

            int loopCount = 0;
            bool isBeforePlayer = false;
            int i2 = 0;

            // 全員分調べて、順位と必要な情報を取得
            for (int i = 0; i < rankingList.ranking_list.Length; i++)
            {
                // Rows drawn: ranks 1 to 5, then the player's neighbourhood. That is the row
                // before the player, the player and the row after, or the last three rows when the
                // player is last. Eight rows are the most any case uses.
                bool isPlayer = point == rankingList.ranking_list[i].s && regDate == rankingList.ranking_list[i].d;
                // 1～5、6位でプレイヤー、プレイヤーの1つ前、最下位
                if (i <= 4 || (i == 5 && isPlayer != false) || isBeforePlayer)
                {
                    // Example, player 10th of 20: ranks 1 to 5 fill rows 0 to 4, and indices 5 to
                    // 8 draw nothing. Index 9 draws ranks 9 and 10 in a later branch, and index 10
                    // comes here through isBeforePlayer as rank 11, giving eight rows.
                    generatedRanker[loopCount].Initialize(rankingList.ranking_list[i], (i + 1), isPlayer);
                    generatedRanker[loopCount].gameObject.SetActive(true);
                    loopCount++;
                }
                else if (i >= 7 && isPlayer != false && i == rankingList.ranking_list.Length - 1)
                {
                    // Player last with at least eight rows: ranks n-2, n-1 and n follow the top
                    // five, with no row after the player to show. Example: 20 rows gives ranks 1
                    // to 5 and 18 to 20.
                    generatedRanker[loopCount].Initialize(rankingList.ranking_list[i - 2], i - 1, false);
                    generatedRanker[loopCount].gameObject.SetActive(true);
                    loopCount++;
                    generatedRanker[loopCount].Initialize(rankingList.ranking_list[i - 1], i, false);
                    generatedRanker[loopCount].gameObject.SetActive(true);
                    loopCount++;
                    generatedRanker[loopCount].Initialize(rankingList.ranking_list[i], i + 1, isPlayer);
                    generatedRanker[loopCount].gameObject.SetActive(true);
                    loopCount++;
                }
                else if (i >= 6)
                {
                    if (isPlayer)
                    {
                        // Player from rank 7 onward, outside the last-place case: the row before
                        // and the player are drawn, and the next pass adds the row after through
                        // isBeforePlayer.
                        generatedRanker[loopCount].Initialize(rankingList.ranking_list[i - 1], i, false);
                        generatedRanker[loopCount].gameObject.SetActive(true);
                        loopCount++;
                        generatedRanker[loopCount].Initialize(rankingList.ranking_list[i], i + 1, isPlayer);
                        generatedRanker[loopCount].gameObject.SetActive(true);
                        loopCount++;
                    }
                }

                if (isPlayer)
                {
                    // Stores the sorted index for RankingButtonManager.UpdateButton. rank stays -1
                    // if no row matches.
                    rankingList.sortedListOffset = i;
                    rank = i + 1;
                    isBeforePlayer = true;
                }
                else if (isBeforePlayer && loopCount > 4)
                {
                    // Stops once the row after the player has been drawn and five rows exist.
                    // Example: a player in 3rd place draws ranks 1 to 5 and stops at index 4, so
                    // later rows are never visited.
                    break;
                }
            }

            // 使わない要素を非表示
            for (i2 = loopCount; i2 < generatedRanker.Count; i2++)
            {
                // Rows past the last one used are hidden, for example three of eight when only
                // five are drawn.
                generatedRanker[i2].gameObject.SetActive(false);
            }

            // 省略のため見えなくす
            if (rank <= 7 || (rank == 8 && rankingList.ranking_list.Length == 8))
            {
                // The rows run unbroken from rank 1 when the player is 7th or better, or 8th of
                // exactly eight, whose rows 6 to 8 follow the top five. Any other rank leaves a
                // gap, which the ellipsis marks. A rank of -1, meaning no match, also hides it.
                RankingEllipsis.gameObject.SetActive(false);
            }
            else
            {
                RankingEllipsis.gameObject.SetActive(true);
            }

            JsonRankingReward currentRewardData = null;
            JsonRankingReward nextRewardData = null;
            foreach (var reward in rankingList.reward_list)
            {
                // Walks the tiers in list order. A tier whose range f..t holds the rank becomes
                // current, tiers before it overwrite next, and the first tier after it ends the
                // loop. Example with tiers 1-1, 2-10, 11-100 and rank 15: next is 2-10 and current
                // is 11-100. Rank 1 makes 1-1 current and leaves next null.
                if (rank >= reward.f && rank <= reward.t)
                {
                    currentRewardData = reward;
                }
                else if (currentRewardData == null)
                {
                    nextRewardData = reward;
                }
                else
                {
                    // 現在の報酬データが取得できており、次の報酬データがぶち当たった時点で捨てて良い
                    break;
                }
            }

            DateTime endTime = DateTime.Parse(rankingList.end);
            // Measured once against server time, so the text does not count down while the menu is
            // open.
            var remain = endTime - Game.System.ServerTime.Instance.GetNow();
            string text = string.Empty;

            if (remain > TimeSpan.Zero)
            {
                // Same unit rule as the entry dialog: the largest non-zero unit and every smaller
                // one.
                text = "残り時間：";
                if (remain.Days > 0)
                {
                    text = text + remain.Days + "日" + remain.Hours + "時間" + remain.Minutes + "分" + remain.Seconds + "秒";
                }
                else if (remain.Hours > 0)
                {
                    text = text + remain.Hours + "時間" + remain.Minutes + "分" + remain.Seconds + "秒";
                }
                else if (remain.Minutes > 0)
                {
                    text = text + remain.Minutes + "分" + remain.Seconds + "秒";
                }
                else if (remain.Seconds > 0)
                {
                    text = text + remain.Seconds + "秒";
                }
                // While the event runs, the reward area shows the tier the rank earns now and the
                // tier listed before it.
                RewardArea.SetActive(true);
                ResultArea.SetActive(false);
                CurrentReward.Initialize(currentRewardData, rank);
                if (nextRewardData != null)
                {
                    NextReward.Initialize(nextRewardData, 0);
                }
                else
                {
                    // With no earlier tier, as for rank 1 in the example above, the next-reward
                    // slot is hidden.
                    NextReward.gameObject.SetActive(false);
                }
            }
            else
            {
                text = "終了しました";
                ResultArea.SetActive(true);
                RewardArea.SetActive(false);
                // rank - 1 is the player's index in the sorted list, and its c names the unit
                // whose large icon is loaded.
                ResultIcon.sprite = Main.LoadManager.Load<Sprite>(PathGenerator.GetUnitIconLargeImagePath(rankingList.ranking_list[rank - 1].c));
                ResultRank.text = "順位：" + rank + "位";
                // point is the player's score, shown as the highest stage reached.
                ResultPoint.text = "最高ステージ：" + point;
                ResultReward.Initialize(currentRewardData, 0);
            }
            RestTimeText.text = text;
        }
    }
}
