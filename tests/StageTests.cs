/*
 * Covers stage play: first entry with the daily news, login bonus and battle start; taps,
 * criticals and coin pickup; waves, bosses and areas; a resumed session; element orbs unlocking
 * supports; the rest bonus; and passive skill level-ups. Time passes through wait commands and
 * restarts go through game.Restart. Background time is made by pausing the engine, moving
 * RestBonus.LastSleepTime back and saving before resuming. AddMembers changes party 1 and makes
 * the stage set itself up again, which the support, orb and rest-bonus tests need before anything
 * else.
 */
using System;
using System.Numerics;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Game.Application;
using Game.Application.Common;
using Game.Application.Event;
using Game.Application.Utility;
using Game.System;
using Game.System.Utility;
using Xunit;

namespace Game.Application.Tests
{
	public class StageTests
	{
		/// <summary>
		/// Log line of the news page, which appears on a new player's first entry and not on a
		/// second start the same day.
		/// </summary>
		private const string News = "[webview] https://news.example/news";

		private static StageScene Scene
		{
			get { return GameObject.Find("Scene").GetComponent<StageScene>(); }
		}

		/// <summary>
		/// Makes these characters members of party 1 and comes back to the stage, as the formation
		/// screen does.
		/// </summary>
		private static void AddMembers(TestGame game, params int[] charIds)
		{
			// Character i goes to slot i of party 1.
			for (int i = 0; i < charIds.Length; i++)
			{
				var unit = new UnitData(string.Empty, Main.Registry.UnitData.GenerateUID(), charIds[i], 0, 0, 0f, 1, string.Empty, 0, 0f, 0, 0f, 0f, false, 0, 0, 0);
				Main.Registry.UnitData.AddUnitData(unit);
				Main.Registry.Deck.ChangeMember(0, i, unit.UID);
			}
			// The deck event and the root switched off and on together rebuild the stage with the
			// new members.
			Main.EventManager.SendUpdateDeck(null, new DeckArgs(DeckArgs.EventKind.FixUpdate));
			GameObject root = Scene.transform.parent.gameObject;
			root.SetActive(false);
			root.SetActive(true);
			game.Run("wait 0.5");
		}

		[Fact]
		public void StageEntryShowsTheNewsOnceADayThenTheLoginBonusThenBattles()
		{
			TestGame game = TestGame.NewPlayer();
			Assert.True(game.WaitFor(News));
			game.Run("wait 0.5");
			Assert.Equal("WebViewPortal", SceneManager.GetActiveScene().name);

			game.Run("wait 1", "press WebViewPortalScene.OnCloseButton", "wait 1.5");
			Assert.Equal("Stage", SceneManager.GetActiveScene().name);
			Assert.Equal(StageScene.State.Battle, Scene.state);
			// Day 1's login bonus is 10 diamonds.
			Assert.Contains("1日目 diamond ×10", game.Screen());
			Assert.Contains("[audio] play BGM_Battle01", game.Log);

			// A restart on the same day goes straight to the stage without the news.
			game.Restart();
			Assert.True(game.WaitFor("[scene] loaded Stage"));
			game.Run("wait 3");
			Assert.DoesNotContain("[webview]", game.Log);
			Assert.Equal(StageScene.State.Battle, Scene.state);
		}

		[Fact]
		public void TapsOnTheBattleAreaDamageTheEnemyAndItsGoldIsPickedUp()
		{
			TestGame game = TestGame.InBattle();
			BigInteger hp = Scene.GetEnemyHp();
			// y = 100 is outside the battle area, so HP doesn't change.
			game.Run("tap 375 100", "wait 0.1");
			Assert.Equal(hp, Scene.GetEnemyHp());

			game.Run("tap 375 700");
			Assert.True(Scene.GetEnemyHp() < hp);
			Assert.Contains("Numbers(Clone)", game.Screen());

			BigInteger gold = 0;
			// Up to 100 taps; gold is read before each tap, so the last value read is that of the
			// enemy that dies.
			for (int i = 0; i < 100 && Scene.GetEnemyHp() > 0; i++)
			{
				gold = GameObject.Find("Scene").GetComponent<StageEnemyController>().GetGold();
				game.Run("tap 375 700", "wait 0.1");
			}
			Assert.Equal(BigInteger.Zero, Scene.GetEnemyHp());
			Assert.Contains("StageCoin", game.Screen());
			// The coins are on screen but not yet collected, so gold is still 0.
			Assert.Equal(BigInteger.Zero, Scene.GoldManager.GetGold());

			// After a second the coins are picked up and gold equals that enemy's gold.
			game.Run("wait 1");
			Assert.True(gold > 0);
			Assert.Equal(gold, Scene.GoldManager.GetGold());
			Assert.Equal(gold.ToString(), TestGame.Text("goldText"));
			Assert.DoesNotContain("StageCoin", game.Screen());
		}

		[Fact]
		public void CriticalHitsFollowTheTroopsParameter()
		{
			TestGame game = TestGame.InBattle();
			// Probability 0: a tap can't be critical.
			Main.MasterDataManager.GetTroopsCommonParameter().crt_prob_base = 0f;
			game.Run("tap 375 700", "wait 1");
			Assert.DoesNotContain("shake CriticalDamage", game.Log);

			Main.MasterDataManager.GetTroopsCommonParameter().crt_prob_base = 1f;
			BigInteger hp = Scene.GetEnemyHp();
			game.Run("tap 375 700");
			Assert.Contains("shake CriticalDamage", game.Log);
			Assert.Contains("criticalText", game.Screen());
			BigInteger critical = Main.Registry.BattleStatus.AnalyzeData.GetCriticalTapDamage(Scene.attackAttribute);
			// Damage dealt is the critical damage capped by the remaining HP: with 30 HP and a
			// critical of 50, 30 is taken.
			Assert.Equal(BigInteger.Min(hp, critical), hp - Scene.GetEnemyHp());
		}

		[Fact]
		public void WavesLeadToTheBossAndStagesToTheNextArea()
		{
			TestGame game = TestGame.InBattle();
			// WAVE counts kills in the stage: 0/3 at first, 2/3 after two.
			Assert.Contains("STAGE 1  WAVE 0/3", game.Screen());
			game.KillEnemy();
			game.KillEnemy();
			Assert.Contains("STAGE 1  WAVE 2/3", game.Screen());
			Assert.DoesNotContain("BossAlert", game.Screen());
			// The third kill brings the stage boss.
			game.KillEnemy();
			Assert.Equal(EnemyType.StageBoss, GameObject.Find("Scene").GetComponent<StageEnemyController>().Type);
			Assert.Contains("BossAlert", game.Screen());

			// Killing the boss starts stage 2.
			game.KillEnemy();
			Assert.Contains("STAGE 2  WAVE 0/3", game.Screen());
			// Stages 2 to 5 hold three enemies and a boss each, 16 in all; 15 kills leave the last
			// of them, the area boss.
			for (int kill = 0; kill < 4 * 4 - 1; kill++)
			{
				game.KillEnemy();
			}
			Assert.Equal(EnemyType.AreaBoss, GameObject.Find("Scene").GetComponent<StageEnemyController>().Type);
			Assert.Contains("btl_bg sprite=bg_area01", game.Screen());

			// Killing it leads, after a 2.5 s transition, to area 2, and stage numbers go on from
			// 5 to 6.
			game.KillEnemy();
			game.Run("wait 2.5");
			Assert.Contains("btl_bg sprite=bg_area02", game.Screen());
			Assert.Contains("AREA 2", game.Screen());
			Assert.Contains("STAGE 6  WAVE 0/3", game.Screen());
			Assert.Equal(StageScene.State.Battle, Scene.state);
		}

		[Fact]
		public void AnUnbeatenBossLeavesAtItsTimeLimitAndTheBossButtonBringsItBack()
		{
			TestGame game = TestGame.InBattle();
			var enemies = GameObject.Find("Scene").GetComponent<StageEnemyController>();
			game.KillEnemy();
			game.KillEnemy();
			game.KillEnemy();
			// One second before the time limit the boss is still there and no boss button shows.
			game.Run("wait " + (Main.MasterDataManager.GetStageCommonParameter().boss_timelimit - 1));
			Assert.Equal(EnemyType.StageBoss, enemies.Type);
			Assert.DoesNotContain("BossButton", game.Screen());

			// Past the limit the boss leaves and a normal enemy takes its place.
			game.Run("wait 1.1");
			Assert.Equal(EnemyType.Normal, enemies.Type);
			// Further normal kills keep the stage at wave 3/3 and don't bring the boss back; only
			// the boss button does.
			game.KillEnemy();
			Assert.Equal(EnemyType.Normal, enemies.Type);
			Assert.Contains("STAGE 1  WAVE 3/3", game.Screen());
			Assert.Contains("BossButton", game.Screen());

			// The boss comes back with its full HP.
			game.Run("press StageMenuController.OnPushBossButton", "wait 0.1");
			Assert.Equal(EnemyType.StageBoss, enemies.Type);
			Assert.Equal(Scene.Area.GetLocalStageData().BossHP, Scene.GetEnemyHp());
			Assert.DoesNotContain("BossButton", game.Screen());
		}

		[Fact]
		public void ASecondStartContinuesTheStageAndTheGold()
		{
			TestGame game = TestGame.InBattle();
			// Five kills: all four of stage 1 and one of stage 2.
			for (int kill = 0; kill < 5; kill++)
			{
				game.KillEnemy();
			}
			game.Run("wait 1");
			BigInteger gold = Scene.GoldManager.GetGold();
			Assert.True(gold > 0);

			// The game quits and starts again; stage and gold must come back as they were.
			StandIn.Engine.Quit();
			game.Restart();
			Assert.True(game.WaitFor("[scene] loaded Stage"));
			game.Run("wait 2");
			Assert.Contains("STAGE 2  WAVE 1/3", game.Screen());
			Assert.Equal(gold, Scene.GoldManager.GetGold());
		}

		[Fact]
		public void AreasRunThroughTheirStagesWavesAndBosses()
		{
			TestGame game = TestGame.InBattle();
			StageArea area = Scene.Area;
			Assert.Equal(5, area.AreaData.StageData[4].Boss.Id);
			Assert.Equal(11, area.NextAreaData.StageData[2].Boss.Id);

			// the third lap of area 1 with two enemies still fills its pack of three
			Main.MasterDataManager.GetAreaMasterTable().Get()[0].area_emy3 = 0;
			// Area number 7 maps to area data 1, its third lap; a new StageArea is built so it
			// reads that position.
			Main.Registry.BattleStatus.Status.UpdateAreaParameter(7, 31, 0, 0);
			area = new StageArea();
			Assert.Equal(1, area.AreaData.AreaId);
			// Every stage still has three enemies.
			Assert.All(area.AreaData.StageData, stage => Assert.Equal(3, stage.Zako.Count));

			// Three waves reach the last wave.
			area.AddWave();
			area.AddWave();
			Assert.False(area.IsLastWave());
			area.AddWave();
			Assert.True(area.IsLastWave());
			// Four more stages reach the last of the five, and waves start again at 0.
			area.AddStage(4);
			Assert.True(area.IsLastStage());
			Assert.Equal(0, area.WaveNum);
			// One more stage crosses into area 8, which uses area 2's background, starting at
			// local stage 0.
			area.AddStage(1);
			Assert.Equal(8, area.AreaNum);
			Assert.Equal("bg_area02", area.AreaData.BgFileName);
			Assert.Equal(0, area.LocalStageNum);
		}

		[Fact]
		public void CollectedOrbsFillTheElementGaugeAndUnlockASupportThatAttacks()
		{
			TestGame game = TestGame.InBattle();
			AddMembers(game, 2, 3);
			StageScene scene = Scene;
			Assert.Equal("0/2", TestGame.Text("SupportInfo/unlockNumText"));
			var orbs = GameObject.Find("Scene").GetComponent<StageElementOrbManager>();
			SupportSlot next = scene.NextUnlockSupportSlot;
			AttributeType same = Main.MasterDataManager.GetCharacterMasterData(next.UnitID).char_attr;
			// Water if the slot's attribute is Fire, otherwise Fire, so the orb never matches.
			AttributeType other = same == AttributeType.Fire ? AttributeType.Water : AttributeType.Fire;

			// An orb of another attribute adds 1 element, and the gauge shows 1 /
			// ElementForUnlock.
			orbs.CreateElementOrb(UnityEngine.Vector2.zero, 1f, other);
			game.Run("wait 1.1");
			Assert.Equal(1f, Main.Registry.BattleStatus.Status.Element);
			Assert.Equal(1f / scene.ElementForUnlock, GameObject.Find("SupportInfo/progressGauge").GetComponent<Slider>().value, 3);

			// A matching orb adds element_samebonus_num, raised by skills.
			float perOrb = BattleCalculator.BoostGainElementBySkill(Main.MasterDataManager.GetBokosukaCommonParameter().element_samebonus_num, Main.Registry.BattleStatus.SkillData);
			// Stops before the orb that would reach the threshold, so the next orb can be checked
			// as the one that unlocks.
			while (Main.Registry.BattleStatus.Status.Element + perOrb < scene.ElementForUnlock)
			{
				float before = Main.Registry.BattleStatus.Status.Element;
				orbs.AddElementOrb(same, 1);
				Assert.Equal(before + perOrb, Main.Registry.BattleStatus.Status.Element, 3);
			}
			Assert.Equal(0, scene.UnlockSupportNum);
			orbs.AddElementOrb(same, 1);
			Assert.Equal(1, scene.UnlockSupportNum);
			Assert.False(next.IsLock);
			// Unlocking spends the element back to 0.
			Assert.Equal(0f, Main.Registry.BattleStatus.Status.Element);

			BigInteger hp = scene.GetEnemyHp();
			// Within 3 s the new support attacks on its own.
			game.Run("wait 3");
			Assert.True(scene.GetEnemyHp() < hp);
		}

		[Fact]
		public void TheRestBonusShowsItsSizeAndPaysOutWhenPressed()
		{
			TestGame game = TestGame.InBattle();
			AddMembers(game, 2, 3);
			Assert.DoesNotContain("RestBonusButton", game.Screen());
			var rest = Main.SaveManager.RestBonus;
			// the app goes to the background: the rest starts now; then three hours pass
			StandIn.Engine.Pause(true);
			Assert.Equal(SingletonMonoBehaviour<ServerTime>.Instance.GetNow(), rest.LastSleepTime, TimeSpan.FromMinutes(1));
			// Moved 3 hours back and saved before resuming, so the resume counts 3 hours of rest.
			rest.LastSleepTime = rest.LastSleepTime.AddHours(-3);
			rest.Save();
			// the app comes back to the front
			StandIn.Engine.Pause(false);
			game.Run("wait 1.5");

			Assert.Contains("RestBonusButton", game.Screen());
			// A 3-hour rest shows the small icon; the capped rest in the next test shows the big
			// one.
			Assert.Contains("smallIcon", game.Screen());
			BigInteger bonus = BigInteger.Parse(rest.TotalGetGold);
			Assert.True(bonus > 0);

			BigInteger gold = Scene.GoldManager.GetGold();
			game.Run("press Scene/StageScene.OnPushRestBonusButton", "wait 1.1");
			// supports unlocked while away may have won some gold meanwhile
			Assert.True(Scene.GoldManager.GetGold() - gold >= bonus);
			// Paying out resets the banked gold to "0".
			Assert.Equal("0", rest.TotalGetGold);
			Assert.DoesNotContain("RestBonusButton", game.Screen());
		}

		[Fact]
		public void TwoAbsencesPastTheRestCapKeepTheBankedBonus()
		{
			TestGame game = TestGame.InBattle();
			AddMembers(game, 2, 3);
			var rest = Main.SaveManager.RestBonus;
			Action away = () =>
			{
				// twelve hours in the background, past the cap of ten
				StandIn.Engine.Pause(true);
				// Twelve hours back goes past svgold_time_max, so TotalRestTime is capped at it.
				rest.LastSleepTime = rest.LastSleepTime.AddHours(-12);
				rest.Save();
				StandIn.Engine.Pause(false);
				game.Run("wait 1.5");
				Assert.Equal(Main.MasterDataManager.GetStageCommonParameter().svgold_time_max, rest.TotalRestTime);
				Assert.Contains("bigIcon", game.Screen());
			};
			away();
			BigInteger bonus = BigInteger.Parse(rest.TotalGetGold);
			Assert.True(bonus > 0);
			// A second capped absence adds nothing: the banked gold stays the same.
			away();
			Assert.Equal(bonus, BigInteger.Parse(rest.TotalGetGold));
		}

		[Fact]
		public void PassiveSkillLevelUpSpendsGoldAndUpdatesTheNode()
		{
			TestGame game = TestGame.InBattle();
			// Command prefix for the first passive skill node of the first slot.
			const string node = "PassiveSkill_0_0/StageMenuPassiveSkillLevelUpNodeController.";
			int skillId = Main.Registry.UnitData.GetUnitData(Main.Registry.Deck.Data.Alliance[0].LeaderID).PassiveSkillIDs[0];
			// cost(level) is the gold to go from level to level + 1; cost(0) is the unlock.
			Func<int, BigInteger> cost = level => BattleCalculator.CalcPassiveSkillNextLevelGold(skillId, level);
			StageGoldManager gold = Scene.GoldManager;

			// With no gold the unlock fails: level 0, grey button and the unlock label.
			gold.ResetGold();
			game.Run("wait 0.1", "press " + node + "OnLevelUpButtonDown", "press " + node + "OnPushLevelUpButton");
			Assert.Equal(0, Main.Registry.BattleStatus.Status.GetPassiveSkillLevel(0, 0));
			Assert.Equal(Color.gray, GameObject.Find("PassiveSkill_0_0/LevelUpButtonImage").GetComponent<Image>().color);
			Assert.Equal("アンロック", TestGame.Text("PassiveSkill_0_0/ButtonText"));

			// sum10 is the price of levels 1 to 11; giving cost(0) + sum10 leaves exactly sum10
			// after unlocking, for example 210 given with cost(0) = 10 leaves 200.
			BigInteger sum10 = 0;
			for (int level = 1; level <= 10; level++)
			{
				sum10 += cost(level);
			}
			gold.AddGold(cost(0) + sum10);
			game.Run("wait 0.1", "press " + node + "OnLevelUpButtonDown", "press " + node + "OnPushLevelUpButton", "wait 0.1");
			Assert.Equal(1, Main.Registry.BattleStatus.Status.GetPassiveSkillLevel(0, 0));
			Assert.Equal(sum10, gold.GetGold());
			Assert.Equal("1", TestGame.Text("PassiveSkill_0_0/LevelNumText"));
			Assert.Equal("レベルアップ", TestGame.Text("PassiveSkill_0_0/ButtonText"));
			PassiveSkillData skill = Main.SkillManager.GetPassiveSkillData(Main.SkillManager.GetPassiveSkillHandle(0, 0));
			Assert.Equal(1, skill.Level);
			// The next-status text shows the gain from level 1 to level 2, formatted with 0.##.
			Assert.Equal("+" + (skill.CalcEffectValue(2) - skill.CalcEffectValue(1)).ToString("0.##"), TestGame.Text("PassiveSkill_0_0/NextStatusText"));
			// The ten-level price shown is sum10 in shortened Japanese numerals.
			Assert.Equal(BigIntegerExtensions.ConvertToShrinkNumerationJPN(sum10.ToString()), TestGame.Text("PassiveSkill_0_0/NextGoldNum10Text"));
			Assert.Equal(Color.white, GameObject.Find("PassiveSkill_0_0/LevelUpButton10Image").GetComponent<Image>().color);

			// A long press shows the extra level-up buttons.
			game.Run("press " + node + "OnLongPressLevelUpButton", "wait 0.1");
			Assert.Contains("AddButtionContent", game.Screen());
			// Ten levels at once spend all of sum10 and reach level 11.
			game.Run("press " + node + "OnPushLevelUp10Button");
			Assert.Equal(11, Main.Registry.BattleStatus.Status.GetPassiveSkillLevel(0, 0));
			Assert.Equal(BigInteger.Zero, gold.GetGold());
			Assert.Equal("11", TestGame.Text("PassiveSkill_0_0/LevelNumText"));
		}
	}
}
