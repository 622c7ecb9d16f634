// RankingRanker.cs
// ランキング表示のユニット

using Game.Application.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Application
{
    /// <summary>
    /// ランキングのユニット
    /// </summary>
    public class RankingRanker : MonoBehaviour
    {
        [SerializeField]
        Text RankText;                  // ランクのテキスト
        [SerializeField]
        Image CharaImg;                 // キャラアイコン
        [SerializeField]
        Text NameText;                  // ユーザー名
        [SerializeField]
        Text PointText;                 // ハイスコア

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="rankerData">ランキング表示データ</param>
        /// <param name="rank">順位</param>
        /// <param name="isPlayer">プレイヤーならtrue</param>
        public void Initialize(JsonRankingRanker rankerData, int rank, bool isPlayer)
        {
            // 表示初期化
            RankText.text = rank + ".";
            // n is the display name, s is the score shown with a stage suffix, and c is the unit
            // whose playable icon path is loaded.
            NameText.text = rankerData.n;
            PointText.text = rankerData.s + "ステージ";
            CharaImg.sprite = Main.LoadManager.Load<Sprite>(PathGenerator.GetUnitIconImagePathForPlayable(rankerData.c));
            // The highlight Image on this object is set on or off on every call and is on only for
            // the player's row, since rows are reused across refreshes.
            if (isPlayer)
            {
                GetComponent<Image>().enabled = true;
            }
            else
            {
                GetComponent<Image>().enabled = false;
            }
        }
    }
}
