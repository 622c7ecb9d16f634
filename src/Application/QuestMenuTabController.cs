/*
 * Selects quest menu tabs by GameObject name. Start selects DefaultActiveTab and unselects every
 * other tab.
 */
using UnityEngine;

namespace Game.Application
{
	public class QuestMenuTabController : MonoBehaviour {
		[SerializeField]
		private QuestMenuTab[] Tabs;

		[SerializeField]
		private QuestMenuTab DefaultActiveTab; // デフォルトで表示されるタブ


		private void Start() {
			foreach (var tab in Tabs) {
				if (tab == DefaultActiveTab) {
					tab.SetActiveTab(true);
				} else {
					tab.SetActiveTab(false);
				}
			}
		}


		/// <summary>
		/// 特定のタブのみをアクティブにする
		/// </summary>
		public void SetActiveTab(string tabName) {
			foreach (var tab in Tabs) {
				if (tab.name != tabName) {
					tab.SetActiveTab(false);
				}
			}

			// Every other tab is unselected before the matching one is selected. A name with no
			// match leaves all tabs unselected, and a duplicated name selects each match.
			foreach (var tab in Tabs) {
				if (tab.name == tabName) {
					tab.SetActiveTab(true);
				}
			}
		}
	}
}
