/*
 * Holds one passive skill's type, level-based strength and optional lifetime. UpdateTime ages it
 * and clears IsValid once the lifetime is used up, while a negative Time keeps it valid with no
 * limit.
 */
using UnityEngine;
using Game.Application.Common;

namespace Game.Application
{
	public class PassiveSkillData
	{
		float timer;
		public PassiveSkillData(SkillType type, float time, float initialValue, float increaseValue,int level = 0)
		{
			Type = type;
			Level = level;
			Time = time;
			IsValid = true;
			InitialValue = initialValue;
			IncreaseValue = increaseValue;
			EffectValue = CalcEffectValue(level);
			timer = 0f;
		}

		//********
		//プロパティ
		//スキルのレベル
		//スキルの効果の数値
		//********
		//スキルタイプ
		public SkillType Type {
			get;
			private set;
		}
		//スキルレベル
		public int Level {
			get;
			private set;
		}
		//スキル効果
		public float EffectValue {
			get;
			private set;
		}
		//タイムの時間
		public float Time {
			get;
			private set;
		}
		//スキルが効果中かどうか
		public bool IsValid {
			get;
			private set;
		}
		//基礎値
		public float InitialValue {
			get;
			private set;
		}
		//上昇値
		public float IncreaseValue {
			get;
			private set;
		}


		//時間の更新
		public void UpdateTime(float delta)
		{
			// With Time 5, the skill turns invalid on the update that brings the elapsed total to
			// 5 or more.
			if (Time < 0f) {
				return;
			}
			timer += delta;
			if (Time <= timer) {
				IsValid = false;
			} else {
				IsValid = true;
			}
		}
		//スキルレベルの更新
		public void SetLevel(int level)
		{
			Level = level;
			EffectValue = CalcEffectValue(level);
		}

		//スキルの効果の計算
		public float CalcEffectValue(int level)
		{
			// Geometric growth: level i adds InitialValue times IncreaseValue to the power i - 1,
			// e.g. initial 10 and increase 2 at level 3 give 10 + 20 + 40 = 70. A negative
			// IncreaseValue switches to InitialValue times level.
			if(level <= 0)
			{
				return 0f;
			}
			//NOTE:IncreaseValueが負の時は、基礎値×レベル
			if(IncreaseValue < 0)
			{
				return InitialValue * level;
			}
			float result = 0f;
			for(int i = 1; i <= level; i++)
			{
				result += InitialValue * Mathf.Pow(IncreaseValue, i - 1);
			}
			return result;
		}
	}
}
