/*
 * Two serializable helpers, not components, each bound to a few UI widgets that are assigned in
 * the inspector. Each Initialize call caches the given UnitData and fills the widgets from it, or
 * switches them to a blank state when it is null. The getters then report the cached unit and its
 * rarities, giving RarityType.None when no unit is set. The artifact helper shows the artifact
 * icon, rarity frame, level and an optional thumbnail; the unit helper shows the portrait, rarity
 * frame, attribute, an optional evolution badge and the damage boost, and opens the detail panel
 * on a long press.
 */
namespace Game.Application
{
	using global::System;
	using UnityEngine;
	using UnityEngine.UI;
	using Common;
	using Utility;

	/// <summary>
	/// Marked serializable so its widget references can be stored as a field of a Unity component
	/// and assigned in the inspector.
	/// </summary>
	[Serializable]
	public class UnitNodeContentArtifactInfo
	{
		[SerializeField]
		private Image ArtifactIcon;
		
		[SerializeField]
		private Image ArtifactFrame;

		[SerializeField]
		private Image UnitThumbnail;

		[SerializeField]
		private Text ArtifactLevelText;
		
		private UnitData unitDataCache = null;
		
		public void Initialize(UnitData unitData)
		{
			if(unitData != null)
			{
				this.unitDataCache = unitData;
				UpdateArtifactInfo();
			}
			else
			{
				this.unitDataCache = null;
				UpdateBrankInfo();
			}
		}

		/// <summary>
		/// Both rarity getters return RarityType.None while the helper is blank.
		/// </summary>
		public RarityType GetUnitRarity()
		{
			if(unitDataCache != null)
			{
				return unitDataCache.Rarity;
			}
			
			return RarityType.None;
		}
		
		public UnitData GetUnitData()
		{
			if(unitDataCache != null)
			{
				return unitDataCache;
			}
			
			return null;
		}

		public RarityType GetArtifactRarity()
		{
			if(unitDataCache != null)
			{
				return unitDataCache.ArtifactRarity;
			}
			
			return RarityType.None;
		}
		
		/// <summary>
		/// UnitThumbnail is optional, so both this method and UpdateArtifactInfo null-check it.
		/// </summary>
		private void UpdateBrankInfo()
		{
			ArtifactIcon.sprite = Main.LoadManager.Load<Sprite>(PathGenerator.GetUnitIconImagePath(0));
			ArtifactFrame.gameObject.SetActive(false);
			ArtifactLevelText.gameObject.SetActive(false);
			if(UnitThumbnail != null)
			{
				UnitThumbnail.gameObject.SetActive(false);
			}
		}

		private void UpdateArtifactInfo()
		{
			// アーティファクト情報
			int artifactID = unitDataCache.ArtifactID;
			ArtifactSkillMaster master = Main.MasterDataManager.GetArtifactSkillMaster(artifactID);
			ArtifactIcon.sprite = Main.LoadManager.Load<Sprite>(PathGenerator.GetArtifactImagePath(artifactID));

			// アーティファクトレアリティ
			RarityType rarity = master.atf_rarity;
			ArtifactFrame.sprite = Main.LoadManager.Load<Sprite>(PathGenerator.GetUnitFrameImagePath(rarity));
			// The frame and level text are re-enabled on every fill because the blank state hides
			// them; level 0 leaves the text empty and 4 gives Lv.4.
			ArtifactFrame.gameObject.SetActive(true);
			
			// アーティファクトレベル
			int artifactLevel = unitDataCache.ArtifactLevel;
			if(artifactLevel == 0)
			{
				ArtifactLevelText.text = string.Empty;
			}
			else
			{
				ArtifactLevelText.text = "Lv." + artifactLevel.ToString();
			}
			ArtifactLevelText.gameObject.SetActive(true);

			// The thumbnail shows the unit's active skill image, not its portrait.
			if(UnitThumbnail != null)
			{
				UnitThumbnail.sprite = Main.LoadManager.Load<Sprite>(PathGenerator.GetActiveSkillImagePath(unitDataCache));
				UnitThumbnail.gameObject.SetActive(true);
			}
		}
	}
	
	[Serializable]
	public class UnitNodeContentUnitInfo
	{
		[SerializeField]
		private Image UnitIcon;
		
		[SerializeField]
		private Image UnitFrame;
		
		[SerializeField]
		private Image UnitAttribute;
		
		[SerializeField]
		private Text UnitLevelText;

		[SerializeField]
		private Image UnitEvolutionIcon;
	
		[SerializeField]
		private Text UnitEvolutionText;
		
		private UnitData unitDataCache = null;
		
		public void Initialize(UnitData unitData)
		{
			if(unitData != null)
			{
				this.unitDataCache = unitData;
				UpdateUnitInfo();
			}
			else
			{
				this.unitDataCache = null;
				UpdateBrankInfo();
			}
		}

		public RarityType GetUnitRarity()
		{
			if(unitDataCache != null)
			{
				return unitDataCache.Rarity;
			}
			
			return RarityType.None;
		}
		
		public UnitData GetUnitData()
		{
			return unitDataCache;
		}

		public RarityType GetArtifactRarity()
		{
			if(unitDataCache != null)
			{
				return unitDataCache.ArtifactRarity;
			}
			
			return RarityType.None;
		}
		
		/// <summary>
		/// The blank state hides the frame, attribute and level text, and the portrait comes from
		/// the icon path for 0.
		/// </summary>
		private void UpdateBrankInfo()
		{
			UnitIcon.sprite = Main.LoadManager.Load<Sprite>(PathGenerator.GetUnitIconImagePath(0));
			UnitFrame.gameObject.SetActive(false);
			UnitAttribute.gameObject.SetActive(false);
			UnitLevelText.gameObject.SetActive(false);
			// The evolution icon is optional, as in UpdateUnitInfo.
			if(UnitEvolutionIcon != null)
			{
				UnitEvolutionIcon.gameObject.SetActive(false);
			}
		}

		private void UpdateUnitInfo()
		{
			// ユニット立ち絵サムネイル
			UnitIcon.sprite = Main.LoadManager.Load<Sprite>(PathGenerator.GetUnitIconImagePath(unitDataCache));
			
			// ユニットレアリティフレーム
			RarityType rarity = unitDataCache.Rarity;
			UnitFrame.sprite = Main.LoadManager.Load<Sprite>(PathGenerator.GetUnitFrameImagePath(rarity));
			UnitFrame.gameObject.SetActive(true);
			
			// ユニット属性
			if(unitDataCache.CharacterType == CharacterType.Playable ||
				unitDataCache.CharacterType == CharacterType.CharacterMaterial)
			{
				AttributeType attribute = unitDataCache.Attribute;
				UnitAttribute.sprite = Main.LoadManager.Load<Sprite>(PathGenerator.GetAttributionImagePath(attribute));
				UnitAttribute.gameObject.SetActive(true);
			}
			else
			{
				UnitAttribute.gameObject.SetActive(false);
			}
		
			// UnitEvolutionText is written only when the icon is assigned; a positive count such
			// as 3 shows 3, and 0 hides the icon.
			if(UnitEvolutionIcon != null)
			{
				if(0 < unitDataCache.EvolutionNum)
				{
					UnitEvolutionText.text = unitDataCache.EvolutionNum.ToString();
					UnitEvolutionIcon.gameObject.SetActive(true);
				}
				else
				{
					UnitEvolutionIcon.gameObject.SetActive(false);
				}
			}	

            // ダメージブースト
            int damage_boost = unitDataCache.DamageBoost;
			// A damage boost of 0 leaves the text empty and 5 gives +5; the text is re-enabled
			// because the blank state hides it.
			if(damage_boost == 0)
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
        /// Finds the detail panel by its scene object name on every press and passes the cached
        /// unit, which is null when the helper is blank.
        /// </summary>
        public void OnLongPressUnitIcon()
        {
			GameObject.Find("CharacterDetailInfo").GetComponent<CharacterDetailInfomation>().startCharacterDetailInfomation(unitDataCache);
        }
    }
}
