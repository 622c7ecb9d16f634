/*
 * Shows one achievement quest as a row: icon, quest text with its target, level, reward, progress
 * and a button whose look follows the quest's state. Initialize stores the QuestInfo and draws the
 * row, and OnEnable redraws it on every later activation. Pressing the button on a completed,
 * unreceived quest raises the veil mask on "MenuTop", shows a loading indicator and sends the
 * receive request. ReceiveCallBack then redraws the row and opens a result dialog, and
 * DialogClosedCallBack lowers the veil and allows the next press.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Numerics;
using Vector2 = UnityEngine.Vector2;

using Game.System;
using Game.System.Utility;

namespace Game.Application
{
	public class QuestMenuAchievementNode : MonoBehaviour
	{
		[SerializeField]
		public Image IconImage;

		[SerializeField]
		public Text QuestText;

		[SerializeField]
		public Text LevelText;

		[SerializeField]
		public Text ProgressText;

		[SerializeField]
		public Image ButtonImage;

		[SerializeField]
		public Text RewardText;

		[SerializeField]
		public Text RewardNumText;


		private QuestInfo questInfo;
		/// <summary>
		/// Guards OnEnable: when an active prefab is instantiated, OnEnable runs inside Instantiate
		/// before Initialize, while questInfo is still null.
		/// </summary>
		private bool isInitialized;
		/// <summary>
		/// Set on the first accepted press and cleared only when the result dialog closes, so
		/// further presses during a request send nothing.
		/// </summary>
		private bool isReceiving;


		private void Awake() {
			isInitialized = false;
			isReceiving = false;
		}
	
		private void OnEnable() {
			if (isInitialized) {
				// Redraws whenever the row is shown again, for example when a tab reactivates its
				// content, so the progress shown matches the current counts.
				UpdateDrawState();
			}
		}

		/// <summary>
		///  実績ノードを初期化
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

			// Received is tested before IsCompleted, so a received quest always takes the received
			// look.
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
			// アイコンの設定
			Texture2D texture = Resources.Load("Sprite/Stage/Icons/Quest/" + questInfo.GetAchievementMaster().achv_qst_icon) as Texture2D;
			IconImage.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);

			// クエスト文章
			string questText = Main.TextManager.GetText(questInfo.GetAchievementMaster().achv_text_id);
			string valueText = questInfo.GetCoef().ToString().ConvertToNumerationJPN();
			// Every "%N" in the text becomes the target number formatted with
			// ConvertToNumerationJPN, so a target of 500 puts the formatted "500" in its place.
			QuestText.text = questText.Replace("%N", valueText);

			// 難易度
			int questLevel = questInfo.Level + 1; // 難易度がbaseResultに格納されている場合
			// The level is shown one higher, so a stored Level of 0 displays as 1.
			LevelText.text = questLevel.ToString();

			// 報奨額
			RewardNumText.text = questInfo.GetReward().ToString();


			// 進行度
			BigInteger unlockNum = Main.QuestManager.GetAchievementNumber(questInfo.Type, questInfo.GetCategory());
			BigInteger requiredNum = questInfo.GetCoef();

			string unlockString = unlockNum.ToString().ConvertToNumerationJPN();
			string requiredString = requiredNum.ToString().ConvertToNumerationJPN();

			// Reads as current count over target; for example, a count of 120 against a target of
			// 500 gives the formatted "120" and "500" joined by " / ".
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

			ButtonImage.color = new Color(0.25f, 0.25f, 0.25f);
			// The diamond icon and the reward number are hidden here, and no other draw method in
			// this class makes them visible again.
			ButtonImage.transform.FindChild("DiamondImage").gameObject.SetActive(false);

			RewardNumText.gameObject.SetActive(false);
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
			// Runs when either result dialog closes and undoes the veil and the isReceiving guard
			// set in OnPushButton.
			GameObject.Find("MenuTop").GetComponent<QuestMenuController>().SetVeilMask(false);
			isReceiving = false;
		}
	}
}
