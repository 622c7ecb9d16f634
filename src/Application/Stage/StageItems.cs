/*
 * Handles items dropped on the field and the totals they feed. StageDropItem.Update is the shared
 * per-frame step for these items. Each item waits PICKUP_TIME, is despawned and is passed to a
 * callback, while items already despawned elsewhere leave the list silently. StageGoldManager uses
 * this step for coins: it seeds gold from the save's sync data and writes every change back there
 * along with the display. StageElementOrbManager uses it for element orbs: it adds each one to the
 * StageInventory on the same GameObject and notifies OnAddElement.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;
using PathologicalGames;
using Game.System.Utility;
using Game.Application.Common;
using Vector2 = UnityEngine.Vector2;
using Quaternion = UnityEngine.Quaternion;

namespace Game.Application
{
	/// <summary>
	/// 落ちているアイテム（コイン、属性オーブ）
	/// A pooled item lies on the field for PICKUP_TIME seconds, then is picked up.
	/// </summary>
	public class StageDropItem
	{
		public const float PICKUP_TIME = 1f;
		public const string POOL_NAME = "Items";

		public Transform Item;
		/// <summary>
		/// Seconds since the drop; starts at 0.
		/// </summary>
		public float Timer;

		/// <summary>
		/// 回収されたらtrue（プールに戻された物は回収されずに消える）
		/// </summary>
		public static bool Update(List<StageDropItem> items, Action<StageDropItem> onPickup)
		{
			bool isPicked = false;
			// Loops over a copy because items are removed inside the loop; removing from the list
			// being enumerated would throw.
			foreach (StageDropItem drop in items.ToArray())
			{
				// Items despawned or destroyed elsewhere are dropped without calling onPickup.
				if (drop.Item == null || !drop.Item.gameObject.activeSelf)
				{
					items.Remove(drop);
					continue;
				}
				drop.Timer += Time.deltaTime;
				if (PICKUP_TIME <= drop.Timer)
				{
					items.Remove(drop);
					// Returned to the pool before the callback runs, so the callback sees an
					// inactive Transform.
					PoolManager.Pools[POOL_NAME].Despawn(drop.Item);
					onPickup(drop);
					isPicked = true;
				}
			}
			return isPicked;
		}
	}

	/// <summary>
	/// ゴールドの所持、コインの生成と回収、表示
	/// The gold starts from the save and every change is copied back into it.
	/// </summary>
	public class StageGoldManager : MonoBehaviour
	{
		private class Coin : StageDropItem
		{
			public BigInteger Value;
		}

		[SerializeField]
		private Text goldText;

		private BigInteger gold = 0;
		private readonly List<StageDropItem> coins = new List<StageDropItem>();

		void Start()
		{
			// SyncData must already hold the saved gold when this Start runs.
			gold = Main.SaveManager.SyncData.Gold;
			UpdateGoldText();
		}

		void Update()
		{
			StageDropItem.Update(coins, drop => AddGold(((Coin)drop).Value));
		}

		public BigInteger GetGold()
		{
			return gold;
		}

		public bool HaveGold(BigInteger value)
		{
			// UseGold subtracts without this check, so callers test HaveGold before spending.
			return value <= gold;
		}

		public void AddGold(BigInteger value)
		{
			gold += value;
			UpdateGoldText();
		}

		public void UseGold(BigInteger value)
		{
			gold -= value;
			UpdateGoldText();
		}

		public void ResetGold()
		{
			// Zeroing also writes 0 into the save's sync data via UpdateGoldText.
			gold = 0;
			UpdateGoldText();
		}

		/// <summary>
		/// num枚のコインを落とす（1枚valueゴールド）
		/// </summary>
		public void CreateGolds(Vector2 pos, uint num, BigInteger value)
		{
			// Gold rises only as each coin is picked up, PICKUP_TIME after the drop. Example:
			// three coins worth 50 add 150 about a second later.
			for (uint i = 0; i < num; i++)
			{
				Transform coin = PoolManager.Pools[StageDropItem.POOL_NAME].Spawn("StageCoin", pos, Quaternion.identity);
				coins.Add(new Coin { Item = coin, Value = value });
			}
		}

		private void UpdateGoldText()
		{
			// Every display refresh also copies gold into SyncData, keeping the save and the text
			// in step.
			Main.SaveManager.SyncData.Gold = gold;
			goldText.text = BigIntegerExtensions.ConvertToNumerationJPN(gold.ToString());
		}
	}

	/// <summary>
	/// 属性オーブのドロップと回収
	/// </summary>
	public class StageElementOrbManager : MonoBehaviour
	{
		private class Orb : StageDropItem
		{
			public AttributeType Type;
			public float Value;
		}

		/// <summary>
		/// 回収した属性と量を受け取る
		/// </summary>
		public Action<AttributeType, float> OnAddElement;

		private readonly List<StageDropItem> orbs = new List<StageDropItem>();

		void Update()
		{
			// Each orb's type and float value go to AddElement on pickup.
			StageDropItem.Update(orbs, drop => AddElement(((Orb)drop).Type, ((Orb)drop).Value));
		}

		public void CreateElementOrb(Vector2 pos, float value, AttributeType type)
		{
			Transform orb = PoolManager.Pools[StageDropItem.POOL_NAME].Spawn("ElementOrb", pos, Quaternion.identity);
			orbs.Add(new Orb { Item = orb, Type = type, Value = value });
		}

		/// <summary>
		/// 落とさずに直接回収する
		/// </summary>
		public void AddElementOrb(AttributeType type, int num)
		{
			// The int count becomes a float here and is truncated back to an int in AddElement.
			AddElement(type, num);
		}

		/// <summary>
		/// 落ちているオーブを回収せずに消す
		/// </summary>
		public void ResetElementOrb()
		{
			// Only orbs still active are despawned; none reach AddElement or OnAddElement.
			foreach (StageDropItem drop in orbs)
			{
				if (drop.Item != null && drop.Item.gameObject.activeSelf)
				{
					PoolManager.Pools[StageDropItem.POOL_NAME].Despawn(drop.Item);
				}
			}
			orbs.Clear();
		}

		private void AddElement(AttributeType type, float value)
		{
			// The inventory must be on the same GameObject. The cast truncates toward zero, so 2.7
			// stores 2, while OnAddElement still receives 2.7.
			GetComponent<StageInventory>().AddElement(type, (int)value);
			if (OnAddElement != null)
			{
				OnAddElement(type, value);
			}
		}
	}

	/// <summary>
	/// ステージ内で回収した属性の数
	/// </summary>
	public class StageInventory : MonoBehaviour
	{
		private readonly Dictionary<AttributeType, int> elements = new Dictionary<AttributeType, int>();

		public int GetElement(AttributeType type)
		{
			int num;
			// A type never added counts as 0.
			return elements.TryGetValue(type, out num) ? num : 0;
		}

		public void AddElement(AttributeType type, int num)
		{
			elements[type] = GetElement(type) + num;
		}
	}
}
