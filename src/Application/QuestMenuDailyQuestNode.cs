/*
 * Shows one daily quest as a row with its quest text, reward, progress and a button coloured by
 * state. Initialize stores the QuestInfo and draws the row, and OnEnable redraws it on later
 * activations. Pressing the button on a completed, unreceived quest raises the "MenuTop" veil and
 * a loading indicator and sends the receive request. The result callback then redraws the row and
 * opens a dialog, and closing that dialog lowers the veil.
 */
using UnityEngine;
using System.Numerics;
using UnityEngine.UI;

using Game.System;
using Game.System.Utility;

namespace Game.Application
{
	public class QuestMenuDailyQuestNode : MonoBehaviour
	{
		[SerializeField]
		public Text QuestText;

		[SerializeField]
		public Text ProgressText;

		[SerializeField]
		public Image ButtonImage;

		[SerializeField]
		public Text RewardText;

		[SerializeField]
		public Text RewardNumText;

		private QuestInfo questInfo;
		private bool isInitialized;
		/// <summary>
		/// True from the first accepted press until the result dialog closes; while true,
		/// OnPushButton sends nothing.
		/// </summary>
		private bool isReceiving;


		private void Awake() {
			isInitialized = false;
			isReceiving = false;
		}

		private void OnEnable() {
			// Skipped before Initialize, because OnEnable can run inside Instantiate while
			// questInfo is still null.
			if (isInitialized) {
				UpdateDrawState();
			}
		}


		/// <summary>
		///  日替わりノードを初期化
		/// </summary>
		public void Initialize(QuestInfo questInfo) {
			this.questInfo = questInfo;
			UpdateDrawState();

			isInitialized = true;
		}

		public void OnPushButton() {
			if (questInfo.IsCompleted && !questInfo.isReceived) {
				if (!isReceiving) {
					isReceiving = true;;
					GameObject.Find("MenuTop").GetComponent<QuestMenuController>().SetVeilMask(true);
					Main.LoadManager.ShowLoadingIndicator(LoadManager.IndicatorType.Big, LoadManager.IndicatorPosition.Center);
					Main.QuestManager.RequestReceiveQuest(questInfo, ReceiveCallBack);
				}
			}
		}


		private void UpdateDrawState() {
			UpdateCommonSetting();

			// A received quest takes the received look even if IsCompleted is still true.
			if (questInfo.isReceived) {
				UpdateReceivedState();
			} else {
				if (questInfo.IsCompleted) {
					UpdateCompletedState();
				} else {
					UpdateNotAchievedState();
					
				}
			}
		}
		
		/// <summary>
		/// 状態に関わらず共通で更新するもの
		/// </summary>
		private void UpdateCommonSetting() {
			// クエスト文章
			string questText = Main.TextManager.GetText(questInfo.GetDailyQuestMaster().day_qst_text_id);
			string valueText = questInfo.GetCoef().ToString().ConvertToNumerationJPN();
			// "%N" is replaced by the formatted target, so a target of 30 puts the formatted "30"
			// into the sentence.
			QuestText.text = questText.Replace("%N", valueText);


			// 報奨額
			RewardNumText.text = questInfo.GetReward().ToString();


			// 進行度
			BigInteger unlockNum = Main.QuestManager.GetAchievementNumber(questInfo.Type, questInfo.GetCategory());
			BigInteger requiredNum = questInfo.GetCoef();

			string unlockString = unlockNum.ToString().ConvertToNumerationJPN();
			string requiredString = requiredNum.ToString().ConvertToNumerationJPN();

			// Current count, then " / ", then target, both formatted the same way.
			ProgressText.text = unlockString + " / " + requiredString;
		}
		
		/// <summary>
		/// 未達成状態を更新
		/// </summary>
		private void UpdateNotAchievedState() {
			RewardText.text = "報酬";

			ButtonImage.color = new Color(0.5f, 0.5f, 0.5f);
		}

		/// <summary>
		/// 達成状態を更新
		/// </summary>
		private void UpdateCompletedState() {
			RewardText.text = "報酬";

			ButtonImage.color = Color.white;
		}

		/// <summary>
		/// 受け取り済み状態を更新
		/// </summary>
		private void UpdateReceivedState() {
			RewardText.text = "完了";

			// Unlike the achievement row, this state only changes the label and the button colour,
			// and the reward number stays visible.
			ButtonImage.color = new Color(0.25f, 0.25f, 0.25f);
		}


		private void ReceiveCallBack(QuestManager.ReceiveMessage msg) {
			Main.LoadManager.HiddenLoadingIndicator();

			if (msg == QuestManager.ReceiveMessage.OK) {
				UpdateDrawState();

				InfomationMenu infomationMenu = GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>();
				infomationMenu.Open("\n\n\n\n受け取りました。", InfomationMenu.ButtonType.ok, DialogClosedCallBack, TextAnchor.MiddleCenter);

			} else if (msg == QuestManager.ReceiveMessage.Failure) {
				InfomationMenu infomationMenu = GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>();
				infomationMenu.Open("\n\n\n\n受け取りに失敗しました。", InfomationMenu.ButtonType.ok, DialogClosedCallBack, TextAnchor.MiddleCenter);
			}
		}


		private void DialogClosedCallBack(InfomationMenu.Message msg) {
			// Lowers the veil raised in OnPushButton and re-allows presses after either result
			// dialog.
			GameObject.Find("MenuTop").GetComponent<QuestMenuController>().SetVeilMask(false);
			isReceiving = false;
		}
	}
}
