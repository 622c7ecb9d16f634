/*
 * Keeps the owned units in memory. Each UnitData pairs a character with its amulet, takes saved
 * values through its constructor and reads rarity, attribute, type and skill ids from the master
 * data. RegistryUnitData owns the list, hands out increasing UIDs and finds units by UID or by
 * object id. Prestige on the registry resets the active and both passive skill levels of every
 * listed unit to zero.
 */
using System.Collections.Generic;
using Game.Application.Common;

namespace Game.Application
{
	/// <summary>
	/// 所持ユニット（キャラクターとそのアミュレット）
	/// DamageBoost is the unit's power-up level; the character's rarity, attribute, type and skill
	/// ids come from the character master.
	/// </summary>
	public class UnitData
	{
		/// <summary>
		/// The character master must exist for charId. A missing artifact master is allowed and
		/// leaves ArtifactRarity at None.
		/// </summary>
		public UnitData(string objectId, int uid, int charId, int evolution, int prestige, float exp, int level,
			string artifactObjectId, int artifactId, float artifactExp, int artifactLevel, float artifactSkill1Coef, float artifactSkill2Coef,
			bool lockFlag, int activeSkillLevel, int passiveSkill1Level, int passiveSkill2Level)
		{
			ObjectID = objectId;
			UID = uid;
			ID = charId;
			EvolutionNum = evolution;
			UnitExp = exp;
			// The level argument is stored as DamageBoost.
			DamageBoost = level;
			ArtifactObjectID = artifactObjectId;
			ArtifactID = artifactId;
			ArtifactExp = artifactExp;
			ArtifactLevel = artifactLevel;
			ArtifactSkill1Coef = artifactSkill1Coef;
			ArtifactSkill2Coef = artifactSkill2Coef;
			IsLock = lockFlag;
			ActiveSkillLevel = activeSkillLevel;
			PassiveSkillLevels = new int[] { passiveSkill1Level, passiveSkill2Level };

			CharacterMasterData master = Main.MasterDataManager.GetCharacterMasterData(charId);
			Rarity = master.char_rarity;
			Attribute = master.char_attr;
			CharacterType = master.char_type;
			// Always two entries with 0 in the second; callers read index 0.
			ActiveSkillIDs = new List<int> { master.char_act_skill_id, 0 };
			PassiveSkillIDs = new List<int> { master.char_psv_skill1, master.char_psv_skill2 };
			ArtifactSkillMaster artifact = Main.MasterDataManager.GetArtifactSkillMaster(artifactId);
			ArtifactRarity = artifact != null ? artifact.atf_rarity : RarityType.None;
		}

		public string ObjectID { get; private set; }
		public int UID { get; private set; }
		public int ID { get; private set; }
		public RarityType Rarity { get; private set; }
		public AttributeType Attribute { get; private set; }
		public CharacterType CharacterType { get; private set; }
		public int EvolutionNum { get; private set; }
		public float UnitExp { get; private set; }
		public int DamageBoost { get; private set; }
		public bool IsLock { get; private set; }
		public int ActiveSkillLevel { get; private set; }
		public int[] PassiveSkillLevels { get; private set; }
		public List<int> ActiveSkillIDs { get; private set; }
		public List<int> PassiveSkillIDs { get; private set; }

		public string ArtifactObjectID { get; private set; }
		public int ArtifactID { get; private set; }
		public RarityType ArtifactRarity { get; private set; }
		public float ArtifactExp { get; private set; }
		public int ArtifactLevel { get; private set; }
		public float ArtifactSkill1Coef { get; private set; }
		public float ArtifactSkill2Coef { get; private set; }

		/// <summary>
		/// 10 levels per artifact rarity step.
		/// </summary>
		public int ArtifactLevelCap
		{
			// For example, a rarity whose enum value is 3 gives a cap of 30.
			get { return 10 * (int)ArtifactRarity; }
		}

		public void SetLock(bool isLock)
		{
			IsLock = isLock;
		}

		public void UpdateUnitPowerup(int level, int exp)
		{
			DamageBoost = level;
			UnitExp = exp;
		}

		public void UpdateUnitEvolution(int evolution)
		{
			EvolutionNum = evolution;
		}

		public void UpdateArtifactPowerup(int level, int exp)
		{
			ArtifactLevel = level;
			ArtifactExp = exp;
		}

		public void UpdatePassiveSkillLevel(int skillNo, int level)
		{
			// skillNo must be 0 or 1; any other value throws IndexOutOfRangeException.
			PassiveSkillLevels[skillNo] = level;
		}

		public void UpdateActiveSkillLevel(int level)
		{
			ActiveSkillLevel = level;
		}

		/// <summary>
		/// 転生：スキルレベルを0に戻す
		/// </summary>
		public void UpdateUnitPrestige()
		{
			ActiveSkillLevel = 0;
			PassiveSkillLevels[0] = 0;
			PassiveSkillLevels[1] = 0;
		}
	}

	/// <summary>
	/// 所持ユニット一覧
	/// UIDs start at 1, since 0 marks an empty slot.
	/// </summary>
	public class RegistryUnitData
	{
		/// <summary>
		/// InitializeWork does not reset this, so UIDs keep rising after the list is cleared.
		/// </summary>
		private int lastUID;

		public RegistryUnitData()
		{
			UnitList = new List<UnitData>();
		}

		public List<UnitData> UnitList { get; private set; }

		public void InitializeWork()
		{
			UnitList.Clear();
		}

		public int GenerateUID()
		{
			return ++lastUID;
		}

		public void AddUnitData(UnitData unitData)
		{
			UnitList.Add(unitData);
		}

		public void DeleteUnitData(UnitData unitData)
		{
			// UnitData does not override Equals, so this removes the first entry holding that same
			// reference. A unit not in the list is ignored.
			UnitList.Remove(unitData);
		}

		public UnitData GetUnitData(int uid)
		{
			// Returns the first match, or null when none matches.
			return UnitList.Find(x => x.UID == uid);
		}

		public UnitData GetUnitData(string objectId)
		{
			return UnitList.Find(x => x.ObjectID == objectId);
		}

		/// <summary>
		/// True when n more units would pass the possession limit.
		/// </summary>
		public bool CheckUnitLimit(int n)
		{
			// For example, with a limit of 200 and 198 units held, n = 2 gives false and n = 3
			// gives true.
			return Constants.CHARACTER_POSSESSION_LIMIT < UnitList.Count + n;
		}

		public void Prestige()
		{
			UnitList.ForEach(x => x.UpdateUnitPrestige());
		}
	}
}
