/*
 * Drives each entry of the in-battle debug menu through TestGame and checks its effect on shared
 * game state (enemy HP, gold, battle status, flags, events, overlays) and on the screen dump.
 * Toggle entries are switched by setting the toggle through Engine.SetToggle and then pressing the
 * content's OnClick; push entries only press OnPush. Tests that turn Advertisement.isSupported off
 * restore it in finally, because that static setting would otherwise carry into the next test in
 * the one shared world. The ads tests build on a prestige sequence that earns a chest and opens
 * its menu.
 */
using System.Numerics;
using UnityEngine;
using UnityEngine.Advertisements;
using StandIn;
using Game.Application.Event;
using Game.System;
using Xunit;

namespace Game.Application.Tests
{
	public class DebugAdsTests
	{
		private static StageScene Scene
		{
			// Looked up by name on each use, so every test reads the Scene object of its own
			// battle.
			get { return GameObject.Find("Scene").GetComponent<StageScene>(); }
		}

		/// <summary>
		/// Switches a toggle content as a click does: the toggle flips, then its OnClick runs.
		/// </summary>
		private static void Toggle(TestGame game, string content, bool on)
		{
			// Instantiated content objects carry Unity's "(Clone)" suffix. The toggle is set first
			// and the click handler pressed second, which is the order a real click produces.
			Assert.Null(Engine.SetToggle(content + "(Clone)", on));
			// Both AutoTap entries share one component, so "AutoTap02" becomes "press
			// AutoTap02(Clone)/DebugMenuContentAutoTap.OnClick", while "Gold" becomes "press
			// Gold(Clone)/DebugMenuContentGold.OnClick".
			game.Run("press " + content + "(Clone)/DebugMenuContent" + (content.StartsWith("AutoTap") ? "AutoTap" : content) + ".OnClick");
		}

		private static void Push(TestGame game, string content)
		{
			game.Run("press " + content + "(Clone)/DebugMenuContent" + content + ".OnPush");
		}

		[Fact]
		public void TabOpensAndClosesTheDebugMenu()
		{
			const string open = "DebugScrollView [DebugMenuScrollViewController] IsOpen=on";
			TestGame game = TestGame.InBattle();
			Assert.DoesNotContain(open, game.Screen());
			game.Run("key Tab");
			Assert.Contains(open, game.Screen());
			// A second of waiting shows the menu stays open until Tab is pressed again.
			game.Run("wait 1");
			Assert.Contains(open, game.Screen());
			game.Run("key Tab");
			Assert.DoesNotContain(open, game.Screen());
		}

		[Fact]
		public void AutoTapSendsEightThenSixteenTapsASecondThatDamageTheEnemy()
		{
			TestGame game = TestGame.InBattle();
			int taps = 0;
			// Counts every attack input event raised from here on, whether it comes from a tap or
			// from auto tap.
			Main.EventManager.OnAttackInputEvent += (sender, e) => taps++;
			BigInteger hp = Scene.GetEnemyHp();

			Toggle(game, "AutoTap01", true);
			game.Run("wait 1");
			// One second of AutoTap01 gives 8 taps. With AutoTap02 alone for the next second the
			// total reaches 8 + 16 = 24.
			Assert.Equal(8, taps);
			Assert.True(Scene.GetEnemyHp() < hp);

			// AutoTap01 goes off first so that the second second counts only AutoTap02's taps.
			Toggle(game, "AutoTap01", false);
			Toggle(game, "AutoTap02", true);
			game.Run("wait 1");
			Assert.Equal(8 + 16, taps);
		}

		[Fact]
		public void GoldSeedsOneGoldThenDoublesItEveryFifthFrame()
		{
			TestGame game = TestGame.InBattle();
			Assert.Equal(BigInteger.Zero, Scene.GoldManager.GetGold());
			Toggle(game, "Gold", true);
			// The toggle seeds 1 at once. Doubling twice within 0.1667 s of game time gives 4, and
			// after the toggle goes off half a second more leaves it at 4.
			Assert.Equal(BigInteger.One, Scene.GoldManager.GetGold());
			game.Run("wait 0.1667");
			Assert.Equal(new BigInteger(4), Scene.GoldManager.GetGold());
			Toggle(game, "Gold", false);
			game.Run("wait 0.5");
			Assert.Equal(new BigInteger(4), Scene.GoldManager.GetGold());
		}

		[Fact]
		public void LevelAddsAllianceLevels()
		{
			TestGame game = TestGame.InBattle();
			int level = Main.Registry.BattleStatus.Status.Alliancelevel;
			Push(game, "Level");
			// One push raises the alliance level by exactly 10.
			Assert.Equal(level + 10, Main.Registry.BattleStatus.Status.Alliancelevel);
		}

		[Fact]
		public void StageSkipsTenStagesAndPaysTheirGold()
		{
			TestGame game = TestGame.InBattle();
			int stage = Main.Registry.BattleStatus.Status.Stage;
			Push(game, "Stage");
			// The wait lets the stage skip and its gold payout finish before the checks; the
			// battle starts with no gold, so any positive amount comes from the skip.
			game.Run("wait 3");
			Assert.Equal(stage + 10, Main.Registry.BattleStatus.Status.Stage);
			Assert.True(Scene.GoldManager.GetGold() > 0);
		}

		[Fact]
		public void FpsMemoryAndLogOverlaysFollowTheirToggles()
		{
			TestGame game = TestGame.InBattle();
			DebugGUI.Log("hello", 10f);
			game.Run("wait 0.1");
			Assert.Contains("gui label \"hello\"", game.Screen());
			Assert.DoesNotContain("gui label \" FPS", game.Screen());

			Toggle(game, "FPS", true);
			Toggle(game, "Memory", true);
			// Log goes off while FPS and Memory go on, so the "hello" line must disappear and the
			// two meters must appear.
			Toggle(game, "Log", false);
			game.Run("wait 1.1");
			Assert.Contains("gui label \" FPS : 6", game.Screen());
			Assert.Contains("gui label \" MEM : 0.00 MB\"", game.Screen());
			Assert.DoesNotContain("hello", game.Screen());

			Toggle(game, "FPS", false);
			Toggle(game, "Memory", false);
			game.Run("wait 0.1");
			// With all three overlays off, no GUI label is drawn at all.
			Assert.DoesNotContain("gui label", game.Screen());
		}

		[Fact]
		public void PrestigeOpensTheTimeBackFlag()
		{
			TestGame game = TestGame.InBattle();
			Assert.Equal(false, Main.FlagManager.GetFlag("flag_timebackopen").Value);
			Push(game, "Prestige");
			Assert.Equal(true, Main.FlagManager.GetFlag("flag_timebackopen").Value);
			game.Run("wait 0.1");
			// The flag alone is enough to bring the prestige button onto the screen after one
			// short wait.
			Assert.Contains("PrestigeButton", game.Screen());
		}

		[Fact]
		public void SupportSendsSupportAttacksFromSlotZeroOn()
		{
			TestGame game = TestGame.InBattle();
			var sent = new global::System.Collections.Generic.List<SupportStatusArgs>();
			Main.EventManager.OnUpdateSupportStatus += (sender, e) => sent.Add(e);
			Push(game, "Support");
			Push(game, "Support");
			Assert.Equal(new[] { SupportStatusArgs.EventKind.Attack, SupportStatusArgs.EventKind.Attack }, sent.ConvertAll(e => e.Event));
			// Each push sends one Attack event, and the slot number goes up by one per push: 0,
			// then 1.
			Assert.Equal(new[] { 0, 1 }, sent.ConvertAll(e => e.SlotNo));
		}

		[Fact]
		public void BokosukaShowsTheBonusButton()
		{
			TestGame game = TestGame.InBattle();
			Assert.False(Scene.BokosukaButton.activeSelf);
			Push(game, "Bokosuka");
			Assert.True(Scene.BokosukaButton.activeSelf);
		}

		[Fact]
		public void WithoutAdSupportTheFairyAdFailsAndPaysThePlainGold()
		{
			// Set before the battle starts, so the fairy's ads component sees no support from its
			// first frame.
			Advertisement.isSupported = false;
			try
			{
				TestGame game = TestGame.InBattle();
				Assert.True(GameObject.Find("FairyManager").GetComponent<ads>().isNotCovered());
				Push(game, "Fairy");
				// The battle starts with no gold, so the gold after the fairy must equal exactly
				// FairyGold × FairyGoldNum of this stage.
				StageData stage = Scene.Area.GetLocalStageData();
				// Pushing Fairy makes the fairy appear; pressing it and confirming the dialog
				// claims the reward, and the wait lets the payout finish.
				game.Run("press FairyManager.OnPushFairy", "press InfoMenuCanvas/InfomationMenu.OnOkButton", "wait 3");
				Assert.DoesNotContain("[ads] show", game.Log);
				Assert.Equal(stage.FairyGold * stage.FairyGoldNum, Scene.GoldManager.GetGold());
			}
			finally
			{
				Advertisement.isSupported = true;
			}
		}

		/// <summary>
		/// Prestige from stage 50 earns a chest; the chest's menu is opened.
		/// </summary>
		private static void OpenChestMenu(TestGame game)
		{
			const string prestige = "press PrestigeNode/StageMenuPrestigeNodeController.OnPushPrestigeButton";
			Push(game, "Prestige");
			// The first push opens prestige. Moving the status to stage 50 makes the next prestige
			// earn a chest. The first prestige press is confirmed through ReincarnationMenu and
			// followed by a 7 s wait; the second press then offers the chest, whose Treasure
			// button opens its menu.
			Main.Registry.BattleStatus.Status.UpdateAreaParameter(1, 50, 0, 0);
			game.Run("wait 0.1", prestige, "wait 1.5", "press ReincarnationMenu.onClickOK", "wait 7");
			game.Run(prestige, "wait 1.5", "press Treasure.onClick", "wait 0.1");
		}

		[Fact]
		public void AChestOpensNowAfterItsAdFinishes()
		{
			TestGame game = TestGame.InBattle();
			OpenChestMenu(game);
			game.Run("press TreasureInfoMenu.OnAdsButton", "wait 4.5");
			Assert.Contains("[ads] show rewardedVideo", game.Log);
			// Just after the ad the countdown is still running, shown as 2:59:..; one second later
			// the chest reads Open!!.
			Assert.StartsWith("2:59:", GameObject.Find("resultTime").GetComponent<UnityEngine.UI.Text>().text);
			game.Run("wait 1");
			Assert.Equal("Open!!", GameObject.Find("resultTime").GetComponent<UnityEngine.UI.Text>().text);
		}

		[Fact]
		public void WithoutAdSupportAChestOffersNoAd()
		{
			Advertisement.isSupported = false;
			try
			{
				TestGame game = TestGame.InBattle();
				OpenChestMenu(game);
				// Without ad support the menu offers only opening now and no ad button.
				Assert.Contains("OpenNowButton", game.Screen());
				Assert.DoesNotContain("AdsButton", game.Screen());
			}
			finally
			{
				Advertisement.isSupported = true;
			}
		}

		[Fact]
		public void AdsRefusesToPlayBeforeItIsReady()
		{
			var game = new TestGame();
			// The component is added directly instead of coming from a battle, so it is still
			// initializing when it is asked to play.
			ads early = new GameObject("early").AddComponent<ads>();
			Engine.Step();
			Assert.Equal(ads.State.initialize, early.getState());
			// Asking to play during initialize marks an init error. The error holds after 0.2 s,
			// and no show is ever logged.
			early.startMoviePlay();
			Assert.True(early.isInitError());
			game.Run("wait 0.2");
			Assert.True(early.isInitError());
			Assert.DoesNotContain("[ads] show", game.Log);
		}

		[Fact]
		public void LorritecHidesAndShowsTheLog()
		{
			TestGame game = TestGame.InBattle();
			Assert.NotNull(GameObject.Find("DebugLog"));
			Push(game, "Lorritec");
			// The first push removes the DebugLog object and the second brings it back.
			Assert.Null(GameObject.Find("DebugLog"));
			Push(game, "Lorritec");
			Assert.NotNull(GameObject.Find("DebugLog"));
		}
	}
}
