using UnityEngine;

namespace Game.System
{
	public class SceneBase : MonoBehaviour
	{

		protected SceneLoader sceneLoader = null;

		bool isAllowNextScene = false;

		/// <summary>
		/// SceneLoader.Update returns true only on the frame it reaches Completed, so SceneExit
		/// runs once per request.
		/// </summary>
		void Update()
		{
            // シーン更新前処理
            // シーン終了処理
            if (this.sceneLoader != null && this.sceneLoader.Update(this.isAllowNextScene))
            {
                this.SceneExit();
            }

			// シーン更新
			this.SceneUpdate();
		}

		protected virtual void SceneUpdate()
		{
		}

		protected virtual void SceneExit()
		{
		}

		/// <summary>
		/// シーンの読み込みを要求
		/// </summary>
		/// <param name="sceneName">シーンの名前</param>
		public void RequestLoadScene(string sceneName)
		{
			// Loading starts at once, but the new scene is activated only after the next
			// AllowNextScene.
			this.isAllowNextScene = false;
			this.sceneLoader = new SceneLoader(sceneName);
		}

		/// <summary>
		/// 次シーンの読み込み準備を許可
		/// </summary>
		public void AllowNextScene()
		{
			this.isAllowNextScene = true;
		}
	}
}
