/*
 * Shows the outcome of one level-up: exp gained, boosts added and the target's gauge. The OK
 * button reports back through the callback given in Initialize. The gauge uses the unit's current
 * values, so Setup runs after the parent has applied the result.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Application.Utility;

namespace Game.Application
{
	public class UnitLevelUpResultMenuController : MonoBehaviour
	{
		[SerializeField]
		private UnitNodeDetail TargetUnit;
		[SerializeField]
		private Text ExpText;
		[SerializeField]
		private Text LevelUpText;
		[SerializeField]
		private Image ParamIcon;
		[SerializeField]
		private Text AddBoostText;
		[SerializeField]
		private Image ExpGauge;
		private global::System.Action onSelected;

		public void Initialize
		(
			global::System.Action onSelected
		)
		{
			this.onSelected = onSelected;
		}

		public void Setup(UnitData targetUnit, int exp, int level)
		{
			TargetUnit.Initialize(targetUnit);
			SetupExpText(exp);
			SetupLevelUpText(level);
			SetupGauge(targetUnit, level);
		}

		public void OnPushButtonOK()
		{
			if(onSelected != null)
			{
				onSelected();
			}
		}

		private void SetupExpText(int exp)
		{
			ExpText.text = "+" + exp.ToString() + "経験値を獲得しました。";
		}

		/// <summary>
		/// A level of 0 or less hides the icon and clears the text, so a gain with no boost shows
		/// only the exp line.
		/// </summary>
		private void SetupLevelUpText(int level)
		{
			if (0 < level) 
			{
				ParamIcon.enabled = true;
				LevelUpText.text = "+" + level.ToString() + "強化しました。";
			}
			else
			{
				ParamIcon.enabled = false;
				LevelUpText.text = string.Empty;
			}
		}

		/// <summary>
		/// Fill is the exp already earned inside the current boost step. Example: UnitExp 130, step
		/// start total 100, step size 60 gives 0.5.
		/// </summary>
		private void SetupGauge(UnitData targetUnit, int level)
		{
			AddBoostText.text = "+" + level.ToString();

			float nextLevelExp = StatusCalculator.CalcUnitPowerupNextExp(targetUnit.Rarity, targetUnit.DamageBoost);
			float unitNextLevelExp = StatusCalculator.CalcUnitPowerupTotalExp(targetUnit.Rarity, targetUnit.DamageBoost);
			float expGauge = (targetUnit.UnitExp - unitNextLevelExp) / nextLevelExp;
			ExpGauge.fillAmount = expGauge;
		}
	}
}
