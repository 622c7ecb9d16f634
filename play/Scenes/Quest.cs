using UnityEngine;
using UnityEngine.UI;
using StandIn;
using Game.Application;

namespace Play
{
	public static partial class SceneTable
	{
		/// <summary>
		/// "ScenarioList"（今の章のメインシナリオ一覧）と "Quest"（日替わりクエストと実績のタブ）、その行のプレハブ
		/// </summary>
		static partial void RegisterQuest()
		{
			Engine.RegisterPrefab("Prefabs/UI/ScenarioList/ScenarioNode", go =>
			{
				go.AddComponent<ScenarioNode>();
			});
			Engine.RegisterPrefab("Prefabs/UI/Quest/DailyQuestNode", go =>
			{
				go.AddComponent<QuestMenuDailyQuestNode>();
			});
			Engine.RegisterPrefab("Prefabs/UI/Quest/AchievementNode", go =>
			{
				// 受け取り済みになるとボタンの "DiamondImage" を隠す
				GameObject button = Child(go, "ButtonImage");
				button.AddComponent<Image>();
				Child(button, "DiamondImage").AddComponent<Image>();
				go.AddComponent<QuestMenuAchievementNode>();
			});

			Engine.RegisterScene("ScenarioList", () =>
			{
				var root = new GameObject("Scene_Root");
				root.AddComponent<ScenarioListScene>();
				GameObject menu = Child(root, "ScenarioListMenu");
				Child(menu, "VeilMask").SetActive(false);
				menu.AddComponent<ScenarioListMenuController>();
				Child(menu, "ScenarioList").AddComponent<ScenarioListMenuScrollViewController>()
					.Set("contentBase", (GameObject)Resources.Load("Prefabs/UI/ScenarioList/ScenarioNode"));
				InfoMenuCanvas(root);
			});

			Engine.RegisterScene("Quest", () =>
			{
				var root = new GameObject("Scene_Root");
				root.AddComponent<QuestScene>();
				GameObject menu = Child(root, "MenuTop");
				Child(menu, "VeilMask").SetActive(false);
				GameObject tabs = Child(menu, "Tabs");
				QuestMenuTab daily = QuestTab(tabs, "DailyQuestTab");
				daily.transform.Find("Content").gameObject.AddComponent<QuestMenuDailyQuestScrollViewController>()
					.Set("contentBase", (GameObject)Resources.Load("Prefabs/UI/Quest/DailyQuestNode"));
				QuestMenuTab achievement = QuestTab(tabs, "AchievementTab");
				achievement.transform.Find("Content").gameObject.AddComponent<QuestMenuAchievementScrollViewController>()
					.Set("contentBase", (GameObject)Resources.Load("Prefabs/UI/Quest/AchievementNode"));
				menu.AddComponent<QuestMenuController>()
					.Set("TabController", tabs.AddComponent<QuestMenuTabController>()
						.Set("Tabs", new[] { daily, achievement })
						.Set("DefaultActiveTab", daily));
				InfoMenuCanvas(root);
			});
		}

		/// <summary>
		/// タブ一つ：名前で選ばれ、"Content" に一覧を持つ
		/// </summary>
		static QuestMenuTab QuestTab(GameObject tabs, string name)
		{
			GameObject tab = Child(tabs, name);
			Child(tab, "Content");
			return tab.AddComponent<QuestMenuTab>();
		}
	}
}
