/*
 * Drives the ranking feature end to end through TestGame, which runs commands such as "press ..."
 * and "wait ..." and exposes the screen text and a log, while RankingAPI's static Down, Data and
 * Now set what the server side answers. Sending a main-scenario End event with flag_timebackopen
 * set is what brings up the ranking banner. Each test then walks entry, connection failure and
 * retry, a missed period, rank display and rewards. RankingAPI state is static and set before each
 * step. The first test restores Data.End after moving it, so the later entry finds an open period.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Game.Application;
using Game.Application.Event;
using RankingServer;
using Xunit;

namespace Game.Application.Tests
{
	using Main = Game.Application.Main;

	/// <summary>
	/// Ranking: entry, progress, the list and rewards, against the ranking server stand-in.
	/// </summary>
	public class RankingTests
	{
		/// <summary>
		/// Command strings for the two buttons of the info dialog; Run takes them like any other
		/// command.
		/// </summary>
		const string Ok = "press InfoMenuCanvas/InfomationMenu.OnOkButton";
		const string Cancel = "press InfoMenuCanvas/InfomationMenu.OnCancelButton";

		[Fact]
		public void Ranking_EntryRankListRetryAndEnd()
		{
			TestGame game = TestGame.NewPlayer();
			// A new player gets the news page first; it must be closed before the stage can show
			// the ranking banner.
			game.CloseNews();

			// 時間逆行が開いてシナリオが終わると、エントリーの案内
			Main.FlagManager.GetFlag("flag_timebackopen").Value = true;
			// The scenario End event is what makes the game check for a ranking entry, so the flag
			// above has to be set before it is sent.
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
			// Kept so the next event can be opened again with its own period.
			string end = RankingAPI.Data.End;
			// One minute before RankingAPI.Now puts the event past its period, so the next
			// scenario end reports the missed entry instead of showing the banner.
			RankingAPI.Data.End = RankingAPI.Now().AddMinutes(-1).ToString(RankingAPI.DateFormat);
			Main.EventManager.SendScenario(null, new ScenarioArgs(ScenarioArgs.EventKind.End, ScenarioArgs.ScenarioType.Main));
			Assert.True(game.WaitFor("[dialog] ランキング戦の開催期間が終了したため、 エントリーできませんでした。"));
			game.Run(Ok);

			// 次の開催：エントリーすると順位と残り時間（同じステージなら先に届いた人が上）
			RankingAPI.Data.End = end;
			// Entry 11, the twelfth, is moved to stage 1 so that it ranks just above the new
			// player, who reached that stage later; the player therefore lands at 13th.
			RankingAPI.Data.Entries[11].Stage = 1;
			Main.EventManager.SendScenario(null, new ScenarioArgs(ScenarioArgs.EventKind.End, ScenarioArgs.ScenarioType.Main));
			Assert.True(game.WaitFor("image=ranking_multi"));
			game.Run("press RankingCanvas/RankingController.Open", "press RankingCanvas/RankingController.OnPushEntryButton");
			Assert.True(game.WaitFor("RankingScore text=\"13位\""));
			// Matched loosely as any time from 120:00 to 169:59, so a few seconds of clock
			// movement during the test don't break it.
			Assert.Matches("RankingTime text=\"1[2-6][0-9]:[0-5][0-9]\"", game.Screen());

			// ステージを進めると順位が上がる（つながらなければリトライ）
			RankingAPI.Down = true;
			// With the server down, stage progress can't be sent and the retry dialog appears.
			Kill(game, "リトライしますか？");
			RankingAPI.Down = false;
			// Ok retries now that the server answers again.
			game.Run(Ok);
			// Kills go on until 12th shows, which happens once the player's stage passes the entry
			// moved to stage 1 above.
			Kill(game, "RankingScore text=\"12位\"");

			// 一覧：上位5人、自分と前後（間は省略）、今と次の報酬
			game.Run("press RankingCanvas/RankingController.Open");
			Assert.True(game.WaitFor("【12位】"));
			string screen = game.Screen();
			Assert.Contains("NameText text=\"勇者1\"", screen);
			// Ranks in screen order: the top five, then 11 to 13 around the player at 12; 6 to 10
			// are left out and RankingEllipsis marks the gap.
			Assert.Equal("1.2.3.4.5.11.12.13.", string.Concat(Regex.Matches(screen, "RankText text=\"([0-9]+\\.)\"").Select(m => m.Groups[1].Value)));
			Assert.Contains("RankingEllipsis", screen);
			Assert.Contains("ダイヤモンド×100", screen);
			Assert.Contains("【4～10位】", screen);
		}

		/// <summary>
		/// Entering again while a failed entry is kept receives the reward of the rank into the present box.
		/// </summary>
		[Fact]
		public void Reward_GoesToThePresentBox()
		{
			TestGame game = TestGame.AtStage();
			Main.FlagManager.GetFlag("flag_timebackopen").Value = true;
			Main.EventManager.SendScenario(null, new ScenarioArgs(ScenarioArgs.EventKind.End, ScenarioArgs.ScenarioType.Main));
			Assert.True(game.WaitFor("image=ranking_multi"));
			RankingAPI.Down = true;
			game.Run("press RankingCanvas/RankingController.Open", "press RankingCanvas/RankingController.OnPushEntryButton");
			Assert.True(game.WaitFor("リトライしますか？"));
			// Cancel drops the retry and Ok closes the notice, so the failed entry stays kept.
			game.Run(Cancel, Ok);
			RankingAPI.Down = false;
			// The second entry, with the server up, is the one that delivers the kept rank's
			// reward; the wait gives it time to reach the present box.
			game.Run("press RankingCanvas/RankingController.Open", "press RankingCanvas/RankingController.OnPushEntryButton", "wait 2");

			int diamonds = Main.Registry.UserInfo.FreeDiamond;
			game.Run("press TopMenuCanvas/CommonMenuController.Open", "press MainMenuController.OnPresentBoxButton");
			Assert.True(game.WaitFor("ランキング報酬\\n13位の報酬"));
			game.Run("press PresentBoxNode.OnReceiveButton", "wait 0.5");
			// The 13th-place reward adds exactly 100 free diamonds.
			Assert.Equal(diamonds + 100, Main.Registry.UserInfo.FreeDiamond);
		}

		/// <summary>Beats enemies until the screen shows the text.</summary>
		static void Kill(TestGame game, string text)
		{
			// The text is checked before each kill, so nothing is killed if it already shows; the
			// cap of 100 kills makes a text that never appears fail at the assert instead of
			// looping forever.
			for (int i = 0; i < 100 && !game.Screen().Contains(text); i++)
			{
				game.KillEnemy();
			}
			Assert.Contains(text, game.Screen());
		}
	}
}
