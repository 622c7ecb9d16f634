/*
 * Fills a unit detail panel from one UnitData. Initialize either caches the unit and its character
 * master record and then runs UpdateInfo, or clears the unit cache and shows a placeholder layout.
 * UpdateInfo calls the unit, artifact, active skill, passive skill and parameter updaters in that
 * order. Each updater reads the two cached records, looks up master data and localized text, and
 * writes into the serialized UI fields. Several descriptions are text templates whose "%S" marker
 * is replaced with a value from StatusCalculator. A long press on the unit icon hands the cached
 * unit to the CharacterDetailInfo object's detail view.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Application.Common;
using Game.Application.Utility;

namespace Game.Application
{
	public class UnitNodeDetail : MonoBehaviour
	{
		//===================================================================================
		#region // Field
		//===================================================================================
		[SerializeField]
		private Text TitleText = null;
		[SerializeField]
		private Image UnitIcon = null;
		[SerializeField]
		private Image UnitAttribute = null;
		[SerializeField]
		private Text UnitLevelText = null;
		[SerializeField]
		private Image UnitEvolutionIcon = null;
		[SerializeField]
		private Text UnitEvolutionText = null;
		//
		[SerializeField]
		private Image ArtifactIcon = null;
		[SerializeField]
		private Image ArtifactFrame = null;
		[SerializeField]
		private Text ArtifactLevelText01 = null;
		[SerializeField]
		private Text ArtifactLevelText02 = null;
		[SerializeField]
		private Text ArtifactNameText = null;
		[SerializeField]
		private Text ArtifactEffectText = null;
		//
		[SerializeField]
		private Text ActiveSkillNameText = null;
		[SerializeField]
		private Text ActiveSkillDiscText = null;
		[SerializeField]
		private Text ActiveSkillLevelText = null;

		[SerializeField]
		private Text PassiveSkill01NameText = null;
		[SerializeField]
		private Text PassiveSkill01DiscText = null;
		[SerializeField]
		private Text PassiveSkill01LevelText = null;
		//
		[SerializeField]
		private Text PassiveSkill02NameText = null;
		[SerializeField]
		private Text PassiveSkill02DiscText = null;
		[SerializeField]
		private Text PassiveSkill02LevelText = null;
		//
		[SerializeField]
		private Text AtkText = null;
		[SerializeField]
		private Text PowText = null;
		//
		[SerializeField]
		private GameObject ArtifactSkillRoot = null;
		/// <summary>
		/// Section roots that the placeholder layout hides and the matching updater shows again.
		/// </summary>
		[SerializeField]
		private GameObject ActiveSkillRoot = null;
		[SerializeField]
		private GameObject PassiveSkill01Root = null;
		[SerializeField]
		private GameObject PassiveSkill02Root = null;
		#endregion

		//===================================================================================
		#region // Private Field
		//===================================================================================
		private UnitData				unitDataCache;
		/// <summary>
		/// Set only by the non-null path of Initialize, so the null path leaves the previous unit's
		/// record here.
		/// </summary>
		private CharacterMasterData		masterDataCache;
		#endregion

		//===================================================================================
		#region // Method
		//===================================================================================
		public void Initialize(UnitData unitData)
		{
			// A null unit selects the placeholder layout instead of the full update.
			if (unitData != null)
			{
				unitDataCache = unitData;
				// Must be fetched before UpdateInfo, because the title, the active skill name and
				// both passive skills are read from this record.
				masterDataCache = Main.MasterDataManager.GetCharacterMasterData(unitData.ID);
				UpdateInfo();
			}
			else
			{
				unitDataCache = null;
				UpdateBrankInfo();
			}
		}

		public void OnLongPressUnitIcon()
		{
			// The detail view is found by scene object name on every press and receives the cached
			// unit, which is null after a placeholder Initialize.
			var char_det_info = GameObject.Find("CharacterDetailInfo").GetComponent<CharacterDetailInfomation>();
			char_det_info.startCharacterDetailInfomation(unitDataCache);
		}
		#endregion

		//===================================================================================
		#region // Private Method
		//===================================================================================
		private void UpdateInfo()
		{
			UpdateUnitInfo();
			UpdateArtifactInfo();
			UpdateActiveSkillInfo();
			UpdatePassiveSkillInfo();
			UpdateParameterInfo();
		}

		/// <summary>
		/// Placeholder layout: a fixed title and icons for ID 0, with the attribute, level,
		/// artifact frame, artifact level and all four skill sections hidden, and both parameters
		/// shown as "0".
		/// </summary>
		private void UpdateBrankInfo()
		{
			// ユニット名情報
			TitleText.text = "未設定";

			// ユニット情報
			int charID = unitDataCache != null ? unitDataCache.ID : 0;
			// Initialize nulls the cache before calling this, so charID is always 0 here.
			UnitIcon.sprite = Main.LoadManager.Load<Sprite>(PathGenerator.GetLeaderUnitIconImagePath(charID));
			UnitAttribute.gameObject.SetActive(false);
			UnitLevelText.gameObject.SetActive(false);
			
			// アーティファクト情報
			ArtifactIcon.sprite = Main.LoadManager.Load<Sprite>(PathGenerator.GetArtifactImagePath(0));
			ArtifactFrame.gameObject.SetActive(false);
			ArtifactLevelText01.gameObject.SetActive(false);
			ArtifactSkillRoot.SetActive(false);
			ActiveSkillRoot.SetActive(false);
			PassiveSkill01Root.SetActive(false);
			PassiveSkill02Root.SetActive(false);

			// パラメータ情報
			AtkText.text = "0";
			PowText.text = "0";
		}

		private void UpdateUnitInfo()
		{
			// ユニット名情報
			TitleText.text = Main.TextManager.GetText(masterDataCache.char_text_id);

			// ユニット情報
			int charID = unitDataCache != null ? unitDataCache.ID : 0;
			// Only reached with a non-null unit, so the null test above always takes the unit's
			// ID, and the lines below use the cache without a check.
			UnitIcon.sprite = Main.LoadManager.Load<Sprite>(PathGenerator.GetLeaderUnitIconImagePath(charID));
			AttributeType attribute = unitDataCache.Attribute;
			UnitAttribute.sprite = Main.LoadManager.Load<Sprite>(PathGenerator.GetAttributionImagePath(attribute));
			UnitAttribute.gameObject.SetActive(true);
			// The badge is shown only for a positive count, e.g. 3 shows "3", while 0 hides the
			// icon.
			if (0 < unitDataCache.EvolutionNum) {
				UnitEvolutionText.text = unitDataCache.EvolutionNum.ToString();
				UnitEvolutionIcon.gameObject.SetActive(true);
			} else {
				UnitEvolutionIcon.gameObject.SetActive(false);
			}
			int damageBoost = unitDataCache.DamageBoost;
			// Zero leaves the label empty but active; e.g. 5 shows "+5".
			if (damageBoost == 0) {
				UnitLevelText.text = string.Empty;
			} else {
				UnitLevelText.text = "+" + damageBoost.ToString();
			}
			UnitLevelText.gameObject.SetActive(true);
		}

		private void UpdateArtifactInfo()
		{
			int artifactID = unitDataCache.ArtifactID;
			// One artifact master record feeds the frame rarity, the name and both effect
			// templates.
			ArtifactSkillMaster artifactSkillMaster = Main.MasterDataManager.GetArtifactSkillMaster(artifactID);

			// アーティファクト情報
			ArtifactIcon.sprite = Main.LoadManager.Load<Sprite>(PathGenerator.GetArtifactImagePath(artifactID));
			RarityType rarity = artifactSkillMaster.atf_rarity;
			ArtifactFrame.sprite = Main.LoadManager.Load<Sprite>(PathGenerator.GetUnitFrameImagePath(rarity));
			ArtifactFrame.gameObject.SetActive(true);

			int artifactLevel = unitDataCache.ArtifactLevel;
			// Level 0 hides both level labels; e.g. level 4 shows "Lv.4" on each.
			if (artifactLevel == 0)
			{
				ArtifactLevelText01.text = string.Empty;
				ArtifactLevelText02.text = string.Empty;
				ArtifactLevelText01.gameObject.SetActive(false);
				ArtifactLevelText02.gameObject.SetActive(false);
			}
			else
			{
				ArtifactLevelText01.text = "Lv." + artifactLevel.ToString();
				ArtifactLevelText02.text = "Lv." + artifactLevel.ToString();
				ArtifactLevelText01.gameObject.SetActive(true);
				ArtifactLevelText02.gameObject.SetActive(true);
			}

			ArtifactNameText.text = Main.TextManager.GetText(artifactSkillMaster.atf_skill_text_id);

			string effectText01 = Main.TextManager.GetText(artifactSkillMaster.atf_skill1_result_id);
			// Effect 1 keeps up to two decimals and effect 2 up to one, e.g. 0.123 becomes "0.12"
			// and "0.1", and 2.0 becomes "2" in both.
			effectText01 = effectText01.Replace("%S",  StatusCalculator.CalcUnitArtifactEffectValue(unitDataCache, 1).ToString("0.##"));
			string effectText02 = Main.TextManager.GetText(artifactSkillMaster.atf_skill2_result_id);
			effectText02 = effectText02.Replace("%S",  StatusCalculator.CalcUnitArtifactEffectValue(unitDataCache, 2).ToString("0.#"));
			// Both effect lines share one label, separated by a newline.
			ArtifactEffectText.text = effectText01 + "\n" + effectText02;
			ArtifactSkillRoot.gameObject.SetActive(true);
		}

		private void UpdateActiveSkillInfo()
		{
			ActiveSkillNameText.text = GetActiveSkillNameText();
			ActiveSkillDiscText.text = GetActiveSkillDiscText();
			ActiveSkillLevelText.text = "Lv." + unitDataCache.ActiveSkillLevel.ToString();
			ActiveSkillRoot.gameObject.SetActive(true);
		}

		private void UpdatePassiveSkillInfo()
		{
			PassiveSkill01NameText.text = GetPassiveSkillNameText(1);
			PassiveSkill02NameText.text = GetPassiveSkillNameText(2);
			PassiveSkill01DiscText.text = GetPassiveSkillDiscText(1);
			PassiveSkill02DiscText.text = GetPassiveSkillDiscText(2);
			// Level index 0 and 1 pair with passive skill numbers 1 and 2.
			PassiveSkill01LevelText.text = "Lv." + unitDataCache.PassiveSkillLevels[0].ToString();
			PassiveSkill02LevelText.text = "Lv." + unitDataCache.PassiveSkillLevels[1].ToString();
			PassiveSkill01Root.gameObject.SetActive(true);
			PassiveSkill02Root.gameObject.SetActive(true);
		}

		private void UpdateParameterInfo()
		{
			AtkText.text = UnitDataHelper.GetAtk(unitDataCache).ToString();
			// Pow is the calculated damage boost, while the unit's raw DamageBoost appears as the
			// "+" level text.
			PowText.text = StatusCalculator.CalcUnitDamageBoost(unitDataCache).ToString();
		}

		/// <summary>
		/// The name comes from the character master, independent of which skill ID
		/// GetActiveSkillDiscText picks.
		/// </summary>
		private string GetActiveSkillNameText()
		{
			return Main.TextManager.GetText(masterDataCache.char_act_skill_name_id);
		}

		private string GetActiveSkillDiscText()
		{
			int activeSkillIDa = unitDataCache.ActiveSkillIDs[0];
			int activeSkillIDb = unitDataCache.ActiveSkillIDs[1];
			// A nonzero second ID wins over the first; e.g. IDs [101, 0] use 101 and [101, 205]
			// use 205.
			int skillID = activeSkillIDb != 0 ? activeSkillIDb : activeSkillIDa;
			ActiveSkillMaster activeSkillMaster = Main.MasterDataManager.GetActiveSkillMaster(skillID);
			BaseSkillMaster baseSkillMaster = Main.MasterDataManager.GetBaseSkillMaster(activeSkillMaster.act_skill_base);
			string text = Main.TextManager.GetText(activeSkillMaster.act_skill_result_id);
			return text.Replace("%S",  StatusCalculator.CalcUnitActiveSkillEffectValue(unitDataCache).ToString("0.##"));
		}

		private string GetPassiveSkillNameText(int skillNo)
		{
			int skillID;
			// Numbers 1 and 2 pick the master's first or second passive skill; any other number
			// falls back to the first.
			switch(skillNo) {
			case 1: skillID = masterDataCache.char_psv_skill1; break;
			case 2: skillID = masterDataCache.char_psv_skill2; break;
			default: skillID = masterDataCache.char_psv_skill1; break;
			}

			PassiveSkillMaster passiveSkillMaster = Main.MasterDataManager.GetPassiveSkillMaster(skillID);
			return Main.TextManager.GetText(passiveSkillMaster.psv_skill_text_id);
		}

		private string GetPassiveSkillDiscText(int skillNo)
		{
			int skillID;
			switch(skillNo) {
			case 1: skillID = masterDataCache.char_psv_skill1; break;
			case 2: skillID = masterDataCache.char_psv_skill2; break;
			default: skillID = masterDataCache.char_psv_skill1; break;
			}
			
			PassiveSkillMaster passiveSkillMaster = Main.MasterDataManager.GetPassiveSkillMaster(skillID);
			string text = Main.TextManager.GetText(passiveSkillMaster.psv_skill_result_id);
			// skillNo goes to the calculator unchanged, so the fallback above changes only the
			// text lookup.
			return text.Replace("%S",  StatusCalculator.CalcUnitPassiveSkillEffectValue(unitDataCache, skillNo).ToString("0.##"));
		}
		#endregion
	}
}
