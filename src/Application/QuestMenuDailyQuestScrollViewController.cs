/*
 * Refreshes the daily quest list when a new server day has started. Each enable compares the
 * server date with the last daily update. When that date is a day or more behind, the stored daily
 * clear count is reset and a coroutine clears the rows, shows a loading indicator, requests new
 * quests, polls until they arrive and then builds one row per quest. Disabling the view in
 * mid-refresh stops the coroutine and hides the indicator.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

using Game.System;

namespace Game.Application
{
	public class QuestMenuDailyQuestScrollViewController : MonoBehaviour
	{
		/// <summary>
		/// 日替わりクエストノード
		/// </summary>
		[SerializeField]
		private GameObject contentBase;


		private List<GameObject> questNodeList;

		/// <summary>
		/// Non-null only while UpdateDailyQuest is running, so OnDisable can tell whether there is
		/// a refresh to stop.
		/// </summary>
		private Coroutine updateDailyQuestCoroutine;
		
		private void Awake() {
			questNodeList = new List<GameObject>();
		}

		private void OnEnable() {
			if (IsResetDailyQuest()) {
				PlayerPrefs.SetInt("DailyClearNumber", 0);
				updateDailyQuestCoroutine = StartCoroutine(UpdateDailyQuest());
			}
		}

		private void OnDisable() {
			if (updateDailyQuestCoroutine != null) {
				Main.LoadManager.HiddenLoadingIndicator();
				StopCoroutine(updateDailyQuestCoroutine);
				updateDailyQuestCoroutine = null;
			}
		}

		/// <summary>
		/// 達成状態リストを生成
		/// </summary>
		private void CreateDailyQuestList() {
			List<QuestInfo> achievementList;

			achievementList = Main.QuestManager.GetDailyQuestHashList();


			foreach (var data in achievementList) {
				
				var obj = Instantiate(contentBase) as GameObject;
				obj.transform.SetParent(transform, false);

				var node = obj.GetComponent<QuestMenuDailyQuestNode>();
				node.Initialize(data);

				questNodeList.Add(obj);
				
			}
			
		}

		/// <summary>
		/// 達成状態リストを破棄
		/// </summary>
		private void ClearDailyQuestList() {
			// Destroy is deferred to the end of the frame, so detaching first takes the old rows
			// out of the layout at once; this detaches every child, not only the listed rows.
			transform.DetachChildren();
			foreach (var data in questNodeList) {
				Destroy(data.gameObject);
			}
			questNodeList.Clear();
		}


		/// <summary>
		/// 日替わりクエストをリセットするか
		/// </summary>
		private bool IsResetDailyQuest() {
			TimeSpan ts = Game.System.SingletonMonoBehaviour<ServerTime>.Instance.GetNow().Date - Main.QuestManager.DailyQuestLastUpdateTime;
			int diffDays = ts.Days;

			// TimeSpan.Days drops any fraction: a last update on one date and a server date on the
			// next gives 1 and a reset, while the same date gives 0.
			if (diffDays >= 1) {
				return true;
			}

			return false;
		}

		/// <summary>
		/// 日替わりクエストの更新
		/// </summary>
		private IEnumerator UpdateDailyQuest() {
			ClearDailyQuestList();
			Main.LoadManager.ShowLoadingIndicator(LoadManager.IndicatorType.Big, LoadManager.IndicatorPosition.Center);

			yield return new WaitForSeconds(1.5f);
			Main.QuestManager.RequestDailyQuest();
			while (!Main.QuestManager.IsReceivedDailyQuest) {
				yield return null;
			}

			Main.LoadManager.HiddenLoadingIndicator();
			// Cleared before the rows are built, so a later OnDisable does not try to stop a
			// coroutine that has already finished.
			updateDailyQuestCoroutine = null;
			CreateDailyQuestList();
		}
	}
}
