/*
 * Forwards both tab button presses to the tab controller, passing the tab's name, and shows or
 * hides the veil overlay. Quest nodes look up this component on the object named "MenuTop" to
 * block the menu while a receive request is in progress.
 */
using UnityEngine;
using Game.System;

namespace Game.Application
{
	public class QuestMenuController : MonoBehaviour {
		[SerializeField]
		private QuestMenuTabController TabController;

		[SerializeField]
		private GameObject VeilMask;

		/// <summary>
		/// 日替わりクエストタブボタン押下リスナ
		/// </summary>
		public void OnPushDailyQuestTabButton(string tabName) {
			TabController.SetActiveTab(tabName);
		}

		/// <summary>
		/// 達成状態タブボタン押下リスナ
		/// </summary>
		public void OnPushAchievementTabButton(string tabName) {
			TabController.SetActiveTab(tabName);
		}


		public void SetVeilMask(bool isEnable) {
			this.VeilMask.SetActive(isEnable);
		}
	}
}
