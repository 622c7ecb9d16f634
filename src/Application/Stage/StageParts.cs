/*
 * Collects the smaller parts of the stage scene. FairyManager uses one timer that brings a fairy
 * after appearInterval and removes it after stayTime. On a tap it asks about an ad, stops the
 * active skill timers while the ad plays, then drops coins whose count and value depend on whether
 * the ad finished. CutinManager keeps at most one pooled cut-in per skill slot. SkillEffectManager
 * spawns effects at a unit's cached position. BokosukaSimulator spends a lump of damage on a copy
 * of the area, following the same wave and stage rules as battle.
 */
using System.Collections.Generic;
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;
using PathologicalGames;
using Game.System;
using Game.Application.Common;
using Game.Application.Event;
using Game.Application.Utility;
using Vector3 = UnityEngine.Vector3;
using Quaternion = UnityEngine.Quaternion;

namespace Game.Application
{
	/// <summary>
	/// Stageシーンの引数
	/// </summary>
	public class StageSceneArg : SceneControlArg
	{
		public enum TransitionType
		{
			Battle, // メニューを閉じてバトルに戻る
		}

		public StageSceneArg(TransitionType type)
		{
			Type = type;
		}

		public TransitionType Type { get; private set; }
	}

	/// <summary>
	/// ステージのイベント（シーンが持つだけ）
	/// </summary>
	public class StageEventManager : MonoBehaviour
	{
	}

	/// <summary>
	/// 敵の当たり判定の円（出現した敵が書き込む）
	/// </summary>
	public class StageUtility : MonoBehaviour
	{
		public Vector3 enemyCollidorCirclePos;
		public float enemyCollidorCircleRadius;
	}

	/// <summary>
	/// 妖精：バトル中に時々現れ、タップするとゴールドを落とす。広告を見るとゴールドが増える
	/// The fairy stays stayTime seconds, then leaves; the next one comes appearInterval seconds later.
	/// While an ad plays the running active skills stop (StopActiveSkillTimer, which nothing sent).
	/// </summary>
	public class FairyManager : MonoBehaviour
	{
		[SerializeField]
		private float appearInterval = 30f;

		[SerializeField]
		private float stayTime = 10f;

		private GameObject fairy;
		private float timer;
		private bool isPause;
		private bool isPaying;		// ゴールドを渡し終えるまで次の妖精は来ない
		/// <summary>
		/// While true, UpdateAds polls the ads component each frame, even when paused or paying.
		/// </summary>
		private bool isPlayingAds;

		void Update()
		{
			if (isPlayingAds)
			{
				UpdateAds();
			}
			// Both flags freeze the timer, so no new fairy comes while the dialog or ad is
			// pending.
			if (isPause || isPaying)
			{
				return;
			}
			timer += Time.deltaTime;
			// One timer serves both phases and each change resets it. Example: 30 s with no fairy
			// makes one appear, 10 s later it leaves, and the next arrives 30 s after that.
			if (fairy == null && appearInterval <= timer)
			{
				CreateFairy();
			}
			else if (fairy != null && stayTime <= timer)
			{
				LeaveFairy();
			}
		}

		public void CreateFairy()
		{
			if (fairy != null)
			{
				return;
			}
			// Instantiated as a child of this object.
			fairy = (GameObject)Instantiate(Main.LoadManager.Load(Constants.FAIRY_PREFAB_FILE), transform);
			timer = 0;
		}

		public void LeaveFairy()
		{
			if (fairy != null)
			{
				Destroy(fairy);
				fairy = null;
			}
			// Reset even when no fairy was present, which restarts the wait for the next one.
			timer = 0;
		}

		public void setPause(bool isPause)
		{
			this.isPause = isPause;
		}

		/// <summary>
		/// 妖精をタップした：広告を見るか聞き、見なければそのまま、見終われば増やしたゴールドを落とす
		/// </summary>
		public void OnPushFairy()
		{
			if (fairy == null)
			{
				return;
			}
			// Removing the fairy at once blocks a second tap, and isPaying holds the cycle until
			// PayGold runs.
			LeaveFairy();
			isPaying = true;
			GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open("妖精がゴールドを持ってきた！\n広告を見るとゴールドが増えます。見ますか？", InfomationMenu.ButtonType.ok_cancel, msg =>
			{
				if (msg == InfomationMenu.Message.OK)
				{
					var args = new StopSkillTimerArgs();
					// The start event goes out before the ad begins; UpdateAds sends the matching
					// end event when the ad finishes.
					args.SetStartParameter();
					Main.EventManager.SendStopSkillTimer(this, args);
					GetComponent<ads>().startMoviePlay();
					isPlayingAds = true;
				}
				else
				{
					PayGold(false);
				}
			});
		}

		private void UpdateAds()
		{
			ads ad = GetComponent<ads>();
			// Success, skip, failure and init error all end the wait, but only success earns the
			// ad amount of gold.
			if (ad.isPlayEndSuccess() || ad.isSkipPlayEnd() || ad.isPlayFailed() || ad.isInitError())
			{
				isPlayingAds = false;
				var args = new StopSkillTimerArgs();
				args.SetEndParameter();
				Main.EventManager.SendStopSkillTimer(this, args);
				PayGold(ad.isPlayEndSuccess());
			}
		}

		private void PayGold(bool isAds)
		{
			// Looks up the "Scene" object by name each time to read the current area's stage data.
			StageData stage = GameObject.Find("Scene").GetComponent<StageScene>().Area.GetLocalStageData();
			// Coins fall at (0, 2); their count and per-coin value come from the ad or non-ad
			// fields of the stage data.
			GameObject.Find("Scene").GetComponent<StageGoldManager>().CreateGolds(new UnityEngine.Vector2(0f, 2f), isAds ? stage.FairyAdsGoldNum : stage.FairyGoldNum, isAds ? stage.FairyAdsGold : stage.FairyGold);
			// Clearing isPaying restarts the cycle from the timer that LeaveFairy reset.
			isPaying = false;
		}
	}

	/// <summary>
	/// アクティブスキルのカットイン：Cutinイベントで枠のカットイン（プール "Cutin"）を出し、EndCutinで消す
	/// </summary>
	public class CutinManager : MonoBehaviour
	{
		private const string POOL_NAME = "Cutin";

		/// <summary>
		/// Keyed by skill slot; a slot holds at most one cut-in.
		/// </summary>
		private readonly Dictionary<int, SkillCutIn> cutins = new Dictionary<int, SkillCutIn>();

		void Start()
		{
			Main.EventManager.OnActiveSkillEvent += HandleActiveSkillEvent;
		}

		void OnDestroy()
		{
			if (Main.EventManager != null)
			{
				Main.EventManager.OnActiveSkillEvent -= HandleActiveSkillEvent;
			}
		}

		public void EndCutin(int skillSlotNo)
		{
			SkillCutIn cutin;
			if (cutins.TryGetValue(skillSlotNo, out cutin))
			{
				cutins.Remove(skillSlotNo);
				cutin.stopSkillEffect();
				PoolManager.Pools[POOL_NAME].Despawn(cutin.transform);
			}
		}

		private void HandleActiveSkillEvent(object sender, OnActiveSkillEventArgs e)
		{
			if (e.Event == OnActiveSkillEventArgs.EventKind.Cutin)
			{
				// Any cut-in already on this slot is ended first, so a repeated Cutin event
				// replaces it instead of leaving the old one spawned.
				EndCutin(e.SkillSlotNo);
				SkillCutIn cutin = PoolManager.Pools[POOL_NAME].Spawn("SkillCutIn").GetComponent<SkillCutIn>();
				cutin.Initialize(Main.Registry.UnitData.GetUnitData(e.UnitUID).ID, e.UnitUID, e.SkillSlotNo);
				cutins[e.SkillSlotNo] = cutin;
			}
		}
	}

	/// <summary>
	/// スキルエフェクトをプールからキャラクターの位置に出す
	/// </summary>
	public class SkillEffectManager : MonoBehaviour
	{
		public GameObject StartSkillEffect(string name, int unitUID, string poolName)
		{
			Vector3 pos = Main.Registry.Cache.UnitObjectCache[unitUID].transform.position;
			return PoolManager.Pools[poolName].Spawn(name, pos, Quaternion.identity).gameObject;
		}

		public void FinishSkillEffect(GameObject effect, string poolName)
		{
			if (IsExist(effect, poolName))
			{
				PoolManager.Pools[poolName].Despawn(effect.transform);
			}
		}

		/// <summary>
		/// まだプールに戻っていなければtrue
		/// </summary>
		public bool IsExist(GameObject effect, string poolName)
		{
			// An effect that is inactive has already gone back to its pool.
			return effect != null && effect.activeSelf;
		}
	}

	public class SkillEffectControl : MonoBehaviour
	{
		public void setPosition(UnityEngine.Vector2 position)
		{
			transform.localPosition = position;
		}
	}

	/// <summary>
	/// ボコスカの撃破数ウィンドウ
	/// </summary>
	public class BokosukaDestroyCounter : MonoBehaviour
	{
		[SerializeField]
		private GameObject window;

		[SerializeField]
		private Text destroyNumText;

		private BigInteger destroyNum = 0;

		void Awake()
		{
			window.SetActive(false);
		}

		public void startDestroyWindow()
		{
			// The count restarts on each opening of the window.
			destroyNum = 0;
			destroyNumText.text = destroyNum.ToString();
			window.SetActive(true);
		}

		public void addDestroyNum(BigInteger num)
		{
			destroyNum += num;
			destroyNumText.text = destroyNum.ToString();
		}

		public void endDestroyWindow()
		{
			window.SetActive(false);
		}
	}

	public class BokosukaShowList
	{
		public BokosukaShowList(List<string> list)
		{
			List = list;
		}

		public List<string> List { get; private set; }
	}

	/// <summary>
	/// ボコスカの結果：倒した敵（プレハブ名）とそのゴールド、撃破数、残りのダメージ、進んだ後のエリア
	/// </summary>
	public class BokosukaResult
	{
		/// <summary>
		/// Index i of enemyName and gold describes the same defeated enemy.
		/// </summary>
		public List<string> enemyName = new List<string>();
		public List<BigInteger> gold = new List<BigInteger>();
		public int killNum;
		/// <summary>
		/// Damage left over after the last kill, too little to defeat the next enemy.
		/// </summary>
		public BigInteger damage;
		public StageArea newArea;
	}

	/// <summary>
	/// ボコスカのダメージで、今の敵から順にバトルと同じ進み方で倒せるだけ倒す
	/// The area is copied, so the scene's area changes only when it takes newArea.
	/// </summary>
	public class BokosukaSimulator
	{
		private readonly StageArea area;
		private readonly BigInteger damage;
		private readonly BigInteger enemyHp;
		private readonly bool isWaveLoop;

		public BokosukaSimulator(StageArea area, BigInteger damage, BigInteger enemyHp, bool isWaveLoop)
		{
			this.area = area;
			this.damage = damage;
			this.enemyHp = enemyHp;
			this.isWaveLoop = isWaveLoop;
		}

		public BokosukaResult Simulation()
		{
			var result = new BokosukaResult();
			// Simulation mode is on only for this loop and is switched off before the copy is
			// returned.
			var sim = new StageArea(area);
			sim.SetSimulationMode(true);
			BigInteger hp = enemyHp;
			BigInteger rest = damage;
			// Example: current HP 100, damage 250, next zako HP 120. The first kill leaves 150 and
			// the second leaves 30. The loop stops unless the third enemy has 30 HP or less,
			// giving killNum 2 and damage 30.
			while (hp <= rest)
			{
				rest -= hp;
				// ウェーブループ中でなければ最終ウェーブはボス. ボスを倒すと次のステージ
				bool isBoss = sim.IsLastWave() && !isWaveLoop;
				StageData stage = sim.GetLocalStageData();
				// Bosses use the stage boss prefab, and zako names are drawn at random like in
				// battle.
				result.enemyName.Add(isBoss ? stage.Boss.FileName : sim.GetEnemyRandom().FileName);
				// Gold is boosted by the same skill effects that apply in battle.
				result.gold.Add(BattleCalculator.BoostGoldBySkill(isBoss ? stage.BossGold : stage.ZakoGold, Main.Registry.BattleStatus.SkillData, isBoss, false));
				result.killNum++;
				if (isBoss)
				{
					sim.AddStage(1);
				}
				else
				{
					sim.AddWave();
				}
				// The next enemy follows the same boss rule at full HP. Only the first enemy uses
				// the current remaining enemyHp.
				hp = sim.IsLastWave() && !isWaveLoop ? sim.GetLocalStageData().BossHP : sim.GetLocalStageData().ZakoHP;
			}
			sim.SetSimulationMode(false);
			result.damage = rest;
			// The caller must adopt newArea for the scene to move on.
			result.newArea = sim;
			return result;
		}
	}
}
