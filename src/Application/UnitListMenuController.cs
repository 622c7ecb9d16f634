/*
 * Shows the unfiltered unit list and handles the back and battle buttons, each of which fades out
 * and loads another scene additively after unloading the current one.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game.Application
{
	public class UnitListMenuController : MonoBehaviour
	{
		[SerializeField]
		private UnitNodeListScrollViewController ScrollViewController;

		public void Initialize()
		{
			ScrollViewController.Initialize(UnitNode.DispMode.Normal, null);
		}

		/// <summary>
		/// Rebuilds the list with no exclusions or type filter, and `onCompleted` runs once the
		/// build is done.
		/// </summary>
		public void Reset(Action onCompleted)
		{
			ScrollViewController.ClearUnitList();
			ScrollViewController.StartUnitListCoroutine(null, null, false, onCompleted);
		}
			
		public void OnBackButton()
		{
			GoBackScene();
		}

		public void OnBattleButton()
		{
			GoBackBattle ();
		}

		private void GoBackScene()
		{
			Main.FadeManager.FadeOut(0.1f);
			Main.SceneControl.loadScene("Unit", LoadSceneMode.Additive, isUnloadBeforeScene:true);
		}

		private void GoBackBattle()
		{
			Main.FadeManager.FadeOut(0.1f);
			Main.SceneControl.loadScene("Stage", LoadSceneMode.Additive, new StageSceneArg(StageSceneArg.TransitionType.Battle), isUnloadBeforeScene:true);
		}


	}
}
