/*
 * Holds one active skill's timing and strength and steps it through idle, running and cool time.
 * Trigger moves an idle skill to running and records when its slot will be ready again. Update or
 * OnApplicationPauseUpdate then counts the run timer down and the cool timer up, and sets
 * IsFinished on the step in which a run ends. Recovery dates are stored per slot in
 * Main.Registry.BattleStatus, so the first constructor can resume a cool time left over from
 * before, while the flag-taking one starts a full cool time and stores when it ends.
 */
using UnityEngine;
using System;
using Game.Application.Common;
using Game.System;

namespace Game.Application
{
	public class ActiveSkillData
	{
		/// <summary>
		/// Divisor for the sped-up recovery: RESET_COOL_TIME adds CoolTime / 0.75 per second, e.g.
		/// CoolTime 60 adds 80 per second, filling from zero in 0.75 s whatever the length.
		/// </summary>
		private const float ACTIVE_SKILL_COOLTIME_PER = 0.75f;

		public enum SkillStatus
		{
			IDLING,
			RUNNING,
			COOL_TIME_WAITING,
			RESET_COOL_TIME,
		};

		private int	unitUID;
		private int	slotNo;
		/// <summary>
		/// Seconds left in the current run, counting down from Time.
		/// </summary>
		private float timer;
		/// <summary>
		/// Seconds of cool time already served, counting up to CoolTime.
		/// </summary>
		private float coolTimer;

		public ActiveSkillData(int unitUID, int slotNo, SkillType type, float time, float coolTime, float initialValue, float increaseValue, int level)
		{
			Status = SkillStatus.IDLING;
			Type = type;
			SkillLevel = level;
			Time = time;
			TimeRate = 0f;
			CoolTime = coolTime;
			CoolTimeRate = 0f;
			InitialValue = initialValue;
			IncreaseValue = increaseValue;
			IsFinished = false;
			EffectValue = CalcEffectValue (level);

			this.unitUID = unitUID;
			this.slotNo = slotNo;
			timer = time;
			coolTimer = 0f;

			//NOTE:スキルの残り復帰時間が残っている場合は、再開の形をとる
			if (0 < level && 0 <= slotNo) {
				// When the saved recovery date still lies ahead, resume in cool time with the
				// served part set to match the rest: CoolTime 60 and 20 s left give coolTimer 40.
				// A rest longer than CoolTime, as while a run is still going, is capped and gives
				// coolTimer 0.
				DateTime recoveryDate = Main.Registry.BattleStatus.Status.GetActiveSkillRecoveryDate (slotNo);
				DateTime now = SingletonMonoBehaviour<ServerTime>.Instance.GetNow ();
				if (now < recoveryDate) {
					IsFinished = true;
					Status = SkillStatus.COOL_TIME_WAITING;
					float restTime = (float)(recoveryDate - now).TotalSeconds;
					coolTimer = CoolTime - Mathf.Min (restTime, CoolTime);
				}
			}
		}

		public ActiveSkillData(int unitUID, int slotNo, SkillType type, float time, float coolTime, float initialValue, float increaseValue, int level,bool flg)
		{
			Status = SkillStatus.IDLING;
			Type = type;
			SkillLevel = level;
			Time = time;
			TimeRate = 0f;
			CoolTime = coolTime;
			CoolTimeRate = 0f;
			InitialValue = initialValue;
			IncreaseValue = increaseValue;
			IsFinished = false;
			EffectValue = CalcEffectValue (level);

			this.unitUID = unitUID;
			this.slotNo = slotNo;
			timer = time;
			coolTimer = 0f;

			//NOTE:新規登録時はクールタイムから始め、復帰時間を保存する
			if (0 < SkillLevel && 0 <= slotNo) {
				// A new registration begins with a full cool time, and the slot's recovery date is
				// set to now plus that cool time.
				IsFinished = true;
				Status = SkillStatus.COOL_TIME_WAITING;

				DateTime date = SingletonMonoBehaviour<ServerTime>.Instance.GetNow().AddSeconds(coolTime);
				Main.Registry.BattleStatus.Status.SetActiveSkillRecoveryDate (slotNo, date);
			}
		}

		/// <summary>
		/// Takes status, rates and timers from the copy but uses the new Time and CoolTime. The
		/// timers are not rescaled, so a cool timer past the new CoolTime is clamped on the next
		/// update.
		/// </summary>
		public ActiveSkillData(ActiveSkillData copy, float time, float coolTime)
		{
			Status = copy.Status;
			Type = copy.Type;
			SkillLevel = copy.SkillLevel;
			Time = time;
			TimeRate = copy.TimeRate;
			CoolTime = coolTime;
			CoolTimeRate = copy.CoolTimeRate;
			InitialValue = copy.InitialValue;
			IncreaseValue = copy.IncreaseValue;
			IsFinished = copy.IsFinished;
			EffectValue = copy.CalcEffectValue(copy.SkillLevel);
			unitUID = copy.unitUID;
			slotNo = copy.slotNo;
			timer = copy.timer;
			coolTimer = copy.coolTimer;
		}

		public SkillStatus Status {
			get;
			private set;
		}
		public SkillType Type {
			get;
			private set;
		}
		public int SkillLevel {
			get;
			private set;
		}
		public float EffectValue {
			get;
			private set;
		}
		public float Time {
			get;
			private set;
		}
		public float TimeRate {
			get;
			private set;
		}
		public float CoolTime {
			get;
			private set;
		}
		public float CoolTimeRate {
			get;
			private set;
		}
		public float InitialValue {
			get;
			private set;
		}
		public float IncreaseValue {
			get;
			private set;
		}
		public bool IsFinished {
			get;
			private set;
		}

		/// <summary>
		/// Status and timers are untouched, so a running skill keeps its remaining seconds; no
		/// unlock event is sent, unlike SetLevel.
		/// </summary>
		public void UpdateParameters(int level, float time, float coolTime)
		{
			SkillLevel = level;
			Time = time;
			CoolTime = coolTime;

			EffectValue = CalcEffectValue(level);
		}

		public void Update(float delta)
		{
			// Cleared first so that IsFinished is true only on the step that ended a run.
			IsFinished = false;
			switch(Status) {
			case SkillStatus.IDLING:
				UpdateIdling (delta);
				break;

			case SkillStatus.RUNNING:
				UpdateRunning (delta);
				break;

			case SkillStatus.COOL_TIME_WAITING:
				UpdateCoolTimeWating (delta);
				break;

			case SkillStatus.RESET_COOL_TIME:
				UpdateResetCoolTime (delta);
				break;
			}
		}

		//アプリケーションがポーズ中のときにデータを元にどのくらい経過したのかを確認したい
		public void OnApplicationPauseUpdate(float delta)
		{
			// Same as Update, except that a running skill goes through
			// OnApplicationPauseUpdateRunning, which spends the leftover seconds on cool time.
			IsFinished = false;
			switch(Status) {
			case SkillStatus.IDLING:
				UpdateIdling (delta);
				break;

			case SkillStatus.RUNNING:
				OnApplicationPauseUpdateRunning (delta);
				break;

			case SkillStatus.COOL_TIME_WAITING:
				UpdateCoolTimeWating (delta);
				break;

			case SkillStatus.RESET_COOL_TIME:
				UpdateResetCoolTime (delta);
				break;
			}
		}

		public bool Trigger()
		{
			bool ret = false;
			if (Status == SkillStatus.IDLING) {
				timer = this.Time;
				coolTimer = 0f;
				Status = SkillStatus.RUNNING;
				ret = true;

				//NOTE:スキルを使った時間を計測する
				DateTime date = SingletonMonoBehaviour<ServerTime>.Instance.GetNow().AddSeconds(Time + CoolTime);
				Main.Registry.BattleStatus.Status.SetActiveSkillRecoveryDate(slotNo, date);
			}
			return ret;
		}

		public void SetLevel(int level)
		{
			// The unlock event fires only on the step from level 0 to a positive level.
			if (SkillLevel == 0 && 0 < level) {
				SendUnlockEvent ();
			}
			SkillLevel = level;

			EffectValue = CalcEffectValue(level);
		}

		public void ResetCoolTime()
		{
			// Only a skill in cool time changes: the served time restarts at 0 and then fills at
			// the faster RESET_COOL_TIME rate.
			if (Status == SkillStatus.COOL_TIME_WAITING) {
				Status = SkillStatus.RESET_COOL_TIME;
				coolTimer = 0f;
				CoolTimeRate = 0f;
			}
		}

		public void ResetCoolTimeFast()
		{
			// Ends cool time at once from any status, including a running one.
			Status = SkillStatus.IDLING;
			coolTimer = 0f;
			CoolTimeRate = 0f;
		}

		public bool CheckUID(int uid)
		{
			if (unitUID == uid) {
				return true;
			}
			return false;
		}

		public int GetUID()
		{
			return unitUID;
		}

		private void UpdateIdling(float delta)
		{
			// An idle skill reports a full cool-time gauge.
			CoolTimeRate = 1f;
		}

		private void UpdateRunning(float delta)
		{
			timer -= delta;
			// Clamped at 0 so TimeRate stays between 0 and 1, e.g. Time 10 with 3 s left gives
			// 0.3.
			timer = Mathf.Max(timer, 0f);
			if (timer <= 0f) {
				CoolTimeRate = 0f;
				IsFinished = true;
				Status = SkillStatus.COOL_TIME_WAITING;
			}
			TimeRate = timer / Time;
		}

		private void UpdateCoolTimeWating(float delta)
		{
			coolTimer += delta;
			// Clamped so that the gauge tops out at 1, and the skill becomes idle on the same step
			// that fills it.
			coolTimer = Mathf.Min(coolTimer, CoolTime);
			if (CoolTime <= coolTimer) {
				Status = SkillStatus.IDLING;
			}
			CoolTimeRate = coolTimer / CoolTime;
		}

		private void UpdateResetCoolTime(float delta)
		{
			coolTimer += (CoolTime / ACTIVE_SKILL_COOLTIME_PER) * delta;
			coolTimer = Mathf.Min(coolTimer, CoolTime);
			if (CoolTime <= coolTimer) {
				Status = SkillStatus.IDLING;
			}
			CoolTimeRate = coolTimer / CoolTime;
		}

		private float CalcEffectValue(int level)
		{
			// Level 1 gives InitialValue and each further level adds IncreaseValue: initial 0.1
			// and increase 0.05 at level 3 give 0.2. Level 0 or below gives 0.
			return level > 0 ? InitialValue + (IncreaseValue * (level - 1)) : 0.0f;
		}

		private void SendUnlockEvent()
		{
			Game.Application.Event.OnActiveSkillEventArgs eventArgs = new Game.Application.Event.OnActiveSkillEventArgs();
			eventArgs.SetUnlockParameter(slotNo, unitUID);
			Main.EventManager.SendActiveSkillEvent(this, eventArgs);
		}

		//データを元にどのくらい時間が経過したのかをして、最終値は切り詰める
		private void OnApplicationPauseUpdateRunning(float delta)
		{
			timer -= delta;
			// The overshoot past the end of the run, e.g. 3 s left and a delta of 10 give 7 s,
			// which is then served as cool time in the same call.
			float restTime = -timer;
			timer = Mathf.Max(timer, 0f);
			if (timer <= 0f) {
				CoolTimeRate = 0f;
				IsFinished = true;
				Status = SkillStatus.COOL_TIME_WAITING;
				UpdateCoolTimeWating(restTime);
			}
			TimeRate = timer / Time;
		}
	}
}
