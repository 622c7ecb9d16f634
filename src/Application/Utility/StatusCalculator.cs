using System;
using System.Collections.Generic;
using Game.Application.Common;

namespace Game.Application.Utility
{
	/// <summary>
	/// ユニット成長の計算
	/// As the server's powerup.js counts: a boost level per 100 exp, 100 exp per rarity step from a
	/// consumed unit (three times that from a power-up material character) plus the unit's own exp;
	/// at most 10 levels per rarity step and evolution; each level adds 10% attack.
	/// </summary>
	public static class StatusCalculator
	{
		private const float EXP_PER_LEVEL = 100f;
		private const float MATERIAL_EXP = 100f;
		private const float CHARACTER_MATERIAL_RATE = 3f;
		private const int BOOST_LIMIT_STEP = 10;
		private const int BOOST_RATE = 10;

		/// <summary>
		/// The same for every rarity and level.
		/// </summary>
		public static float CalcUnitPowerupNextExp(RarityType rarity, int level)
		{
			return EXP_PER_LEVEL;
		}

		/// <summary>
		/// Exp needed from level 0 to reach the level.
		/// </summary>
		public static float CalcUnitPowerupTotalExp(RarityType rarity, int level)
		{
			return EXP_PER_LEVEL * level;
		}

		public static int CalcUnitDamageBoostLimit(UnitData unit)
		{
			return BOOST_LIMIT_STEP * ((int)unit.Rarity + unit.EvolutionNum);
		}

		public static float CalcUnitPowerupExp(UnitData unit, List<UnitData> materials)
		{
			float exp = 0f;
			if (materials == null)
			{
				return exp;
			}
			foreach (UnitData material in materials)
			{
				float rate = material.CharacterType == CharacterType.CharacterMaterial ? CHARACTER_MATERIAL_RATE : 1f;
				exp += MATERIAL_EXP * (int)material.Rarity * rate + material.UnitExp;
			}
			return exp;
		}

		/// <summary>
		/// The boost level the unit reaches with the exp added, at most the limit when isLimit.
		/// </summary>
		public static int CalcUnitDamageBoostAddExp(UnitData unit, float exp, bool isLimit)
		{
			int level = (int)((unit.UnitExp + exp) / EXP_PER_LEVEL);
			return isLimit ? Math.Min(level, CalcUnitDamageBoostLimit(unit)) : level;
		}

		/// <summary>
		/// Damage boost in percent, with the materials' exp when given.
		/// </summary>
		public static int CalcUnitDamageBoost(UnitData unit, List<UnitData> materials = null, bool isLimit = false)
		{
			return BOOST_RATE * CalcUnitDamageBoostAddExp(unit, CalcUnitPowerupExp(unit, materials), isLimit);
		}

		public static float CalcUnitActiveSkillEffectValue(UnitData unit)
		{
			int skillId = unit.ActiveSkillIDs[1] != 0 ? unit.ActiveSkillIDs[1] : unit.ActiveSkillIDs[0];
			ActiveSkillMaster master = Main.MasterDataManager.GetActiveSkillMaster(skillId);
			int level = unit.ActiveSkillLevel;
			return level > 0 ? master.act_skill_coef_ini + master.act_skill_coef_lvinc * (level - 1) : 0f;
		}

		/// <summary>
		/// skillNo is 1 or 2.
		/// </summary>
		public static float CalcUnitPassiveSkillEffectValue(UnitData unit, int skillNo)
		{
			PassiveSkillMaster master = Main.MasterDataManager.GetPassiveSkillMaster(unit.PassiveSkillIDs[skillNo - 1]);
			return new PassiveSkillData(master.psv_skill_base, -1f, master.psv_skill_coef_ini, master.psv_skill_coef_lvinc, unit.PassiveSkillLevels[skillNo - 1]).EffectValue;
		}

		/// <summary>
		/// The amulet's coefficient for effect 1 or 2, times its level.
		/// </summary>
		public static float CalcUnitArtifactEffectValue(UnitData unit, int effectNo)
		{
			return (effectNo == 1 ? unit.ArtifactSkill1Coef : unit.ArtifactSkill2Coef) * unit.ArtifactLevel;
		}
	}
}
