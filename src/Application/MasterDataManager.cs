/*
 * Loads each master table from a CSV under the MasterData resource folder and answers lookups on
 * them. Most tables are read by field initializers while the manager is being built, and the
 * scenario table is read in the constructor body right after them. Lookups scan a table's rows for
 * the first whose key field matches. The NG-word table is held only between LoadNGWordMasterTable
 * and DestroyNGWordMasterTable, and CheckNGWordMasterTable needs it loaded.
 */
using Game.System;
using Game.Application.Common;

namespace Game.Application
{
	/// <summary>
	/// マスターデータの読み込みと検索
	/// Tables are CSV files under Resources/MasterData, read once when the manager is made; the
	/// NG-word table only between LoadNGWordMasterTable and DestroyNGWordMasterTable.
	/// </summary>
	public class MasterDataManager
	{
		/// <summary>
		/// Prefix joined to every table name, e.g. "Character" becomes "MasterData/Character" for
		/// LoadCSV.
		/// </summary>
		private const string PATH_ROOT = "MasterData/";

		/// <summary>
		/// Field initializers run in declaration order before the constructor body and cannot call
		/// instance members, so these go through the static Load.
		/// </summary>
		private MasterDataTable<CharacterMasterData> characterTable = Load<CharacterMasterData>("Character");
		private MasterDataTable<ActiveSkillMaster> activeSkillTable = Load<ActiveSkillMaster>("ActiveSkill");
		private MasterDataTable<PassiveSkillMaster> passiveSkillTable = Load<PassiveSkillMaster>("PassiveSkill");
		private MasterDataTable<ArtifactSkillMaster> artifactSkillTable = Load<ArtifactSkillMaster>("ArtifactSkill");
		private MasterDataTable<BaseSkillMaster> baseSkillTable = Load<BaseSkillMaster>("BaseSkill");
		private MasterDataTable<AreaMaster> areaTable = Load<AreaMaster>("Area");
		private MasterDataTable<BossorderMaster> bossorderTable = Load<BossorderMaster>("Bossorder");
		private MasterDataTable<EnemyMasterData> enemyTable = Load<EnemyMasterData>("Enemy");
		private MasterDataTable<StageCommonParameter> stageCommonTable = Load<StageCommonParameter>("StageCommon");
		private MasterDataTable<TroopsCommonParameter> troopsCommonTable = Load<TroopsCommonParameter>("TroopsCommon");
		private MasterDataTable<BokosukaCommonParameter> bokosukaCommonTable = Load<BokosukaCommonParameter>("BokosukaCommon");
		private MasterDataTable<TextMaster> textTable = Load<TextMaster>("Text");
		private ScenarioMasterTable scenarioTable = new ScenarioMasterTable();
		/// <summary>
		/// Null until LoadNGWordMasterTable runs, and null again after DestroyNGWordMasterTable.
		/// </summary>
		private MasterDataTable<NGWordMaster> ngWordTable;

		public MasterDataManager()
		{
			scenarioTable.LoadCSV(PATH_ROOT + "Scenario");
		}

		private static MasterDataTable<T> Load<T>(string name) where T : MasterDataBase, new()
		{
			var table = new MasterDataTable<T>();
			table.LoadCSV(PATH_ROOT + name);
			return table;
		}

		// 検索（見つからなければnull）
		public CharacterMasterData GetCharacterMasterData(int id)
		{
			// Scans rows in order for a matching char_id; with duplicate ids only the first match
			// is returned.
			return characterTable.Get().Find(x => x.char_id == id);
		}

		public ActiveSkillMaster GetActiveSkillMaster(int id)
		{
			return activeSkillTable.Get().Find(x => x.act_skill_id == id);
		}

		public PassiveSkillMaster GetPassiveSkillMaster(int id)
		{
			return passiveSkillTable.Get().Find(x => x.psv_skill_id == id);
		}

		public ArtifactSkillMaster GetArtifactSkillMaster(int id)
		{
			return artifactSkillTable.Get().Find(x => x.atf_skill_id == id);
		}

		public BaseSkillMaster GetBaseSkillMaster(SkillType type)
		{
			return baseSkillTable.Get().Find(x => x.base_skill_type == type);
		}

		public EnemyMasterData GetEnemyMasterData(int id)
		{
			return enemyTable.Get().Find(x => x.emy_id == id);
		}

		// 一行だけのパラメータ
		public StageCommonParameter GetStageCommonParameter()
		{
			// Takes the first row of the table, so the CSV must hold at least one row.
			return stageCommonTable.Get()[0];
		}

		public TroopsCommonParameter GetTroopsCommonParameter()
		{
			return troopsCommonTable.Get()[0];
		}

		public BokosukaCommonParameter GetBokosukaCommonParameter()
		{
			return bokosukaCommonTable.Get()[0];
		}

		// テーブル
		public MasterDataTable<CharacterMasterData> GetCharacterMasterDataTable()
		{
			return characterTable;
		}

		public MasterDataTable<AreaMaster> GetAreaMasterTable()
		{
			return areaTable;
		}

		public MasterDataTable<BossorderMaster> GetBossorderMasterTable()
		{
			return bossorderTable;
		}

		public MasterDataTable<TextMaster> GetTextMasterTable()
		{
			return textTable;
		}

		public ScenarioMasterTable GetScenarioMasterTable()
		{
			return scenarioTable;
		}

		// NGワード（名前入力の間だけ読み込む）
		public void LoadNGWordMasterTable()
		{
			// Reads the CSV again on every call and replaces any table already held.
			ngWordTable = Load<NGWordMaster>("NGWord");
		}

		public void DestroyNGWordMasterTable()
		{
			// Drops the reference, so CheckNGWordMasterTable cannot be used until the table is
			// loaded again.
			ngWordTable = null;
		}

		/// <summary>
		/// True when the text contains any NG word, ignoring case.
		/// </summary>
		public bool CheckNGWordMasterTable(string text)
		{
			// Both sides are lowered with the invariant culture before a substring test, e.g. text
			// "BadWordHere" and NG word "WORD" match because "badwordhere" contains "word";
			// ngWordTable must be loaded or this dereferences null.
			return ngWordTable.Get().Exists(x => text.ToLowerInvariant().Contains(x.ng_word.ToLowerInvariant()));
		}
	}
}
