/*
 * Sets up the scenario list scene: it fades in on enable and, when a ScenarioListSceneArg is
 * present, loads its background. Both buttons fade out and load Stage, and the battle button also
 * passes a Battle transition.
 */
using UnityEngine;

using Game.Application;
using Game.Application.Utility;

namespace Game.Application
{
	public class ScenarioListScene : MonoBehaviour {
		[SerializeField]
		public SpriteRenderer BG;

		private void OnEnable() {
			// フェードイン
			Main.FadeManager.FadeIn(0.1f);

			// With no arg, the background sprite keeps whatever it already had.
			if (Main.SceneControl.arg != null) {
				ScenarioListSceneArg arg = (ScenarioListSceneArg)Main.SceneControl.arg;
				BG.sprite = Main.LoadManager.Load<Sprite>(PathGenerator.GetBgImagePath(arg.BgFileName));
			}
		}

		/// <summary>
		/// 戻るボタンを押したときのリスナ
		/// </summary>
		public void OnBackButton() {
			GoBackScene();
		}

		/// <summary>
		/// 編成ボタンを押したときのリスナ
		/// </summary>
		public void OnBattleButton() {
			GoBackBattle();
		}

		
		/// <summary>
		/// ステージシーンに戻る
		/// </summary>
		private void GoBackScene() {
			Main.FadeManager.FadeOut(0.1f);
			Main.SceneControl.loadScene("Stage", UnityEngine.SceneManagement.LoadSceneMode.Additive);
		}

		/// <summary>
		/// 編成シーンに戻る
		/// </summary>
		private void GoBackBattle() {
			Main.FadeManager.FadeOut(0.1f);
			// The StageSceneArg with TransitionType.Battle is the only difference from
			// GoBackScene.
			Main.SceneControl.loadScene("Stage", UnityEngine.SceneManagement.LoadSceneMode.Additive, new StageSceneArg(StageSceneArg.TransitionType.Battle));
		}
	}
}
