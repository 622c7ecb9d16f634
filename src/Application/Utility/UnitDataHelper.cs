/*
 * Computes attack from the master attack and the uncapped damage-boost percent, truncating: 155 at
 * 10% gives 17050/100 = 170.
 */
using System.Numerics;

namespace Game.Application.Utility
{
	public static class UnitDataHelper
	{
		/// <summary>
		/// 攻撃力：キャラクターの攻撃力にダメージブースト(%)をかけたもの
		/// </summary>
		public static BigInteger GetAtk(UnitData unit)
		{
			int atk = Main.MasterDataManager.GetCharacterMasterData(unit.ID).char_atk;
			return (BigInteger)atk * (100 + StatusCalculator.CalcUnitDamageBoost(unit)) / 100;
		}
	}
}
