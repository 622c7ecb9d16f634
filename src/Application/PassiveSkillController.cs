/*
 * Tracks passive skills in two dictionaries keyed by integer handles, one for the character's own
 * skills and one for skills of an external character fighting alongside. Registering looks up
 * master data by id, builds the skill, stores it under a new handle and sends a start event.
 * Update ages every skill, removes those whose time has run out and sends an end event for each
 * dictionary that lost any. GetSkillEffectValue adds up valid skills of one type from either
 * dictionary or from both.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Game.Application.Event;
using Game.Application.Common;

namespace Game.Application
{
	public class PassiveSkillController
	{
		/// <summary>
		/// Returned by the register methods when the id has no master data; real handles start at
		/// 1.
		/// </summary>
		public const int INVALID_SKILL_HANDLE = -1;

		/// <summary>
		/// Selects which dictionary GetSkillEffectValue reads; TOTAL reads both.
		/// </summary>
		public enum CheckType
		{
			CHARACTER_SKILL,
			EXTERNAL_SKILL,
			TOTAL,
		}

		/// <summary>
		/// Last handle given out for Skills, with 0 meaning none yet; externalSkillHandle does the
		/// same for ExternalSkills.
		/// </summary>
		private int skillHandle;
		private int externalSkillHandle;
		//********
		//辞書
		//パッシブスキルのデータ
		//********
		public Dictionary<int, PassiveSkillData> Skills {
			get;
			private set;
		}
		public Dictionary<int, PassiveSkillData> ExternalSkills {
			get;
			private set;
		}

		//********
		//関数
		//********
		public PassiveSkillController(){
			//----
			//辞書のインスタンス化
			//----
			Skills = new Dictionary<int, PassiveSkillData> ();
			ExternalSkills = new Dictionary<int, PassiveSkillData> ();

			skillHandle = 0;
			externalSkillHandle = 0;
		}

		//********
		//関数
		//********
		//毎フレーム
		public void Update(float delta)
		{
			UpdatePassiveSkill (delta);
			UpdateExternalPassiveSkill (delta);
		}

		//パッシブスキルの登録
		//条件：パッシブスキルスキルの持続時間が無限=（- 1）の場合は、スキルを削除するまでスキルの効果あり
		public int RegisterSkill(int id, int level = 0, float time = -1)
		{
			// The default time of -1 keeps the skill until EraseSkill removes it, since
			// PassiveSkillData.UpdateTime ignores a negative duration. The level is applied after
			// construction, which recomputes EffectValue from the master coefficients.
			int ret = INVALID_SKILL_HANDLE;
			PassiveSkillMaster master = Main.MasterDataManager.GetPassiveSkillMaster (id);
			if (master != null) {
				PassiveSkillData skillData = new PassiveSkillData (master.psv_skill_base, time, master.psv_skill_coef_ini, master.psv_skill_coef_lvinc);
				skillData.SetLevel (level);
				ret = CreateSkillHandle ();
				//NOTE:ここで、スキルのディクショナリに登録する(連携のスキルもあるので)
				Skills [ret] = skillData;

				//イベントスキル
				SendStartEvent();
			}

			return ret;
		}

		//一緒に戦う外部キャラのパッシブスキルの登録
		public int RegisterExternalSkill(int id, int level, float time)
		{
			int ret = INVALID_SKILL_HANDLE;
			PassiveSkillMaster master = Main.MasterDataManager.GetPassiveSkillMaster(id);
			if (master != null) {
				// Unlike RegisterSkill, the level goes straight into the constructor and there is
				// no default duration.
				PassiveSkillData skillData = new PassiveSkillData (master.psv_skill_base, time, master.psv_skill_coef_ini, master.psv_skill_coef_lvinc,level);
				// External skills count their handles apart from the character skills
				ret = CreateExternalSkillHandle ();
				ExternalSkills[ret] = skillData;

				//イベントスキル
				SendStartEvent();
			}

			return ret;
		}

		//スキルのデータを消去
		public void EraseSkill(int handle)
		{
			// Looks only in Skills; an unknown handle is ignored.
			if(Skills.ContainsKey(handle)){
				Skills.Remove (handle);
			}
		}
		//スキルの取得
		//どのスキルのデータかはどのスキルのハンドル#なのかで、選ばれる
		public PassiveSkillData GetSkillData(int handle)
		{
			if(Skills.ContainsKey(handle)){
				return Skills [handle];
			}
			return null;
		}
		//スキルの取得
		//どのスキルのデータかはどのスキルのハンドル#なのかで、選ばれる
		public PassiveSkillData GetExternalSkillData(int handle)
		{
			if(ExternalSkills.ContainsKey(handle)){
				return ExternalSkills[handle];
			}
			return null;
		}

		//スキルの効果の数値を返す
		public float GetSkillEffectValue(SkillType skillBaseType, CheckType checkType = CheckType.TOTAL)
		{
			//----
			//スキルタイプから、数値を返す
			//----
			float baseValue = 0;
			// E.g. a character skill at 0.1 and an external skill at 0.2 of the same type give 0.3
			// with TOTAL and 0.1 with CHARACTER_SKILL.
			if (checkType == CheckType.CHARACTER_SKILL || checkType == CheckType.TOTAL) {
				foreach (var skillKey in Skills.Keys) {
					PassiveSkillData skillData = Skills [skillKey];
					if (skillData.IsValid) {
						if (skillBaseType == skillData.Type) {
							baseValue += skillData.EffectValue;
						}
					}
				}
			}
			if (checkType == CheckType.EXTERNAL_SKILL || checkType == CheckType.TOTAL) {
				foreach (var skillKey in ExternalSkills.Keys) {
					PassiveSkillData skillData = ExternalSkills [skillKey];
					if (skillData.IsValid) {
						if (skillBaseType == skillData.Type) {
							baseValue += skillData.EffectValue;
						}
					}
				}
			}
			return baseValue;
		}


		//パッシブスキルの更新処理
		private void UpdatePassiveSkill(float delta)
		{
			//スキルのデータをすべてとる
			bool isChange = false;
			// The keys are copied first because removing from a dictionary while enumerating its
			// Keys would throw.
			List<int> keys = new List<int> (Skills.Keys);
			foreach (var key in keys) {
				var skill = Skills [key];
				skill.UpdateTime (delta);
				if(!skill.IsValid)
				{
					Skills.Remove (key);
					isChange = true;
				}
				//NOTE:情報がなくなったときは、それで終わり
			}
			if (isChange) {
				// One end event covers any number of removals in this frame and does not say which
				// skills ended.
				SendEndEent();
			}

		}

		//パッシブスキルの更新処理
		private void UpdateExternalPassiveSkill(float delta)
		{
			//スキルのデータをすべてとる
			bool isChange = false;
			List<int> keys = new List<int> (ExternalSkills.Keys);
			foreach (var key in keys) {
				var skill = ExternalSkills [key];
				skill.UpdateTime (delta);
				if (!skill.IsValid) {
					ExternalSkills.Remove (key);
					isChange = true;
				}
				//NOTE:情報がなくなったときは、それで終わり
			}
			if (isChange) {
				SendEndEent();
			}
		}

		private int CreateSkillHandle()
		{
			// Pre-increment makes the first handle 1; on reaching int.MaxValue the counter
			// restarts at 0 and the recursive call hands out 1 again.
			int ret = ++skillHandle;
			//最大値になったら戻る
			if (ret == int.MaxValue) {
				skillHandle = 0;
				ret = CreateSkillHandle ();
			}
			return ret;
		}

		private int CreateExternalSkillHandle()
		{
			int ret = ++externalSkillHandle;
			//最大値になったら戻る
			if (ret == int.MaxValue) {
				externalSkillHandle = 0;
				ret = CreateExternalSkillHandle ();
			}
			return ret;
		}

		//イベントスキル
		private void SendStartEvent(){
			OnPassiveSkillEventArgs eventArgs = new OnPassiveSkillEventArgs ();
			eventArgs.SetStartParameter();
			Main.EventManager.SendPassiveSkillEvent(this, eventArgs);
		}

		private void SendEndEent()
		{
			OnPassiveSkillEventArgs eventArgs = new OnPassiveSkillEventArgs ();
			eventArgs.SetEndParameter();
			Main.EventManager.SendPassiveSkillEvent(this, eventArgs);
		}
	}

}
