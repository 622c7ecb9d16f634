/*
 * Runs the one current enemy and the displays that follow damage to it. StageEnemyController
 * spawns the enemy from the pool with HP and gold taken from the area's local stage data. It
 * despawns any earlier enemy first and announces each spawn through the event manager. Its getters
 * return zero or an empty string while there is no enemy. DpsCounter sums damage in one-second
 * windows. HitEffectController draws one main character per lottery, and only that character shows
 * hit effects. Numbers shows a damage figure for a second and then returns itself to its pool.
 */
using System.Collections.Generic;
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;
using PathologicalGames;
using Game.Application.Common;
using Game.Application.Event;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;
using Quaternion = UnityEngine.Quaternion;

namespace Game.Application
{
	/// <summary>
	/// 現在の敵の生成と破棄、ダメージの受け渡し
	/// Enemies come from the pool "Enemy" that StageScene builds from Prefabs/EnemyPool.
	/// </summary>
	public class StageEnemyController : MonoBehaviour
	{
		private const string POOL_NAME = "Enemy";

		/// <summary>
		/// 倒した時に落とすコインの枚数（1枚が敵のゴールド全額）
		/// </summary>
		private const int GOLD_NUM = 1;

		/// <summary>
		/// Null while no enemy is out; the getters below fall back to 0, an empty string or
		/// Vector2.zero.
		/// </summary>
		private Enemy enemy;
		private StageArea area;

		public EnemyType Type { get; private set; }

		/// <summary>
		/// 敵を生成する. 通常は雑魚（ボーナス敵の抽選あり）、ボスはステージのボス
		/// </summary>
		public void CreateEnemy(EnemyType type, StageArea area)
		{
			this.area = area;
			// Normal enemies take the zako HP and gold from the stage data, whichever enemy data
			// is drawn.
			StageData stageData = area.GetLocalStageData();
			if (type == EnemyType.Normal)
			{
				Spawn(type, area.GetEnemyRandom(true), stageData.ZakoHP, stageData.ZakoGold);
			}
			else
			{
				Spawn(type, stageData.Boss, stageData.BossHP, stageData.BossGold);
			}
		}

		/// <summary>
		/// 同じステージのボスを体力満タンで出し直す
		/// </summary>
		public void ReCreateBossEnemy(EnemyType type)
		{
			// Uses the area kept by the last CreateEnemy, so CreateEnemy must have run before this
			// is called.
			CreateEnemy(type, this.area);
		}

		public void DestroyEnemy()
		{
			// The activeSelf check skips an enemy that has already gone back to the pool.
			if (enemy != null && enemy.gameObject.activeSelf)
			{
				PoolManager.Pools[POOL_NAME].Despawn(enemy.transform);
			}
			enemy = null;
		}

		public void AddDamage(BigInteger damage, bool isCritical, bool isReaction, bool isDispDamage, bool isSendDamageEvent)
		{
			if (enemy != null)
			{
				enemy.NotifyDamage(damage, isCritical, isReaction, isDispDamage, isSendDamageEvent);
			}
		}

		public BigInteger GetEnemyHp()
		{
			return enemy != null ? enemy.HP : 0;
		}

		public BigInteger GetEnemyHpMax()
		{
			return enemy != null ? enemy.HP_MAX : 0;
		}

		public string GetEnemyName()
		{
			return enemy != null ? enemy.Name : string.Empty;
		}

		public BigInteger GetGold()
		{
			return enemy != null ? enemy.Gold : 0;
		}

		public Vector2 getHitEffectPos(int area)
		{
			return enemy != null ? enemy.getHitEffectPos(area) : Vector2.zero;
		}

		private void Spawn(EnemyType type, EnemyData data, BigInteger hp, BigInteger gold)
		{
			// Despawning first keeps at most one enemy out at a time.
			DestroyEnemy();
			// Spawns by the enemy's prefab file name at this controller's position.
			Transform t = PoolManager.Pools[POOL_NAME].Spawn(data.FileName, this.transform.position, Quaternion.identity);
			enemy = t.GetComponent<Enemy>();
			enemy.Initialize(data.Name, type, hp, gold, GOLD_NUM, data.Scale, data.IsBonus, data.Attribution);
			this.Type = type;

			var eventData = new EnemyStatusArgs(EnemyStatusArgs.EventKind.Spawned, type, data.Attribution, data.IsBonus, 0);
			Main.EventManager.SendUpdateEnemyStatus(this, eventData);
		}
	}

	/// <summary>
	/// 直近1秒間のダメージ合計
	/// </summary>
	public class DpsCounter : MonoBehaviour
	{
		/// <summary>
		/// Damage summed since the current one-second window began.
		/// </summary>
		private BigInteger total = 0;
		private float timer;

		public BigInteger DPS { get; private set; }

		public void NotifyDamage(BigInteger damage)
		{
			total += damage;
		}

		void Update()
		{
			timer += Time.deltaTime;
			// Example: a timer of 0.7 plus a 0.4 frame reaches 1.1, publishes the window's total
			// and carries 0.1 into the next window. DPS therefore shows the last full second until
			// the next window closes.
			if (1f <= timer)
			{
				timer -= 1f;
				DPS = total;
				total = 0;
			}
		}
	}

	/// <summary>
	/// キャラクターの攻撃が当たった時のエフェクト
	/// </summary>
	public class HitEffectController : MonoBehaviour
	{
		/// <summary>
		/// -1 means no slot was drawn, so no main character shows hit effects.
		/// </summary>
		private int lotterySlotNo = -1;

		/// <summary>
		/// タップ毎に、ヒットエフェクトを出すメインキャラを一体抽選する
		/// </summary>
		public void SetLottery(List<PartyData> alliance)
		{
			var slots = new List<int>();
			foreach (PartyData party in alliance)
			{
				if (party.LeaderID != Constants.EMPTY_UNIT_UID)
				{
					slots.Add(party.SlotNo);
				}
			}
			// Random.Range with ints excludes the upper bound, so with three leaders the index is
			// 0, 1 or 2, each equally likely.
			lotterySlotNo = slots.Count == 0 ? -1 : slots[UnityEngine.Random.Range(0, slots.Count)];
		}

		public void SpawnHitEffect(string name, Vector3 pos, bool isMain, int slotNo)
		{
			// Hits from non-main characters always show; a main character's hits show only for the
			// drawn slot.
			if (isMain && slotNo != lotterySlotNo)
			{
				return;
			}
			PoolManager.Pools["CharaEffect"].Spawn(name, pos, Quaternion.identity);
		}
	}

	/// <summary>
	/// ダメージ数値のテロップ（プール "TelopCanvasPool"）
	/// </summary>
	public class Numbers : MonoBehaviour
	{
		public enum DamageType
		{
			Normal,
			Critical,
		}

		private const float DISP_TIME = 1f;

		[SerializeField]
		private Text normalText;

		[SerializeField]
		private Text criticalText;

		private float timer;

		public void setDamage(string text, DamageType type)
		{
			// Both texts get the string, but only the one matching the type is active.
			normalText.gameObject.SetActive(type == DamageType.Normal);
			criticalText.gameObject.SetActive(type == DamageType.Critical);
			normalText.text = text;
			criticalText.text = text;
			timer = 0;
		}

		void Update()
		{
			timer += Time.deltaTime;
			if (DISP_TIME <= timer)
			{
				// Reset here as well as in setDamage, so a reused telop counts from zero.
				timer = 0;
				PoolManager.Pools["TelopCanvasPool"].Despawn(this.transform);
			}
		}
	}
}
