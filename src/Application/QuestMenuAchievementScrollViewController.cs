/*
 * Builds the achievement list once, at Start: it instantiates one contentBase row under this
 * object for each QuestInfo from the quest manager and initializes that row with its quest.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Game.Application
{
	public class QuestMenuAchievementScrollViewController : MonoBehaviour
	{
		/// <summary>
		/// 実績ノード
		/// </summary>
		[SerializeField]
		private GameObject contentBase;


		private List<GameObject> questNodeList;

		
		private void Awake() {
			questNodeList = new List<GameObject>();
		}

		private void Start() {
			CreateDailyQuestList();
		}


		/// <summary>
		/// 達成状態リストを生成
		/// </summary>
		private void CreateDailyQuestList() {
			List<QuestInfo> achievementList;

			achievementList = Main.QuestManager.GetAchievementList();


			foreach (var data in achievementList) {

				var obj = Instantiate(contentBase) as GameObject;
				// Passing false keeps the prefab's local layout values instead of preserving its
				// world position.
				obj.transform.SetParent(transform, false);

				var node = obj.GetComponent<QuestMenuAchievementNode>();
				node.Initialize(data);

				questNodeList.Add(obj);

			}

		}
		
	}
}
