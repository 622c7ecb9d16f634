using System;
using UnityEngine;
using UnityEngine.UI;
using StandIn;
using NCMB;
using Game.Application;
using RankingServer;

namespace Play
{
	public static partial class SceneTable
	{
		/// <summary>
		/// ランキング：サーバー（Server 行の rankingAPI）と、Stage の "RankingCanvas"
		/// （ボタン、エントリーダイアログ、報酬一覧、ランキング画面）
		/// </summary>
		static partial void RegisterRanking()
		{
			Engine.RegisterWebHandler(Convert.ToString(NCMBServer.Rows("Server")[0]["rankingAPI"]), RankingAPI.Handle);
			StageParts.Add(BuildRanking);
		}

		/// <summary>
		/// "RankingCanvas" を作り、root の子 "RankingButton"（RankingButtonManager）をボタンにする
		/// </summary>
		public static void BuildRanking(GameObject root)
		{
			GameObject canvas = Child(root, "RankingCanvas");
			RankingController controller = canvas.AddComponent<RankingController>();

			// ボタン：Stage が作った "RankingButton" に順位・残り時間・枠を付ける
			GameObject button = root.transform.Find("RankingButton").gameObject;
			button.transform.SetParent(canvas.transform, false);
			button.AddComponent<Button>();
			Text rankText = Child(button, "RankingScore").AddComponent<Text>();
			Text timeText = Child(button, "RankingTime").AddComponent<Text>();
			GameObject frame = Child(button, "RankingFrame");
			frame.AddComponent<Image>();
			GameObject frameBg = Child(frame, "RankingFrameBg");
			frameBg.AddComponent<Image>();
			RankingButtonManager buttonManager = button.GetComponent<RankingButtonManager>()
				.Set("interval", 60)
				.Set("intervalButtonTime", 24)
				.Set("rankingButton", button.GetComponent<Button>())
				.Set("rankText", rankText)
				.Set("timeText", timeText)
				.Set("multiImage", button.AddComponent<Image>())
				.Set("rankFrameImage", frame)
				.Set("rankFrameBg", frameBg);
			button.GetComponent<Image>().sprite = BlankSprite("ranking_multi");
			button.SetActive(true);

			// エントリーダイアログ：説明、期間、残り時間、報酬3段
			GameObject entry = Child(canvas, "RankingEntryDialog");
			RankingEntryDialogController entryDialog = entry.AddComponent<RankingEntryDialogController>()
				.Set("RewardGroup", new[] { RewardGroup(entry, "RewardGroup1"), RewardGroup(entry, "RewardGroup2"), RewardGroup(entry, "RewardGroup3") });
			Child(entry, "EntryButton");
			entry.SetActive(false);

			// 報酬一覧ダイアログ
			GameObject rewards = Child(canvas, "RankingRewardDialog");
			GameObject rewardList = Child(rewards, "RewardListParent");
			RankingRewardDialogController rewardDialog = rewards.AddComponent<RankingRewardDialogController>()
				.Set("RewardListParent", rewardList.transform)
				.Set("RewardSource", RewardGroup(rewardList, "RewardGroup"));
			rewards.SetActive(false);

			// ランキング画面：上位、自分と前後、省略記号、今と次の報酬（終了後は結果）
			GameObject menu = Child(canvas, "RankingMenu");
			GameObject list = Child(menu, "RankingParent");
			GameObject ranker = Child(list, "Ranker");
			ranker.AddComponent<Image>();
			ranker.AddComponent<RankingRanker>();
			GameObject ellipsis = Child(list, "RankingEllipsis");
			ellipsis.AddComponent<Text>().text = "…";
			GameObject rewardArea = Child(menu, "RewardArea");
			GameObject resultArea = Child(menu, "ResultArea");
			RankingMenuController rankingMenu = menu.AddComponent<RankingMenuController>()
				.Set("RankingParent", list.transform)
				.Set("RankingSource", ranker)
				.Set("RankingEllipsis", ellipsis.transform)
				.Set("RewardArea", rewardArea)
				.Set("ResultArea", resultArea)
				.Set("CurrentReward", RewardGroup(rewardArea, "CurrentReward"))
				.Set("NextReward", RewardGroup(rewardArea, "NextReward"))
				.Set("ResultRank", Child(resultArea, "ResultRank").AddComponent<Text>())
				.Set("ResultPoint", Child(resultArea, "ResultPoint").AddComponent<Text>())
				.Set("ResultIcon", Child(resultArea, "ResultIcon").AddComponent<Image>())
				.Set("ResultReward", RewardGroup(resultArea, "ResultReward"));
			canvas.AddComponent<CommonMenuController>().Set("Menu", menu);
			menu.SetActive(false);

			controller.Set("rankingMenu", rankingMenu)
				.Set("entryDialog", entryDialog)
				.Set("rewardDialog", rewardDialog)
				.Set("rankingButton", buttonManager);
		}

		/// <summary>
		/// 報酬の段：順位の文と、アイテム（ひな形を複製して並べる）
		/// </summary>
		static RankingRewardGroup RewardGroup(GameObject parent, string name)
		{
			GameObject group = Child(parent, name);
			GameObject reward = Child(group, "Reward");
			return group.AddComponent<RankingRewardGroup>().Set("RewardSource", reward.AddComponent<RankingReward>());
		}
	}
}
