/*
 * Tests the player-data classes directly, without the loading sequence. Fresh gives a bare game
 * with empty registries plus a ServerTime object, and tests add units with AddUnit, then call the
 * registry, deck, skill, calculator and save APIs. The persistence tests reset the engine over the
 * same data directory and compare what is read back. The server round trip saves a PlayerSave row,
 * resets engine and server, fetches the row by its objectId and loads it. Engine.Run advances game
 * time so that simulated requests complete.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using NCMB;
using StandIn;
using Game.Application;
using Game.Application.Common;
using Game.Application.Utility;
using Xunit;

namespace Game.Application.Tests
{
	using Main = Game.Application.Main;

	/// <summary>
	/// The player's data: master data, units and deck, skill levels, growth, saves and flags.
	/// </summary>
	public class PlayerDataTests
	{
		private static string Fresh()
		{
			// The directory is returned so tests can restart the engine over the same saves.
			string dir = TestGame.Bare();
			new UnityEngine.GameObject("ServerTime").AddComponent<Game.System.ServerTime>();
			return dir;
		}

		private static UnitData AddUnit(int charId, int passive1Level = 0)
		{
			// Only the character id, a fresh UID and the passive-1 level vary; adding to the
			// registry is what CheckUnitLimit and the deck see.
			var unit = new UnitData("obj" + charId, Main.Registry.UnitData.GenerateUID(), charId, 0, 0, 0f, 0, "atf" + charId, 1, 0f, 0, 1f, 1f, false, 0, passive1Level, 0);
			Main.Registry.UnitData.AddUnitData(unit);
			return unit;
		}

		/// <summary>
		/// The limit is 200 units.
		/// </summary>
		[Fact]
		public void UnitLimitCountsTheUnitsToAdd()
		{
			Fresh();
			// With 199 units, adding one reaches 200 and is allowed (false), while adding two
			// makes 201 (true), so true means the additions would pass the limit.
			for (int i = 0; i < 199; i++)
			{
				AddUnit(1);
			}
			Assert.False(Main.Registry.UnitData.CheckUnitLimit(1));
			Assert.True(Main.Registry.UnitData.CheckUnitLimit(2));
		}

		[Fact]
		public void DeckChangesSetMembershipSlotLevelsAndSupports()
		{
			Fresh();
			UnitData leader = AddUnit(4, 3);
			UnitData member = AddUnit(2);
			Main.Registry.LateInitialize();
			Main.Registry.Deck.ChangeLeader(0, leader.UID);
			// Group 1, slot 2 counting from zero comes back as group 2 and deck 3 counting from
			// one; the support slot index is 1 × 6 + 2 = 8.
			Main.Registry.Deck.ChangeMember(1, 2, member.UID);

			DeckData deck = Main.Registry.Deck.Data;
			int groupNo, deckNo;
			Assert.True(deck.IsAllianceMenber(member.UID, out groupNo, out deckNo));
			Assert.Equal(2, groupNo);
			Assert.Equal(3, deckNo);
			// The leader also counts as a member, but MemberNum counts only the one non-leader.
			Assert.True(deck.IsAllianceLeader(leader.UID) && deck.IsAllianceMenber(leader.UID));
			Assert.False(deck.IsAllianceLeader(member.UID));
			Assert.Equal(1, deck.MemberNum);
			Assert.Equal(member.ID, Main.Registry.BattleStatus.Status.SupportSlot[1 * 6 + 2].UnitID);
			// the new leader brings its passive level to slot 0 and its skill is registered
			Assert.Equal(3, Main.Registry.BattleStatus.Status.GetPassiveSkillLevel(0, 0));
			Assert.Equal(3, Main.SkillManager.GetPassiveSkillData(Main.SkillManager.GetPassiveSkillHandle(0, 0)).Level);

			// UID 0 empties the leader slot: the old leader leaves the alliance and its passive
			// skill data is gone.
			Main.Registry.Deck.ChangeLeader(0, 0);
			Assert.False(deck.IsAllianceMenber(leader.UID));
			Assert.Null(Main.SkillManager.GetPassiveSkillData(Main.SkillManager.GetPassiveSkillHandle(0, 0)));
		}

		[Fact]
		public void PassiveSkillLevelRaisesDamageAndSetsTheNextGold()
		{
			Fresh();
			UnitData leader = AddUnit(1);
			Main.Registry.Deck.ChangeLeader(0, leader.UID);
			int handle = Main.SkillManager.GetPassiveSkillHandle(0, 0);
			// The tap damage before the level change is the base of the expected value.
			BigInteger before = Main.Registry.BattleStatus.AnalyzeData.GetTapDamage(AttributeType.None);

			// Both the status and the skill manager's handle get the new level before the damage
			// is read again.
			Main.Registry.BattleStatus.Status.AddPassiveSkillLevel(0, 0, 2);
			Main.SkillManager.UpdatePassiveSkillLevel(handle, Main.Registry.BattleStatus.Status.GetPassiveSkillLevel(0, 0));

			// skill 1: tap damage +5% a level
			Assert.Equal(before * 110 / 100, Main.Registry.BattleStatus.AnalyzeData.GetTapDamage(AttributeType.None));
			// ResultPassiveSkillGoldData_N_L1: 10 at level 0, 11 at level 1
			Assert.Equal(new BigInteger(10), BattleCalculator.CalcPassiveSkillNextLevelGold(1, 0));
			Assert.Equal(new BigInteger(11), BattleCalculator.CalcPassiveSkillNextLevelGold(1, 1));
		}

		[Fact]
		public void PowerupExpRaisesTheDamageBoostUpToTheLimit()
		{
			Fresh();
			UnitData target = AddUnit(4);					// R
			var materials = new List<UnitData> { AddUnit(1), AddUnit(12) };	// N, R power-up material

			// 100 × 1 + 100 × 2 × 3; a boost level per 100 exp, +10% each
			Assert.Equal(700f, StatusCalculator.CalcUnitPowerupExp(target, materials));
			// 700 exp gives 7 boost levels.
			Assert.Equal(7, StatusCalculator.CalcUnitDamageBoostAddExp(target, 700f, false));
			// 7 levels × 10% = 70.
			Assert.Equal(70, StatusCalculator.CalcUnitDamageBoost(target, materials));
			// Even a huge exp value stops at 20 levels when the last argument is true.
			Assert.Equal(20, StatusCalculator.CalcUnitDamageBoostAddExp(target, 1e6f, true));

			target.UpdateUnitPowerup(7, 700);
			// The attack read with 7 boost levels applied.
			Assert.Equal(new BigInteger(34), UnitDataHelper.GetAtk(target));
		}

		[Fact]
		public void SaveRecordsSurviveARestart()
		{
			// Each record is saved on its own, and all of them are read back by a new SaveManager
			// after the reset.
			string dir = Fresh();
			SaveManager save = Main.SaveManager;
			save.Account.UUID = "A0123";
			save.Account.IsCompleted = true;
			save.Account.Save();
			save.AccountLink.CreateCount = 2;
			save.AccountLink.LastCreateDate = new DateTime(2024, 5, 6, 7, 8, 9);
			save.AccountLink.Save();
			save.PlayInfo.IsPrestige = true;
			save.PlayInfo.Save();
			save.RestBonus.TotalRestTime = 12.5;
			// Kept as a string, which holds values beyond the range of long, as this thirty-digit
			// number shows.
			save.RestBonus.TotalGetGold = "123456789012345678901234567890";
			save.RestBonus.Save();

			Engine.Reset();
			Engine.DataDir = dir;
			// After the reset Main holds a new SaveManager, so the asserts read what was saved,
			// not the old objects.
			Assert.NotSame(save, Main.SaveManager);
			save = Main.SaveManager;
			Assert.Equal("A0123", save.Account.UUID);
			Assert.True(save.Account.IsCompleted);
			// Never set, so it reads false after the reload.
			Assert.False(save.Account.IsRegisteredUUID);
			Assert.Equal(2, save.AccountLink.CreateCount);
			Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), save.AccountLink.LastCreateDate);
			Assert.True(save.PlayInfo.IsPrestige);
			Assert.Equal(12.5, save.RestBonus.TotalRestTime);
			Assert.Equal("123456789012345678901234567890", save.RestBonus.TotalGetGold);
		}

		[Fact]
		public void PlayerSaveRoundTripsThroughTheServer()
		{
			string dir = Fresh();
			PlayerSaveDatastore created = null;
			// Creates a player on the simulated server; one second lets the callback deliver the
			// new PlayerSave datastore.
			new NetworkCommand().CreatePlayer(Main.NetworkManager.Param, new PlayerDatastore(null, "name", 0, 0, DateTime.MinValue, null), (id, data, msg) => created = data);
			Engine.Run(1f);
			Main.NetworkManager.Param.PlayerSaveObject = created.ncmbObject;
			Main.SaveManager.SyncData.Load(created);
			Assert.False(Main.SaveManager.SyncData.Prologue);

			// Changes to flags, skill levels, a recovery date, the area and a support-slot lock
			// are all saved in one SaveAsyncPlayerSave.
			Main.SaveManager.SyncData.Prologue = true;
			Main.FlagManager.UpdateFlag("point_penaltycount_01", 2);
			BattleStatusData status = Main.Registry.BattleStatus.Status;
			status.AddPassiveSkillLevel(3, 1, 4);
			status.SetActiveSkillRecoveryDate(1, new DateTime(2030, 1, 2, 3, 4, 5));
			// The second argument is the stage, read back as Stage 7.
			status.UpdateAreaParameter(2, 7, 1, 2);
			status.SupportSlot[5].IsLock = false;
			Main.NetworkManager.SaveAsyncPlayerSave(msg => { });
			Engine.Run(0.3f);

			Engine.Reset();
			Engine.DataDir = dir;
			NCMBServer.Reset();
			var row = new NCMBObject("PlayerSave") { ObjectId = created.ncmbObject.ObjectId };
			row.FetchAsync(e => { });
			Engine.Run(0.3f);
			// The fetched row is loaded in place of the local state. Slot 5 unlocked and slot 4
			// still locked shows that each slot's lock is stored on its own.
			Main.SaveManager.SyncData.Load(new PlayerSaveDatastore(row));
			status = Main.Registry.BattleStatus.Status;
			Assert.True(Main.SaveManager.SyncData.Prologue);
			Assert.Equal(2, Main.FlagManager.GetFlag("point_penaltycount_01").GetIntValue());
			Assert.Equal(4, status.GetPassiveSkillLevel(3, 1));
			Assert.Equal(new DateTime(2030, 1, 2, 3, 4, 5), status.GetActiveSkillRecoveryDate(1));
			Assert.Equal(7, status.Stage);
			Assert.False(status.SupportSlot[5].IsLock);
			Assert.True(status.SupportSlot[4].IsLock);
		}
	}
}
