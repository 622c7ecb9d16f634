/*
 * Keeps the player's battle progress, the per-slot skill levels and recovery dates, and the
 * support slot locks, reads them from an NCMB row and builds the arrays saved back to it.
 * BattleSkillData adds up the effect percentages of passive, active and artifact skills.
 * BattleAnalyzeData works out tap damage from the alliance level, the leaders' attack, attribute
 * advantage and those sums. RegistryBattleStatus creates the three together. The static save
 * builders and the damage code read everything through Main.Registry, so that registry must be in
 * place before they are called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Numerics;
using Game.Application.Common;
using Game.Application.Event;
using Game.Application.Utility;
using NCMB;

namespace Game.Application
{
	/// <summary>
	/// サポート枠（パーティのメンバー、番号はパーティ×6＋メンバー位置）
	/// </summary>
	public class SupportSlot
	{
		/// <summary>
		/// New slots start locked and empty until SetupSupportSlot fills them.
		/// </summary>
		public SupportSlot(int slotNo)
		{
			SlotNo = slotNo;
			IsLock = true;
		}

		public int SlotNo { get; private set; }
		public int UnitID { get; set; }
		public bool IsLock { get; set; }
	}

	/// <summary>
	/// 戦闘の進行とスキルレベル
	/// Skill levels and recovery dates are kept per party slot (0 to 4), for that slot's leader.
	/// </summary>
	public class BattleStatusData
	{
		/// <summary>
		/// All three arrays are indexed by party slot; a slot number outside 0 to
		/// MAIN_CHARACTER_MAX - 1 throws IndexOutOfRangeException.
		/// </summary>
		private int[] activeSkillLevel = new int[Constants.MAIN_CHARACTER_MAX];
		private DateTime[] activeSkillRecoveryDate = new DateTime[Constants.MAIN_CHARACTER_MAX];
		private int[,] passiveSkillLevel = new int[Constants.MAIN_CHARACTER_MAX, Constants.PASSIVE_SKILL_SLOT_MAX];

		public BattleStatusData()
		{
			SupportSlot = new List<SupportSlot>();
			for (int i = 0; i < Constants.SUB_CHARACTER_MAX; i++)
			{
				SupportSlot.Add(new SupportSlot(i));
			}
			// Prestige locks every support slot, so the list must be filled before it runs.
			Prestige();
			// Unlock events from the event manager clear a slot's lock (see
			// HandleUpdateSupportStatus).
			Main.EventManager.OnUpdateSupportStatus += HandleUpdateSupportStatus;
		}

		public int Area { get; private set; }
		public int Stage { get; private set; }
		public int LocalStage { get; private set; }
		public int Wave { get; private set; }
		public int Alliancelevel { get; private set; }
		public float Element { get; set; }
		public List<SupportSlot> SupportSlot { get; private set; }

		public void UpdateAreaParameter(int area, int stage, int localStage, int wave)
		{
			Area = area;
			Stage = stage;
			LocalStage = localStage;
			Wave = wave;
		}

		public void AddAlliancelevel(int value)
		{
			Alliancelevel += value;
		}

		public int GetActiveSkillLevel(int slotNo)
		{
			return activeSkillLevel[slotNo];
		}

		public DateTime GetActiveSkillRecoveryDate(int slotNo)
		{
			return activeSkillRecoveryDate[slotNo];
		}

		public void SetActiveSkillRecoveryDate(int slotNo, DateTime date)
		{
			activeSkillRecoveryDate[slotNo] = date;
		}

		public int GetPassiveSkillLevel(int slotNo, int skillNo)
		{
			return passiveSkillLevel[slotNo, skillNo];
		}

		public void AddPassiveSkillLevel(int slotNo, int skillNo, int value)
		{
			passiveSkillLevel[slotNo, skillNo] += value;
		}

		public void AddActiveSkillLevel(int slotNo, int value)
		{
			activeSkillLevel[slotNo] += value;
		}

		/// <summary>
		/// A slot's levels become those of its new leader.
		/// </summary>
		public void SetSlotSkillLevels(int slotNo, int activeLevel, int[] passiveLevels)
		{
			activeSkillLevel[slotNo] = activeLevel;
			// Copies as many levels as passiveLevels holds: more than PASSIVE_SKILL_SLOT_MAX
			// throws, fewer leave the rest unchanged.
			for (int i = 0; i < passiveLevels.Length; i++)
			{
				passiveSkillLevel[slotNo, i] = passiveLevels[i];
			}
		}

		public int GetSupportNum()
		{
			// Counts slots that hold a unit, locked or not; GetUnlockSupportNum counts only
			// unlocked ones.
			return SupportSlot.FindAll(x => x.UnitID != Constants.EMPTY_UNIT_ID).Count;
		}

		public int GetUnlockSupportNum()
		{
			return SupportSlot.FindAll(x => x.UnitID != Constants.EMPTY_UNIT_ID && !x.IsLock).Count;
		}

		/// <summary>
		/// Puts the members' characters into the support slots; with isRelock every slot is locked
		/// again.
		/// </summary>
		public void SetupSupportSlot(DeckData deck, bool isRelock)
		{
			foreach (PartyData party in deck.Alliance)
			{
				for (int i = 0; i < party.MemberID.Count; i++)
				{
					// Flat index is party slot × PARTY_MEMBER_MAX + member index; with six members
					// per party, as the SupportSlot summary says, party 2 member 3 is slot 15.
					SupportSlot slot = SupportSlot[party.SlotNo * Constants.PARTY_MEMBER_MAX + i];
					UnitData unit = Main.Registry.UnitData.GetUnitData(party.MemberID[i]);
					// A member ID with no unit data leaves the slot empty.
					slot.UnitID = unit != null ? unit.ID : Constants.EMPTY_UNIT_ID;
					// The OR can only lock: with isRelock false each slot keeps its current lock.
					// Slots not reached by any member keep their old unit.
					slot.IsLock |= isRelock;
				}
			}
		}

		/// <summary>
		/// 転生：エリア1、同盟レベル1、スキルレベル0、サポートは全てロック
		/// </summary>
		public void Prestige()
		{
			UpdateAreaParameter(1, 1, 0, 0);
			Alliancelevel = 1;
			Element = 0;
			Array.Clear(activeSkillLevel, 0, activeSkillLevel.Length);
			// Recovery dates go back to default(DateTime), DateTime.MinValue.
			Array.Clear(activeSkillRecoveryDate, 0, activeSkillRecoveryDate.Length);
			Array.Clear(passiveSkillLevel, 0, passiveSkillLevel.Length);
			// Unit IDs in the slots are kept; only the locks are reset.
			SupportSlot.ForEach(x => x.IsLock = true);
		}

		/// <summary>
		/// Reads the values that the Create*SaveWorkForNetwork builders and
		/// SyncSaveData.UpdateSaveObject wrote into the server row.
		/// </summary>
		public void Load(NCMBObject row)
		{
			IList active = (IList)row["activeSkillLevel"];
			IList dates = (IList)row["activeSkillRecoveryDate"];
			IList passive = (IList)row["passiveSkillLevel"];
			IList support = (IList)row["supportSlot"];
			// The loop follows the active list's length, so the dates list must be at least as
			// long.
			for (int i = 0; i < active.Count; i++)
			{
				activeSkillLevel[i] = Convert.ToInt32(active[i]);
				// The dates were written with the "o" format; RoundtripKind keeps their
				// DateTimeKind.
				activeSkillRecoveryDate[i] = DateTime.Parse(Convert.ToString(dates[i]), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
			}
			for (int i = 0; i < passive.Count; i++)
			{
				// The flat list is split back row by row: with two passive skills per slot, index
				// 5 goes to slot 2, skill 1.
				passiveSkillLevel[i / Constants.PASSIVE_SKILL_SLOT_MAX, i % Constants.PASSIVE_SKILL_SLOT_MAX] = Convert.ToInt32(passive[i]);
			}
			for (int i = 0; i < support.Count; i++)
			{
				// Only lock states are stored; unit IDs come from SetupSupportSlot.
				SupportSlot[i].IsLock = Convert.ToBoolean(support[i]);
			}
			IList area = (IList)row["area"];
			// The area list holds area, stage, local stage and wave in that order.
			UpdateAreaParameter(Convert.ToInt32(area[0]), Convert.ToInt32(area[1]), Convert.ToInt32(area[2]), Convert.ToInt32(area[3]));
			// The alliance level is stored as a list; only its first element is read.
			Alliancelevel = Convert.ToInt32(((IList)row["allianceLevel"])[0]);
			Element = Convert.ToSingle(row["element"]);
		}

		// サーバー保存用（PlayerSaveの各項目）
		public static object CreateActiveSkillLevelSaveWorkForNetwork()
		{
			// Reads the registry's instance, not this, so the registry must hold the status being
			// saved.
			return new ArrayList(Main.Registry.BattleStatus.Status.activeSkillLevel);
		}

		public static object CreateActiveSkillRecoveryDateSaveWorkForNetwork()
		{
			return new ArrayList(Array.ConvertAll(Main.Registry.BattleStatus.Status.activeSkillRecoveryDate, x => x.ToString("o")));
		}

		/// <summary>
		/// Slot by slot, two levels each.
		/// </summary>
		public static object CreatePassiveSkillLevelSaveWorkForNetwork()
		{
			// Cast<int> walks the two-dimensional array slot by slot, the order that Load splits
			// it back in.
			return new ArrayList(Main.Registry.BattleStatus.Status.passiveSkillLevel.Cast<int>().ToArray());
		}

		/// <summary>
		/// The lock state of each support slot.
		/// </summary>
		public static object CreateSupportSlotSaveWorkForNetwork()
		{
			return new ArrayList(Main.Registry.BattleStatus.Status.SupportSlot.ConvertAll(x => x.IsLock));
		}

		private void HandleUpdateSupportStatus(object sender, SupportStatusArgs e)
		{
			// Only unlock events change state; other kinds are ignored.
			if (e.Event == SupportStatusArgs.EventKind.Unlock)
			{
				SupportSlot[e.SlotNo].IsLock = false;
			}
		}
	}

	/// <summary>
	/// 発動中のスキル効果の合計
	/// Passive skills, running active skills and the alliance's amulets, by effect type.
	/// </summary>
	public class BattleSkillData
	{
		public float GetEffectValue(SkillType type)
		{
			// Passive and active sums come first; each alliance unit's artifact then adds its
			// effect for each of its two skills whose base is this type.
			float value = Main.SkillManager.PassiveSkill.GetSkillEffectValue(type) + Main.SkillManager.ActiveSkill.GetSkillEffectValue(type);
			foreach (UnitData unit in Main.Registry.Deck.Data.GetAllianceUnits())
			{
				ArtifactSkillMaster artifact = Main.MasterDataManager.GetArtifactSkillMaster(unit.ArtifactID);
				// A unit with no artifact master adds nothing; one whose two skills share the type
				// adds both.
				if (artifact != null && artifact.atf_skill1_base == type)
				{
					value += StatusCalculator.CalcUnitArtifactEffectValue(unit, 1);
				}
				if (artifact != null && artifact.atf_skill2_base == type)
				{
					value += StatusCalculator.CalcUnitArtifactEffectValue(unit, 2);
				}
			}
			return value;
		}
	}

	/// <summary>
	/// ダメージ計算（敵の属性ごと）
	/// Worked out on each call from the alliance level, the leaders' attack and the skill effects.
	/// </summary>
	public class BattleAnalyzeData
	{
		/// <summary>
		/// Percentages: 200 doubles a tap, 50 halves it, 150 is the advantage bonus on a leader's
		/// attack.
		/// </summary>
		private const float CRITICAL_RATE = 200f;
		private const float SUPPORT_RATE = 50f;
		private const float ADVANTAGE_RATE = 150f;

		public BigInteger GetTapDamage(AttributeType attribute)
		{
			BattleStatusData status = Main.Registry.BattleStatus.Status;
			// Base damage comes from the static table at alliance level - 1, so level 1 reads the
			// first entry.
			BigInteger damage = BattleCalculator.GetStaticValue(PathGenerator.GetTapDamageStaticData(), status.Alliancelevel - 1);
			foreach (PartyData party in Main.Registry.Deck.Data.Alliance)
			{
				UnitData leader = Main.Registry.UnitData.GetUnitData(party.LeaderID);
				if (leader != null)
				{
					// Each leader adds its attack, at 150% against the attribute it beats; a party
					// with no leader data adds nothing.
					damage += Rate(UnitDataHelper.GetAtk(leader), IsAdvantage(leader.Attribute, attribute) ? ADVANTAGE_RATE : 100f);
				}
			}
			// The sum is then raised by SKILL_02: an effect of 30 gives 130%.
			return Rate(damage, 100f + Effect(SkillType.SKILL_02));
		}

		public BigInteger GetCriticalTapDamage(AttributeType attribute)
		{
			// Critical is the full tap at 200% plus SKILL_08: an effect of 20 gives 220%.
			return Rate(GetTapDamage(attribute), CRITICAL_RATE + Effect(SkillType.SKILL_08));
		}

		public BigInteger GetTapDamageToBoss(AttributeType attribute)
		{
			return Rate(GetTapDamage(attribute), 100f + Effect(SkillType.SKILL_04));
		}

		public BigInteger GetCriticalTapDamageToBoss(AttributeType attribute)
		{
			// The boss bonus is applied on top of the critical tap.
			return Rate(GetCriticalTapDamage(attribute), 100f + Effect(SkillType.SKILL_04));
		}

		/// <summary>
		/// One support character's hit: half a tap, raised by support skills.
		/// </summary>
		public BigInteger GetSupportDamage(AttributeType attribute)
		{
			return Rate(GetTapDamage(attribute), SUPPORT_RATE + Effect(SkillType.SKILL_03));
		}

		private static float Effect(SkillType type)
		{
			return Main.Registry.BattleStatus.SkillData.GetEffectValue(type);
		}

		/// <summary>
		/// value × percent / 100, at least 1.
		/// </summary>
		private static BigInteger Rate(BigInteger value, float percent)
		{
			// The percent is scaled by 100 to keep two decimals: value 1000 at 150.5 gives 15050
			// and 1000 × 15050 / 10000 = 1505. Integer division truncates, and the result is at
			// least 1 even for zero or negative percents.
			return BigInteger.Max(1, value * (long)(percent * 100f) / 10000);
		}

		/// <summary>
		/// Fire beats Earth, Earth beats Water, Water beats Fire.
		/// </summary>
		private static bool IsAdvantage(AttributeType attacker, AttributeType target)
		{
			// Any other pair, including the same attribute on both sides, has no advantage.
			return (attacker == AttributeType.Fire && target == AttributeType.Earth)
				|| (attacker == AttributeType.Earth && target == AttributeType.Water)
				|| (attacker == AttributeType.Water && target == AttributeType.Fire);
		}
	}

	/// <summary>
	/// 戦闘ステータス
	/// </summary>
	public class RegistryBattleStatus
	{
		public RegistryBattleStatus()
		{
			// Status is made first; its constructor resets the data and subscribes to support
			// events.
			Status = new BattleStatusData();
			SkillData = new BattleSkillData();
			AnalyzeData = new BattleAnalyzeData();
		}

		public BattleStatusData Status { get; private set; }
		public BattleSkillData SkillData { get; private set; }
		public BattleAnalyzeData AnalyzeData { get; private set; }

		/// <summary>
		/// Gives the registered skills the levels that Status.Prestige has reset.
		/// </summary>
		public void Prestige()
		{
			Main.SkillManager.Setup(false);
		}
	}
}
