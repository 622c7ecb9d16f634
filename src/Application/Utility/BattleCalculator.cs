using System;
using System.Collections.Generic;
using System.Numerics;
using UnityEngine;
using Game.System;
using Game.Application.Common;

namespace Game.Application.Utility
{
	/// <summary>
	/// 戦闘の計算
	/// Enemy HP and gold per stage and skill-upgrade gold per level come from the LocalData/StaticData
	/// tables (row n for stage or level n, the last row beyond the end); skill effects are percent.
	/// </summary>
	public static class BattleCalculator
	{
		private const float ELEMENT_DROP_PROBABILITY = 30f;	// 敵を倒したときのエレメント出現率(%)
		private const int ACTIVE_SKILL_GOLD = 100;			// アクティブスキル解放ゴールド（解放レベル1あたり）

		private static readonly Dictionary<string, List<StaticDataValue>> staticData = new Dictionary<string, List<StaticDataValue>>();

		/// <summary>
		/// Row index of a static table, kept inside the table.
		/// </summary>
		public static BigInteger GetStaticValue(string path, int index)
		{
			List<StaticDataValue> rows;
			if (!staticData.TryGetValue(path, out rows))
			{
				var table = new MasterDataTable<StaticDataValue>();
				table.LoadCSV(path);
				rows = staticData[path] = table.Get();
			}
			return rows[Math.Max(0, Math.Min(index, rows.Count - 1))].value;
		}

		public static BigInteger CalcEnemyHp(EnemyType type, int stage)
		{
			return GetStaticValue(PathGenerator.GetEnemyHpStaticData(), stage - 1) * EnemyRate(type);
		}

		public static BigInteger CalcEnemyGold(EnemyType type, int stage)
		{
			return GetStaticValue(PathGenerator.GetEnemyGoldStaticData(), stage - 1) * EnemyRate(type);
		}

		/// <summary>
		/// Stage bosses are worth 5 normal enemies, area bosses 10.
		/// </summary>
		private static int EnemyRate(EnemyType type)
		{
			return type == EnemyType.Normal ? 1 : type == EnemyType.StageBoss ? 5 : 10;
		}

		/// <summary>
		/// Coins a fairy drops; watching the ad doubles them.
		/// </summary>
		public static uint CalcFairyGoldNum(bool isAds)
		{
			return isAds ? 10u : 5u;
		}

		/// <summary>
		/// Gold per fairy coin: a normal enemy's gold, three times that after the ad.
		/// </summary>
		public static BigInteger CalcFairyGold(BigInteger zakoGold, bool isAds)
		{
			return isAds ? zakoGold * 3 : zakoGold;
		}

		public static float CalcDropElementProbability(BattleSkillData skillData)
		{
			return skillData != null ? Boost(ELEMENT_DROP_PROBABILITY, skillData, SkillType.SKILL_13) : ELEMENT_DROP_PROBABILITY;
		}

		public static AttributeType CalcDropElementType()
		{
			return (AttributeType)UnityEngine.Random.Range((int)AttributeType.Fire, (int)AttributeType.Max);
		}

		public static BigInteger CalcPassiveSkillNextLevelGold(int skillId, int level)
		{
			PassiveSkillGoldType type = Main.MasterDataManager.GetPassiveSkillMaster(skillId).psv_skill_gold_type;
			return GetStaticValue(PathGenerator.GetPassiveSkillGoldStaticData(type), level);
		}

		/// <summary>
		/// Doubles with each level, from the skill's unlock level times ACTIVE_SKILL_GOLD.
		/// </summary>
		public static BigInteger CalcActiveSkillNextLevelGold(int skillId, int level)
		{
			int unlockLevel = Main.MasterDataManager.GetActiveSkillMaster(skillId).act_skill_rels_unitlv;
			return ACTIVE_SKILL_GOLD * unlockLevel * BigInteger.Pow(2, level);
		}

		public static BigInteger BoostGoldBySkill(BigInteger gold, BattleSkillData skillData, bool isBoss, bool isBonus)
		{
			float percent = 100f + skillData.GetEffectValue(SkillType.SKILL_05);
			percent += isBoss ? skillData.GetEffectValue(SkillType.SKILL_10) : 0f;
			percent += isBonus ? skillData.GetEffectValue(SkillType.SKILL_12) : 0f;
			return gold * (long)(percent * 100f) / 10000;
		}

		public static float BoostGainElementBySkill(float value, BattleSkillData skillData)
		{
			return Boost(value, skillData, SkillType.SKILL_14);
		}

		public static float BoostBokosukaBonusProbabilityBySkill(float probability, BattleSkillData skillData)
		{
			return Boost(probability, skillData, SkillType.SKILL_17);
		}

		public static float BoostBokosukaDamageUpRatioBySkill(float ratio, BattleSkillData skillData)
		{
			return Boost(ratio, skillData, SkillType.SKILL_18);
		}

		public static int BoostWaveNumBySkill(this int waveNum, BattleSkillData skillData)
		{
			return Math.Max(1, waveNum - (int)skillData.GetEffectValue(SkillType.SKILL_15));
		}

		public static float BoostBonusEnemyRateBySkill(this float rate, BattleSkillData skillData)
		{
			return Boost(rate, skillData, SkillType.SKILL_11);
		}

		public static BigInteger BoostBossEnemyHpBySkill(this BigInteger hp, BattleSkillData skillData)
		{
			float percent = Math.Max(1f, 100f - skillData.GetEffectValue(SkillType.SKILL_16));
			return BigInteger.Max(1, hp * (long)(percent * 100f) / 10000);
		}

		/// <summary>
		/// A damage skill (SKILL_01) hits the enemy for its effect value times the tap damage; the
		/// other skills work through their effect values instead.
		/// </summary>
		public static void SetSkillDamage(int unitUID, SkillType type, bool isBonus)
		{
			if (type != SkillType.SKILL_01)
			{
				return;
			}
			ActiveSkillData skill = isBonus ? Main.SkillManager.ActiveSkill.GetBonusSkillDataFromUID(unitUID) : Main.SkillManager.ActiveSkill.GetSkillDataFromUID(unitUID);
			BigInteger damage = Main.Registry.BattleStatus.AnalyzeData.GetTapDamage(AttributeType.None) * (long)(skill.EffectValue * 100f) / 100;
			GameObject.Find("Scene").GetComponent<StageScene>().Skill01Test(damage);
		}

		private static float Boost(float value, BattleSkillData skillData, SkillType type)
		{
			return value * (100f + skillData.GetEffectValue(type)) / 100f;
		}
	}
}
