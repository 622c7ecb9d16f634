// RankingEntryDialogController.cs
// ランキング確認ダイアログ

using Game.System;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Application
{
    /// <summary>
    /// ランキング確認ダイアログ
    /// </summary>
    public class RankingEntryDialogController : MonoBehaviour
    {
        [SerializeField]
        Text DescText;                              // 説明文
        [SerializeField]
        Text PeriodText;                            // 開催期間
        [SerializeField]
        Text RestTimeText;                          // 残り時間
        /// <summary>
        /// Three slots filled in order from reward_list. A list with fewer entries logs an error
        /// and leaves the extra slots as they were.
        /// </summary>
        [SerializeField]
        RankingRewardGroup[] RewardGroup = new RankingRewardGroup[3];   //報酬リスト

        /// <summary>
        /// ダイアログを初期化
        /// </summary>
        /// <param name="rankingList">ランキングリスト</param>
        public void Initialize(RankingDecodedList rankingList)
        {
            DescText.text = rankingList.description;

            var start = DateTime.Parse(rankingList.start);
            var end = DateTime.Parse(rankingList.end);
            // Format "yy/M/dd H:mm": two-digit year, month and hour without a leading zero,
            // two-digit day and minutes.
            PeriodText.text = "開催期間：" + start.ToString("yy/M/dd H:mm") + "～" + end.ToString("yy/M/dd H:mm");

            // Computed once per Initialize against server time, so the text does not tick while
            // the dialog stays open.
            var remain = end - Game.System.ServerTime.Instance.GetNow();
            string text = string.Empty;

            if (remain > TimeSpan.Zero)
            {
                text = "残り時間：";
                // Starts at the largest non-zero unit and lists every smaller one: 1 day 2 h 3 min
                // 4 s gives 1日2時間3分4秒, and 0 days 0 h 5 min 0 s gives 5分0秒. A positive remainder
                // under one second leaves only the label.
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
            }
            else
            {
                text = "終了しました";
            }
            RestTimeText.text = text;

            for (int i = 0; i < RewardGroup.Length; i++)
            {
                if (rankingList.reward_list.Length > i)
                {
                    RewardGroup[i].Initialize(rankingList.reward_list[i], 0);
                }
                else
                {
                    UnityEngine.Debug.LogError("報酬が少なすぎる");
                }
            }
        }

        /// <summary>
        /// ダイアログを開く
        /// </summary>
        public void Open()
        {
            // Open and Close only toggle this GameObject, so Initialize must run first for the
            // texts to be current.
            gameObject.SetActive(true);
        }
        /// <summary>
        /// ダイアログを閉じる
        /// </summary>
        public void Close()
        {
            gameObject.SetActive(false);
        }
    }
}
