/*
 * Handles the main-menu buttons on the stage scene: closing the menu, opening the option menu, or
 * fading out and loading another scene additively with an argument object. The scenario-list and
 * present-box scenes receive the current area's background file name in their arguments. Additive
 * loading keeps the stage scene loaded under the new one.
 */
using UnityEngine;
using Game.Application.Utility;
using UnityEngine.SceneManagement;
using Game.System;

namespace Game.Application
{
	public class MainMenuController : MonoBehaviour
	{
		// ---------------------------------------
		// Public SerializeFields
		// ---------------------------------------

		[SerializeField]
		private StageScene StageScene;


		[SerializeField]
		private CommonMenuController ParentMenuController;


		[SerializeField]
		private CommonMenuController OptionMenuController;


		// ---------------------------------------
		// Public Methods
		// ---------------------------------------
		public void OnBackButton()
		{
			// The back and battle buttons behave the same: close the parent menu and play the same
			// close sound.
			this.ParentMenuController.Close();

			Main.AudioManager.PlaySe( "SE_MENU_CLOSE_0001" );
		}//OnBackButton()


		public void OnUnitButton()
		{
			// A 0.1 fade-out starts before the additive load; no background name is passed to the
			// unit scene.
			Main.FadeManager.FadeOut( .1f );

			UnitSceneArg param = new UnitSceneArg( UnitSceneArg.TransitionType.Forward );
			Main.SceneControl.loadScene( "Unit", LoadSceneMode.Additive, param );

		}//OnUnitButton()


		public void OnBattleButton()
		{
			this.ParentMenuController.Close();

			Main.AudioManager.PlaySe( "SE_MENU_CLOSE_0001" );
		}//OnBattleButton()


		public void OnScenarioButton()
		{
			// Deactivates the stage's scenario button before the transition begins.
			this.StageScene.SetActiveScenarioButton( false );
			Main.FadeManager.FadeOut( .1f );

			// Reads the background through StageScene.Area.AreaData, so the stage's area must be
			// set before this button is used.
			var param = new ScenarioListSceneArg( this.StageScene.Area.AreaData.BgFileName );
			Main.SceneControl.loadScene( "ScenarioList", LoadSceneMode.Additive, param );

		}//OnScenarioButton()


		public void OnPresentBoxButton()
		{
			Main.FadeManager.FadeOut( .1f );

			var param = new PresentBoxSceneArg( this.StageScene.Area.AreaData.BgFileName );
			Main.SceneControl.loadScene( "PresentBox", LoadSceneMode.Additive, param );

		}//OnPresentBoxButton()


		public void OnOptionButton()
		{
			// Opens the option menu on top without closing this one.
			this.OptionMenuController.Open();

		}//OnOptionButton()


	}//class MainMenuController
}//namespace
