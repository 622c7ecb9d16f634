/*
 * Exercises the stage's skills and bonus events: the bonus round with its tap multiplier, damage,
 * kill count and coin payout; active skills with run time, cooldown and reset; rapid taps and gold
 * per tap; the fairy and its ad reward; and the new-skill icons. Tests subscribe to EventManager
 * events to collect taps and damages, read StageScene state, and advance time with wait commands
 * sized to the skill and round durations. UnlockSupports sets up the two supports the bonus round
 * needs. Probabilities in master data are set to 0 so results are fixed.
 */
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;
using Game.Application;
using Game.Application.Common;
using Game.Application.Event;
using Game.Application.Utility;
using Xunit;

namespace Game.Application.Tests
{
	public class StageSkillTests
	{
		/// <summary>
		/// Looked up on each use rather than kept.
		/// </summary>
		private static StageScene Scene
		{
			get { return GameObject.Find("Scene").GetComponent<StageScene>(); }
		}

		/// <summary>
		/// Two members in party 1 as supports, both unlocked by collected orbs.
		/// </summary>
		private static void UnlockSupports(TestGame game)
		{
			// Characters 2 and 3 go to slots 0 and 1 of party 1, at index charId - 2.
			foreach (int charId in new[] { 2, 3 })
			{
				var unit = new UnitData(string.Empty, Main.Registry.UnitData.GenerateUID(), charId, 0, 0, 0f, 1, string.Empty, 0, 0f, 0, 0f, 0f, false, 0, 0, 0);
				Main.Registry.UnitData.AddUnitData(unit);
				Main.Registry.Deck.ChangeMember(0, charId - 2, unit.UID);
			}
			// The deck event followed by switching the stage root off and on makes the stage set
			// itself up again with the new party.
			Main.EventManager.SendUpdateDeck(null, new DeckArgs(DeckArgs.EventKind.FixUpdate));
			GameObject root = Scene.transform.parent.gameObject;
			root.SetActive(false);
			root.SetActive(true);
			// Each orb matches the attribute of the next locked slot, so element builds toward
			// unlocking it; the loop runs until both supports are open.
			while (Scene.UnlockSupportNum < 2)
			{
				GameObject.Find("Scene").GetComponent<StageElementOrbManager>().AddElementOrb(Main.MasterDataManager.GetCharacterMasterData(Scene.NextUnlockSupportSlot.UnitID).char_attr, 1);
			}
			game.Run("wait 0.5");
		}

		[Fact]
		public void TheBonusRoundRunsOnceTapsRaiseItsMultiplierAndItsKillsPayCoins()
		{
			TestGame game = TestGame.InBattle();
			Assert.DoesNotContain("BokosukaButton", game.Screen());
			UnlockSupports(game);
			Assert.Contains("BokosukaButton", game.Screen());
			// A tap-bonus probability of 0 keeps random bonuses from changing the multiplier.
			Main.MasterDataManager.GetBokosukaCommonParameter().boko_tapbonus_prob = 0f;
			var taps = new global::System.Collections.Generic.List<float>();
			BigInteger damage = -1, expected = 0;
			// Tap events carry the multiplier in value2. BattleStandby carries the round's damage,
			// and expected is computed at that moment as tap damage × 10 × 110 / 100, matching ten
			// taps that end at 1.1: a tap damage of 50 gives 550.
			Main.EventManager.OnBokosukaEvent += (sender, e) =>
			{
				if (e.Event == OnBokosukaEventArgs.EventKind.Tap)
				{
					taps.Add(e.value2);
				}
				else if (e.Event == OnBokosukaEventArgs.EventKind.BattleStandby)
				{
					damage = e.fixDamage;
					expected = Main.Registry.BattleStatus.AnalyzeData.GetTapDamage(Scene.attackAttribute) * 10 * 110 / 100;
				}
			};
			BigInteger gold = Scene.GoldManager.GetGold();

			// Pressing starts the round; the button hides and the state becomes BokosukaAttack.
			game.Run("press BokosukaButton.onClick", "wait 1.5");
			Assert.DoesNotContain("BokosukaButton", game.Screen());
			Assert.Equal(StageScene.State.BokosukaAttack, Scene.state);
			Assert.Contains("BokosukaTapAlert", game.Screen());
			for (int i = 0; i < 10; i++)
			{
				game.Run("tap 375 700", "wait 0.05");
			}
			// Only the tenth tap raises the multiplier, from 1 to 1.1.
			Assert.Equal(new[] { 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1.1f }, taps);

			// Long enough for the tap phase to end and the explosion to begin.
			game.Run("wait 10.8");
			Assert.Equal(expected, damage);
			Assert.Equal(StageScene.State.BokosukaExplosion, Scene.state);
			Assert.Contains("2D_AirExplode_01", game.Screen());
			int kills = int.Parse(GameObject.Find("BokosukaDestroyCounter/destroyNumText").GetComponent<Text>().text);
			Assert.True(kills > 0);
			game.Run("wait 2");
			Assert.Equal(StageScene.State.Battle, Scene.state);
			// fewer than 20 gold: one coin per gold
			Assert.Equal(gold + kills * Scene.Area.AreaData.StageData[0].ZakoGold, Scene.GoldManager.GetGold());

			// Fifteen more seconds with no new round: the round runs once and the state stays
			// Battle.
			game.Run("wait 15");
			Assert.Equal(StageScene.State.Battle, Scene.state);
		}

		[Fact]
		public void AnEnemyBackInThePoolIsNotHitByTheBonusRoundsTap()
		{
			TestGame game = TestGame.InBattle();
			UnlockSupports(game);
			// Whichever enemy is found first is killed until its object is deactivated, that is,
			// returned to the pool.
			Enemy fallen = (Enemy)Object.FindObjectOfType(typeof(Enemy));
			while (fallen.gameObject.activeSelf)
			{
				game.KillEnemy();
			}
			// the first tap of the round stops the live enemy in its hit pose; the fallen one stays still
			game.Run("press BokosukaButton.onClick", "wait 1.5", "tap 375 700");
			Assert.Equal(0f, fallen.GetComponent<Spine.Unity.SkeletonAnimation>().state.TimeScale);
		}

		[Fact]
		public void AnUnlockedActiveSkillPlaysItsCutInHitsAndCoolsDown()
		{
			TestGame game = TestGame.InBattle();
			var damages = new global::System.Collections.Generic.List<BigInteger>();
			Main.EventManager.OnUpdateEnemyStatus += (sender, e) =>
			{
				if (e.Event == EnemyStatusArgs.EventKind.Damaged)
				{
					damages.Add(e.Damage);
				}
			};
			// Before its unlock the skill button shows no cut-in.
			game.Run("press StageMenuController.OnPushActiveSkillButton0", "wait 0.1");
			Assert.DoesNotContain("SkillCutIn", game.Screen());

			// unlocked for its gold: skill 1 at alliance level 1
			Scene.GoldManager.AddGold(BattleCalculator.CalcActiveSkillNextLevelGold(1, 0) - 1);
			// One gold short: the level-up does nothing and the level stays 0.
			game.Run("press StageMenuController.OnPushActiveSkillLevelUpButton 0");
			Assert.Equal(0, Main.Registry.BattleStatus.Status.GetActiveSkillLevel(0));
			// The last gold makes it affordable, and spending it leaves exactly 0.
			Scene.GoldManager.AddGold(1);
			game.Run("press StageMenuController.OnPushActiveSkillLevelUpButton 0");
			Assert.Equal(BigInteger.Zero, Scene.GoldManager.GetGold());
			// The new level is kept on the leader's unit data.
			Assert.Equal(1, Main.Registry.UnitData.GetUnitData(Main.Registry.Deck.Data.Alliance[0].LeaderID).ActiveSkillLevel);
			ActiveSkillData skill = Main.SkillManager.GetActiveSkillData(0);
			game.Run("press StageMenuController.OnPushActiveSkillButton0", "wait 0.1");
			Assert.Contains("charaImage image=CUTIN_CH0001", game.Screen());
			Assert.Matches("characterWords text=\"(いくよ！|これで決める！)\"", game.Screen());
			// Either of two voice lines may play, so a regex matches both.
			Assert.Matches("play CH0001_voice_skill_0[12]", game.Log);
			Assert.Equal(ActiveSkillData.SkillStatus.RUNNING, skill.Status);
			// No hit lands while the cut-in plays.
			Assert.Empty(damages);

			// after the cut-in and the skill animation the hit lands: ten taps at level 1
			game.Run("wait 2.5");
			// Exactly one damage event, worth ten no-attribute taps.
			Assert.Equal(new[] { Main.Registry.BattleStatus.AnalyzeData.GetTapDamage(AttributeType.None) * 10 }, damages);
			Assert.Contains("2D_SkillAttack_01", game.Screen());

			// After another 2.5 s the run has ended and the cooldown is under way.
			game.Run("wait 2.5");
			Assert.Equal(ActiveSkillData.SkillStatus.COOL_TIME_WAITING, skill.Status);
			Assert.DoesNotContain("SkillCutIn", game.Screen());
			// Split gives the count of voice_skill plus one; an equal count after pressing during
			// the cooldown means no voice played.
			int voices = game.Log.Split("voice_skill").Length;
			game.Run("press StageMenuController.OnPushActiveSkillButton0", "wait 1");
			Assert.Equal(voices, game.Log.Split("voice_skill").Length);
			Assert.Equal(ActiveSkillData.SkillStatus.COOL_TIME_WAITING, skill.Status);
		}

		[Fact]
		public void ActiveSkillsRunAndCoolDownByTheirBonusesAndTheBonusRoundStopsOnlyTheRun()
		{
			TestGame game = TestGame.InBattle();
			ActiveSkillController skills = Main.SkillManager.ActiveSkill;
			// the leader's skill 1: 5 s run, 60 s cooldown; +20 % run time, -25 % cooldown
			skills.LoadSkill(Main.Registry.Deck.Data.Alliance[0].LeaderID, 0, 1, 1, 0.2f, 0.25f);
			ActiveSkillData skill = skills.GetSkillData(0);
			skills.TriggerSkill(0);
			// At 5.9 s of the 6 s run it is still running.
			skills.Update(5.9f);
			Assert.Equal(ActiveSkillData.SkillStatus.RUNNING, skill.Status);

			// Stop freezes the run timer, so 10 more seconds don't end it.
			Main.EventManager.SendStopSkillTimer(null, new StopSkillTimerArgs(StopSkillTimerArgs.EventKind.Stop));
			skills.Update(10f);
			Assert.Equal(ActiveSkillData.SkillStatus.RUNNING, skill.Status);
			// After End, 0.2 s brings the run to 6.1 s and it ends.
			Main.EventManager.SendStopSkillTimer(null, new StopSkillTimerArgs(StopSkillTimerArgs.EventKind.End));
			skills.Update(0.2f);
			Assert.Equal(ActiveSkillData.SkillStatus.COOL_TIME_WAITING, skill.Status);

			// a cooldown goes on through the bonus round
			Main.EventManager.SendStopSkillTimer(null, new StopSkillTimerArgs(StopSkillTimerArgs.EventKind.Stop));
			// 44.8 s of the 45 s cooldown pass under Stop, which shows the cooldown still counts;
			// a trigger now is refused.
			skills.Update(44.8f);
			skills.TriggerSkill(0);
			Assert.Equal(ActiveSkillData.SkillStatus.COOL_TIME_WAITING, skill.Status);
			// 0.3 s more passes 45 s and the skill is idle again.
			skills.Update(0.3f);
			Assert.Equal(ActiveSkillData.SkillStatus.IDLING, skill.Status);
			Main.EventManager.SendStopSkillTimer(null, new StopSkillTimerArgs(StopSkillTimerArgs.EventKind.End));

			// a reset cooldown ends in 0.75 s
			skills.TriggerSkill(0);
			skills.Update(6f);
			skills.ResetCoolTime();
			skills.Update(0.7f);
			Assert.Equal(ActiveSkillData.SkillStatus.RESET_COOL_TIME, skill.Status);
			skills.Update(0.1f);
			Assert.Equal(ActiveSkillData.SkillStatus.IDLING, skill.Status);
		}

		[Fact]
		public void RapidTapsHitOnTheirOwnAndTheGoldenHandDropsACoinPerTapWhileTheyRun()
		{
			TestGame game = TestGame.InBattle();
			var damages = new global::System.Collections.Generic.List<BigInteger>();
			Main.EventManager.OnUpdateEnemyStatus += (sender, e) =>
			{
				if (e.Event == EnemyStatusArgs.EventKind.Damaged)
				{
					damages.Add(e.Damage);
				}
			};
			// skill 2 (SKILL_06: 5 hits a second for 10 s) and skill 4 (SKILL_09: 5 % of the enemy's gold, at least 1, for 15 s)
			foreach (int charId in new[] { 2, 4 })
			{
				var unit = new UnitData(string.Empty, Main.Registry.UnitData.GenerateUID(), charId, 0, 0, 0f, 1, string.Empty, 0, 0f, 0, 0f, 0f, false, 1, 0, 0);
				Main.Registry.UnitData.AddUnitData(unit);
				// charId / 2 puts character 2 in leader slot 1 and character 4 in slot 2, the
				// slots that buttons 1 and 2 below press.
				Main.Registry.Deck.ChangeLeader(charId / 2, unit.UID);
			}
			// Clears any cooldown so both new skills can be triggered at once.
			Main.SkillManager.ActiveSkill.ResetCoolTime();
			// No criticals, so each rapid hit equals the plain tap damage counted below.
			Main.MasterDataManager.GetTroopsCommonParameter().crt_prob_base = 0f;
			GameObject root = Scene.transform.parent.gameObject;
			root.SetActive(false);
			root.SetActive(true);
			game.Run("wait 1");

			// With the gold skill running, one tap drops a coin without killing the enemy.
			game.Run("press StageMenuController.OnPushActiveSkillButton2", "wait 1.5", "tap 375 700", "wait 0.1");
			Assert.True(Scene.GetEnemyHp() > 0);
			Assert.Contains("StageCoin", game.Screen());
			BigInteger gold = Scene.GoldManager.GetGold();
			game.Run("wait 1");
			// After the coin is picked up, gold has risen by exactly one.
			Assert.Equal(gold + 1, Scene.GoldManager.GetGold());

			// an area boss stands five hits a second
			GameObject.Find("Scene").GetComponent<StageEnemyController>().CreateEnemy(EnemyType.AreaBoss, Scene.Area);
			game.Run("press StageMenuController.OnPushActiveSkillButton1", "wait 1.5");
			damages.Clear();
			game.Run("wait 1");
			BigInteger tap = Main.Registry.BattleStatus.AnalyzeData.GetTapDamage(AttributeType.None);
			// 4 to 6 hits leaves room for frame timing around five a second.
			Assert.InRange(damages.FindAll(d => d == tap).Count, 4, 6);

			// Nine more seconds end the 10 s run; after that no damage arrives without taps.
			game.Run("wait 9");
			Assert.Equal(ActiveSkillData.SkillStatus.COOL_TIME_WAITING, Main.SkillManager.GetActiveSkillData(1).Status);
			damages.Clear();
			game.Run("wait 1");
			Assert.Empty(damages);
		}

		[Fact]
		public void TheBonusShowKillsInBattleOrderAndRevealsTenKillsAsOneGroupOfTwentyCoins()
		{
			TestGame game = TestGame.InBattle();
			var stages = Scene.Area.AreaData.StageData;
			Assert.Equal("STAGE 1  WAVE 0/3", GameObject.Find("stageInfoBox/stageText").GetComponent<Text>().text);
			// three enemies and the boss of stages 1 and 2, then two of stage 3
			BigInteger damage = Scene.GetEnemyHp() + stages[0].ZakoHP * 2 + stages[0].BossHP + stages[1].ZakoHP * 3 + stages[1].BossHP + stages[2].ZakoHP * 2;
			// Sent straight to the event manager, so the damage arrives as fixDamage with no taps.
			Main.EventManager.SendBokosukaEvent(null, new OnBokosukaEventArgs(OnBokosukaEventArgs.EventKind.BattleStandby, 0, 0, damage));
			game.Run("wait 0.1");
			Assert.Equal("10", GameObject.Find("BokosukaDestroyCounter/destroyNumText").GetComponent<Text>().text);
			// Split gives the number of StageCoin clones plus one, so this checks 20 coins for the
			// 10 kills.
			Assert.Equal(20, game.Screen().Split("StageCoin(Clone)").Length - 1);

			game.Run("wait 2");
			// One explosion sound for the whole group of kills.
			Assert.Equal(1, game.Log.Split("play SFX_Explode_13").Length - 1);
			Assert.Equal(StageScene.State.Battle, Scene.state);
			// Play resumes at stage 3 wave 2/3 against a fresh enemy with full HP.
			Assert.Equal("STAGE 3  WAVE 2/3", GameObject.Find("stageInfoBox/stageText").GetComponent<Text>().text);
			Assert.Equal(stages[2].ZakoHP, Scene.GetEnemyHp());

			// a round that kills the last enemy and the boss pays each kill's own gold, one coin per gold
			BigInteger gold = Scene.GoldManager.GetGold();
			// The damage exactly covers the last stage 3 enemy and its boss.
			Main.EventManager.SendBokosukaEvent(null, new OnBokosukaEventArgs(OnBokosukaEventArgs.EventKind.BattleStandby, 0, 0, stages[2].ZakoHP + stages[2].BossHP));
			game.Run("wait 2.1");
			Assert.Equal(gold + stages[2].ZakoGold + stages[2].BossGold, Scene.GoldManager.GetGold());
		}

		[Fact]
		public void TheFairyComesByAndTappedPaysItsGold()
		{
			TestGame game = TestGame.InBattle();
			// Up to 31 s is allowed for the fairy to appear.
			Assert.True(game.WaitFor("Fairy(Clone) sprite", 31f));
			BigInteger gold = Scene.GoldManager.GetGold();
			game.Run("press FairyManager.OnPushFairy", "wait 0.1");
			Assert.DoesNotContain("Fairy(Clone) sprite", game.Screen());
			// Cancel declines the ad, and the gold paid is the fairy gold times its number of
			// coins.
			game.Run("press InfoMenuCanvas/InfomationMenu.OnCancelButton", "wait 1.1");
			StageData stage = Scene.Area.GetLocalStageData();
			Assert.Equal(gold + stage.FairyGold * stage.FairyGoldNum, Scene.GoldManager.GetGold());
		}

		[Fact]
		public void WatchingTheAdRaisesTheFairyGoldAndHoldsARunningSkillWhoseEffectsEndWithIt()
		{
			TestGame game = TestGame.InBattle();
			// Setting the slot skill levels and running Setup(false) makes skill 0 usable without
			// spending gold.
			Main.Registry.BattleStatus.Status.SetSlotSkillLevels(0, 1, new int[] { 0, 0 });
			Main.SkillManager.Setup(false);
			ActiveSkillData skill = Main.SkillManager.GetActiveSkillData(0);
			// The fairy is created and the skill started; the wait leaves it 3.5 s into its run.
			game.Run("press FairyManager.CreateFairy", "press StageMenuController.OnPushActiveSkillButton0", "wait 3.5");
			BigInteger gold = Scene.GoldManager.GetGold();
			// Ok accepts the ad; while it plays, gold stays the same and the skill stays running.
			game.Run("press FairyManager.OnPushFairy", "press InfoMenuCanvas/InfomationMenu.OnOkButton", "wait 4.9");
			Assert.Contains("[ads] show rewardedVideo", game.Log);
			Assert.Equal(gold, Scene.GoldManager.GetGold());
			Assert.Equal(ActiveSkillData.SkillStatus.RUNNING, skill.Status);

			// The ad gold is paid 1.3 s later with the aura still showing; two more seconds end
			// the run and the aura with it.
			game.Run("wait 1.3");
			StageData stage = Scene.Area.GetLocalStageData();
			Assert.Equal(gold + stage.FairyAdsGold * stage.FairyAdsGoldNum, Scene.GoldManager.GetGold());
			Assert.Contains("Aura_06_Loop", game.Screen());
			game.Run("wait 2");
			Assert.Equal(ActiveSkillData.SkillStatus.COOL_TIME_WAITING, skill.Status);
			Assert.DoesNotContain("Aura_06_Loop", game.Screen());
		}

		[Fact]
		public void TheNewSkillIconsLightWhenTheLeadersSkillsBecomeAffordableAndClearWhenChecked()
		{
			TestGame game = TestGame.InBattle();
			Assert.DoesNotContain("SkillNew image", game.Screen());
			int charId = Main.Registry.UnitData.GetUnitData(Main.Registry.Deck.Data.Alliance[0].LeaderID).ID;
			BigInteger active = BattleCalculator.CalcActiveSkillNextLevelGold(Main.MasterDataManager.GetCharacterMasterData(charId).char_act_skill_id, 0);
			BigInteger passive = BattleCalculator.CalcPassiveSkillNextLevelGold(Main.MasterDataManager.GetCharacterMasterData(charId).char_psv_skill1, 0);
			// The passive skill is cheaper, so its icon has to light first.
			Assert.True(passive < active);

			// Brings gold to one short of the active cost whatever the current gold is.
			Scene.GoldManager.AddGold(active - 1 - Scene.GoldManager.GetGold());
			game.Run("wait 0.1");
			Assert.Contains("PassiveSkillNew image", game.Screen());
			Assert.DoesNotContain("ActiveSkillNew image", game.Screen());
			Scene.GoldManager.AddGold(1);
			game.Run("wait 0.1");
			Assert.Contains("ActiveSkillNew image", game.Screen());

			// Checking the active skill clears only its own icon.
			game.Run("press UnlockSkillNotice.CheckActiveSkill", "wait 0.1");
			Assert.DoesNotContain("ActiveSkillNew image", game.Screen());
			Assert.Contains("PassiveSkillNew image", game.Screen());
		}
	}
}
