/*
 * Fills one unit card in the UI from a UnitData and its character master record, or shows a blank
 * placeholder when no unit is given. Initialize stores the unit, display mode, lock flag and
 * selection callback, subscribes to the lock-update event, and runs UpdateInfo, which calls one
 * updater for each area of the card: portrait, lock veil, artifact, skills, team slot and
 * parameters. The display mode chooses which areas appear: Normal shows the active and passive
 * skills and hides the artifact effects, and Support does the reverse. Lock events from the event
 * manager re-run only the lock updater, and only on the card whose unit UID matches.
 */
namespace Game.Application
{
	using global::System;
	using UnityEngine;
	using UnityEngine.UI;
	using Common;
	using Event;
	using Utility;

	public class UnitNode : MonoBehaviour
	{
		/// <summary>
		/// These are inspector defaults only; Initialize overwrites both Mode and UseLock on every
		/// call.
		/// </summary>
		[SerializeField]
		private DispMode Mode = DispMode.Normal;

		[SerializeField]
		private bool UseLock = false;

		[SerializeField]
		private Text TitleText;

		[SerializeField]
		private Image UnitIcon;

		[SerializeField]
		private Image UnitFrame;

		[SerializeField]
		private Image UnitAttribute;

		[SerializeField]
		private Text UnitLevelText;

		[SerializeField]
		private Image UnitBadgeIcon;

		[SerializeField]
		private Text UnitBadgeText;

		[SerializeField]
		private Image UnitEvolutionIcon;

		[SerializeField]
		private Text UnitEvolutionText;
		

		[SerializeField]
		private Image LockVeil;

		[SerializeField]
		private Text LockText;

		[SerializeField]
		private Image ArtifactIcon;

		[SerializeField]
		private Image ArtifactFrame;

		[SerializeField]
		private Text ArtifactLevelText;

		[SerializeField]
		private Text ArtifactNameText;

		[SerializeField]
		private Text ArtifactEffect01Text;

		[SerializeField]
		private Text ArtifactEffect02Text;

		[SerializeField]
		private Text ActiveSkillText;

		[SerializeField]
		private Text ActiveSkillLevelText;

		[SerializeField]
		private Text PassiveSkill01Text;

		[SerializeField]
		private Text PassiveSkill01LevelText;

		[SerializeField]
		private Text PassiveSkill02Text;

		[SerializeField]
		private Text PassiveSkill02LevelText;

		[SerializeField]
		private Text SetInfoText;

		[SerializeField]
		private Text AtkText;

		[SerializeField]
		private Text PowText;

		[SerializeField]
		private GameObject ArtifactSkillRoot;

		[SerializeField]
		private GameObject ActiveSkillRoot;

		[SerializeField]
		private GameObject PassiveSkill01Root;

		[SerializeField]
		private GameObject PassiveSkill02Root;

		[SerializeField]
		private GameObject SetInfoRoot;
		
		/// <summary>
		/// Normal shows skill names and levels; Support hides them and shows the artifact name and
		/// effect texts instead.
		/// </summary>
		public enum DispMode
		{
			Normal,
			Support,
		}

		public GameObject UnitFolder;
		public Vector2 worldPos;

		/// <summary>
		/// Initialize sets both caches and every updater reads them; the master record is looked up
		/// once from unitData.ID, not on each refresh.
		/// </summary>
		private UnitData unitDataCache = null;
		private CharacterMasterData masterDataCache = null;
		/// <summary>
		/// OnPushUnitIcon invokes this with the card and its unit, which is null on a blank card.
		/// </summary>
		private Action<UnitNode, UnitData> onSelected = null;
		
		private void Update()
		{
		}

		/// <summary>
		/// Removing the handler keeps the event from calling into a destroyed component; the null
		/// check skips the removal when Main.EventManager is not set.
		/// </summary>
		private void OnDestroy()
		{
			if(Main.EventManager != null)
			{
				Main.EventManager.OnUpdateLock -= HandleUpdateLock;
			}
		}

		public void Initialize(
			UnitData unitData,
			DispMode mode = DispMode.Normal,
			bool useLock = false,
			Action<UnitNode, UnitData> onSelected = null)
		{
			// Removed first so a card initialized again keeps a single subscription.
			Main.EventManager.OnUpdateLock -= HandleUpdateLock;
			Main.EventManager.OnUpdateLock += HandleUpdateLock;

			this.Mode = mode;
			this.UseLock = useLock;
			this.onSelected = onSelected;
			
			if(unitData != null)
			{
				this.unitDataCache = unitData;
				masterDataCache = Main.MasterDataManager.GetCharacterMasterData(unitData.ID);
				UpdateInfo();
			}
			else
			{
				this.unitDataCache = null;
				UpdateBrankInfo();
			}
		}

		public UnitData GetUnitData()
		{
			return unitDataCache;
		}

		/// <summary>
		/// Initialize and the updaters never touch the badge, so it stays as set until RemoveBadge,
		/// which also clears its text.
		/// </summary>
		public void GiveBadge(string text)
		{
			UnitBadgeIcon.gameObject.SetActive(true);
			UnitBadgeText.text = text;
		}

		public void RemoveBadge()
		{
			UnitBadgeIcon.gameObject.SetActive(false);
			UnitBadgeText.text = string.Empty;
		}

		/// <summary>
		/// Re-runs every updater from the cached unit, for callers whose UnitData changed in place;
		/// it reads the caches that Initialize set.
		/// </summary>
		public void UpdateDisp()
		{
			UpdateInfo();
		}

		public void OnPushUnitIcon()
		{
			if(onSelected != null)
			{
				onSelected(this, unitDataCache);
			}
		}

        /// <summary>
        /// Looks up the detail panel by its scene object name on every press and passes it the
        /// cached unit, which is null on a blank card.
        /// </summary>
        public void OnLongPressUnitIcon()
        {
			GameObject.Find("CharacterDetailInfo").GetComponent<CharacterDetailInfomation>().startCharacterDetailInfomation(unitDataCache);
        }

		/// <summary>
		/// Each updater writes its own set of widgets, with no overlap, so the order of these calls
		/// does not change the result.
		/// </summary>
		private void UpdateInfo()
		{
			UpdateUnitInfo();
			UpdateUnitLockInfo();
			UpdateArtifactInfo();
			UpdateActiveSkillInfo();
			UpdatePassiveSkillInfo();
			UpdateSetInfo();
			UpdateParameterInfo();
		}

		/// <summary>
		/// In the blank state the card shows a placeholder title and icon and the artifact image
		/// for ID 0, hides the frames, level text and detail roots, and shows 0 for both
		/// parameters. SetInfoRoot may be unassigned, so it is null-checked here as in
		/// UpdateSetInfo.
		/// </summary>
		private void UpdateBrankInfo()
		{
			TitleText.text = "未設定";
			UnitIcon.sprite = Main.LoadManager.Load<Sprite>(PathGenerator.GetUnitNoneIconImagePath());
			UnitFrame.gameObject.SetActive(false);
			UnitAttribute.gameObject.SetActive(false);
			UnitLevelText.gameObject.SetActive(false);
			ArtifactIcon.sprite = Main.LoadManager.Load<Sprite>(PathGenerator.GetArtifactImagePath(0));
			ArtifactFrame.gameObject.SetActive(false);
			ArtifactLevelText.gameObject.SetActive(false);
			ArtifactSkillRoot.SetActive(false);
			ActiveSkillRoot.SetActive(false);
			PassiveSkill01Root.SetActive(false);
			PassiveSkill02Root.SetActive(false);
			if(SetInfoRoot != null)
			{
				SetInfoRoot.SetActive(false);
			}
			AtkText.text = "0";
			PowText.text = "0";
		}

		private void UpdateUnitInfo()
		{
			// ユニット名
			TitleText.text = Main.TextManager.GetText(masterDataCache.char_text_id);
			
			// ユニット立ち絵サムネイル
			UnitIcon.sprite = Main.LoadManager.Load<Sprite>(PathGenerator.GetUnitIconImagePath(unitDataCache));

			
			// ユニットレアリティフレーム
			RarityType rarity = unitDataCache.Rarity;
			UnitFrame.sprite = Main.LoadManager.Load<Sprite>(PathGenerator.GetUnitFrameImagePath(rarity));
			// Frames are re-enabled on every refresh because the blank state hides them, and a
			// card can go from blank to filled.
			UnitFrame.gameObject.SetActive(true);
			
			// ユニット属性
			if(unitDataCache.CharacterType == CharacterType.Playable ||
				unitDataCache.CharacterType == CharacterType.CharacterMaterial)
			{
				// Only Playable and CharacterMaterial units get here; every other character type
				// hides the attribute icon.
				AttributeType attribute = unitDataCache.Attribute;
				UnitAttribute.sprite = Main.LoadManager.Load<Sprite>(PathGenerator.GetAttributionImagePath(attribute));
				UnitAttribute.gameObject.SetActive(true);
			}
			else
			{
				UnitAttribute.gameObject.SetActive(false);
			}			

			// The evolution count shows only when it is positive, so 2 gives the text 2; at 0 the
			// icon is hidden and its text is left unchanged.
			if(0 < unitDataCache.EvolutionNum)
			{
				UnitEvolutionText.text = unitDataCache.EvolutionNum.ToString();
				UnitEvolutionIcon.gameObject.SetActive(true);
			}
			else
			{
				UnitEvolutionIcon.gameObject.SetActive(false);
			}

            // ダメージブースト
            int damage_boost = unitDataCache.DamageBoost;
			// UnitLevelText shows the damage boost: 0 leaves it empty and 5 gives +5. It is always
			// re-enabled because the blank state hides it.
			if(damage_boost== 0)
			{
				UnitLevelText.text = string.Empty;
			}
			else
			{
				UnitLevelText.text = "+" + damage_boost.ToString();
			}
			UnitLevelText.gameObject.SetActive(true);
        }

		/// <summary>
		/// When UseLock is false, the lock text and veil are left as they are. A locked unit shows
		/// Lock first; otherwise a team leader or team member shows Unit, and any other unit hides
		/// both.
		/// </summary>
		private void UpdateUnitLockInfo()
		{
			if(!UseLock)
			{
				return;
			}
			
			if(unitDataCache.IsLock)
			{
				LockText.text = "Lock";
				LockText.gameObject.SetActive(true);
				LockVeil.gameObject.SetActive(true);
			}
			else if(Main.Registry.Deck.Data.IsAllianceLeader(unitDataCache.UID) ||
				Main.Registry.Deck.Data.IsAllianceMenber(unitDataCache.UID))
			{
				LockText.text = "Unit";
				LockText.gameObject.SetActive(true);
				LockVeil.gameObject.SetActive(true);
			}
			else
			{
				LockText.text = string.Empty;
				LockText.gameObject.SetActive(false);
				LockVeil.gameObject.SetActive(false);
			}
		}
		
		private void UpdateArtifactInfo()
		{
			// アーティファクト情報
			int artifactID = unitDataCache.ArtifactID;
			// The artifact master supplies the frame rarity and, in Support mode, the text IDs for
			// the name and the two effect lines.
			ArtifactSkillMaster master = Main.MasterDataManager.GetArtifactSkillMaster(artifactID);
			ArtifactIcon.sprite = Main.LoadManager.Load<Sprite>(PathGenerator.GetArtifactImagePath(artifactID));

			// アーティファクトレアリティ
			RarityType rarity = master.atf_rarity;
			ArtifactFrame.sprite = Main.LoadManager.Load<Sprite>(PathGenerator.GetUnitFrameImagePath(rarity));
			ArtifactFrame.gameObject.SetActive(true);
			
			// アーティファクトレベル
			int artifactLevel = unitDataCache.ArtifactLevel;
			// Level 0 leaves the text empty; 3 gives Lv.3.
			if(artifactLevel == 0)
			{
				ArtifactLevelText.text = string.Empty;
			}
			else
			{
				ArtifactLevelText.text = "Lv." + artifactLevel.ToString();
			}
			ArtifactLevelText.gameObject.SetActive(true);

			// アーティファクト効果情報
			if(Mode == DispMode.Normal)
			{
				ArtifactSkillRoot.gameObject.SetActive(false);
			}
			else
			{
				// アーティファクト名
				ArtifactNameText.text = Main.TextManager.GetText(master.atf_skill_text_id);

				// アーティファクト効果1
				string effect01 = Main.TextManager.GetText(master.atf_skill1_result_id);
				// The %S in the template becomes the computed value for effect slot 1. The 0.##
				// format keeps at most two decimals and drops trailing zeros, so 12.50 shows 12.5
				// and 1.256 shows 1.26.
				ArtifactEffect01Text.text = effect01.Replace("%S", StatusCalculator.CalcUnitArtifactEffectValue(unitDataCache, 1).ToString("0.##"));
				
				// アーティファクト効果2
				string effect02 = Main.TextManager.GetText(master.atf_skill2_result_id);
				ArtifactEffect02Text.text = effect02.Replace("%S", StatusCalculator.CalcUnitArtifactEffectValue(unitDataCache, 2).ToString("0.##"));

				ArtifactSkillRoot.gameObject.SetActive(true);
			}
		}

		private void UpdateActiveSkillInfo()
		{
			// Skill rows show only in Normal mode, the opposite of the artifact effect block.
			if(Mode == DispMode.Normal)
			{
				ActiveSkillText.text = GetActiveSkillText();
				ActiveSkillLevelText.text = "Lv." + unitDataCache.ActiveSkillLevel.ToString();
				ActiveSkillRoot.gameObject.SetActive(true);
			}
			else
			{
				ActiveSkillRoot.gameObject.SetActive(false);
			}
		}
		
		private void UpdatePassiveSkillInfo()
		{
			if(Mode == DispMode.Normal)
			{
				PassiveSkill01Text.text = GetPassiveSkillText(1);
				PassiveSkill02Text.text = GetPassiveSkillText(2);
				// This reads the first two entries of PassiveSkillLevels, so the array needs at
				// least two; the names come from the master's two passive skill IDs.
				PassiveSkill01LevelText.text = "Lv." + unitDataCache.PassiveSkillLevels[0].ToString();
				PassiveSkill02LevelText.text = "Lv." + unitDataCache.PassiveSkillLevels[1].ToString();
				PassiveSkill01Root.gameObject.SetActive(true);
				PassiveSkill02Root.gameObject.SetActive(true);
			}
			else
			{
				PassiveSkill01Root.gameObject.SetActive(false);
				PassiveSkill02Root.gameObject.SetActive(false);
			}
		}
		
		private void UpdateSetInfo()
		{
			if(SetInfoRoot == null)
			{
				return;
			}
			
			// groupNo picks the team and deckNo the position in it, where 0 is the main unit:
			// group 2 with deckNo 0 gives ユニット2：メイン, and group 2 with deckNo 3 gives ユニット2：サポート3.
			int groupNo, deckNo;
			bool isAlliance = Main.Registry.Deck.Data.IsAllianceMenber(unitDataCache.UID, out groupNo, out deckNo);
			// A unit that is not on a team hides the root.
			if(isAlliance)
			{
				if(deckNo == 0)
				{
					this.SetInfoText.text = "ユニット" + groupNo + "：メイン";
				}
				else
				{
					this.SetInfoText.text = "ユニット" + groupNo + "：サポート" + deckNo;
				}
				this.SetInfoRoot.SetActive(true);
			}
			else
			{
				this.SetInfoRoot.SetActive(false);
			}
		}
		
		/// <summary>
		/// Both figures are computed again from the cached unit on every refresh, Atk through
		/// UnitDataHelper and the boost through StatusCalculator.
		/// </summary>
		private void UpdateParameterInfo()
		{
			// Atk
			AtkText.text = UnitDataHelper.GetAtk(unitDataCache).ToString();

			// ダメージブースト
			PowText.text = StatusCalculator.CalcUnitDamageBoost(unitDataCache, null, true).ToString();
		}

		private string GetActiveSkillText()
		{
			return Main.TextManager.GetText(masterDataCache.char_act_skill_name_id);
		}
		
		private string GetPassiveSkillText(int skillNo)
		{
			int passiveSkillID;
			// Any skillNo other than 2 falls to the first passive skill, because default shares
			// the case 1 branch.
			switch (skillNo)
			{
			case 1:
			default:
				passiveSkillID = masterDataCache.char_psv_skill1;
				break;
			case 2:
				passiveSkillID = masterDataCache.char_psv_skill2;
				break;
			}
			
			PassiveSkillMaster master = Main.MasterDataManager.GetPassiveSkillMaster(passiveSkillID);
			// A skill ID with no master record gives - in place of a name.
			if(master != null)
			{
				return Main.TextManager.GetText(master.psv_skill_text_id);				
			}
			else
			{
				return "-";
			}
		}
		
		/// <summary>
		/// Every subscribed card receives each lock event; only the card holding the matching UID
		/// refreshes, and a blank card ignores them.
		/// </summary>
		private void HandleUpdateLock(object sender, LockArgs e)
		{
			if(unitDataCache != null && unitDataCache.UID == e.UID)
			{
				UpdateUnitLockInfo();
			}
		}
	}
}
