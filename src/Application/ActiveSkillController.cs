/*
 * Keeps five slots of active skills, each paired with a bonus skill at the same index of a
 * parallel list, and drives them from the caller's frame updates, pause updates and enable and
 * disable callbacks. RegisterSkill or LoadSkill builds a slot's skills from master data looked up
 * by skill id, with the duration lengthened and the cool time shortened by the given bonus rates.
 * TriggerSkill and TriggerBonusSkill start a slot. The update loops then tick every filled slot
 * and send start and end events through Main.EventManager. Stop-timer events received through the
 * constructor's subscription set isStopTimer or isStop, which hold running skills in place.
 * CreateSkillCache snapshots both lists so that RegisterSkill can carry a unit's state over when
 * that unit is registered again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Game.Application.Event;
using Game.Application.Common;
using Game.System;

namespace Game.Application
{
	public class ActiveSkillController
	{
		/// <summary>
		/// Number of slots; both lists are filled with this many nulls and are afterwards written
		/// only by index.
		/// </summary>
		private const int ACTIVE_SKILL_COUNT = 5;

		/// <summary>
		/// Server time captured in OnDisable; OnEnable subtracts it from the current server time to
		/// learn how long the controller was away.
		/// </summary>
		private DateTime disableTime;
		/// <summary>
		/// Set by HandlePlayAd on StopActiveSkillTimer; while true, running skills are held in the
		/// frame update, the pause update and the bonus update.
		/// </summary>
		public bool isStopTimer;
		/// <summary>
		/// Set by HandlePlayAd on Stop; it holds running skills in both frame updates and in the
		/// bonus update, but OnApplicationPauseUpdateActiveSkill checks only isStopTimer.
		/// </summary>
		public bool isStop;

		public ActiveSkillController()
		{
			Skills = new List<ActiveSkillData>();
			BonusSkills = new List<ActiveSkillData>();

			Main.EventManager.OnStopSkillTimer += HandlePlayAd;

			// Every slot starts as null so that the by-index writes in RegisterSkill and LoadSkill
			// land on an existing element and the update loops can skip empty slots.
			for (int i = 0; i < ACTIVE_SKILL_COUNT; i++) {
				Skills.Add(null);
				BonusSkills.Add(null);
			}
		}

		//********
		//プロパティ
		//********
		public List<ActiveSkillData> SkillsCache {	// スキルの一時保存
			get;
			private set;
		}
		public List<ActiveSkillData> BonusSkillsCache {	// スキルの一時保存
			get;
			private set;
		}
		public List<ActiveSkillData> Skills {	// スキル
			get;
			private set;
		}
		public List<ActiveSkillData> BonusSkills {	// ボーナススキル
			get;
			private set;
		}

		public void Update(float delta)
		{
			// Main skills are stepped before bonus skills, so within one frame the main end events
			// go out before the bonus end events.
			UpdateActiveSkill(delta);
			UpdateActiveBonusSkill(delta);
		}

		public void OnDisable()
		{
			disableTime = SingletonMonoBehaviour<ServerTime>.Instance.GetNow();
		}

		public void OnEnable()
		{
			// Elapsed server time while disabled, e.g. 30 seconds between OnDisable and OnEnable
			// gives a delta of 30. If OnDisable never ran, disableTime holds DateTime.MinValue and
			// the span covers the whole server time.
			TimeSpan tmp = SingletonMonoBehaviour<ServerTime>.Instance.GetNow() - disableTime;
			// Only main skills that are not running absorb this time; bonus skills are not
			// advanced here.
			OnEnableUpdateActiveSkill((float)tmp.TotalSeconds);
		}
		
		/// <summary>
		/// Called with the seconds spent paused. Main skills take the catch-up path, which carries
		/// a run's overshoot into cool time, while bonus skills get the ordinary update with the
		/// whole delta.
		/// </summary>
		public void OnApplicationPauseUpdate(float delta)
		{
			OnApplicationPauseUpdateActiveSkill(delta);
			UpdateActiveBonusSkill(delta);
		}

		//スキルのデータを設置
		public bool RegisterSkill(int unitUID, int skillSlotNo, int skillId, int level, float timeBonus, float coolTimeBonus)
		{
			// Returns false for an unknown skill id or for a slot at or past the slot count,
			// leaving both lists unchanged.
			ActiveSkillMaster master = Main.MasterDataManager.GetActiveSkillMaster(skillId);
			if (master == null) {
				return false;
			}
			if (ACTIVE_SKILL_COUNT <= skillSlotNo) {
				return false;
			}
			//再度ロード
			if (Skills [skillSlotNo] != null) {
				//すでにデータがある場合
				for (int i = 0; i < ACTIVE_SKILL_COUNT; i++) {
					// With the slot already filled, look for the same unit anywhere in the
					// snapshot taken by CreateSkillCache. A match keeps its status, timers, level
					// and cached slot number and takes only the new duration and cool time, and
					// the method then returns without building fresh data. While SkillsCache is
					// null, before CreateSkillCache has run, the search finds nothing.
					if (SkillsCache != null && SkillsCache [i] != null && SkillsCache [i].CheckUID (unitUID)) {
						//すでにスキルデータがあったら上書きをする
						Skills [skillSlotNo] = new ActiveSkillData (SkillsCache [i], CalcTimeBonus (master.act_skill_time, timeBonus), CalcCoolTimeBonus (master.act_skill_cltime, coolTimeBonus));
						//ボーナス済みのデータが入っている場合は上書きする
						//NOTE:もともとあるスキルの時は、ボーナスは残っている。なんもなかったら、なんもしない
						if(BonusSkills[skillSlotNo] != null)
						{
							// The bonus entry is replaced only if the slot still holds a bonus
							// skill and the cache entry at the same index belongs to the same
							// unit; otherwise the current bonus entry stays.
							if (BonusSkillsCache [i] != null && BonusSkillsCache [i].CheckUID (unitUID)) {
								//すでにスキルデータがあったら上書きをする
								BonusSkills [skillSlotNo] = new ActiveSkillData (BonusSkillsCache [i], CalcTimeBonus (master.act_skill_time, timeBonus), CalcCoolTimeBonus (master.act_skill_cltime, coolTimeBonus));
							}
						}
						return true;
					}
				}
			}
			// Fresh registration uses the flag-taking constructor, which starts the skill in cool
			// time and stores a recovery date for the slot when the level is above 0. The bonus
			// copy raises level 0 to 1. So with level 0 the main skill idles with EffectValue 0,
			// while the bonus skill starts in cool time with EffectValue equal to InitialValue.
			Skills [skillSlotNo] = new ActiveSkillData (unitUID, skillSlotNo, master.act_skill_base, CalcTimeBonus (master.act_skill_time, timeBonus), CalcCoolTimeBonus (master.act_skill_cltime, coolTimeBonus),
				master.act_skill_coef_ini, master.act_skill_coef_lvinc, level, true);
			BonusSkills [skillSlotNo] = new ActiveSkillData (unitUID, skillSlotNo, master.act_skill_base, CalcTimeBonus (master.act_skill_time, timeBonus), CalcCoolTimeBonus (master.act_skill_cltime, coolTimeBonus),
				master.act_skill_coef_ini, master.act_skill_coef_lvinc, (level != 0) ? level : 1, true);
			return true;
		}

		public bool LoadSkill(int unitUID, int skillSlotNo, int skillId, int level, float timeBonus, float coolTimeBonus)
		{
			ActiveSkillMaster master = Main.MasterDataManager.GetActiveSkillMaster(skillId);
			if (master == null) {
				return false;
			}
			if (ACTIVE_SKILL_COUNT <= skillSlotNo) {
				return false;
			}
			// Same checks as RegisterSkill, but the constructor without the flag resumes any cool
			// time still left on the slot's saved recovery date instead of starting a new one. The
			// cache is ignored.
			Skills [skillSlotNo] = new ActiveSkillData (unitUID, skillSlotNo, master.act_skill_base, CalcTimeBonus (master.act_skill_time, timeBonus), CalcCoolTimeBonus (master.act_skill_cltime, coolTimeBonus),
				master.act_skill_coef_ini, master.act_skill_coef_lvinc, level);
			BonusSkills [skillSlotNo] = new ActiveSkillData (unitUID, skillSlotNo, master.act_skill_base, CalcTimeBonus (master.act_skill_time, timeBonus), CalcCoolTimeBonus (master.act_skill_cltime, coolTimeBonus),
				master.act_skill_coef_ini, master.act_skill_coef_lvinc, (level != 0) ? level : 1);
			return true;
		}

		public void UpdateActiveSkillParameters(int skillSlotNo, int skillId, int level, float timeBonus, float coolTimeBonus)
		{
			ActiveSkillMaster master = Main.MasterDataManager.GetActiveSkillMaster(skillId);
			if (master == null) {
				return;
			}
			if (ACTIVE_SKILL_COUNT <= skillSlotNo) {
				return;
			}
			// Changes level, duration and cool time of the main skill in place, keeping its status
			// and timers; the bonus skill is left unchanged.
			Skills[skillSlotNo].UpdateParameters(level, CalcTimeBonus(master.act_skill_time, timeBonus), CalcCoolTimeBonus(master.act_skill_cltime, coolTimeBonus));
		}

		//スキルのデータを消去
		public bool EraseSkill(int skillSlotNo)
		{
			if (ACTIVE_SKILL_COUNT <= skillSlotNo) {
				return false;
			}
			// End events are sent before the slots are cleared, because SendEndEvent reads the
			// unit UID from Skills[skillSlotNo].
			ActiveSkillData skill = Skills [skillSlotNo];
			if (skill != null) {
				if (skill.Status == ActiveSkillData.SkillStatus.RUNNING) {
					SendEndEvent(skillSlotNo);
				}
			}
			ActiveSkillData bonusSkill = BonusSkills[skillSlotNo];
			if (bonusSkill != null) {
				if (bonusSkill.Status == ActiveSkillData.SkillStatus.RUNNING) {
					SendEndBonusEvent (skillSlotNo);
				}
			}
			Skills [skillSlotNo] = null;
			BonusSkills [skillSlotNo] = null;
			return true;
		}

		//スキルの取得
		public ActiveSkillData GetSkillData(int skillSlotNo)
		{
			// Slots at or past the count return null, and so does an empty slot.
			if (skillSlotNo < ACTIVE_SKILL_COUNT) {
				return Skills [skillSlotNo];
			}
			return null;
		}

		//ボーナススキルの取得
		public ActiveSkillData GetBonusSkillData(int skillSlotNo)
		{
			if (skillSlotNo < ACTIVE_SKILL_COUNT) {
				return BonusSkills [skillSlotNo];
			}
			return null;
		}

		//ユニットUIDからスキルを取得
		public ActiveSkillData GetSkillDataFromUID(int uid)
		{
			// The first slot whose skill belongs to the unit wins, so a unit in several slots
			// yields the lowest index.
			for (int i = 0; i < ACTIVE_SKILL_COUNT; i++) {
				if (Skills[i] != null && Skills[i].CheckUID(uid)) {
					return Skills[i];
				}
			}
			return null;
		}

		//ユニットUIDからボーナススキルを取得
		public ActiveSkillData GetBonusSkillDataFromUID(int uid)
		{
			for (int i = 0; i < ACTIVE_SKILL_COUNT; i++) {
				if (BonusSkills [i] != null && BonusSkills [i].CheckUID (uid)) {
					return BonusSkills [i];
				}
			}
			return null;
		}

		//スロットの数字を指定して、スキルを発動
		public void TriggerSkill(int skillSlotNo)
		{
			if (skillSlotNo < ACTIVE_SKILL_COUNT) {
				if (Skills [skillSlotNo] != null) {
					// Trigger accepts only from IDLING, so a press during a run or during cool
					// time sends no event.
					if (Skills [skillSlotNo].Trigger ()) {
						SendStartEvent (skillSlotNo);
					}
				}
			}
		}

		public void TriggerBonusSkill(int skillSlotNo)
		{
			if (skillSlotNo < ACTIVE_SKILL_COUNT) {
				if (BonusSkills [skillSlotNo] != null) {
					if (BonusSkills [skillSlotNo].Trigger ()) {
						SendStartBonusEvent (skillSlotNo);
					}
				}
			}
		}

		//発動中のスキルの効果の数値を返す
		public float GetSkillEffectValue(SkillType skillBaseType)
		{
			// Adds the EffectValue of running main skills of the given type; bonus skills are not
			// counted. E.g. two running skills of the type at 0.2 and 0.3 give 0.5, and none gives
			// 0.
			float baseValue = 0;
		    foreach (ActiveSkillData t in Skills)
		    {
		        if (t != null)
		        {
		            switch (t.Status)
		            {
		                case ActiveSkillData.SkillStatus.IDLING:
		                    break;
		                case ActiveSkillData.SkillStatus.RUNNING:
		                    if (skillBaseType == t.Type)
		                    {
		                        baseValue += t.EffectValue;
		                    }
		                    break;
		                case ActiveSkillData.SkillStatus.COOL_TIME_WAITING:
		                case ActiveSkillData.SkillStatus.RESET_COOL_TIME:
		                default:
		                    break;
		            }
		        }
		    }
		    return baseValue;
		}

		//クールタイムをリセット
		public void ResetCoolTime()
		{
			// Only main skills in COOL_TIME_WAITING change, moving to the faster RESET_COOL_TIME
			// recovery; bonus skills keep their cool time.
			for (int i = 0; i < Skills.Count; i++) {
				ActiveSkillData skillData = Skills [i];
				if (skillData == null) {
					continue;
				}
				skillData.ResetCoolTime ();
			}
		}

		/// <summary>
		/// The List copy constructor gives new lists that still hold the same ActiveSkillData
		/// objects, so progress made by a skill shows in the cache until its slot is given a new
		/// object.
		/// </summary>
		public void CreateSkillCache()
		{
			//参照渡しをしてしまうので、リストの中身を入れ替える
			SkillsCache = new List<ActiveSkillData>(Skills);
			BonusSkillsCache = new List<ActiveSkillData>(BonusSkills);
		}

		//アクティブスキルの毎フレームの処理
		private void UpdateActiveSkill(float delta)
		{
			for (int i = 0; i < Skills.Count; i++) {
				ActiveSkillData skill = Skills[i];
				if (skill == null) {
					continue;
				}
				//外部広告でタイマーを停止する
				// Only running skills stop; cooldowns go on
				if (skill.Status == ActiveSkillData.SkillStatus.RUNNING && (isStopTimer || isStop)) {
					continue;
				}
				skill.Update(delta);

				// IsFinished is set only by the step that ended a run, so the end event is sent
				// once per run, on that frame.
				if (skill.IsFinished) {
					SendEndEvent (i);
				}
			}
		}

		//経過時間を元にアクティブスキルを更新する
		private void OnApplicationPauseUpdateActiveSkill(float delta)
		{
			// Like UpdateActiveSkill, except that a run's overshoot past its end is served as cool
			// time in the same call, and only isStopTimer holds running skills.
			for (int i = 0; i < Skills.Count; i++) {
				ActiveSkillData skill = Skills[i];
				if (skill == null) {
					continue;
				}
				//外部広告でタイマーを停止する
				if (skill.Status == ActiveSkillData.SkillStatus.RUNNING && isStopTimer) {
					continue;
				}
				skill.OnApplicationPauseUpdate(delta);

				if (skill.IsFinished) {
					SendEndEvent (i);
				}
			}
		}

		//経過時間を元にアクティブスキルを更新する
		private void OnEnableUpdateActiveSkill(float delta)
		{
			for (int i = 0; i < Skills.Count; i++) {
				ActiveSkillData skill = Skills[i];
				if (skill == null) {
					continue;
				}
				// Running skills are skipped outright, so only idling and cooling skills absorb
				// the time spent disabled.
				if (skill.Status == ActiveSkillData.SkillStatus.RUNNING) {
					continue;
				}
				skill.OnApplicationPauseUpdate(delta);

				if (skill.IsFinished) {
					SendEndEvent (i);
				}
			}
		}

		//ボーナススキルの毎フレームの処理
		private void UpdateActiveBonusSkill(float delta)
		{
			for (int i = 0 ; i < BonusSkills.Count; i++) {
				ActiveSkillData skill = BonusSkills [i];
				if (skill == null) {
					continue;
				}
				if (skill.Status == ActiveSkillData.SkillStatus.RUNNING && (isStopTimer || isStop)) {
					continue;
				}
				skill.Update (delta);

				if (BonusSkills[i].IsFinished) {
					// A bonus skill whose run ends goes straight back to IDLING with its cool time
					// cleared, so it can be triggered again at once.
					skill.ResetCoolTimeFast();
					SendEndBonusEvent (i);
				}
			}
		}

		private void SendStartEvent(int skillSlotNo)
		{
			OnActiveSkillEventArgs eventArgs = new OnActiveSkillEventArgs ();
			eventArgs.SetStartParameter (skillSlotNo, Skills [skillSlotNo].GetUID ());
			Main.EventManager.SendActiveSkillEvent (this, eventArgs);
		}

		private void SendStartBonusEvent(int skillSlotNo)
		{
			BonusSkillArgs eventArgs = new BonusSkillArgs ();
			// Bonus events carry only the slot number, not a unit UID.
			eventArgs.SetStartParameter (skillSlotNo);
			Main.EventManager.SendBonusSkillEvent (this, eventArgs);
		}

		private void SendEndEvent(int skillSlotNo)
		{
			OnActiveSkillEventArgs eventArgs = new OnActiveSkillEventArgs ();
			eventArgs.SetEndParameter (skillSlotNo, Skills [skillSlotNo].GetUID ());
			Main.EventManager.SendActiveSkillEvent (this, eventArgs);
		}

		private void SendEndBonusEvent(int skillSlotNo)
		{
			BonusSkillArgs eventArgs = new BonusSkillArgs ();
			eventArgs.SetEndParameter (skillSlotNo);
			Main.EventManager.SendBonusSkillEvent (this, eventArgs);
		}

		private float CalcTimeBonus(float baseTime, float bonus)
		{
			// A positive bonus lengthens the run: base 10 s and bonus 0.2 give 12 s.
			float ret = baseTime * (1 + bonus);
			return ret;
		}

		private float CalcCoolTimeBonus(float baseTime, float bonus)
		{
			// A positive bonus shortens the cool time: base 60 s and bonus 0.25 give 45 s. A bonus
			// of 1 or more is clamped to 0 rather than going negative.
			float ret = baseTime * (1 - bonus);

			ret = Mathf.Max (ret, 0f);
			return ret;
		}

		void HandlePlayAd (object sender, StopSkillTimerArgs e)
		{
			// Each stop kind sets only its own flag, so both flags can be on at once; any other
			// event kind clears both.
			if (e.Event == StopSkillTimerArgs.EventKind.StopActiveSkillTimer)
			{
				isStopTimer = true;
			} else if (e.Event == StopSkillTimerArgs.EventKind.Stop) {
				isStop = true;
			}
			else {
				isStop = false;
				isStopTimer = false;
			}
		}
	}
}
