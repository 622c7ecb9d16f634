/*
 * Builds resource path strings for audio, static data, prefabs, sprites and text keys from ids,
 * enums and unit records. It loads nothing itself. Every method is static and returns a
 * slash-separated string with no file extension. Each string joins a fixed folder prefix to one of
 * three things: a literal name, a name returned by FileNameGenerator, or an id padded with a
 * numeric format string. Some methods read master data through Main.MasterDataManager to choose
 * the name, and the unit-icon methods dispatch on character type to rarity- or attribute-specific
 * helpers. No state is kept between calls.
 */
using System;
using UnityEngine;
using Game.Application.Model;
using System.Runtime.CompilerServices;

namespace Game.Application.Utility
{
	/// <summary>
	/// Has no fields and only static methods, so callers use it without creating an instance.
	/// </summary>
	public class PathGenerator
	{
		#region LocalData系
		/// <summary>
		/// ロゴSEのパスを取得
		/// </summary>
		public static string GetLogoSePath()
		{
			// Only the folder prefix is fixed here; the file name part is whatever
			// FileNameGenerator.GetLogoSeRandom returns on this call.
			return "LocalData/Audio/SE/Logo/" + FileNameGenerator.GetLogoSeRandom();
		}

		/// <summary>
		/// ロード中SEのパスを取得
		/// </summary>
		public static string GetLoadingSePath()
		{
			return "LocalData/Audio/SE/Loading/" + FileNameGenerator.GetLoadingSeRandom();
		}

		/// <summary>
		/// SpineAnimParamDataのパスを取得
		/// </summary>
		public static string GetSpineAnimParamDataPath()
		{
			// The static-data getters that follow take no argument and return a fixed literal, so
			// each call yields the same string.
			return ("LocalData/StaticData/SpineAnimParamData");
		}
		
		/// <summary>
		/// 所属ゴールドのスタティックデータパス
		/// </summary>
		public static string GetAllianceGoldStaticData()
		{
			return ("LocalData/StaticData/ResultAllianceGoldData");
		}
		
		/// <summary>
		/// タップによる割合ダメージ量パス
		/// </summary>
		public static string GetTapDamageStaticData()
		{
			return ("LocalData/StaticData/ResultTapDamageData");
		}
		
		/// <summary>
		/// 敵のHP総量パス
		/// </summary>
		public static string GetEnemyHpStaticData()
		{
			return ("LocalData/StaticData/ResultEnemyHpData");
		}
		
		/// <summary>
		/// 敵がもたらすゴールドパス
		/// </summary>
		public static string GetEnemyGoldStaticData()
		{
			return ("LocalData/StaticData/ResultEnemyGoldData");
		}
		
		/// <summary>
		/// 進化素材価格マスターデータ
		/// </summary>
		public static string GetEvolutionStaticData()
		{
			return ("LocalData/StaticData/ResultEvolutionData");
		}
		
		/// <summary>
		/// Selects one of sixteen passive-skill gold tables by the enum's integer value.
		/// </summary>
		public static string GetPassiveSkillGoldStaticData( Common.PassiveSkillGoldType type )
		{
			// The array order is the lookup key, with index equal to (int)type, so entries must
			// stay in step with the enum's declared values. Rarities N, R, SR and UR each take
			// four consecutive slots in the order L1, L2, H1, H2. A type whose integer value is 5
			// picks ResultPassiveSkillGoldData_R_L2. A value below 0 or above 15 throws
			// IndexOutOfRangeException.
			string[] staticDataNameArray = new string[]{
				"ResultPassiveSkillGoldData_N_L1",
				"ResultPassiveSkillGoldData_N_L2",
				"ResultPassiveSkillGoldData_N_H1",
				"ResultPassiveSkillGoldData_N_H2",
				"ResultPassiveSkillGoldData_R_L1",
				"ResultPassiveSkillGoldData_R_L2",
				"ResultPassiveSkillGoldData_R_H1",
				"ResultPassiveSkillGoldData_R_H2",
				"ResultPassiveSkillGoldData_SR_L1",
				"ResultPassiveSkillGoldData_SR_L2",
				"ResultPassiveSkillGoldData_SR_H1",
				"ResultPassiveSkillGoldData_SR_H2",
				"ResultPassiveSkillGoldData_UR_L1",
				"ResultPassiveSkillGoldData_UR_L2",
				"ResultPassiveSkillGoldData_UR_H1",
				"ResultPassiveSkillGoldData_UR_H2",
			};
			// For index 0 the result is "LocalData/StaticData/ResultPassiveSkillGoldData_N_L1".
			return "LocalData/StaticData/" + staticDataNameArray[(int)type];
		}
		#endregion
		#region プレハブ系
		/// <summary>
		/// The id is passed straight to FileNameGenerator.GetCharacterFileName with no check here,
		/// and its result is appended to the prefab folder.
		/// </summary>
		public static string GetCharacterFilePath( int id )
		{
			string path = "Prefabs/Character/" + FileNameGenerator.GetCharacterFileName( id );
			
			return path;
		}
		
		/// <summary>
		/// Same shape as GetCharacterFilePath but under the Prefabs/Enemy folder.
		/// </summary>
		public static string GetEnemyFilePath( int id )
		{
			string path = "Prefabs/Enemy/" + FileNameGenerator.GetEnemyFileName( id );
			
			return path;
		}
		#endregion

		#region 背景画像系
		/// <summary>
		/// 背景IDからパスを取得
		/// </summary>
		public static string GetBgImagePath(int bgId)
		{
			// This overload resolves the name through FileNameGenerator. The string overload below
			// uses an already-known name, so both yield paths in the same folder.
			string path = "Sprite/Stage/bg/" + FileNameGenerator.GetBgImageName(bgId);
			return path;
		}

		/// <summary>
		/// ファイル名からパスを取得
		/// </summary>
		public static string GetBgImagePath(string bgFileName)
		{
			// bgFileName is appended unchanged, with no suffix added, unlike the banner overload.
			string path = "Sprite/Stage/bg/" + bgFileName;
			return path;
		}
		
		/// <summary>
		/// 背景バナーIDからパスを取得
		/// </summary>
		public static string GetBgBannerImagePath(int bgId)
		{
			// The whole name comes from FileNameGenerator; no suffix is added here.
			string path = "Sprite/Stage/bg/Banner/" + FileNameGenerator.GetBgBannerImageName( bgId );
			return path;
		}
		
		/// <summary>
		/// 背景名からパスを取得
		/// </summary>
		public static string GetBgBannerImagePath(string bgFileName)
		{
			// This overload appends "_area" itself, so pass the base background name rather than a
			// banner file name: "forest" becomes "Sprite/Stage/bg/Banner/forest_area".
			string path = "Sprite/Stage/bg/Banner/" + bgFileName + "_area";
			return path;
		}
		
		/// <summary>
		/// ファイル名からパスを取得
		/// </summary>
		public static string GetRetroBgImagePath(string bgFileName)
		{
			// Uses the Sheet subfolder and appends "_area2", so "forest" gives
			// "Sprite/Stage/bg/Sheet/forest_area2".
			return "Sprite/Stage/bg/Sheet/" + bgFileName + "_area2";
		}
		#endregion
		
		#region ステージインフォ系
		/// <summary>
		/// ステージインフォのアイコンパス
		/// </summary>
		public static string GetStageImfoIconPath(int area, int stage)
		{
			// The "00" format pads each number to at least two digits without truncating: area 3
			// and stage 12 give ICON_AREA03_STAGE12, while stage 105 gives STAGE105.
			return "Sprite/Stage/Icons/Stage/ICON_AREA" + area.ToString("00") + "_STAGE" + stage.ToString("00");
		}
		#endregion
		
		#region スキル系
		/// <summary>
		/// アクティブスキル画像パスを取得
		/// </summary>
		public static string GetActiveSkillImagePath(UnitData unitData)
		{
			// unitData must be non-null here. Only the three listed types have an active-skill
			// image, and Artifact and ArtifactMaterial share one icon regardless of the unit. Any
			// other type, such as the material types, falls through to string.Empty, which callers
			// must handle.
			switch( unitData.CharacterType )
			{
				case Common.CharacterType.Playable:
					return GetActiveSkillImagePathForPlayable( unitData.ID );
					
				case Common.CharacterType.Artifact:
					return GetActiveSkillImagePathForArtifactCharacter();
					
				case Common.CharacterType.ArtifactMaterial:
					return GetActiveSkillImagePathForArtifactCharacter();
			}
		
			return string.Empty;
		}
		
		/// <summary>
		/// アクティブスキルのカットイン画像パスを取得
		/// </summary>
		public static string GetActiveSkillCutinImagePath(int charaId)
		{
			// The folder prefix is joined to whatever
			// FileNameGenerator.GetActiveSkillCutinImageName returns for the id.
			string path = "Sprite/Stage/Telop/SkillCutIn/" + FileNameGenerator.GetActiveSkillCutinImageName(charaId);
			return path;
		}
	
		/// <summary>
		/// キャラクターのアクティブスキル画像パスを取得
		/// </summary>
		public static string GetActiveSkillImagePathForPlayable(int charaId)
		{
			string path = "Sprite/Stage/Icons/SkillActive/" + FileNameGenerator.GetActiveSkillIconImageName(charaId);
			return path;
		}

		/// <summary>
		/// カード化キャラクターのアクティブスキル画像パスを取得
		/// </summary>
		public static string GetActiveSkillImagePathForArtifactCharacter()
		{
			// Reuses the playable icon naming with the fixed id 9000, so every artifact character
			// shares the image FileNameGenerator names for that id.
			string path = "Sprite/Stage/Icons/SkillActive/" + FileNameGenerator.GetActiveSkillIconImageName( 9000 );
			return path;
		}
		#endregion
		
		#region 属性系
		/// <summary>
		/// 属性アイコン画像パスを取得
		/// </summary>
		public static string GetAttributionImagePath( Common.AttributeType type )
		{
			// Starts as string.Empty, so any attribute other than Fire, Earth or Water returns an
			// empty path. Earth maps to the icon_attribute_wood asset.
			string path = string.Empty;
			switch (type)
			{
				case Common.AttributeType.Fire:
				{
					path = "Sprite/Stage/Elements/icon_attribute_fire";
					break;
				}
				case Common.AttributeType.Earth:
				{
					path = "Sprite/Stage/Elements/icon_attribute_wood";
					break;
				}
				case Common.AttributeType.Water:
				{
					path = "Sprite/Stage/Elements/icon_attribute_water";
					break;
				}
			}
			return path;
		}
		#endregion
		
		#region ユニットアイコン画像 XS(64x64)
		/// <summary>
		/// ユニットアイコン画像パスを取得
		/// </summary>
		public static string GetUnitIconImagePath( UnitData unitData )
		{
			// A null unit is treated like id 0, which GetUnitIconImagePathForPlayable turns into
			// the blank square frame.
			if (unitData==null) return GetUnitIconImagePathForPlayable( 0 );
			
			// Each type routes to a helper keyed by different data: playables by ID, artifacts by
			// rarity, character materials by rarity and attribute, and evolution materials by
			// rarity. Types not listed return string.Empty.
			switch( unitData.CharacterType )
			{
				case Common.CharacterType.Playable:
					return GetUnitIconImagePathForPlayable( unitData.ID );
					
				case Common.CharacterType.Artifact:
					return GetUnitIconImagePathForArtifactCharacter( unitData.Rarity );
					
				case Common.CharacterType.ArtifactMaterial:
					return GetUnitIconImagePathForArtifactCharacter( unitData.Rarity );
					
				case Common.CharacterType.CharacterMaterial:
					return GetUnitIconImagePathForCharacterMaterial( unitData.Rarity, unitData.Attribute );
					
				case Common.CharacterType.EvolutionMaterial:
					return GetUnitIconImagePathForEvolutionMaterial( unitData.Rarity );
			}
		
			return string.Empty;
		}
		
		/// <summary>
		/// ユニットアイコン画像パスを取得
		/// </summary>
		public static string GetUnitIconImagePath( int id )
		{
			// Id 0 short-circuits before any master-data lookup and yields the blank frame path.
			if (id == 0) return GetUnitIconImagePathForPlayable( id );
			
			//マスターからデータ抜く
			CharacterMasterData masterData =  Main.MasterDataManager.GetCharacterMasterData(id);
			
			// The master record is routed the same way as the UnitData overload, using char_type,
			// char_id, char_rarity and char_attr.
			switch( masterData.char_type )
			{
				case Common.CharacterType.Playable:
					return GetUnitIconImagePathForPlayable( masterData.char_id );
					
				case Common.CharacterType.Artifact:
					return GetUnitIconImagePathForArtifactCharacter( masterData.char_rarity );
					
				case Common.CharacterType.ArtifactMaterial:
					return GetUnitIconImagePathForArtifactCharacter( masterData.char_rarity );
					
				case Common.CharacterType.CharacterMaterial:
					return GetUnitIconImagePathForCharacterMaterial( masterData.char_rarity, masterData.char_attr );
					
				case Common.CharacterType.EvolutionMaterial:
					return GetUnitIconImagePathForEvolutionMaterial( masterData.char_rarity );
			}
		
			return string.Empty;
		}

		/// <summary>
		/// キャラクターのユニットアイコン画像パスを取得
		/// </summary>
		public static string GetUnitIconImagePathForPlayable(int id)
		{
			// Id 0 marks an empty slot and returns the blank frame asset. Other ids are padded to
			// four digits, so 12 gives ICON_CH_GROW_0012, while 12345 stays ICON_CH_GROW_12345.
			if (id == 0) return "_DesignAct/cmn_unitframe_square_blank";
			return "Sprite/Stage/Icons/Grow_S/ICON_CH_GROW_" + id.ToString("0000");
		}

		/// <summary>
		/// カード化キャラクターのユニットアイコン画像パスを取得
		/// </summary>
		public static string GetUnitIconImagePathForArtifactCharacter( Common.RarityType rarity )
		{
			// Artifact icons sit among the grow icons under ids 9000 to 9003, one per rarity. Any
			// rarity outside N, R, SR and UR falls back to 9000.
			int id;
			switch( rarity )
			{
				case Common.RarityType.N:
					id = 9000;
					break;
					
				case Common.RarityType.R:
					id = 9001;
					break;
					
				case Common.RarityType.SR:
					id = 9002;
					break;
					
				case Common.RarityType.UR:
					id = 9003;
					break;
					
				default:
					id = 9000;
					break;
			}
		
			return "Sprite/Stage/Icons/Grow_S/ICON_CH_GROW_" + id.ToString("0000");
		}

		/// <summary>
		/// 属性強化素材ユニットのユニットアイコン画像パスを取得
		/// </summary>
		public static string GetUnitIconImagePathForCharacterMaterial( Common.RarityType rarity, Common.AttributeType attr )
		{
			// Attribute codes are 2, 3 and 4 for Fire, Earth and Water; an unknown attribute falls
			// back to 2.
			int attrId;
			switch( attr )
			{
				case Common.AttributeType.Fire:
					attrId = 2;
					break;
					
				case Common.AttributeType.Earth:
					attrId = 3;
					break;
					
				case Common.AttributeType.Water:
					attrId = 4;
					break;
					
				default:
					attrId = 2;
					break;
			}
		
			// The rarity enum's name is used verbatim, so SR with Water gives
			// ICON_CH_POWERUP_SR_0004, and renaming an enum member changes the path.
			return "Sprite/Stage/Icons/Powerup/ICON_CH_POWERUP_" + rarity.ToString() + "_" + attrId.ToString("0000");
		}

		/// <summary>
		/// 進化素材ユニットのユニットアイコン画像パスを取得
		/// </summary>
		public static string GetUnitIconImagePathForEvolutionMaterial( Common.RarityType rarity )
		{
			// Rarity maps to 0 through 3 in order, defaulting to 0; UR gives
			// ICON_CH_EVOLUTION_0003.
			int id;
			switch( rarity )
			{
				case Common.RarityType.N:
					id = 0;
					break;
					
				case Common.RarityType.R:
					id = 1;
					break;
					
				case Common.RarityType.SR:
					id = 2;
					break;
					
				case Common.RarityType.UR:
					id = 3;
					break;
					
				default:
					id = 0;
					break;
			}
		
			return "Sprite/Stage/Icons/Evolution/ICON_CH_EVOLUTION_" + id.ToString("0000");
		}
		#endregion
		
		#region ユニットアイコン画像 L(176x176)
		/// <summary>
		/// ユニットアイコン画像パスを取得
		/// </summary>
		public static string GetUnitIconLargeImagePath(int id)
		{
			// Uses the same blank-frame rule for id 0 as the small icon. Other ids use the Grow_L
			// folder and the ICON_CH_UNIT_ prefix.
			if (id == 0) return "_DesignAct/cmn_unitframe_square_blank";
			return "Sprite/Stage/Icons/Grow_L/ICON_CH_UNIT_" + id.ToString("0000");
		}

		/// <summary>
		/// ユニットアイコン画像パスを取得
		/// </summary>
		public static string GetUnitNoneIconImagePath()
		{
			return "_DesignAct/cmn_unitframe_square_none";
		}

		/// <summary>
		/// リーダーユニットアイコン画像パスを取得
		/// </summary>
		public static string GetLeaderUnitIconImagePath(int id)
		{
			// Leader slots use the long blank frame for id 0. Other ids reuse the large square
			// icon path, which is only reached here with a nonzero id.
			if (id == 0) return "_DesignAct/cmn_unitframe_long_blank";
			return GetUnitIconLargeImagePath(id);
		}

		/// <summary>
		/// ユニットフレーム画像パスを取得
		/// </summary>
		public static string GetUnitFrameImagePath(Common.RarityType type)
		{
			// Unlisted rarities return string.Empty. UR maps to the _ssr frame asset.
			string path = string.Empty;
			switch (type)
			{
				case Common.RarityType.N:
					{
						path = "_DesignAct/cmn_unitframe_square_n"; break;
					}
				case Common.RarityType.R:
					{
						path = "_DesignAct/cmn_unitframe_square_r"; break;
					}
				case Common.RarityType.SR:
					{
						path = "_DesignAct/cmn_unitframe_square_sr"; break;
					}
				case Common.RarityType.UR:
					{
						path = "_DesignAct/cmn_unitframe_square_ssr"; break;
					}

			}
			return path;
		}

		/// <summary>
		/// リーダーユニットフレーム画像パスを取得
		/// </summary>
		public static string GetLeaderUnitFrameImagePath(Common.RarityType type)
		{
			// Same rarity mapping as GetUnitFrameImagePath, but with the long frame assets; UR
			// again maps to _ssr.
			string path = string.Empty;
			switch (type)
			{
				case Common.RarityType.N:
					{
						path = "_DesignAct/cmn_unitframe_long_n"; break;
					}
				case Common.RarityType.R:
					{
						path = "_DesignAct/cmn_unitframe_long_r"; break;
					}
				case Common.RarityType.SR:
					{
						path = "_DesignAct/cmn_unitframe_long_sr"; break;
					}
				case Common.RarityType.UR:
					{
						path = "_DesignAct/cmn_unitframe_long_ssr"; break;
					}

			}
			return path;
		}
		#endregion
		
		#region アイテム系
		/// <summary>
		/// アイテムアイコン画像パスを取得
		/// </summary>
		public static string GetArtifactImagePath(int id)
		{
			// Id 0 returns the empty-slot frame without touching master data. Other ids take the
			// icon name from the ArtifactSkillMaster record's atf_skill_icon field.
			if (id == 0) return "_DesignAct/cmn_unitframe_square_none";
			
			ArtifactSkillMaster masterData = Main.MasterDataManager.GetArtifactSkillMaster(id);
			
			string path = "Sprite/Stage/Icons/Artifact/" + masterData.atf_skill_icon;
			
			return path;
		}
		#endregion
		
		#region キャラクター系
		/// <summary>
		/// カード画像パスを取得
		/// </summary>
		public static string GetCardImagePath(int id)
		{
			// Id 0 yields the same string the general branch would, card_ch0000. Other ids are
			// padded to four digits.
			if (id == 0) return "Sprite/Stage/Cards/card_ch0000";
			return "Sprite/Stage/Cards/card_ch" + id.ToString("0000");
		}
		
		/// <summary>
		/// ブック表紙画像パスを取得
		/// </summary>
		public static string GetBookCoverImagePath(int charaId)
		{
			// The image depends on the character's char_src book type from master data, not on the
			// id itself. Three types have dedicated assets, with Magic using the deathmetal one,
			// and every other value gets the leather variant.
			Common.BookType type = Main.MasterDataManager.GetCharacterMasterData( charaId ).char_src;
			
			switch( type ) 
			{
				case Common.BookType.Japanese:
					return "_DesignAct/CharacterDetailImfomation/character_status_base_japanese";
					
				case Common.BookType.Oriental:
					return "_DesignAct/CharacterDetailImfomation/character_status_base_oriental";
					
				case Common.BookType.Magic:
					return "_DesignAct/CharacterDetailImfomation/character_status_base_deathmetal";
					
				default:
					return "_DesignAct/CharacterDetailImfomation/character_status_base_leather";
			}
		}
		
		/// <summary>
		/// ブック帯画像パスを取得
		/// </summary>
		public static string GetBookObiImagePath(int charaId)
		{
			// Uses the same book-type mapping as GetBookCoverImagePath but with the param assets,
			// so the two switches should change together.
			Common.BookType type = Main.MasterDataManager.GetCharacterMasterData( charaId ).char_src;
			
			switch( type ) 
			{
				case Common.BookType.Japanese:
					return "_DesignAct/CharacterDetailImfomation/character_status_param_japanese";
					
				case Common.BookType.Oriental:
					return "_DesignAct/CharacterDetailImfomation/character_status_param_oriental";
					
				case Common.BookType.Magic:
					return "_DesignAct/CharacterDetailImfomation/character_status_param_deathmetal";
				
				default:
					return "_DesignAct/CharacterDetailImfomation/character_status_param_leather";
			}
		}

		public static string GetBookTitleImagePath(int charaId)
		{
			// There is no id 0 case here, so 0 simply gives booktitle_ch0000.
			return "_DesignAct/CharacterDetailImfomation/booktitle_ch" + charaId.ToString("0000");
		}
		#endregion

		#region ファクトリーテロップ系
		/// <summary>
		/// CharacterFactoryのテロップ画像パスを取得
		/// </summary>
		public static string GetCharacterFactoryTelopMessage(int type)
		{
			// Values 0, 1 and 2 pick distinct telops; every other value, negative ones included,
			// gives the evolution telop.
			switch( type )
			{
				case 0:
					return "_DesignAct/cmn_big_minisuccess";
					
				case 1:
					return "_DesignAct/cmn_big_success";
					
				case 2:
					return "_DesignAct/cmn_big_failure";
					
				default:
					return "_DesignAct/cmn_big_evolution";
			}
		}
		#endregion

		#region プロフィール文章系
		/// <summary>
		/// スリーサイズのパスを取得
		/// </summary>
		public static string GetWord_Character3Size(int charaId)
		{
			// The profile methods return bare keys with no folder, built from a fixed prefix and
			// the four-digit padded id: charaId 7 gives char_prof_3size_ch0007.
			return "char_prof_3size_ch" + charaId.ToString("0000");
		}

		/// <summary>
		/// 血液型のパスを取得
		/// </summary>
		public static string GetWord_CharacterBloodType(int charaId)
		{
			return "char_prof_3blood_ch" + charaId.ToString("0000");
		}

		/// <summary>
		/// 生年月日のパスを取得
		/// </summary>
		public static string GetWord_CharacterBirthday(int charaId)
		{
			return "char_prof_3birthday_ch" + charaId.ToString("0000");
		}

		/// <summary>
		/// 身長のパスを取得
		/// </summary>
		public static string GetWord_CharacterHeight(int charaId)
		{
			return "char_prof_3height_ch" + charaId.ToString("0000");
		}

		/// <summary>
		/// 体重のパスを取得
		/// </summary>
		public static string GetWord_CharacterWeight(int charaId)
		{
			return "char_prof_3weight_ch" + charaId.ToString("0000");
		}

		/// <summary>
		/// 所属のパスを取得
		/// </summary>
		public static string GetWord_CharacterAlliance(int charaId)
		{
			return "char_prof_3group_ch" + charaId.ToString("0000");
		}

		/// <summary>
		/// 今日のテーマ題名のパスを取得
		/// </summary>
		public static string GetWord_CharacterFavoriteTitle(int charaId)
		{
			// The title and detail keys use a free_ prefix instead of the 3 prefix used by the
			// other profile keys.
			return "char_prof_free_title_ch" + charaId.ToString("0000");
		}

		/// <summary>
		/// 今日のテーマのパスを取得
		/// </summary>
		public static string GetWord_CharacterFavoriteWord(int charaId)
		{
			return "char_prof_free_detail_ch" + charaId.ToString("0000");
		}

		/// <summary>
		/// プロフィールのパスを取得
		/// </summary>
		public static string GetWord_CharacterProfile(int charaId)
		{
			return "char_prof_3profile_ch" + charaId.ToString("0000");
		}
		#endregion

		/// <summary>
		/// キャラクターの立ち絵画像パスを取得
		/// </summary>
		public static string GetCharacterIllustrationImagePath(int id)
		{
			// Id 0 returns the same string the general branch would produce, ch_0000. Other ids
			// are padded to four digits, so 42 gives ch_0042.
			if (id == 0) return "Scenario/Texture/Character/ch_0000";
			return "Scenario/Texture/Character/ch_" + id.ToString("0000");
		}
	}
}
