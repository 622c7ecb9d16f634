/*
 * Comparison methods for sorting unit node GameObjects, each pairing a direction with a key read
 * from the node's UnitData. Ascending and Descending take each object's UnitNode data and compare
 * the keys. On a tie they compare UIDs in ascending order, whichever the direction. Descending
 * swaps the key operands instead of negating the result.
 */
using System;
using UnityEngine;
using Game.Application.Utility;

namespace Game.Application
{
	/// <summary>
	/// ユニットノードの並び順（List&lt;GameObject&gt;.Sort 用）
	/// Equal keys fall back to the UID, oldest first, so every order is stable.
	/// </summary>
	public static class UnitNodeSortMethod
	{
		public static int CompareByRarityDescendingOrder(GameObject a, GameObject b) { return Descending(a, b, u => (int)u.Rarity); }
		public static int CompareByRarityAscendingOrder(GameObject a, GameObject b) { return Ascending(a, b, u => (int)u.Rarity); }
		public static int CompareByAtkDescendingOrder(GameObject a, GameObject b) { return Descending(a, b, u => UnitDataHelper.GetAtk(u)); }
		public static int CompareByAtkAscendingOrder(GameObject a, GameObject b) { return Ascending(a, b, u => UnitDataHelper.GetAtk(u)); }

		/// <summary>
		/// ブースト率：強化値による攻撃力の上昇(%)
		/// </summary>
		public static int CompareByBoostDescendingOrder(GameObject a, GameObject b) { return Descending(a, b, u => StatusCalculator.CalcUnitDamageBoost(u, null, true)); }
		public static int CompareByBoostAscendingOrder(GameObject a, GameObject b) { return Ascending(a, b, u => StatusCalculator.CalcUnitDamageBoost(u, null, true)); }

		/// <summary>
		/// 強化値（DamageBoost）
		/// </summary>
		public static int CompareByPureBoostDescendingOrder(GameObject a, GameObject b) { return Descending(a, b, u => u.DamageBoost); }
		public static int CompareByPureBoostAscendingOrder(GameObject a, GameObject b) { return Ascending(a, b, u => u.DamageBoost); }
		public static int CompareByArtifactRarityDescendingOrder(GameObject a, GameObject b) { return Descending(a, b, u => (int)u.ArtifactRarity); }
		public static int CompareByArtifactRarityAscendingOrder(GameObject a, GameObject b) { return Ascending(a, b, u => (int)u.ArtifactRarity); }

		/// <summary>
		/// アミュレットのブースト率：一つ目の効果の値
		/// </summary>
		public static int CompareByArtifactBoostDescendingOrder(GameObject a, GameObject b) { return Descending(a, b, u => StatusCalculator.CalcUnitArtifactEffectValue(u, 1)); }
		public static int CompareByArtifactBoostAscendingOrder(GameObject a, GameObject b) { return Ascending(a, b, u => StatusCalculator.CalcUnitArtifactEffectValue(u, 1)); }
		public static int CompareByArtifactLevelDescendingOrder(GameObject a, GameObject b) { return Descending(a, b, u => u.ArtifactLevel); }
		public static int CompareByArtifactLevelAscendingOrder(GameObject a, GameObject b) { return Ascending(a, b, u => u.ArtifactLevel); }

		private static int Ascending<T>(GameObject a, GameObject b, Func<UnitData, T> key) where T : IComparable<T>
		{
			// Both objects must carry a UnitNode with data.
			UnitData x = a.GetComponent<UnitNode>().GetUnitData();
			UnitData y = b.GetComponent<UnitNode>().GetUnitData();
			int order = key(x).CompareTo(key(y));
			// With equal keys and UIDs 12 and 7, UID 7 sorts first.
			return order != 0 ? order : x.UID.CompareTo(y.UID);
		}

		private static int Descending<T>(GameObject a, GameObject b, Func<UnitData, T> key) where T : IComparable<T>
		{
			UnitData x = a.GetComponent<UnitNode>().GetUnitData();
			UnitData y = b.GetComponent<UnitNode>().GetUnitData();
			// With rarities 5 and 3, key(y) = 3 compared with 5 is negative, so the rarity-5 unit
			// comes first.
			int order = key(y).CompareTo(key(x));
			return order != 0 ? order : x.UID.CompareTo(y.UID);
		}
	}
}
