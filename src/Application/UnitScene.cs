using UnityEngine;
using UnityEngine.SceneManagement;
using Game.System;

namespace Game.Application
{
	/// <summary>
	/// ユニットメニュー（"Unit"）：一覧・編成・強化の各画面への入口
	/// Opened from the home with a UnitSceneArg and shown again by the screens' back buttons
	/// (with no argument), so it fades in on every enable.
	/// </summary>
	public class UnitScene : MonoBehaviour
	{
		private void OnEnable()
		{
			Main.FadeManager.FadeIn(0.1f);
		}

		public void OnUnitListButton()
		{
			LoadUnitScene("UnitList", null);
		}

		/// <summary>
		/// The formation opens at the first party slot.
		/// </summary>
		public void OnFormationButton()
		{
			LoadUnitScene("UnitFormation", new UnitFormationSceneArg(0));
		}

		public void OnLevelUpButton()
		{
			LoadUnitScene("UnitLevelUp", null);
		}

		public void OnBackButton()
		{
			Main.FadeManager.FadeOut(0.1f);
			Main.SceneControl.loadScene("Stage", LoadSceneMode.Additive);
		}

		public void OnBattleButton()
		{
			Main.FadeManager.FadeOut(0.1f);
			Main.SceneControl.loadScene("Stage", LoadSceneMode.Additive, new StageSceneArg(StageSceneArg.TransitionType.Battle));
		}

		/// <summary>
		/// The screens hide the indicator once their lists are built.
		/// </summary>
		private void LoadUnitScene(string sceneName, SceneControlArg arg)
		{
			Main.FadeManager.FadeOut(0.1f);
			Main.LoadManager.ShowLoadingIndicator(LoadManager.IndicatorType.Big, LoadManager.IndicatorPosition.Center);
			Main.SceneControl.loadScene(sceneName, LoadSceneMode.Additive, arg);
		}
	}
}
