// RankingButtonManager.cs
// ランキング起動ボタンの管理

using Game.System;
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Application
{
    /// <summary>
    /// Keeps the ranking launch button in step with the server schedule. CheckRanking fetches the
    /// schedule, and UpdateButton picks one of three looks from the start time, the end time and
    /// the entry flag. Update counts the remaining time down locally between fetches. A stage and
    /// end date saved in PlayerPrefs after a failed request make the next successful fetch send
    /// that request again.
    /// </summary>
    public class RankingButtonManager : MonoBehaviour
    {
        /// <summary>
        /// ボタンの状態
        /// </summary>
        private enum BUTTON_STATE
        {
            // 表示なし
            NONE,     

            // 参加していない場合の表示
            MULTI,   

            // 参加している場合の表示
            RANKING  
        }

        /// <summary>
        /// Seconds between schedule rechecks while the countdown runs. Each schedule response
        /// overwrites it with refresh_second, so the inspector value only holds until the first
        /// response arrives.
        /// </summary>
        [SerializeField]
        int interval;                       // 更新間隔

        /// <summary>
        /// Hours after the end during which an entrant still gets the ranking look. UpdateButton
        /// compares it with the remaining hours, which are negative once the event is over.
        /// </summary>
        [SerializeField]
        int intervalButtonTime;							// ボタン表示切り替え間隔

        [SerializeField]
        Button rankingButton;               // ランキングボタン

        [SerializeField]
        Text rankText;                      // 順位文
        [SerializeField]
        Text timeText;                      // 時間文

        [SerializeField]
        Image multiImage;                   // マルチイメージ

        [SerializeField]
        GameObject rankFrameImage;          // ランキングの枠イメージ
        [SerializeField]
        GameObject rankFrameBg;             // ランキングの枠背景

        /// <summary>
        /// Server time at which remainingTime was taken. Update subtracts it from the current
        /// server time to count down without asking the server.
        /// </summary>
        [SerializeField]
        DateTime lastUpdateTime;            // 前回タイマー取得した時間

        /// <summary>
        /// Time to the end as of lastUpdateTime, negative after the end. Start sets it to zero
        /// before the first fetch.
        /// </summary>
        [SerializeField]
        TimeSpan remainingTime;             // 残り時間

        /// <summary>
        /// Minute component now on screen. -1 means nothing valid is shown, so the next running
        /// Update redraws at once.
        /// </summary>
        int displayMinutes = -1;            // 表示されている分

        /// <summary>
        /// True only while the last schedule had started and not yet ended. Update counts down only
        /// when it is set, and CheckRanking retries a saved request only when it is set.
        /// </summary>
        [SerializeField]
        bool heldFlg;											  // 開催フラグ

        RankingController rankingController;
        /// <summary>
        /// Set while a schedule request is in flight, so CheckRanking sends no second one even
        /// though Update may call it on every frame until the response arrives.
        /// </summary>
        bool checkingSchedule;

        /// <summary>
        /// ボタンの更新処理
        /// </summary>
        /// <param name="rankList">ランキングリスト</param>
        public void UpdateButton(RankingDecodedList rankList)
        {
            // Both times come from strings through DateTime.Parse, which throws on text it cannot
            // read. The end time goes to the shared RankingManager, where CheckRanking compares it
            // with a saved end date.
            DateTime beginTime = DateTime.Parse(rankList.start);
            Main.RankingManager.EndDateTime = DateTime.Parse(rankList.end);
            // A negative startRemain means the event has begun, and a negative remain means it has
            // ended. Both use server time, not the device clock.
            var startRemain = beginTime - Game.System.ServerTime.Instance.GetNow();
            var remain = remainingTime = (Main.RankingManager.EndDateTime - Game.System.ServerTime.Instance.GetNow());

            if (startRemain < TimeSpan.Zero)
            {
                // 開催中
                if (remain > TimeSpan.Zero)
                {
                    heldFlg = true;
                    // 未参加
                    if (Main.RankingManager.IsEntry == false)
                    {
                        // Running but not entered: only the button image shows, inviting entry.
                        // The countdown in Update stays off because IsEntry is false.
                        ChangeButtonState(BUTTON_STATE.MULTI);
                    }
                    else
                    {
                        ChangeButtonState(BUTTON_STATE.RANKING);
                    }

                }
                else
                {
                    heldFlg = false;
                    timeText.text = "終了";
                    // Reset so that the countdown of a later running event is drawn on its first
                    // Update. The check below keeps the rank look for an entrant for
                    // intervalButtonTime hours past the end. With 24, an end 5 hours ago gives
                    // TotalHours -5 > -24 and the look stays; an end 30 hours ago gives -30 and
                    // the button hides.
                    displayMinutes = -1;

                    // 参加しており終了時間からintervalButtonTime時間以内であれば
                    if (Main.RankingManager.IsEntry && remain.TotalHours > -intervalButtonTime) 
            		{
                        // ランキングボタン
                        ChangeButtonState(BUTTON_STATE.RANKING);
            		} 
                    else 
                    {
                        // ボタン非表示
                        ChangeButtonState(BUTTON_STATE.NONE);
                    }

                }
            }
            else
            {
                // Not started yet: the button is hidden and cannot be clicked.
                heldFlg = false;
                ChangeButtonState(BUTTON_STATE.NONE);
            }

            // Restarts the local countdown from the fresh remainingTime; Update measures elapsed
            // time from this moment.
            lastUpdateTime = Game.System.ServerTime.Instance.GetNow();
            // Cleared here as well, which also covers calls from RankingController.Open, which
            // fetches its own list outside CheckRanking.
            checkingSchedule = false;

            // -1 means the list is still in server order and offset points at the player's row.
            // Any other value is the player's index after sorting, stored by this method or by
            // RankingMenuController.Initialize on the same list object.
            if (rankList.sortedListOffset == -1)
            {
                // Only an entrant with at least one row gets a rank; otherwise rankText keeps its
                // previous text.
                if (rankList.ranking_list.Length > 0 && Main.RankingManager.IsEntry)
                {
                    // The player's score and registration date are read before sorting moves the
                    // row; afterwards the pair finds the row again.
                    int point = rankList.ranking_list[rankList.offset].s;
                    string regDate = rankList.ranking_list[rankList.offset].d;

                    Array.Sort(rankList.ranking_list, (a, b) =>
                    {
                        // Descending by score, with ties broken by the earlier registration date,
                        // the same order RankingMenuController uses. Example: scores 12 and 10 put
                        // 12 first; two rows of 10 put the earlier date first.
                        int ret = b.s - a.s;
                        return ret == 0 ? DateTime.Parse(a.d).CompareTo(DateTime.Parse(b.d)) : ret;
                    });

                    // Stays 1 if no row matches the saved pair. When several rows share both
                    // values, the first one wins.
                    int searchCount = 1;
                    for (int i = 0; i < rankList.ranking_list.Length; i++)
                    {
                        if (point == rankList.ranking_list[i].s && regDate == rankList.ranking_list[i].d)
                        {
                            // Saving the sorted index lets later calls skip the sort and search
                            // and go straight to the else branch.
                            rankList.sortedListOffset = i;
                            searchCount = i + 1;
                            break;
                        }
                    }

                    UpdateRank(searchCount);
                }
            }
            else
            {
                // The stored index is zero-based, so index 0 shows as rank 1.
                UpdateRank(rankList.sortedListOffset + 1);
            }
        }

        /// <summary>
        /// ランク表示の更新
        /// </summary>
        /// <param name="rank">ランク</param>
        public void UpdateRank(int rank)
        {
            rankText.text = rank + "位";
        }

        /// <summary>
        /// 毎回呼ばれてはまずいので、表示中のみ実行
        /// </summary>
        void OnEnable()
        {
            // Unity calls OnEnable before Start, so on the first enable rankingController is still
            // null and Start makes the first check instead.
            if (rankingController != null && rankingController.IsOpenedPrestigeNode())
            {
                CheckRanking();
            }
        }

        /// <summary>
        /// 初期化。
        /// </summary>
        void Start()
        {
            // The button's children are looked up by name and replace any inspector references.
            // RankingScore, RankingTime and RankingFrame must exist under the button, with
            // RankingFrameBg under the frame.
            rankingButton = GetComponent<Button>();

            if (rankingButton != null)
            {
                rankText = rankingButton.transform.Find("RankingScore").GetComponent<Text>();
                timeText = rankingButton.transform.Find("RankingTime").GetComponent<Text>();
                rankFrameImage = rankingButton.transform.Find("RankingFrame").gameObject;
                rankFrameBg = rankFrameImage.transform.Find("RankingFrameBg").gameObject;
                multiImage = rankingButton.GetComponent<Image>();
            }

            // Needs a GameObject named RankingCanvas carrying a RankingController; that controller
            // supplies the prestige check and receives each schedule.
            rankingController = GameObject.Find("RankingCanvas").GetComponent<RankingController>();
            remainingTime = TimeSpan.Zero;

            // Scenario events recheck when the main menu opens, while any prestige event rechecks
            // unconditionally.
            Main.EventManager.OnScenario += HandleScenario;
            Main.EventManager.OnPrestige += HandlePrestigeEvent;

            // Without the opened prestige node, no request is sent and the button stays hidden.
            if (rankingController.IsOpenedPrestigeNode())
            {
                CheckRanking();
            }
            else
            {
                ChangeButtonState(BUTTON_STATE.NONE);
            }
        }

        /// <summary>
        /// Resends the request that failed earlier, chosen by the entry flag the server just
        /// returned: an entrant gets ResetRanking, anyone else gets StartRanking with the saved
        /// stage. On success both saved keys are deleted before the next schedule fetch, so that
        /// fetch does not retry again. On failure the keys stay, and the dialog's OK goes back
        /// through CheckRanking to try once more.
        /// </summary>
        void RetryConnection()
        {
            // 参加してたら報酬受け取り
            if (Main.RankingManager.IsEntry)
            {
                Main.NetworkManager.ResetRanking(Main.NetworkManager.Param.PlayerObjectId, (result, errMsg) =>
                {
                    if (errMsg != null)
                    {
                        UnityEngine.Debug.LogError(errMsg);
                        GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open("接続エラー\n\nサーバーに接続できません。\nリトライしますか？",
                            InfomationMenu.ButtonType.ok_cancel, RetryConfirm);
                        return;
                    }
                    // 成功したら消す
                    PlayerPrefs.DeleteKey("RANKING_START_STAGE");
                    PlayerPrefs.DeleteKey("RANKING_END_DATE");

                    CheckRanking();
                });
            }
            else
            {
                // 参加してなかったらエントリー
                UnitData unitData = Main.Registry.UnitData.GetUnitData(Main.Registry.Deck.Data.Alliance[0].LeaderID);
                // CheckRanking calls this only when the stage key exists; PlayerPrefs.GetInt would
                // give 0 for a missing key.
                int stageNum = PlayerPrefs.GetInt("RANKING_START_STAGE");
                Main.NetworkManager.StartRanking(Main.NetworkManager.Param.PlayerObjectId, unitData.ID, stageNum, (result, errMsg) =>
                {
                    if (errMsg != null)
                    {
                        UnityEngine.Debug.LogError(errMsg);
                        GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open("接続エラー\n\nサーバーに接続できません。\nリトライしますか？",
                            InfomationMenu.ButtonType.ok_cancel, RetryConfirm);
                        return;
                    }
                    // 成功したら消す
                    PlayerPrefs.DeleteKey("RANKING_START_STAGE");
                    PlayerPrefs.DeleteKey("RANKING_END_DATE");

                    CheckRanking();
                });
            }
        }

        /// <summary>
        /// エントリー（エントリーダイアログの決定）。失敗したらリトライ用に開始ステージと終了日時を保存
        /// </summary>
        public void Entry()
        {
            // Sends the leader of the first alliance deck and the current battle stage, so the
            // deck must have at least one alliance entry.
            UnitData unitData = Main.Registry.UnitData.GetUnitData(Main.Registry.Deck.Data.Alliance[0].LeaderID);
            int stageNum = Main.Registry.BattleStatus.Status.Stage;
            Main.NetworkManager.StartRanking(Main.NetworkManager.Param.PlayerObjectId, unitData.ID, stageNum, (result, errMsg) =>
            {
                if (errMsg != null)
                {
                    UnityEngine.Debug.LogError(errMsg);
                    // On failure, the stage and the current event's end date are saved.
                    // CheckRanking later retries only if the saved date parses back to the same
                    // end date, which ties the retry to this event. The round-trip "o" format
                    // writes the full value.
                    PlayerPrefs.SetInt("RANKING_START_STAGE", stageNum);
                    PlayerPrefs.SetString("RANKING_END_DATE", Main.RankingManager.EndDateTime.ToString("o"));
                    GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open("接続エラー\n\nサーバーに接続できません。\nリトライしますか？",
                        InfomationMenu.ButtonType.ok_cancel, RetryConfirm);
                    return;
                }
                // On success, the schedule is fetched again, which refreshes the entry flag and
                // the button from the server.
                CheckRanking();
            });
        }

        /// <summary>
        /// OK fetches the schedule again, and because the saved keys are still present, that fetch
        /// retries the request. Cancel leaves the keys in place and only tells the player to
        /// restart.
        /// </summary>
        void RetryConfirm(InfomationMenu.Message msg)
        {
            if (msg == InfomationMenu.Message.OK)
            {
                CheckRanking();
            }
            else
            {
                GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open("再度リトライをする場合はアプリを再起動して下さい。", InfomationMenu.ButtonType.ok, null);
            }
        }
        /// <summary>
        /// チェック
        /// </summary>
        void CheckRanking()
        {
            if (checkingSchedule)
            {
                return;
            }

            checkingSchedule = true;

            Main.NetworkManager.GetRankingSchedule(Main.NetworkManager.Param.PlayerObjectId, (result, errMsg) =>
            {
                if (errMsg != null)
                {
                    UnityEngine.Debug.LogError(errMsg);
                    checkingSchedule = false;
                    // Any failed fetch leaves the button hidden until a later check succeeds.
                    ChangeButtonState(BUTTON_STATE.NONE);
                    return;
                }
                // The response bytes are UTF-8 JSON, read by JsonUtility into JsonRankingList and
                // wrapped as RankingDecodedList.
                var jsonString = Encoding.UTF8.GetString(result);
                var jsonList = JsonUtility.FromJson<JsonRankingList>(jsonString);
                RankingDecodedList rankList = new RankingDecodedList(jsonList);

                // Shared with RankingController, so the entry and reward dialogs opened later show
                // this schedule.
                rankingController.rankingSchedule = rankList;
                // The server's has_enter replaces the local entry flag before UpdateButton reads
                // it.
                Main.RankingManager.IsEntry = rankList.has_enter;
                UpdateButton(rankList);
                checkingSchedule = false;

                // Later rechecks from Update follow the server's refresh period, in seconds.
                interval = rankList.refresh_second;

                // A saved stage key means an earlier Entry or retry failed.
                if (PlayerPrefs.HasKey("RANKING_START_STAGE"))
                {
                    // 開催中にエラーが有れば、リトライ
                    DateTime dateTime = DateTime.Parse(PlayerPrefs.GetString("RANKING_END_DATE"));
                    // The retry is sent only while the event is running and the saved end date
                    // equals the current event's end. A different end date means the save belongs
                    // to an earlier event.
                    if (heldFlg && dateTime == Main.RankingManager.EndDateTime)
                    {
                        // リトライ
                        RetryConnection();
                    }
                    else
                    {
                        // どうしようもないのでフラグを落としてデータを削除
                        PlayerPrefs.DeleteKey("RANKING_START_STAGE");
                        PlayerPrefs.DeleteKey("RANKING_END_DATE");

                        // Only a player the server still lists as not entered is told that the
                        // entry could not be made.
                        if (Main.RankingManager.IsEntry == false)
                        {
                            GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open("\n\n\nランキング戦の開催期間が終了したため、\nエントリーできませんでした。", InfomationMenu.ButtonType.ok, null);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// MULTI shows only the button's own image. RANKING hides that image and shows the rank,
        /// time and frame. Any other state hides everything and disables the Button component, so
        /// it takes no clicks while its GameObject stays active.
        /// </summary>
        void ChangeButtonState(BUTTON_STATE state)
        {
            switch (state)
            {
                case BUTTON_STATE.MULTI:
                    multiImage.enabled = true;
                    timeText.gameObject.SetActive(false);
                    rankText.gameObject.SetActive(false);
                    rankFrameImage.SetActive(false);
                    rankFrameBg.SetActive(false);
                    rankingButton.enabled = true;
                    break;
                case BUTTON_STATE.RANKING:
                    multiImage.enabled = false;
                    timeText.gameObject.SetActive(true);
                    rankText.gameObject.SetActive(true);
                    rankFrameImage.SetActive(true);
                    rankFrameBg.SetActive(true);
                    rankingButton.enabled = true;
                    break;
                default:
                    multiImage.enabled = false;
                    timeText.gameObject.SetActive(false);
                    rankText.gameObject.SetActive(false);
                    rankFrameImage.SetActive(false);
                    rankFrameBg.SetActive(false);
                    rankingButton.enabled = false;
                    break;
            }
        }

        /// <summary>
        /// Runs only for an entrant while the event is held. Elapsed server time since the last
        /// fetch is subtracted from remainingTime, so the display moves without network calls.
        /// </summary>
        void Update()
        {
            // 開催中はタイム更新
            if (Main.RankingManager.IsEntry && heldFlg)
            {
                TimeSpan dif = Game.System.ServerTime.Instance.GetNow() - lastUpdateTime;
                var remain = remainingTime - dif;

                if (remain > TimeSpan.Zero)
                {
                    // 1分ごと更新
                    if (remain.Minutes != displayMinutes)
                    {

                        //時間表示を更新
                        var text = "hh:mm";
                        // Hours are the floor of the total hours, so days fold into them: 1 day 2
                        // hours 5 minutes left shows "26:05". The text is rebuilt only when the
                        // minute component changes.
                        text = text.Replace("hh", Math.Floor((remainingTime - dif).TotalHours).ToString("00"));
                        text = text.Replace("mm", remain.Minutes.ToString("00"));
                        timeText.text = text;
                        displayMinutes = remain.Minutes;
                    }

                    // 表示中は更新
                    if (dif.TotalSeconds >= interval)
                    {
                        // 更新完了後呼ばれるので経過時間のリセットは不要です
                        CheckRanking();
                    }
                }
                else
                {
                    // Once the local countdown reaches zero, the server is asked. The in-flight
                    // guard in CheckRanking limits the per-frame calls to one request, and the
                    // response clears heldFlg when the event has ended, which stops these calls.
                    // The interval recheck works the same way until the response resets
                    // lastUpdateTime.
                    CheckRanking();
                }
            }
        }

        void HandleScenario(object sender, Game.Application.Event.ScenarioArgs e)
        {
            // Rechecks each time the main menu opens; while the prestige node is locked the button
            // stays hidden.
            // The enums differ in type, so their numbers are compared: a main scenario's end.
            if ((int)e.Event == (int)UISystemManager.EventType.OpenMenu && (int)e.Type == (int)UISystemManager.MenuType.Main)
            {
                if (rankingController.IsOpenedPrestigeNode())
                {
                    CheckRanking();
                }
                else
                {
                    ChangeButtonState(BUTTON_STATE.NONE);
                }
            }
        }

        /// <summary>
        /// Any prestige event fetches the schedule again without checking the prestige node flag.
        /// </summary>
        void HandlePrestigeEvent(object sender, EventArgs e)
        {
            CheckRanking();
        }
    }
}
