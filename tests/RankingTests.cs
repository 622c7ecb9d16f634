using System;
using System.Linq;
using NCMB;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Game.Application;
using Game.Application.Event;
using Game.System;
using Play;
using RankingServer;
using Xunit;

namespace Game.Application.Tests
{
	using Main = Game.Application.Main;

	/// <summary>
	/// Ranking (J18): entry, progress, the list and rewards, against the ranking server stand-in.
	/// </summary>
	public class RankingTests
	{
		const string Ok = "press InfoMenuCanvas/InfomationMenu.OnOkButton";
		const string Cancel = "press InfoMenuCanvas/InfomationMenu.OnCancelButton";
		static readonly DateTime Now = new DateTime(2030, 1, 1, 12, 0, 0);

		[Fact]
		public void Ranking_EntryRankListRetryAndEnd()
		{
			TestGame game = TestGame.NewPlayer();
			game.CloseNews();

			// 時間逆行が開いてシナリオが終わると、エントリーの案内
			Main.FlagManager.GetFlag("flag_timebackopen").Value = true;
			Main.EventManager.SendScenario(null, new ScenarioArgs(ScenarioArgs.EventKind.End, ScenarioArgs.ScenarioType.Main));
			Assert.True(game.WaitFor("image=ranking_multi"));
			game.Run("press RankingCanvas/RankingController.Open");
			Assert.Contains("開催期間：", game.Screen());
			Assert.Contains("【2～3位】", game.Screen());

			// つながらないとリトライ。やめたまま終了日時を過ぎると、エントリーできなかった知らせ
			RankingAPI.Down = true;
			game.Run("press RankingCanvas/RankingController.OnPushEntryButton");
			Assert.True(game.WaitFor("[dialog] 接続エラー サーバーに接続できません。 リトライしますか？"));
			game.Run(Cancel, Ok);
			RankingAPI.Down = false;
			string end = RankingAPI.Data.End;
			RankingAPI.Data.End = RankingAPI.Now().AddMinutes(-1).ToString(RankingAPI.DateFormat);
			Main.EventManager.SendScenario(null, new ScenarioArgs(ScenarioArgs.EventKind.End, ScenarioArgs.ScenarioType.Main));
			Assert.True(game.WaitFor("[dialog] ランキング戦の開催期間が終了したため、 エントリーできませんでした。"));
			game.Run(Ok);

			// 次の開催：エントリーすると順位と残り時間
			RankingAPI.Data.End = end;
			Main.EventManager.SendScenario(null, new ScenarioArgs(ScenarioArgs.EventKind.End, ScenarioArgs.ScenarioType.Main));
			Assert.True(game.WaitFor("image=ranking_multi"));
			game.Run("press RankingCanvas/RankingController.Open", "press RankingCanvas/RankingController.OnPushEntryButton");
			Assert.True(game.WaitFor("RankingScore text=\"13位\""));
			Assert.Matches("RankingTime text=\"1[2-6][0-9]:[0-5][0-9]\"", game.Screen());

			// ステージを進めると順位が上がる（つながらなければリトライ）
			RankingAPI.Down = true;
			Kill(game, "リトライしますか？");
			RankingAPI.Down = false;
			game.Run(Ok);
			Kill(game, "RankingScore text=\"12位\"");

			// 一覧：自分の行と今の報酬
			game.Run("press RankingCanvas/RankingController.Open");
			Assert.True(game.WaitFor("【12位】"));
			Assert.Contains("NameText text=\"勇者1\"", game.Screen());
		}

		[Fact]
		public void DecodedList_RanksByStageThenEarlierDate()
		{
			RankingButtonManager button = Canvas().GetComponentInChildren<RankingButtonManager>();
			Main.RankingManager.IsEntry = true;
			// 自分（of=2）は 5 ステージ、同じ 5 ステージでも先に届いた人が上
			RankingDecodedList list = Decode(2, Ranker("A", 3, "2030-01-01 10:00:00"), Ranker("B", 5, "2030-01-01 09:00:00"),
				Ranker("me", 5, "2030-01-01 11:00:00"), Ranker("C", 9, "2030-01-01 11:30:00"));

			button.UpdateButton(list);

			Assert.True(list.has_enter);
			Assert.Equal("2030-01-08 00:00:00", list.end);
			Assert.Equal(new[] { "C", "B", "me", "A" }, list.ranking_list.Select(r => r.n));
			Assert.Equal(2, list.sortedListOffset);
			Assert.Equal("3位", GameObject.Find("RankingScore").GetComponent<Text>().text);
		}

		[Fact]
		public void Menu_ShowsTheTopFiveThePlayersNeighboursAndItsRewardTiers()
		{
			RankingController controller = Canvas();
			// 13人の最下位が自分
			RankingDecodedList list = Decode(12, Enumerable.Range(1, 13).Select(i => Ranker(i == 13 ? "me" : "R" + i, 100 - i, "2030-01-01 10:00:00")).ToArray());
			RankingMenuController menu = controller.transform.Find("RankingMenu").GetComponent<RankingMenuController>();
			menu.gameObject.SetActive(true);

			menu.Initialize(list);

			string screen = Engine.Screen();
			Assert.Equal(new[] { "1.", "2.", "3.", "4.", "5.", "11.", "12.", "13." },
				menu.GetComponentsInChildren<RankingRanker>().Select(r => r.transform.Find("RankText").GetComponent<Text>().text));
			Assert.Contains("RankingEllipsis", screen);
			Assert.Contains("【13位】", screen);
			Assert.Contains("ダイヤモンド×100", screen);
			Assert.Contains("【4～10位】", screen);
		}

		[Fact]
		public void Countdown_ShowsTotalHoursAndMinutesLeft()
		{
			RankingButtonManager button = Canvas().GetComponentInChildren<RankingButtonManager>();
			Main.RankingManager.IsEntry = true;
			RankingDecodedList list = Decode(0, Ranker("me", 1, "2030-01-01 10:00:00"));
			list.end = Now.AddHours(26).AddMinutes(30).ToString(RankingAPI.DateFormat);

			button.UpdateButton(list);
			Engine.Step();
			Assert.Equal("26:30", GameObject.Find("RankingTime").GetComponent<Text>().text);
			Engine.Run(1.5f);
			Assert.Equal("26:29", GameObject.Find("RankingTime").GetComponent<Text>().text);
		}

		/// <summary>Beats enemies until the screen shows the text.</summary>
		static void Kill(TestGame game, string text)
		{
			for (int i = 0; i < 100 && !game.Screen().Contains(text); i++)
			{
				game.KillEnemy();
			}
			Assert.Contains(text, game.Screen());
		}

		/// <summary>The start's RankingCanvas alone, server time fixed at Now.</summary>
		static RankingController Canvas()
		{
			TestGame.Bare();
			Engine.RegisterScene("Ranking", () =>
			{
				new GameObject("ServerTime").AddComponent<ServerTime>();
				GameObject root = new GameObject("Scene_Root");
				SceneTable.Child(root, "RankingButton").AddComponent<RankingButtonManager>();
				SceneTable.BuildRanking(root);
			});
			Engine.LoadFirstScene("Ranking");
			ServerTime.Instance.SetServerTime(Now);
			Engine.Step();
			return GameObject.Find("RankingCanvas").GetComponent<RankingController>();
		}

		static string Ranker(string name, int stage, string date)
		{
			return "{'n':'" + name + "','s':" + stage + ",'c':1,'d':'" + date + "'}";
		}

		/// <summary>A ranking API answer (held 2030-01-01 to 01-08, the player entered at offset) as the game decodes it.</summary>
		static RankingDecodedList Decode(int offset, params string[] rankers)
		{
			string rewards = "{'f':1,'t':3,'d':'報酬','i':[{'i':'diamond','n':500}]},{'f':4,'t':10,'d':'報酬','i':[{'i':'diamond','n':300}]},"
				+ "{'f':11,'t':50,'d':'報酬','i':[{'i':'diamond','n':100}]}";
			string json = "{'st':'2030-01-01 00:00:00','ed':'2030-01-08 00:00:00','ds':'説明','en':true,'rs':60,'of':" + offset
				+ ",'rw':[" + string.Join(",", rankers) + "],'rr':[" + rewards + "]}";
			return new RankingDecodedList(JsonUtility.FromJson<JsonRankingList>(json.Replace('\'', '"')));
		}
	}
}
