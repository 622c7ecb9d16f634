/*
 * Scene script that fades in and shows a background picked through the argument in
 * SceneControl.arg. Both buttons fade out and load "Stage" additively.
 */
using Main;
using Game.Application;
using Game.Application.Utility;

namespace Game.Application
{
	public class GooglePlayGamesScene : UnityEngine.MonoBehaviour
	{
		[UnityEngine.SerializeField]
        public UnityEngine.SpriteRenderer BG;
		void OnEnable()
		{
			FadeManager.FadeIn (0.1f);

			// SceneControl.arg must hold a GooglePlayGamesSceneArg; any other type makes this cast
			// throw InvalidCastException.
			var arg = (GooglePlayGamesSceneArg)SceneControl.arg;

			//背景画像の変更
			BG.sprite = LoadManager.Load<UnityEngine.Sprite>(PathGenerator.GetBgImagePath(arg.BgFileName));
		}

		public void OnBackButton(){
			GoBackScene();
		}

		public void OnBattleButton(){
			GoBackScene();
		}

		/// <summary>
		/// ステージシーンに戻る
		/// </summary>
		void GoBackScene(){
			FadeManager.FadeOut (0.1f);
			SceneControl.loadScene("Stage",  UnityEngine.SceneManagement.LoadSceneMode.Additive);
		}
	}
}
