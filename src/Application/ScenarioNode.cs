/*
 * Draws one scenario row and starts its scenario. Initialize only stores the MainScenario, and the
 * list's UpdateList calls UpdateDraw to pick one of four looks. When CanPlay is true, the button
 * loads the Scenario scene with the scenario's label, chapter and episode. Each look sets both
 * texts and both materials, so a row can be redrawn from any earlier state.
 */
using UnityEngine;
using UnityEngine.UI;

using Game.Application;
using Game.System;

namespace Game.Application
{
	public class ScenarioNode : MonoBehaviour
	{
		[SerializeField]
		private Image CoverImage;

		[SerializeField]
		public Text TitleText;

		[SerializeField]
		public Text OpenText;

		[SerializeField]
		public Button Button;

		[SerializeField]
		public Image ButtonImage;

		[SerializeField]
		public Text ButtonText;

		[SerializeField]
		private Material LockMaterial;


		private MainScenario scenarioData;


		public void Initialize(MainScenario scenario) {
			scenarioData = scenario;
		}


		/// <summary>
		/// 再生ボタン押下リスナ
		/// </summary>
		public void OnPushButton() {
			// Presses on a scenario that cannot be played do nothing, whatever the row shows.
			if (scenarioData.CanPlay) {
				Main.FadeManager.FadeOut(0.1f);
				Main.LoadManager.ShowLoadingIndicator(LoadManager.IndicatorType.Big, LoadManager.IndicatorPosition.Center);

				ScenarioSceneArg sceneArg = new ScenarioSceneArg(scenarioData.Label, scenarioData.Chapter, scenarioData.Episode);
				Main.SceneControl.loadScene("Scenario", UnityEngine.SceneManagement.LoadSceneMode.Additive, sceneArg);
			}
		}

		/// <summary>
		/// シナリオの描画を更新
		/// </summary>
		public void UpdateDraw() {

			// Checks run in priority order: played first, then opened and playable, then opened
			// only, else locked. For example, an opened scenario that cannot be played gets the
			// grey button of UpdateDrawOpen.
			if (scenarioData.isPlayed) {
				UpdateDrawCompleted();
			} else if (scenarioData.IsOpened && scenarioData.CanPlay ) {
				UpdateDrawFullOpen();
			} else if (scenarioData.IsOpened) {
				UpdateDrawOpen();
			} else {
				UpdateDrawLock();
			}
		}


		/// <summary>
		/// プレイしたシナリオを表示
		/// </summary>
		private void UpdateDrawCompleted() {
			// This look also disables the button, and no other draw method in this class sets
			// interactable.
			TitleText.text = scenarioData.Title;
			TitleText.enabled = true;
			OpenText.enabled = false;

			// マテリアル
			CoverImage.material = Image.defaultGraphicMaterial;
			ButtonImage.material = Image.defaultGraphicMaterial;

			// 色
			ButtonImage.color = Color.white;

			// ボタンのテキスト
			ButtonText.text = "完";

			// interactable
			Button.interactable = false;

		}

		/// <summary>
		/// 全開放シナリオを表示
		/// </summary>
		private void UpdateDrawFullOpen() {
			TitleText.text = scenarioData.Title;
			TitleText.enabled = true;
			OpenText.enabled = false;

			// マテリアル
			CoverImage.material = Image.defaultGraphicMaterial;
			ButtonImage.material = Image.defaultGraphicMaterial;

			// 色
			ButtonImage.color = Color.white;
		}

		/// <summary>
		/// 条件開放シナリオを表示
		/// </summary>
		private void UpdateDrawOpen() {
			TitleText.text = scenarioData.Title;
			TitleText.enabled = true;
			OpenText.enabled = false;

			// マテリアル
			CoverImage.material = Image.defaultGraphicMaterial;
			ButtonImage.material = Image.defaultGraphicMaterial;
			

			// 色
			ButtonImage.color = new Color(0.5f, 0.5f, 0.5f);
		}

		/// <summary>
		/// 未解放シナリオを表示
		/// </summary>
		private void UpdateDrawLock() {
			OpenText.text = GetLockText();
			OpenText.enabled = true;
			TitleText.enabled = false;

			// マテリアル
			CoverImage.material = LockMaterial;
			ButtonImage.material = LockMaterial;

			// 色
			ButtonImage.color = Color.white;
		}


		/// <summary>
		/// 未解放状態のテキストを取得
		/// </summary>
		private string GetLockText() {
			// For example, an OpenStage of 5 gives "5日目進行で解放".
			return scenarioData.OpenStage + "日目進行で解放";
		}




	}
}
