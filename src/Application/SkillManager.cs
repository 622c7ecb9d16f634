using UnityEngine;
using Game.Application.Common;

namespace Game.Application
{
	/// <summary>
	/// スキル管理
	/// Holds the active and passive skills of the five party leaders: party slot n is active
	/// skill slot n and has a passive handle per skill number.
	/// </summary>
	public class SkillManager
	{
		private int[] leaderUIDs = new int[Constants.MAIN_CHARACTER_MAX];
		private int[,] passiveHandles = new int[Constants.MAIN_CHARACTER_MAX, Constants.PASSIVE_SKILL_SLOT_MAX];

		public SkillManager()
		{
			ActiveSkill = new ActiveSkillController();
			PassiveSkill = new PassiveSkillController();
			for (int i = 0; i < passiveHandles.Length; i++)
			{
				passiveHandles[i / Constants.PASSIVE_SKILL_SLOT_MAX, i % Constants.PASSIVE_SKILL_SLOT_MAX] = PassiveSkillController.INVALID_SKILL_HANDLE;
			}
		}

		public ActiveSkillController ActiveSkill { get; private set; }
		public PassiveSkillController PassiveSkill { get; private set; }

		public ActiveSkillData GetActiveSkillData(int slotNo)
		{
			return ActiveSkill.GetSkillData(slotNo);
		}

		public ActiveSkillData GetBonusSkillData(int slotNo)
		{
			return ActiveSkill.GetBonusSkillData(slotNo);
		}

		public PassiveSkillData GetPassiveSkillData(int handle)
		{
			return PassiveSkill.GetSkillData(handle);
		}

		public int GetPassiveSkillHandle(int slotNo, int skillNo)
		{
			return passiveHandles[slotNo, skillNo];
		}

		public void UpdatePassiveSkillLevel(int handle, int level)
		{
			PassiveSkill.GetSkillData(handle).SetLevel(level);
		}

		public void ManualUpdate()
		{
			ActiveSkill.Update(Time.deltaTime);
			PassiveSkill.Update(Time.deltaTime);
		}

		/// <summary>
		/// Registers the leaders' skills with the levels in the battle status. A slot whose
		/// leader is unchanged keeps its skills and handles and only takes the levels; a new
		/// leader's active skill resumes a saved cooldown when loading, else starts in cooldown.
		/// </summary>
		public void Setup(bool isLoad)
		{
			BattleStatusData status = Main.Registry.BattleStatus.Status;
			float timeBonus = Main.Registry.BattleStatus.SkillData.GetEffectValue(SkillType.SKILL_19) / 100f;
			float coolTimeBonus = Main.Registry.BattleStatus.SkillData.GetEffectValue(SkillType.SKILL_20) / 100f;
			ActiveSkill.CreateSkillCache();
			for (int slot = 0; slot < Constants.MAIN_CHARACTER_MAX; slot++)
			{
				UnitData leader = Main.Registry.UnitData.GetUnitData(Main.Registry.Deck.Data.Alliance[slot].LeaderID);
				int uid = leader != null ? leader.UID : Constants.EMPTY_UNIT_UID;
				bool isSame = uid == leaderUIDs[slot] && uid != Constants.EMPTY_UNIT_UID;
				leaderUIDs[slot] = uid;
				for (int skillNo = 0; skillNo < Constants.PASSIVE_SKILL_SLOT_MAX; skillNo++)
				{
					int level = status.GetPassiveSkillLevel(slot, skillNo);
					if (isSame)
					{
						UpdatePassiveSkillLevel(passiveHandles[slot, skillNo], level);
						continue;
					}
					PassiveSkill.EraseSkill(passiveHandles[slot, skillNo]);
					passiveHandles[slot, skillNo] = leader != null ? PassiveSkill.RegisterSkill(leader.PassiveSkillIDs[skillNo], level) : PassiveSkillController.INVALID_SKILL_HANDLE;
				}
				int activeLevel = status.GetActiveSkillLevel(slot);
				if (isSame)
				{
					ActiveSkill.UpdateActiveSkillParameters(slot, leader.ActiveSkillIDs[0], activeLevel, timeBonus, coolTimeBonus);
				}
				else if (leader == null)
				{
					ActiveSkill.EraseSkill(slot);
				}
				else if (isLoad)
				{
					ActiveSkill.LoadSkill(uid, slot, leader.ActiveSkillIDs[0], activeLevel, timeBonus, coolTimeBonus);
				}
				else
				{
					ActiveSkill.RegisterSkill(uid, slot, leader.ActiveSkillIDs[0], activeLevel, timeBonus, coolTimeBonus);
				}
			}
		}
	}
}
