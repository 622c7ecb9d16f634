// RankingController.cs
// ランキング

using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game.Application
{
    /// <summary>
    /// ランキング機能全体の管理
    /// </summary>
    public class RankingController : MonoBehaviour
    {
        [SerializeField]
        RankingMenuController rankingMenu;             // ランキング画面
        [SerializeField]
        RankingEntryDialogController entryDialog;       // エントリー確認ダイアログ
        [SerializeField]
        RankingRewardDialogController rewardDialog;     // 報酬一覧ダイアログ

        [SerializeField]
        RankingButtonManager rankingButton;           //ランキング起動ボタン

        /// <summary>
        /// Last schedule stored by RankingButtonManager.CheckRanking, null until one arrives. Open
        /// uses it for a player who is not entered, without a network call.
        /// </summary>
        public RankingDecodedList rankingSchedule;

        /// <summary>
        /// An entrant gets a fresh full list from the server instead. The menu is initialized
        /// before the button because RankingMenuController.Initialize sorts the list and stores
        /// sortedListOffset, so UpdateButton then reads the stored index rather than sorting again.
        /// </summary>
        public void Open()
        {
            if (Main.RankingManager.IsEntry == false)
            {
                entryDialog.Initialize(rankingSchedule);
                rewardDialog.Initialize(rankingSchedule);
                entryDialog.Open();
            }
            else
            {
                Main.NetworkManager.GetRankingList(Main.NetworkManager.Param.PlayerObjectId, (result, errMsg) =>
                {
                    if (errMsg != null)
                    {
                        UnityEngine.Debug.LogError(errMsg);
                        // A failed fetch only shows a notice, and the menu does not open.
                        GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open("接続エラー\n\nサーバーに接続できません。\nインターネットの接続を確認して、再度お試しください。", InfomationMenu.ButtonType.ok, null);
                        return;
                    }
                    var jsonString = Encoding.UTF8.GetString(result);
                    var jsonList = JsonUtility.FromJson<JsonRankingList>(jsonString);
                    RankingDecodedList rankList = new RankingDecodedList(jsonList);

                    rankingMenu.Initialize(rankList);
                    rewardDialog.Initialize(rankList);
                    rankingButton.UpdateButton(rankList);
                    // The menu opens only after every view holds the new list.
                    GetComponent<CommonMenuController>().Open();
                });
            }
        }

        /// <summary>
        /// エントリーダイアログの決定：閉じてエントリー
        /// </summary>
        public void OnPushEntryButton()
        {
            entryDialog.Close();
            // The dialog closes at once; the entry result arrives later in RankingButtonManager's
            // callback.
            rankingButton.Entry();
        }

        public void OnPushRewardListButton()
        {
            rewardDialog.Open();
        }

        public bool IsOpenedPrestigeNode()
        {
            // True only when the flag exists, is of Bool type and holds true. A missing or
            // differently typed flag reads as closed.
            Flag timeBackFlag = Main.FlagManager.GetFlag("flag_timebackopen");
            return timeBackFlag != null && timeBackFlag.Type == Common.FlagType.Bool && (bool)timeBackFlag.Value;
        }
    }
}
