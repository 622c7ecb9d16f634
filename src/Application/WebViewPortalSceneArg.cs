using UnityEngine;
using Game.System;

namespace Game.Application{
	/// <summary>
	/// WebViewPortalSceneの引数
	/// </summary>
	public class WebViewPortalSceneArg : SceneControlArg{
		/// <summary>
		/// ロード完了まで表示を待つかどうか
		/// </summary>
		public bool IsLoadWaitEnable;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="url">URL.</param>
		/// <param name="isLoadWaitEnable">If set to <c>true</c> is load wait enable.</param>
		public WebViewPortalSceneArg(
			string url,
			bool isLoadWaitEnable = true){
			// IsLoadWaitEnable defaults to true, so callers that pass only a URL get a hidden view
			// until loading finishes.
			URL = url;
			IsLoadWaitEnable = isLoadWaitEnable;
		}

		/// <summary>
		/// URL
		/// </summary>
		public string URL {
			get;
			set;
		}
	}
}
