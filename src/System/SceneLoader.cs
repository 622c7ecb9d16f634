using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game.System
{
	/// <summary>
	/// Wraps one loadScene request; Update returns true only on the call that moves status to
	/// Completed and false on every later call.
	/// </summary>
	public class SceneLoader
	{
		/// <summary>
		/// 読み込み状態
		/// </summary>
		public enum Status
		{
			/// <summary>
			/// 読み込み中
			/// </summary>
			Loading,

			/// <summary>
			/// 読み込み完了
			/// </summary>
			Loaded,

			/// <summary>
			/// 次シーンの有効化まで完了
			/// </summary>
			Completed,
		}

		/// <summary>
		/// 非同期ロード用インスタンス
		/// </summary>
		AsyncOperation async;

		/// <summary>
		/// 読み込み状態
		/// </summary>
		public Status status { get; private set; }

		/// <summary>
		/// 読み込み進捗の取得
		/// </summary>
		/// <returns>進捗割合を返す</returns>
		public float GetProgress()
		{
			// With activation held, progress stops at 0.9, so dividing by 0.9 maps loading to
			// 0..1; e.g. 0.45 gives 0.5.
			return async.progress / 0.9f;
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="sceneName">読み込むシーンの名称</param>
		public SceneLoader(string sceneName)
		{
			// シーン切り替えマネージャに、シーン切り替えを要求
			this.async = Application.Main.SceneControl.loadScene(sceneName, LoadSceneMode.Single, null, false);
			// Holding activation keeps the new scene hidden until Update is given isAllowNextScene
			// true.
			this.async.allowSceneActivation = false;
			this.status = Status.Loading;
		}

		/// <summary>
		/// 更新
		/// </summary>
		/// <param name="isAllowNextScene">シーンの切り替えが可能か</param>
		/// <returns>危者切り替えが終わったかどうかを返す</returns>
		public bool Update(bool isAllowNextScene)
		{
			// 完了状態なら更新を終了する
			if (this.status == Status.Completed)
				return false;

			// 非同期ロード完了状態
			if (0.9f <= async.progress)
				this.status = Status.Loaded;

			// 読み込み完了状態なら
			if (this.status == Status.Loaded)
			{
				// 次シーンの有効化が許可したなら
				if (isAllowNextScene)
				{
					// 完了状態に移行
					this.status = Status.Completed;
					// 次シーンを有効化する
					this.async.allowSceneActivation = true;
				}
			}

			// 読み込み終了を返す
			return this.status == Status.Completed;
		}
	}
}
