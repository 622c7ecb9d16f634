/*
 * Drives prestige from the stage menu's prestige node through the ReincarnationMenu. It checks the
 * StageScene state, the screen dump, menu texts and the Chest rows on the simulated server.
 * Battle() gives a returning player with the prestige flag set, which makes the button appear
 * after a short wait. Prestige() sets the stage reached, confirms, and waits until the scene is
 * back in battle; that stage decides the reward shown and the chest earned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using NCMB;
using UnityEngine;
using Game.Application;
using Game.Application.Common;
using Xunit;

namespace Game.Application.Tests
{
	using Main = Game.Application.Main;

	/// <summary>
	/// Prestige: the reincarnation menu from the stage menu's prestige node, the reset of the
	/// run, and the chests it earns.
	/// </summary>
	public class PrestigeTests
	{
		/// <summary>
		/// Tests wait 1.5 seconds after this press before reading the menu.
		/// </summary>
		private const string Push = "press PrestigeNode/StageMenuPrestigeNodeController.OnPushPrestigeButton";

		private static StageScene Scene
		{
			// Looked up on each access rather than cached.
			get { return GameObject.Find("Scene").GetComponent<StageScene>(); }
		}

		private static ReincarnationMenu Menu
		{
			get { return (ReincarnationMenu)UnityEngine.Object.FindObjectOfType(typeof(ReincarnationMenu)); }
		}

		/// <summary>
		/// A returning player in battle, with the prestige node opened as the scenario or debug menu opens it.
		/// </summary>
		private static TestGame Battle()
		{
			TestGame game = TestGame.AtStage();
			Assert.DoesNotContain("PrestigeButton", game.Screen());
			// Setting the flag makes the prestige button appear after a short wait.
			Main.FlagManager.GetFlag("flag_timebackopen").Value = true;
			game.Run("wait 0.1");
			Assert.Contains("PrestigeButton", game.Screen());
			return game;
		}

		private static void Kill(TestGame game, int times)
		{
			for (int i = 0; i < times; i++)
			{
				game.KillEnemy();
			}
		}

		/// <summary>
		/// Prestige from this stage reached, through the menu's OK, to the restarted battle.
		/// </summary>
		private static void Prestige(TestGame game, int stage)
		{
			// The second argument is the stage reached. Seven seconds after OK cover the fade and
			// the return to battle.
			Main.Registry.BattleStatus.Status.UpdateAreaParameter(1, stage, 0, 0);
			game.Run(Push, "wait 1.5", "press ReincarnationMenu.onClickOK", "wait 7");
			Assert.Equal(StageScene.State.Battle, Scene.state);
		}

		private static List<NCMBObject> Chests()
		{
			return NCMBServer.Rows("Chest");
		}

		[Fact]
		public void CancelClosesTheMenuAndOkResetsTheRunButKeepsTheUnits()
		{
			TestGame game = Battle();
			// Four kills reach stage 2, wave 0 of 3.
			Kill(game, 4);
			Assert.Contains("STAGE 2  WAVE 0/3", game.Screen());
			// Gold, an unlocked slot and a game-over flag are all reset by prestige, while the
			// unit count stays the same.
			Scene.GoldManager.AddGold(100);
			Main.Registry.BattleStatus.Status.SupportSlot[0].IsLock = false;
			Main.FlagManager.GetFlag("flag_gameover01").Value = true;
			int units = Main.Registry.UnitData.UnitList.Count;

			game.Run(Push, "wait 1.5");
			Assert.Equal("時間逆行", TestGame.Text("MenuTitle"));
			Assert.Contains("第1章", TestGame.Text("MenuInfo"));
			// At stage 2 the fixed reward and both bonus rates are still zero.
			Assert.Contains("現在確定報酬：<color=yellow>0</color>\nボーナス出現率:<color=yellow>金0％、銀0％</color>", TestGame.Text("MenuInfo"));
			game.Run("press ReincarnationMenu.onClickCancel", "wait 1.5");
			Assert.DoesNotContain("ReincarnationMenu", game.Screen());
			Assert.Contains("STAGE 2  WAVE 0/3", game.Screen());

			// 1.5 seconds after OK the scene is in the Prestige state with the fade running; 5.5
			// seconds later battle resumes at stage 1.
			game.Run(Push, "wait 1.5", "press ReincarnationMenu.onClickOK", "wait 1.5");
			Assert.Equal(StageScene.State.Prestige, Scene.state);
			Assert.True(Main.FadeManager.IsFadeing());
			game.Run("wait 5.5");
			Assert.Equal(StageScene.State.Battle, Scene.state);
			Assert.Contains("STAGE 1  WAVE 0/3", game.Screen());
			Assert.Equal(0, (int)Scene.GoldManager.GetGold());
			Assert.True(Main.Registry.BattleStatus.Status.SupportSlot[0].IsLock);
			Assert.False(Main.FlagManager.IsGameOver());
			Assert.Equal(units, Main.Registry.UnitData.UnitList.Count);
			Assert.False(Main.SaveManager.PlayInfo.IsPrestige);
			// 保存された：開いた時間逆行のフラグ（時間逆行で消えない）がサーバーにある
			IList flags = (IList)NCMBServer.Rows("PlayerSave")[0]["scenarioFlags"];
			// The flag array is indexed in FlagManager order, and a stored 1 shows the opened flag
			// survived prestige and reached the server.
			Assert.Equal(1L, Convert.ToInt64(flags[Main.FlagManager.Flags.FindIndex(x => x.Name == "flag_timebackopen")]));
		}

		/// <summary>A passive skill's text scrolled while long shows from its start once prestige shortens it.</summary>
		[Fact]
		public void APassiveSkillTextShortenedByPrestigeShowsFromItsStart()
		{
			TestGame game = Battle();
			const string node = "press PassiveSkill_0_0/StageMenuPassiveSkillLevelUpNodeController.";
			// Enough gold for 100 levels, whose longer description scrolls left, so x goes below
			// 0.
			Scene.GoldManager.AddGold(100000000);
			game.Run(node + "OnLongPressLevelUpButton", node + "OnPushLevelUp100Button", "wait 2");
			Transform text = GameObject.Find("PassiveSkill_0_0/DiscText/Text").transform;
			Assert.True(text.localPosition.x < 0);

			// After prestige the text is the short base one, and its scroll position is back at 0.
			Prestige(game, 2);
			Assert.Equal("タップダメージ+5%", text.GetComponent<UnityEngine.UI.Text>().text);
			Assert.Equal(0f, text.localPosition.x);
		}

		[Fact]
		public void AnInterruptedPrestigeCompletesOnTheNextStart()
		{
			TestGame game = Battle();
			Main.FlagManager.GetFlag("flag_gameover01").Value = true;
			// Saved before prestige, so the game-over flag stays set on the server unless prestige
			// finishes.
			Main.NetworkManager.SaveAsyncPlayerSave();
			game.Run(Push, "wait 1.5", "press ReincarnationMenu.onClickOK", "wait 1.5");
			Assert.Equal(StageScene.State.Prestige, Scene.state);

			// The restart happens in the Prestige state; the next start must finish it, clearing
			// game over and IsPrestige.
			game.Restart();
			Assert.True(game.WaitFor("[scene] loaded Stage"));
			game.Run("wait 2");
			Assert.False(Main.FlagManager.IsGameOver());
			Assert.False(Main.SaveManager.PlayInfo.IsPrestige);
		}

		[Fact]
		public void AChestEarnedByPrestigeCountsDownAndOpensWithItsShowIntoCharacters()
		{
			TestGame game = Battle();
			// Stage 12 gives a fixed reward of 1, as the menu shows.
			Main.Registry.BattleStatus.Status.UpdateAreaParameter(2, 12, 2, 0);
			game.Run(Push, "wait 1.5");
			Assert.Contains("現在確定報酬：<color=yellow>1</color>", TestGame.Text("MenuInfo"));
			game.Run("press ReincarnationMenu.onClickOK", "wait 7");

			game.Run(Push, "wait 1.5");
			// The chest's countdown starts just under an hour, and two seconds later the ordinal
			// comparison finds a smaller string.
			string time = TestGame.Text("resultTime");
			Assert.StartsWith("0:59:", time);
			game.Run("wait 2");
			Assert.True(string.CompareOrdinal(TestGame.Text("resultTime"), time) < 0);

			// 1時間たった
			Chests()[0]["openDate"] = DateTime.UtcNow.AddHours(-1);
			// Saved so that reopening the menu reads the earlier open date and shows Open!!.
			NCMBServer.Save();
			game.Run("press ReincarnationMenu.onClickCancel", "wait 1.5", Push, "wait 1.5");
			Assert.Equal("Open!!", TestGame.Text("resultTime"));
			int units = Main.Registry.UnitData.UnitList.Count;
			// Opening adds one unit; the show runs through the shake to the items, then closes,
			// and the chest row is deleted.
			game.Run("press Treasure.onClick", "wait 0.1");
			Assert.Contains("開けられます。", TestGame.Text("InfoText"));
			game.Run("press TreasureInfoMenu.OnOpenButton", "wait 1.5");
			Assert.Contains("chestHead sprite=chest_head_bronze", game.Screen());
			Assert.Equal(units + 1, Main.Registry.UnitData.UnitList.Count);
			game.Run("wait 2");
			Assert.Equal(ShowTreasureOpen.State.treasure_shake, ((ShowTreasureOpen)UnityEngine.Object.FindObjectOfType(typeof(ShowTreasureOpen))).state);
			game.Run("wait 2");
			Assert.Contains("TreasureItem(Clone)", game.Screen());
			Assert.Contains("[audio] play SE_GACHA_OPEN_0001", game.Log);

			game.Run("wait 5");
			Assert.DoesNotContain("ShowTreasureOpen", game.Screen());
			Assert.Equal(ReincarnationMenu.State.select, Menu.state);
			Assert.DoesNotContain("Treasure(Clone)", game.Screen());
			Assert.Empty(Chests());
		}

		[Fact]
		public void OpenNowSpendsDiamondsAndTooFewAreRefused()
		{
			TestGame game = Battle();
			// Prestige from stage 50 gives a chest that opens in about three hours, while the
			// player holds ten diamonds, fewer than the thirty asked.
			Prestige(game, 50);
			Assert.Equal(10, Main.Registry.UserInfo.GetDiamondTotal());

			game.Run(Push, "wait 1.5", "press Treasure.onClick", "wait 0.1");
			Assert.Equal("ダイヤ30個で今すぐ開ける", TestGame.Text("OpenNowText"));
			game.Run("press TreasureInfoMenu.OnOpenNowButton", "wait 0.1");
			Assert.Contains("[dialog] ダイヤ ダイヤが不足しています。", game.Log);
			game.Run("press InfoMenuCanvas/InfomationMenu.OnOkButton", "press TreasureInfoMenu.OnCloseButton", "wait 0.1");
			Assert.StartsWith("2:59:", TestGame.Text("resultTime"));

			// ダイヤを買った
			NCMBServer.Rows("Player")[0]["freeDiamond"] = 30L;
			// Both the server row and the local value are set to 30, so opening now spends all of
			// them.
			NCMBServer.Save();
			Main.Registry.UserInfo.FreeDiamond = 30;
			game.Run("press Treasure.onClick", "wait 0.1", "press TreasureInfoMenu.OnOpenNowButton", "wait 0.5");
			Assert.Equal(0, Main.Registry.UserInfo.GetDiamondTotal());
			Assert.Equal("Open!!", TestGame.Text("resultTime"));
			Assert.DoesNotContain("TreasureInfoMenu", game.Screen());
		}

		[Fact]
		public void AtMostFourChestsAreKept()
		{
			TestGame game = Battle();
			// Five prestiges from stage 10, each giving a chest; the menu then shows four.
			for (int i = 0; i < 5; i++)
			{
				Prestige(game, 10);
			}
			game.Run(Push, "wait 1.5");
			Assert.Equal(4, Regex.Matches(game.Screen(), @"Treasure\(Clone\)").Count);
		}
	}
}
