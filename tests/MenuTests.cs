/*
 * Checks the stage's home and option menus by driving a TestGame at the stage and reading the
 * active scene, the screen dump, UI texts and image colours. AtStage and InOptionMenu give each
 * test a returning player already at the stage, the second with the option menu open. Scene
 * changes are given about 1.5 seconds of game time before ActiveScene is read. Two tests work
 * outside the menus: one rebuilds the engine over a shared data directory to check saved volumes,
 * and one starts a bare game to check music playback.
 */
using System;
using System.IO;
using System.Linq;
using NCMB;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Game.System;
using Xunit;

namespace Game.Application.Tests
{
	using Main = Game.Application.Main;

	/// <summary>
	/// The home and option menus of the stage and what they open: settings, web pages, the
	/// diamond and account-link dialogs, the Google Play Games screen.
	/// </summary>
	public class MenuTests
	{
		/// <summary>
		/// Opens the top menu; the option button lives on it, so Option always follows OpenHome.
		/// </summary>
		const string OpenHome = "press TopMenuCanvas/CommonMenuController.Open";
		const string Option = "press TopMenu/MainMenuController.OnOptionButton";

		/// <summary>The returning player at the stage (no news the same day).</summary>
		static TestGame AtStage()
		{
			// The scene check makes any test fail early if the stage did not load.
			TestGame game = TestGame.AtStage();
			Assert.Equal("Stage", TestGame.ActiveScene());
			return game;
		}

		static TestGame InOptionMenu()
		{
			TestGame game = AtStage();
			game.Run(OpenHome, Option);
			return game;
		}

		static Color Colour(string objectName)
		{
			// The sound settings show their state by colour: white for the selected button, gray
			// for the other.
			return GameObject.Find(objectName).GetComponent<Image>().color;
		}

		[Fact]
		public void HomeMenu_BattleAndBackCloseItAndItsButtonsLoadTheirScenes()
		{
			TestGame game = AtStage();
			game.Run(OpenHome);
			Assert.Contains("TopMenu [MainMenuController]", game.Screen());
			// Battle and Back both close the top menu.
			game.Run("press MainMenuController.OnBattleButton");
			Assert.DoesNotContain("TopMenu [", game.Screen());
			game.Run(OpenHome, "press MainMenuController.OnBackButton");
			Assert.DoesNotContain("TopMenu [", game.Screen());

			// Pairs of button name and expected scene. The handler is On<name>Button, and the
			// scene name may differ, as Scenario opens ScenarioList.
			foreach (string[] button in new[] { new[] { "Unit", "Unit" }, new[] { "Scenario", "ScenarioList" }, new[] { "PresentBox", "PresentBox" } })
			{
				// A fresh game for each button, because each one leaves the stage.
				game = AtStage();
				game.Run(OpenHome, "press MainMenuController.On" + button[0] + "Button", "wait 1.5");
				Assert.Equal(button[1], TestGame.ActiveScene());
			}
		}

		[Fact]
		public void OptionMenu_ShowsTheVersionAndOfflineEachPageAsksForTheNetwork()
		{
			TestGame game = InOptionMenu();
			Assert.Equal("Ver:1.0.0", TestGame.Text("VerText"));

			// Offline, each page button shows the network dialog, which OK closes, and no web view
			// opens.
			Engine.NetworkReachable = false;
			foreach (string page in new[] { "Notification", "FAQ", "Rules", "PrivacyPolicy", "Credit" })
			{
				game.Run("press OptionMenuController.On" + page + "Button", "press InfoMenuCanvas/InfomationMenu.OnOkButton");
			}
			// Splitting on the dialog text gives one more piece than there are matches, so
			// subtracting one counts the dialogs: five, one per page.
			Assert.Equal(5, game.Log.Split("[dialog] ネットワークに接続して下さい。").Length - 1);
			Assert.DoesNotContain("[webview]", game.Log);
		}

		[Fact]
		public void WebPage_OpensInTheWebViewAndClosesBackToTheOptionMenu()
		{
			TestGame game = InOptionMenu();
			game.Run("press OptionMenuController.OnFAQButton");
			// The FAQ button logs its web view address, and after a second the web view scene has
			// replaced the option menu.
			Assert.True(game.WaitFor("[webview] https://info.portal.example/support"));
			game.Run("wait 1");
			Assert.Equal("WebViewPortal", TestGame.ActiveScene());
			Assert.DoesNotContain("OptionMenu [", game.Screen());

			// Closing the web view returns to the stage with the option menu open again.
			game.Run("press WebViewPortalScene.OnCloseButton", "wait 1.5");
			Assert.Equal("Stage", TestGame.ActiveScene());
			Assert.Contains("OptionMenu [OptionMenuController]", game.Screen());
		}

		[Fact]
		public void Settings_SoundSwitchesSetTheVolumesAndRecolourThenBackOrBattleReturn()
		{
			TestGame game = InOptionMenu();
			game.Run("press OptionMenuController.OnSettingsButton", "wait 1.5");
			Assert.Equal("Settings", TestGame.ActiveScene());
			Assert.Equal(Color.white, Colour("BgmOn"));

			// Each Off button sets its volume to zero and swaps the colours, so On turns gray and
			// Off turns white.
			game.Run("press SettingsSoundMenu.OnPushBgmOffButton", "press SettingsSoundMenu.OnPushSeOffButton", "press SettingsSoundMenu.OnPushVoiceOffButton");
			Assert.Equal(new[] { 0f, 0f, 0f }, new[] { Main.AudioManager.GetVolumeBgm(), Main.AudioManager.GetVolumeSe(), Main.AudioManager.GetVolumeVoice() });
			Assert.Equal(new[] { Color.gray, Color.white }, new[] { Colour("BgmOn"), Colour("BgmOff") });
			// Turning SE on again restores volume 1 and whitens its On button.
			game.Run("press SettingsSoundMenu.OnPushSeOnButton");
			Assert.Equal(1f, Main.AudioManager.GetVolumeSe());
			Assert.Equal(Color.white, Colour("SeOn"));

			// Back returns to the stage with the option menu open, while Battle returns with both
			// menus closed.
			game.Run("press SettingsScene.OnBackButton", "wait 1.5");
			Assert.Equal("Stage", TestGame.ActiveScene());
			Assert.Contains("OptionMenu [", game.Screen());
			game.Run("press OptionMenuController.OnSettingsButton", "wait 1.5", "press SettingsScene.OnBattleButton", "wait 1.5");
			Assert.Equal("Stage", TestGame.ActiveScene());
			Assert.DoesNotContain("OptionMenu [", game.Screen());
			Assert.DoesNotContain("TopMenu [", game.Screen());
		}

		/// <summary>
		/// Each change is written to the PlayerPrefs file under its key at once.
		/// </summary>
		[Fact]
		public void Volumes_AreKeptOverARestart()
		{
			// A unique temp directory shared by both engine instances, so the second reads what
			// the first wrote.
			string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			// DataDir is set after Reset so that PlayerPrefs point at the shared directory.
			Engine.Reset();
			Engine.DataDir = dir;
			var audio = new GameObject("AudioManager").AddComponent<AudioManager>();
			audio.ChangeVolumeBgm(0f);
			audio.ChangeMasterVolumeSe(0.5f);
			audio.ChangeVolumeVoice(0f);

			Engine.Reset();
			Engine.DataDir = dir;
			// Built after a reset, so the values must come from the saved file, not from memory.
			audio = new GameObject("AudioManager").AddComponent<AudioManager>();
			Assert.Equal(new[] { 0f, 0.5f, 0f }, new[] { audio.GetVolumeBgm(), audio.GetVolumeSe(), audio.GetVolumeVoice() });
		}

		[Fact]
		public void Bgm_TwoRequestsBeforeTheNextFrameStartTheMusic()
		{
			// A bare game without the stage. Two identical requests in one frame must still leave
			// the clip playing at full volume after two seconds.
			TestGame.Bare();
			Main.AudioManager.PlayBgm("BGM_Battle01");
			Main.AudioManager.PlayBgm("BGM_Battle01");
			Engine.Run(2f);

			AudioSource bgm = Main.AudioManager.GetComponent<AudioSource>();
			Assert.True(bgm.isPlaying);
			Assert.Equal("BGM_Battle01", bgm.clip.name);
			Assert.Equal(1f, bgm.volume);
		}

		[Fact]
		public void DiamondDialog_ShowsTotalPaidAndFree()
		{
			TestGame game = InOptionMenu();
			Main.Registry.UserInfo.Diamond = 30;
			Main.Registry.UserInfo.FreeDiamond = 12;
			game.Run("press OptionMenuController.OnDiamondButton");
			// Total first (30 + 12 = 42), then paid, then free, one per line.
			Assert.Equal("42\n30\n12", TestGame.Text("DigitText"));
			game.Run("press OptionMenuController.OnDiamondDialogButtonOK");
			Assert.DoesNotContain("DiamondDialog", game.Screen());
		}

		/// <summary>
		/// The daily limit of two codes is tested in LoadingTests.LinkCode_TwoADayValidForFourteenDays.
		/// </summary>
		[Fact]
		public void AccountLinkDialog_ShowsThePlayersIdAndIssuesACode()
		{
			TestGame game = InOptionMenu();
			game.Run("press OptionMenuController.OnAccountButton", "wait 0.1");
			Assert.Equal("あなたのID\n" + Main.Registry.UserInfo.GameID, TestGame.Text("GameIdText"));
			Assert.NotEmpty(Main.Registry.UserInfo.GameID);
			// Before any code is issued, the label shows its not-issued text.
			Assert.Equal("発行されていません", TestGame.Text("CodeText"));

			game.Run("press AccountLinkDialogController.OnPushCreateCodeButton", "wait 1");
			// The code shown is the objectId of a user row whose playerId is the current player,
			// so a new install logs in to that user with it.
			Assert.Contains(NCMBServer.Rows("user"), user => user.ObjectId == TestGame.Text("CodeText") && (string)user["playerId"] == Main.NetworkManager.Param.PlayerObjectId);
			Assert.StartsWith("有効期間：", TestGame.Text("ValidatedPeriodText"));
			game.Run("press OptionMenuController.OnAccountDialogButtonCancel");
			Assert.DoesNotContain("AccountLinkDialog", game.Screen());
		}

		[Fact]
		public void GooglePlayGames_OpensFromTheOptionMenuAndGoesBackToTheStage()
		{
			TestGame game = InOptionMenu();
			// The Google Play Games scene replaces the stage, and its back button returns there
			// after 1.5 seconds.
			game.Run("press OptionMenuController.OnGooglePlayGamesButton", "wait 1.5");
			Assert.Equal("GooglePlayGames", TestGame.ActiveScene());
			Assert.Contains("GooglePlayGamesScene", game.Screen());

			game.Run("press GooglePlayGamesScene.OnBackButton", "wait 1.5");
			Assert.Equal("Stage", TestGame.ActiveScene());
		}
	}
}
