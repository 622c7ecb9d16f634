using UnityEngine;
using UnityEngine.UI;

namespace Game.Application{
	/// <summary>
	/// Shows a web page over the scene, with a fade and loading indicator until the page is loaded,
	/// fails to load or is closed.
	/// </summary>
	public class WebViewPortalScene : MonoBehaviour {
		/// <summary>
		/// WebViewOblect
		/// </summary>
		private WebViewObject webViewObject;
		/// <summary>
		/// 閉じられた時にTrue
		/// </summary>
		private bool isClosed;

		/// <summary>
		/// 表示された時
		/// </summary>
		void OnEnable() {
			// The fade and big centered indicator start each time the object is enabled, before
			// Start builds the web view, so something is on screen while it loads.
			Main.FadeManager.FadeIn(
				0.1f);
			Main.LoadManager.ShowLoadingIndicator(
				Game.System.LoadManager.IndicatorType.Big, 
				Game.System.LoadManager.IndicatorPosition.Center);
			// 再表示の時は新しいURLを読み込む（Startは最初の一回だけ）
			if (webViewObject != null) {
				isClosed = false;
				webViewObject.LoadURL(((WebViewPortalSceneArg)Main.SceneControl.arg).URL);
			}
		}

		// Use this for initialization
		void Start () {
			isClosed = false;
			// シーン情報を取得
			WebViewPortalSceneArg arg =
				(WebViewPortalSceneArg)Main.SceneControl.arg;
			// 解像度から座標を計算
			float screenWidth = 1334;
			// 1334 by 95 is the reference size of the header bar; dividing the screen height by
			// 1334/95 (about 14.04) gives the top margin. At 750 px height the margin is 53 px.
			float screenHeight = 95;
			int marginTop = (int)
				(Screen.height / (screenWidth /
					screenHeight));
			// WebViewObject生成
			webViewObject =
				(new GameObject("WebViewObject")).AddComponent<WebViewObject>();
			// The last true argument and the callbacks route page errors and load completion back
			// into this scene.
			webViewObject.Init(
				(msg) => {
					WebViewCallBack(msg);
				},
				false,
				"Mozilla/5.0 (iPhone; CPU iPhone OS 7_1_2 like Mac OS X) AppleWebKit/537.51.2 (KHTML, like Gecko) Version/7.0 Mobile/11D257 Safari/9537.53",
				(msg) => {
					OnError (msg);
				},
				(url) => {
					OnLoaded (url);
				},
				true);
			// URL読み込み
			webViewObject.LoadURL(arg.URL);
			// WebView表示位置設定
			webViewObject.SetMargins(0, marginTop, 0, 0);
			// When waiting is enabled, the view stays hidden until OnLoaded shows it, so a
			// half-loaded page is never visible.
			if (!arg.IsLoadWaitEnable) {
				webViewObject.SetVisibility (true);
			}
		}

		/// <summary>
		/// 閉じるボタン
		/// </summary>
		public void OnCloseButton(){
			// Set first so a load that finishes after closing does not show the view again in
			// OnLoaded.
			isClosed = true;
			webViewObject.SetVisibility(false);
			Main.LoadManager.HiddenLoadingIndicator();
			Main.FadeManager.FadeOut(
				0.1f);
			// The previous scene is loaded additively, so this scene's objects are not unloaded by
			// this call.
			Main.SceneControl.loadBeforeScene (
				UnityEngine.SceneManagement.LoadSceneMode.Additive);
		}

		/// <summary>
		/// WebView読み込み時
		/// </summary>
		/// <param name="msg">Message.</param>
		void WebViewCallBack(string msg){
		}

		/// <summary>
		/// WebView読み込みエラー時
		/// </summary>
		/// <param name="msg">Message.</param>
		void OnError(string msg){
			// 閉じられた時は何もしない
			if (!isClosed) {
				Main.LoadManager.HiddenLoadingIndicator ();
			}
		}

		/// <summary>
		/// WebView読み込み完了時
		/// </summary>
		/// <param name="url">URL.</param>
		void OnLoaded(string url){
			// 閉じられた時は何もしない
			if (!isClosed) {
				// WebView表示
				webViewObject.SetVisibility (true);
				// The indicator from OnEnable is hidden on a completed load, on an error or on close.
				Main.LoadManager.HiddenLoadingIndicator ();
			}
		}
	}
}
