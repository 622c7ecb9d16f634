using System.Collections.Generic;
using System.Numerics;
using UnityEngine;
using PathologicalGames;
using Game.System;
using Vector3 = UnityEngine.Vector3;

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

	// 以下は次の課題（妖精、カットイン、スキルエフェクト、ボコスカ）で中身を持つ。今は呼ばれても何もしない

	public class FairyManager : MonoBehaviour
	{
		private bool isPause;

		public void CreateFairy()
		{
		}

		public void LeaveFairy()
		{
		}

		public void setPause(bool isPause)
		{
			this.isPause = isPause;
		}
	}

	public class CutinManager : MonoBehaviour
	{
		public void EndCutin(int skillSlotNo)
		{
		}
	}

	public class SkillEffectManager : MonoBehaviour
	{
		public GameObject StartSkillEffect(string name, int unitUID, string poolName)
		{
			return PoolManager.Pools[poolName].Spawn(name).gameObject;
		}

		public void FinishSkillEffect(GameObject effect, string poolName)
		{
			if (IsExist(effect, poolName))
			{
				PoolManager.Pools[poolName].Despawn(effect.transform);
			}
		}

		public bool IsExist(GameObject effect, string poolName)
		{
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

	public class BokosukaDestroyCounter : MonoBehaviour
	{
		private BigInteger destroyNum = 0;

		public void startDestroyWindow()
		{
			destroyNum = 0;
		}

		public void addDestroyNum(BigInteger num)
		{
			destroyNum += num;
		}

		public void endDestroyWindow()
		{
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

	public class BokosukaResult
	{
		public List<string> enemyName = new List<string>();
		public List<BigInteger> gold = new List<BigInteger>();
		public int killNum;
		public BigInteger damage;
		public StageArea newArea;
	}

	/// <summary>
	/// 今は一体も倒さず、ダメージは全て今の敵へ残す
	/// </summary>
	public class BokosukaSimulator
	{
		private readonly StageArea area;
		private readonly BigInteger damage;

		public BokosukaSimulator(StageArea area, BigInteger damage, BigInteger enemyHp, bool isWaveLoop)
		{
			this.area = area;
			this.damage = damage;
		}

		public BokosukaResult Simulation()
		{
			return new BokosukaResult { damage = damage, newArea = area };
		}
	}
}
