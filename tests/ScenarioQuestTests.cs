/*
 * Checks the scenario list and its playback, scenario unlocking by day and prestige, daily quests
 * and achievements. The UI is driven through TestGame commands and rows are read back with
 * FindObjectsOfType. Saved state comes from NCMBServer rows, network loss from
 * Engine.NetworkReachable, and the next day from moving ServerTime. The last two tests change
 * state directly through SetDay, ScenarioManager and QuestManager, so they need no UI after the
 * stage loads.
 */
using System;
using System.Collections;
using System.Linq;
using NCMB;
using StandIn;
using UnityEngine;
using Game.Application;
using Game.Application.Common;
using Game.System;
using Xunit;

namespace Game.Application.Tests
{
	using Main = Game.Application.Main;

	/// <summary>
	/// The scenario list and its playback, the daily quests and achievements.
	/// </summary>
	public class ScenarioQuestTests
	{
		const string Ok = "press InfoMenuCanvas/InfomationMenu.OnOkButton";

		/// <summary>
		/// Returns every loaded instance of the component; the tests index the result as if it were
		/// in list order.
		/// </summary>
		static T[] Rows<T>() where T : Component
		{
			return UnityEngine.Object.FindObjectsOfType<T>();
		}

		/// <summary>What a row shows: "完" when played, else its title, or its lock text.</summary>
		static string Shown(ScenarioNode row)
		{
			// The lock text wins when it is enabled; otherwise a button reading 完 marks a played
			// episode. For example, a locked third row shows 2日目進行で解放, not its title.
			return row.OpenText.enabled ? row.OpenText.text : row.ButtonText.text == "完" ? "完" : row.TitleText.text;
		}

		static void SetDay(int area)
		{
			// Sets the current area, and the unlock day follows the area, so SetDay(2) means day
			// 2.
			Main.Registry.BattleStatus.Status.UpdateAreaParameter(area, 1, 0, 0);
		}

		[Fact]
		public void ScenarioList_PlaysTheOpenEpisodeAndMarksItPlayed_ALockedOneDoesNothing()
		{
			TestGame game = TestGame.AtStage();
			game.Run("press TopMenuCanvas/CommonMenuController.Open", "press TopMenu/MainMenuController.OnScenarioButton");
			Assert.True(game.WaitFor("第一章"));
			ScenarioNode[] rows = Rows<ScenarioNode>();
			// Episode 1 read, episode 2 open, episode 3 locked until day 2.
			Assert.Equal(new[] { "完", "出会い", "2日目進行で解放" }, rows.Select(Shown));

			// A locked row must not start a scenario; the wait gives it time to try.
			rows[2].OnPushButton();
			game.Run("wait 1");
			Assert.DoesNotContain("[scenario] start", game.Log);

			// A voice volume of 0 set here has to reach the scenario engine's config once playback
			// starts.
			Main.AudioManager.ChangeVolumeVoice(0f);
			rows[1].OnPushButton();
			Assert.True(game.WaitFor("[scenario] start main_01_02"));
			Assert.Equal(0f, Rows<Utage.AdvEngine>()[0].Config.VoiceVolume);
			game.Run("press ScenarioScene.OnSkipButton");
			Assert.True(game.WaitFor("[dialog] シナリオをスキップしますか？"));
			game.Run(Ok);
			Assert.True(game.WaitFor("[scenario] end main_01_02", 1));
			game.Run("wait 3");
			Assert.Equal("完", Rows<ScenarioNode>()[1].ButtonText.text);
			NCMBObject save = NCMBServer.Rows("PlayerSave").Single();
			// Episodes 1 and 2 are now in the saved read list, compared as long values.
			Assert.Equal(new object[] { 1L, 2L }, ((IList)save["readScenario"]).Cast<object>());
			// The playing flag is cleared once the skipped scenario ends.
			Assert.False((bool)save["scenarioPlaying"]);

			// a second scenario in the same session plays too
			Rows<ScenarioNode>()[0].OnPushButton();
			// A finished playback must not block the next one: row 0 replays the prologue.
			Assert.True(game.WaitFor("[scenario] start prologue_01_01"));
		}

		/// <summary>
		/// At game over the list shows its message instead of the rows; they come back after it.
		/// </summary>
		[Fact]
		public void ScenarioList_GameOverHidesTheRowsUntilTheFlagIsCleared()
		{
			// Leaving and reopening the list makes it rebuild with the flag's current value; Split
			// turns the string into separate commands.
			const string Reopen = "press ScenarioListScene.OnBackButton|wait 2|press TopMenuCanvas/CommonMenuController.Open|press TopMenu/MainMenuController.OnScenarioButton|wait 2";
			TestGame game = TestGame.AtStage();
			game.Run("press TopMenuCanvas/CommonMenuController.Open", "press TopMenu/MainMenuController.OnScenarioButton", "wait 2");
			// Set while the list is open, so only the reopened list shows the change.
			Main.FlagManager.UpdateFlag("flag_gameover01", 1);
			game.Run(Reopen.Split('|'));
			Assert.Contains("GameOverText", game.Screen());
			Assert.Empty(Rows<ScenarioNode>());
			Main.FlagManager.UpdateFlag("flag_gameover01", 0);
			game.Run(Reopen.Split('|'));
			Assert.Equal(3, Rows<ScenarioNode>().Length);
		}

		[Fact]
		public void Quests_DailyRewardReceived_AchievementLevelAndProgress_FailureShown_NextDayResets()
		{
			TestGame game = TestGame.AtStage();
			int diamonds = Main.Registry.UserInfo.FreeDiamond;
			game.Run("press StageScene.OnPushQuestButtok");
			Assert.True(game.WaitFor("ログインする"));
			QuestMenuDailyQuestNode login = Rows<QuestMenuDailyQuestNode>().Single(x => x.QuestText.text == "ログインする");
			Assert.Equal("1 / 1", login.ProgressText.text);
			login.OnPushButton();
			Assert.True(game.WaitFor("[dialog] 受け取りました。"));
			game.Run(Ok);
			Assert.Equal("完了", login.RewardText.text);
			// The daily login quest pays 10 free diamonds.
			Assert.Equal(diamonds + 10, Main.Registry.UserInfo.FreeDiamond);

			GameObject.Find("MenuTop").GetComponent<QuestMenuController>().OnPushAchievementTabButton("AchievementTab");
			game.Run("wait 0.5");
			QuestMenuAchievementNode clear = Rows<QuestMenuAchievementNode>().Single(x => x.QuestText.text == "クエストを1回クリアする");
			Assert.Equal("1", clear.LevelText.text);
			Assert.Equal("1 / 1", clear.ProgressText.text);

			// With no network the receive fails and the achievement stays at level 1; the second
			// push, with the network back, succeeds.
			Engine.NetworkReachable = false;
			clear.OnPushButton();
			Assert.True(game.WaitFor("[dialog] 受け取りに失敗しました。"));
			game.Run(Ok);
			Engine.NetworkReachable = true;
			clear.OnPushButton();
			game.Run("wait 1");
			Assert.Contains("受け取りました。", game.Screen());
			Assert.Equal("2", clear.LevelText.text);
			// Receiving moves the achievement to level 2 with a target of 5 and pays 20 more
			// diamonds.
			Assert.Equal("2 / 5", clear.ProgressText.text);
			Assert.Equal(diamonds + 10 + 20, Main.Registry.UserInfo.FreeDiamond);
			// The server row holds level 1 while the screen shows 2, so the saved level is one
			// below the shown one.
			Assert.Equal(1L, NCMBServer.Rows("Achievement").Single(x => (long)x["achv_id"] == 1)["level"]);

			// 次のサーバー日：日替わりクエストはまた受け取れる
			game.Run(Ok, "press QuestScene.OnBackButton", "wait 2");
			ServerTime clock = SingletonMonoBehaviour<ServerTime>.Instance;
			// A day's move of the server clock is what resets daily quests; the quest menu is
			// opened again so it reads the new day.
			clock.SetServerTime(clock.GetNow().AddDays(1));
			game.Run("press StageScene.OnPushQuestButtok", "wait 2");
			GameObject.Find("MenuTop").GetComponent<QuestMenuController>().OnPushDailyQuestTabButton("DailyQuestTab");
			game.Run("wait 2");
			// The label is 報酬 again in place of 完了, so the login reward can be received once more.
			Assert.Equal("報酬", Rows<QuestMenuDailyQuestNode>().Single(x => x.QuestText.text == "ログインする").RewardText.text);
		}

		/// <summary>
		/// Day N is area N; an open episode plays once the one before it is read; a prestige moves on
		/// to the next chapter only when this one is read, and the next chapter opens by day again.
		/// </summary>
		[Fact]
		public void ScenarioUnlock_ByDayAndPrestige()
		{
			TestGame.AtStage();
			ScenarioManager scenarios = Main.ScenarioManager;
			// On day 2 all three episodes are open, but the third can't be played until the second
			// is read.
			SetDay(2);
			MainScenario[] list = scenarios.GetCurrentMainScenarioList().ToArray();
			Assert.Equal(new[] { true, true, true }, list.Select(x => x.IsOpened));
			Assert.Equal(new[] { true, true, false }, list.Select(x => x.CanPlay));
			// Opening is worked out from the current day each time: going back to day 1 locks the
			// third row of the list already fetched.
			SetDay(1);
			Assert.False(list[2].IsOpened);

			// With chapter 1 still unread, a prestige keeps chapter 1.
			scenarios.ResetPrestige();
			Assert.Equal(1, scenarios.CurrentChapter);
			// Marking episodes 2 and 3 read completes chapter 1, since episode 1 is already read.
			scenarios.UpdateMainScenarioPlayStatus(1, 2, true);
			scenarios.UpdateMainScenarioPlayStatus(1, 3, true);
			Assert.True(list[2].isPlayed);
			scenarios.ResetPrestige();
			// Now the prestige moves on to chapter 2.
			Assert.Equal(2, scenarios.CurrentChapter);
			MainScenario first = scenarios.GetCurrentMainScenarioList()[0];
			// Chapter 2's first episode starts locked and becomes playable once the day is set to
			// 3.
			Assert.False(first.IsOpened);
			SetDay(3);
			Assert.True(first.CanPlay);
		}

		/// <summary>
		/// An achievement's target and reward follow its level from the server; past the last level
		/// it is received for good.
		/// </summary>
		[Fact]
		public void AchievementLevels_SetTheTargetAndEndReceived()
		{
			TestGame.AtStage();
			QuestInfo stage = Main.QuestManager.GetAchievementList().Single(x => x.Id == 2);
			// At level 0 the target is 5; overwriting the level to 1 raises it to 20.
			Assert.Equal(5, (int)stage.GetCoef());
			Main.QuestManager.OverwriteAchievementLevel(2, 1);
			Assert.Equal(20, (int)stage.GetCoef());
			Assert.False(stage.IsCompleted);
			// This area update brings progress up to the level 1 target of 20.
			Main.Registry.BattleStatus.Status.UpdateAreaParameter(5, 20, 0, 0);
			Assert.True(stage.IsCompleted);
			// After two receives the achievement is received for good and its target reads 50, so
			// its last level is reached within these two calls.
			stage.Receive();
			stage.Receive();
			Assert.True(stage.isReceived);
			Assert.Equal(50, (int)stage.GetCoef());
		}
	}
}
