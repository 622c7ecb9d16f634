/*
 * Row types for the game's master data tables, one property per CSV column. Alongside them are a
 * scenario table with lookups by character and episode, a BigInteger row for level or stage
 * tables, and a Unity-serialized list of Spine animation parameters held on a prefab component.
 * Columns such as rarity, attribute and skill type are typed as enums rather than raw numbers.
 */
using System.Collections.Generic;
using System.Numerics;
using UnityEngine;
using Game.System;
using Game.Application.Common;

namespace Game.Application
{
	// マスターデータの行（プロパティ名はCSVのヘッダと同じ）

	public class CharacterMasterData : MasterDataBase
	{
		public int char_id { get; set; }
		public CharacterType char_type { get; set; }
		/// <summary>
		/// CharaICON passes this rarity straight to the frame image path, so it decides which frame
		/// a character icon shows.
		/// </summary>
		public RarityType char_rarity { get; set; }
		public AttributeType char_attr { get; set; }
		public BookType char_src { get; set; }
		public int char_atk { get; set; }
		public float char_atk_intvl { get; set; }
		public int char_act_skill_id { get; set; }
		public int char_psv_skill1 { get; set; }
		public int char_psv_skill2 { get; set; }
		/// <summary>
		/// This is a text key, not display text; ContentsPage passes it to TextManager.GetText to
		/// get the shown name.
		/// </summary>
		public string char_text_id { get; set; }
		public string char_act_skill_name_id { get; set; }
		public string char_act_skill_txt_id1 { get; set; }
		public string char_act_skill_txt_id2 { get; set; }
	}

	public class ActiveSkillMaster : MasterDataBase
	{
		public int act_skill_id { get; set; }
		public SkillType act_skill_base { get; set; }
		public float act_skill_time { get; set; }
		public float act_skill_cltime { get; set; }
		public float act_skill_coef_ini { get; set; }
		public float act_skill_coef_lvinc { get; set; }
		public int act_skill_rels_unitlv { get; set; }
		public string act_skill_result_id { get; set; }
	}

	public class PassiveSkillMaster : MasterDataBase
	{
		public int psv_skill_id { get; set; }
		public SkillType psv_skill_base { get; set; }
		public float psv_skill_coef_ini { get; set; }
		public float psv_skill_coef_lvinc { get; set; }
		public PassiveSkillGoldType psv_skill_gold_type { get; set; }
		public string psv_skill_icon { get; set; }
		public string psv_skill_text_id { get; set; }
		public string psv_skill_result_id { get; set; }
	}

	public class ArtifactSkillMaster : MasterDataBase
	{
		public int atf_skill_id { get; set; }
		public RarityType atf_rarity { get; set; }
		public SkillType atf_skill1_base { get; set; }
		public SkillType atf_skill2_base { get; set; }
		public string atf_skill_icon { get; set; }
		public string atf_skill_text_id { get; set; }
		public string atf_skill1_result_id { get; set; }
		public string atf_skill2_result_id { get; set; }
	}

	public class BaseSkillMaster : MasterDataBase
	{
		public SkillType base_skill_type { get; set; }
		public string base_skill_text_id { get; set; }
	}

	public class AreaMaster : MasterDataBase
	{
		public int area_id { get; set; }
		public int area_stage { get; set; }
		public int area_wave { get; set; }
		/// <summary>
		/// The ten enemy columns and three boss columns are separate properties, so a longer list
		/// needs new properties with matching CSV headers.
		/// </summary>
		public int area_emy1 { get; set; }
		public int area_emy2 { get; set; }
		public int area_emy3 { get; set; }
		public int area_emy4 { get; set; }
		public int area_emy5 { get; set; }
		public int area_emy6 { get; set; }
		public int area_emy7 { get; set; }
		public int area_emy8 { get; set; }
		public int area_emy9 { get; set; }
		public int area_emy10 { get; set; }
		public int area_boss1 { get; set; }
		public int area_boss2 { get; set; }
		public int area_boss3 { get; set; }
		public string area_file { get; set; }
		public int area_image_no { get; set; }
		public string area_text_id { get; set; }
		public int area_requirement1 { get; set; }
		public int area_requirement2 { get; set; }
	}

	public class BossorderMaster : MasterDataBase
	{
		public int stage_num { get; set; }
		public int sp_boss_pos { get; set; }
	}

	public class EnemyMasterData : MasterDataBase
	{
		public int emy_id { get; set; }
		public int emy_attr { get; set; }
		public string emy_file { get; set; }
		public float emy_scale { get; set; }
		public string emy_text_id { get; set; }
	}

	public class StageCommonParameter : MasterDataBase
	{
		public float emy2d_min_rate { get; set; }
		public float emy2d_max_rate { get; set; }
		public float emy2d_max_stg { get; set; }
		public float emy2d_rate2 { get; set; }
		public float emy2d_rate3 { get; set; }
		public int area_enemy_pack_num { get; set; }
		/// <summary>
		/// The two gold values are doubles, while the other rates in this row are floats.
		/// </summary>
		public double emy_gold1 { get; set; }
		public double emy_gold2 { get; set; }
		public float goldgolem_base_rate { get; set; }
		public float svgold_time_min { get; set; }
		public float svgold_time_max { get; set; }
		public float svgold_icon_s_time { get; set; }
		public float svgold_icon_m_time { get; set; }
		public float boss_timelimit { get; set; }
	}

	public class TroopsCommonParameter : MasterDataBase
	{
		public float crt_prob_base { get; set; }
		public float auto_atk_time_off { get; set; }
		public float auto_atk_decr_off { get; set; }
	}

	public class BokosukaCommonParameter : MasterDataBase
	{
		public float boko_timelimit { get; set; }
		public float boko_ini_damage_ratio { get; set; }
		public int boko_ratioup_tap_num { get; set; }
		public float boko_damage_up_ratio { get; set; }
		public float boko_tapbonus_prob { get; set; }
		public float boko_tapbonus_damage_up_ratio { get; set; }
		public float element_samebonus_num { get; set; }
		public float element_support_need { get; set; }
	}

	public class TextMaster : MasterDataBase
	{
		/// <summary>
		/// Each row holds one text key with its Japanese and English strings side by side.
		/// </summary>
		public string text_id { get; set; }
		public string jpn_text_content { get; set; }
		public string eng_text_content { get; set; }
	}

	public class NGWordMaster : MasterDataBase
	{
		public string ng_word { get; set; }
	}

	/// <summary>
	/// scenario_chara_id is 0 for the main story; character episodes count from 1.
	/// </summary>
	public class ScenarioMaster : MasterDataBase
	{
		public int scenario_id { get; set; }
		public int scenario_chara_id { get; set; }
		public int scenario_chapter { get; set; }
		public int scenario_episode { get; set; }
		public string scenario_label { get; set; }
		public string scenario_title_id { get; set; }
		public int scenario_open_day { get; set; }
	}

	/// <summary>
	/// Adds lookups by character and episode over the rows inherited as masterDataList.
	/// </summary>
	public class ScenarioMasterTable : MasterDataTable<ScenarioMaster>
	{
		public string GetCharacterScenarioName(int charaId, int index)
		{
			// Find returns null when no row matches, so this lookup and the title lookup then
			// throw a NullReferenceException instead of returning an empty result.
			return Find(charaId, index).scenario_label;
		}

		public string GetCharacterScenarioTitle(int charaId, int index)
		{
			return Main.TextManager.GetText(Find(charaId, index).scenario_title_id);
		}

		private ScenarioMaster Find(int charaId, int index)
		{
			// index is compared with scenario_episode, so callers pass the episode number, and a
			// charaId of 0 searches the main story rows. If several rows share the same character
			// and episode, List.Find returns the first one in list order.
			return masterDataList.Find(x => x.scenario_chara_id == charaId && x.scenario_episode == index);
		}
	}

	/// <summary>
	/// One row of a LocalData/StaticData table: the value for a level or stage, in row order.
	/// </summary>
	public class StaticDataValue : MasterDataBase
	{
		/// <summary>
		/// BigInteger holds values of any size, beyond the range of long.
		/// </summary>
		public BigInteger value { get; set; }
	}

	/// <summary>
	/// Inside namespace Game.Application the name System resolves to Game.System, so the global::
	/// prefix is needed to reach System.Serializable.
	/// </summary>
	[global::System.Serializable]
	public class SpineAnimParam
	{
		/// <summary>
		/// These are public fields on a Serializable class, so Unity stores them in the prefab and
		/// shows them in the Inspector.
		/// </summary>
		public int cancelFrame;
		public bool isUseCancelFrame;
	}

	/// <summary>
	/// The component of the data prefab LocalData/StaticData/SpineAnimParamData (Resources.Load gives prefab components).
	/// </summary>
	public class SpineAnimParamData : MonoBehaviour
	{
		/// <summary>
		/// Unity serializes this list because SpineAnimParam is marked Serializable, and the list
		/// keeps the order the prefab stores.
		/// </summary>
		public List<SpineAnimParam> param;
	}
}
