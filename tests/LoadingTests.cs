/*
 * Drives the Loading scene through a TestGame harness and checks the results against the in-memory
 * NCMBServer rows and the Game.Application.Main singletons. Each test starts a game in one of
 * three ways: new for a fresh install, from TestGame.Played() for a returning player, or from
 * TestGame.AtStage(). It may change server data before the sequence reads it, then steers dialogs
 * with press, type and wait commands and waits for log lines. The helpers need a set order:
 * AcceptTerms before any account-takeover step, LinkDialog before CreateCode, and SetServer or
 * EditServer before the step that reads those rows. Engine.NetworkReachable is switched off to
 * force connection failures and switched back on before the retry.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using NCMB;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Game.Application;
using Xunit;

namespace Game.Application.Tests
{
	/// <summary>
	/// The loading sequence (scene "Loading") from the first start to the request of "Stage".
	/// </summary>
	public class LoadingTests
	{
		/// <summary>
		/// Closes the shared info dialog, which lets the sequence go on after each message dialog.
		/// </summary>
		const string Ok = "press InfoMenuCanvas/InfomationMenu.OnOkButton";
		/// <summary>
		/// The log line a complete run ends on; tests that expect the sequence to stop assert that
		/// it is absent.
		/// </summary>
		const string StageLoaded = "[scene] loaded Stage";

		static void AcceptTerms(TestGame game)
		{
			// The takeover dialog only appears after the terms are confirmed, so this must run
			// first on a fresh install or after a terms change.
			Assert.True(game.WaitFor("RulesDialog"));
			game.Run("press LoadingScene.OnRulesDialogButtonOK");
		}

		static NCMBObject Row(string className)
		{
			// Single throws on zero or several rows, so each use also checks that the class holds
			// exactly one row.
			return NCMBServer.Rows(className).Single();
		}

		static void SetServer(string field, object value)
		{
			// Edits the single Server row and saves it, so the sequence sees the value at its next
			// check; tests call this right after building the game, before that check runs.
			Row("Server")[field] = value;
			NCMBServer.Save();
		}

		static JsonObject DatedRow(string objectId, DateTime created)
		{
			// A raw server row whose start and end dates lie far on either side of the present, so
			// only createDate decides whether it counts as new.
			return new JsonObject
			{
				["objectId"] = objectId,
				["createDate"] = Date(created),
				["startDate"] = Date(new DateTime(2000, 1, 1)),
				["endDate"] = Date(new DateTime(2099, 1, 1)),
			};
		}

		static JsonObject Date(DateTime date)
		{
			// The service's typed-date JSON shape. The DateTime is formatted as given with a
			// literal Z and millisecond precision, not converted, so callers pass UtcNow-based
			// values.
			return new JsonObject { ["__type"] = "Date", ["iso"] = date.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'") };
		}

		/// <summary>Opens the account-link dialog from the stage's option menu.</summary>
		static void LinkDialog(TestGame game)
		{
			// The short wait lets the dialog open before CreateCode presses its button.
			game.Run("press TopMenuCanvas/CommonMenuController.Open", "press TopMenu/MainMenuController.OnOptionButton",
				"press OptionMenuController.OnAccountButton", "wait 0.1");
		}

		static string CreateCode(TestGame game)
		{
			// One second covers the server round trip. When the daily limit refuses a new code,
			// the label still holds the previous one.
			game.Run("press AccountLinkDialogController.OnPushCreateCodeButton", "wait 1");
			return GameObject.Find("CodeText").GetComponent<Text>().text;
		}

		[Fact]
		public void NewPlayer_SignsUpEntersANameAndPlaysThePrologue()
		{
			// A fresh install has no saved account, so the terms dialog and then the new-game or
			// continue choice appear.
			var game = new TestGame();
			AcceptTerms(game);
			Assert.True(game.WaitFor("AccountTakeoverConfirmDialog"));
			// OK with an empty field shows a prompt dialog instead of going on.
			game.Run("press LoadingScene.OnAccountTakeoverButtonNewGame", "press LoadingScene.OnNameEntryButtonOK");
			Assert.Contains("[dialog] 名前を入力してください。", game.Log);
			// A name the game rejects raises the second dialog; Ok closes each dialog before the
			// next try.
			game.Run(Ok, "type NameEntryInputField ばかもの", "press LoadingScene.OnNameEntryButtonOK");
			Assert.Contains("[dialog] 使用できない文字列が含まれています。", game.Log);
			// The typed name has a space, and both the confirmation and the Player row show it
			// without one (勇者 1 becomes 勇者1).
			game.Run(Ok, "type NameEntryInputField 勇者 1", "press LoadingScene.OnNameEntryButtonOK");
			Assert.Contains("[dialog] この名前ではじめますか？ 勇者1", game.Log);
			game.Run(Ok);
			Assert.True(game.WaitFor(StageLoaded));

			// The sign-up left one Player row whose userName equals the locally saved UUID, plus
			// one starting unit, the first bonus sheet, ten free diamonds, the scheduled present
			// and the played prologue, recorded on PlayerSave.
			NCMBObject player = Row("Player");
			Assert.Equal("勇者1", player["playerName"]);
			Assert.Equal(Game.Application.Main.SaveManager.Account.UUID, player["userName"]);
			Assert.True(Game.Application.Main.SaveManager.Account.IsCompleted);
			Assert.Single(Game.Application.Main.Registry.UnitData.UnitList);
			Assert.Equal("bonusSheet000001", Row("Bonus")["bonusSheetId"]);
			Assert.Equal(10, Game.Application.Main.Registry.UserInfo.FreeDiamond);
			Assert.Single(Game.Application.Main.SaveManager.SyncData.LoginBonusList);
			Assert.Equal("presentSchedul01", Row("Present")["scheduleId"]);
			Assert.Contains("[scene] loaded Scenario", game.Log);
			Assert.True((bool)Row("PlayerSave")["prologue"]);
		}

		[Fact]
		public void ReturningPlayer_LogsInToTheSameAccountWithoutDialogsOrASecondBonus()
		{
			// Played() starts from a finished sign-up, so the login reuses the one existing user
			// and shows no dialog.
			var game = new TestGame(TestGame.Played());
			Assert.True(game.WaitFor(StageLoaded));

			Assert.Single(NCMBServer.Rows("user"));
			Assert.Equal("勇者1", Row("Player")["playerName"]);
			Assert.Equal(Row("Player").ObjectId, Game.Application.Main.NetworkManager.Param.PlayerObjectId);
			// Still one Bonus row, because the bonus was already received the same day, which also
			// leaves the local LoginBonusList empty.
			Assert.Single(NCMBServer.Rows("Bonus"));
			Assert.Empty(Game.Application.Main.SaveManager.SyncData.LoginBonusList);
			Assert.Single(Game.Application.Main.Registry.UnitData.UnitList);
			Assert.DoesNotContain("[dialog]", game.Log);
			Assert.DoesNotContain("[scene] loaded Scenario", game.Log);
		}

		[Fact]
		public void Account_TheUserNameKeptOnThePlayerIsNotItsPassword()
		{
			var game = new TestGame(TestGame.Played());
			// The login name kept on the Player row; logging in with it as the password as well
			// must fail.
			string userName = (string)Row("Player")["userName"];
			NCMBException error = null;
			// The callback gets an exception on failure, and half a second of game time lets the
			// simulated request finish.
			NCMBUser.LogInAsync(userName, userName, e => error = e);
			game.Run("wait 0.5");
			Assert.NotNull(error);
		}

		[Fact]
		public void LoginBonus_TheNextDayGivesEachScheduleItsFirstSheetNotYetReceived()
		{
			var game = new TestGame(TestGame.Played());
			// The received bonus is moved back one day and a second schedule with a day-1 sheet is
			// added, both before the sequence reads these tables.
			game.EditServer(data =>
			{
				JsonNode received = data["Bonus"][0];
				received["createDate"] = Date(DateTime.UtcNow.AddDays(-1));
				JsonObject schedule = DatedRow("bonusSchedule002", DateTime.UtcNow);
				schedule["bonusName"] = "イベントボーナス";
				data["BonusSchedule"].AsArray().Add(schedule);
				JsonObject sheet = DatedRow("bonusSheet002001", DateTime.UtcNow);
				sheet["bonusScheduleId"] = "bonusSchedule002";
				sheet["day"] = 1;
				sheet["rewardName"] = "diamond";
				sheet["rewardNum"] = 5;
				data["BonusSheet"].AsArray().Add(sheet);
			});
			Assert.True(game.WaitFor(StageLoaded));

			// Sorted so the order of insertion does not matter. Sheet 000001 stays, and sheet
			// 000002 of the first schedule and day 1 of the new schedule are each added once.
			string[] received = NCMBServer.Rows("Bonus").Select(b => (string)b["bonusSheetId"]).OrderBy(id => id).ToArray();
			Assert.Equal(new[] { "bonusSheet000001", "bonusSheet000002", "bonusSheet002001" }, received);
		}

		[Fact]
		public void Presents_AScheduleWithoutItsPresentInTheBoxAddsItOnce()
		{
			var game = new TestGame(TestGame.Played());
			// A new present schedule whose present is not in the box yet; after login each
			// schedule has exactly one Present row, so the existing one is not duplicated.
			game.EditServer(data =>
			{
				JsonObject schedule = DatedRow("presentSchedul02", DateTime.UtcNow);
				schedule["title"] = "ダイヤ100個";
				schedule["item"] = "diamond";
				schedule["num"] = 100;
				data["PresentSchedule"].AsArray().Add(schedule);
			});
			Assert.True(game.WaitFor(StageLoaded));

			string[] schedules = NCMBServer.Rows("Present").Select(p => (string)p["scheduleId"]).OrderBy(id => id).ToArray();
			Assert.Equal(new[] { "presentSchedul01", "presentSchedul02" }, schedules);
		}

		[Fact]
		public void Maintenance_StopsTheSequenceAtItsDialog()
		{
			var game = new TestGame();
			// Set before the first check runs. Ten seconds later the dialog is still up, the terms
			// dialog never came and the stage never loaded.
			SetServer("maintenance", true);
			Assert.True(game.WaitFor("MaintenanceDialog"));
			game.Run("wait 10");
			Assert.Contains("MaintenanceDialog", game.Screen());
			Assert.DoesNotContain("RulesDialog", game.Screen());
			Assert.DoesNotContain(StageLoaded, game.Log);
		}

		[Fact]
		public void NewTermsVersion_AsksTheReturningPlayerAgain()
		{
			var game = new TestGame(TestGame.Played());
			// The saved account accepted an older terms version, so raising eulaVersion brings the
			// terms dialog back, and accepting it stores "2" locally.
			SetServer("eulaVersion", "2");
			AcceptTerms(game);
			Assert.True(game.WaitFor(StageLoaded));
			Assert.Equal("2", Game.Application.Main.SaveManager.Account.EulaVersion);
		}

		[Fact]
		public void OtherAppVersion_ShowsTheUpdateDialogAndGoesNoFurther()
		{
			var game = new TestGame(TestGame.Played());
			// A server version different from the app's own shows the update dialog; the empty
			// unit list shows that player data was never loaded.
			SetServer("androidVersion", "1.0.1");
			Assert.True(game.WaitFor("AppVerDialog"));
			game.Run("wait 10");
			Assert.DoesNotContain(StageLoaded, game.Log);
			Assert.Empty(Game.Application.Main.Registry.UnitData.UnitList);
		}

		[Fact]
		public void AccountTransfer_ACodeFromTheLinkDialogMovesThePlayerToANewInstall()
		{
			TestGame game = TestGame.AtStage();
			LinkDialog(game);
			// The code is made by the first install from the stage's link dialog.
			string code = CreateCode(game);
			string playerId = Row("Player").ObjectId;
			// a newer link password since the code was made: the code still logs in with the second newest
			game.EditServer(data => data["LinkPassword"].AsArray().Add(new JsonObject { ["createDate"] = Date(DateTime.UtcNow.AddSeconds(1)) }));

			// A new install loses the local saves but keeps the server rows, so the terms and
			// takeover dialogs appear again.
			game.Restart(newInstall: true);
			AcceptTerms(game);
			Assert.True(game.WaitFor("AccountTakeoverConfirmDialog"));
			// A wrong code first, to check the failure dialog, then the real one.
			game.Run("press LoadingScene.OnAccountTakeoverButtonContinue", "type AccountCodeInputFieldText WRONGCODE", "press LoadingScene.OnAccountTakeoverButtonOK");
			Assert.True(game.WaitFor("[dialog] アカウント連携 アカウント連携に失敗しました。 連携コードの入力が間違っているか"));
			game.Run(Ok, "type AccountCodeInputFieldText " + code, "press LoadingScene.OnAccountTakeoverButtonOK");
			Assert.True(game.WaitFor("[dialog] アカウント連携 アカウント連携に成功しました。"));
			game.Run(Ok);
			Assert.True(game.WaitFor(StageLoaded));

			// the new install made a player of its own at sign-up; the linked one is now its
			NCMBObject player = NCMBServer.Rows("Player").Single(p => p.ObjectId == playerId);
			// The linked Player row now carries the new install's UUID, and the network parameters
			// point at it.
			Assert.Equal(Game.Application.Main.SaveManager.Account.UUID, player["userName"]);
			Assert.Equal(playerId, Game.Application.Main.NetworkManager.Param.PlayerObjectId);
			Assert.Equal("勇者1", player["playerName"]);
		}

		[Fact]
		public void LinkCode_TwoADayValidForFourteenDays()
		{
			// Two codes a day: the first shows its expiry, the second differs, a third is refused
			// and leaves the second shown.
			TestGame game = TestGame.AtStage();
			LinkDialog(game);
			string first = CreateCode(game);
			// Expiry is the newest LinkPassword createDate plus nine hours, plus fourteen days.
			// For example, a code made at 20:00 UTC moves to 05:00 the next day, and the shown
			// date is fourteen days after that.
			DateTime created = NCMBServer.Rows("LinkPassword").Max(p => p.CreateDate.Value).AddHours(9);
			Assert.Equal("有効期間：" + created.AddDays(14).ToString("yyyy/MM/dd") + "まで", GameObject.Find("ValidatedPeriodText").GetComponent<Text>().text);
			string second = CreateCode(game);
			Assert.NotEqual(first, second);

			// The third request on the same day, which brings up the limit dialog.
			CreateCode(game);
			Assert.Contains("[dialog] 連携コード 一日のコード発行上限に達しました。", game.Log);
			Assert.Equal(second, GameObject.Find("CodeText").GetComponent<Text>().text);

			// the next day counts again
			Game.Application.Main.SaveManager.AccountLink.LastCreateDate = Game.Application.Main.SaveManager.AccountLink.LastCreateDate.AddDays(-1);
			// Moving the saved LastCreateDate back one day starts the daily count over, so a fresh
			// code is issued.
			Assert.NotEqual(second, CreateCode(game));
		}

		[Fact]
		public void ConnectionError_ClosingTheDialogRestartsFromTheMaintenanceCheck()
		{
			var game = new TestGame();
			AcceptTerms(game);
			Assert.True(game.WaitFor("AccountTakeoverConfirmDialog"));
			// Signs up through name entry, so the failure hits a later call.
			game.Run("press LoadingScene.OnAccountTakeoverButtonNewGame", "type NameEntryInputField 勇者1", "press LoadingScene.OnNameEntryButtonOK", Ok);
			// the name is saved; the next call, the character list, fails
			Engine.NetworkReachable = false;
			// The dialog appears while the network is off, and the network is restored before the
			// dialog is closed so the retry can succeed.
			Assert.True(game.WaitFor("[dialog] 接続エラー サーバーに接続できません。"));
			Engine.NetworkReachable = true;
			game.Run(Ok, "wait 0.02");
			// the bar resumes after the login's nine steps, not from zero
			Assert.Contains("PercentageText text=\"16%\"", game.Screen());
			// Still a single unit, so the restart did not give the starting unit twice.
			Assert.True(game.WaitFor(StageLoaded));
			Assert.Single(Game.Application.Main.Registry.UnitData.UnitList);
		}

		[Fact]
		public void LoginFailure_RetriesThenAsksOnceAndStartsOverWhenClosed()
		{
			var game = new TestGame();
			// No network from the start, so the login retries without showing anything until the
			// error dialog comes.
			Engine.NetworkReachable = false;
			Assert.True(game.WaitFor("[dialog] ログインエラー"));
			game.Run("wait 5");
			// Counts the log lines with the dialog marker; Single fails if the retries showed the
			// dialog more than once.
			Assert.Single(game.Log.Split('\n'), line => line.Contains("[dialog]"));
			Engine.NetworkReachable = true;
			// With the network back, closing the dialog starts over at the terms dialog, and the
			// sign-up made only one user.
			game.Run(Ok);
			Assert.True(game.WaitFor("RulesDialog"));
			Assert.Single(NCMBServer.Rows("user"));
		}
	}
}
