using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game.System
{

	/// <summary>
	/// Switches scenes through the ReleasingMemory scene so unused assets can be freed in between,
	/// and shows or hides each scene's Scene_Root instead of always unloading it.
	/// </summary>
	public class SceneControl : MonoBehaviour
	{

		/// <summary>
		/// Leave scene delegate.
		/// </summary>
		public delegate void LeaveSceneDelegate (string before_scene);
		/// <summary>
		/// Raised with the previous scene's name just before its Scene_Root is deactivated; not
		/// raised for the intermediate stage.
		/// </summary>
		public LeaveSceneDelegate OnLeaveScene = null;

		const string string_Scene_Root = "Scene_Root";

		const string string_ReleasingMemory = "ReleasingMemory";

		/// <summary>
		/// Set by every load request; Update clears it once the requested scene has become the
		/// active scene.
		/// </summary>
		public bool is_loading = false;
		public bool is_unload_before_scene = false;

		public bool is_releasingMemory_mode = false;

		/// <summary>
		/// Unload before scene for releasing memory
		/// </summary>
		public bool _rmunload_before_scene = false;

		/// <summary>
		/// Scene mode for releasing memory
		/// </summary>
		public LoadSceneMode _rmMode;

		/// <summary>
		/// Names this controller treats as loaded; a name already listed is not passed to
		/// LoadSceneAsync again.
		/// </summary>
		public List<string> LoadedScene = new List<string> ();

		public string before_scene = string.Empty;
		public string load_scene = string.Empty;

		/// <summary>
		/// Afters scene for releasing memory
		/// </summary>
		public string _rmAfterLoad_scene = string.Empty;

		public SceneControlArg arg = null;

		void Start()
		{
			// ゲーム起動時のシーンが被らないように登録
			Scene scene = SceneManager.GetActiveScene();
			// Registering the startup scene keeps a later request for the same name from loading
			// it a second time.
			if (!this.LoadedScene.Contains(scene.name))
				this.LoadedScene.Add(scene.name);
		}

		void Update()
		{
			// シーン読み込み完了してないとロードシーン消すと真っ白
			if (this.is_loading &&
			    !Application.Main.FadeManager.IsFadeing()) {
				
				// NGS対応。。
				Scene load_scene_data = SceneManager.GetSceneByName (this.load_scene);
				// Waits for the fade to end; SetActiveScene returns false until the scene has
				// finished loading, so this retries on later frames.
				if (SceneManager.GetActiveScene().name != this.load_scene) {

					if (SceneManager.SetActiveScene(load_scene_data)) {
						this.is_loading = false;
					}
				} else {
					this.is_loading = false;
				}

				if (!this.is_loading) {
					// Second stage: the intermediate scene is active, so the saved target is
					// loaded with the saved mode and unload flag.
					if (this.is_releasingMemory_mode) {
                        // 少し遅らせないとUnloadしきれないの対策
						Invoke ("ReleaseMemoryGCclear", 0.1f);

						// The flag is still true during this call, so loadScene neither redirects
						// again nor replaces before_scene; it is cleared only afterwards.
						loadScene (this._rmAfterLoad_scene, this._rmMode, this.arg, this._rmunload_before_scene);
						// In Single mode loadScene has cleared the list, so this finds nothing to
						// unload; the Single load removes this scene when it activates.
						UnloadScene (string_ReleasingMemory);

						// フラグをもどす
						this.is_releasingMemory_mode = false;
					} else {

						// 以前のシーン RootをFalse
						Scene before_scene_data = SceneManager.GetSceneByName (this.before_scene);
						// The previous scene stays loaded; only its Scene_Root is hidden so it can
						// be shown again.
						if (before_scene_data.IsValid ()) {
							foreach (var r in before_scene_data.GetRootGameObjects()) {
								if (r.name == string_Scene_Root) {
                                    if (OnLeaveScene != null)
                                    {
                                        OnLeaveScene(this.before_scene);
                                    }
                                    r.SetActive (false);
									break;
								}
							}
						}

						// 現在のシーン　RootをTrue
						foreach (var r in load_scene_data.GetRootGameObjects()) {
							// A loaded scene without a Scene_Root is left as it is.
							if (r.name == string_Scene_Root) {
								r.SetActive (true);
                                this.is_loading = false;
                                break;
							}
						}
					}
                }
            }
		}

        /// <summary>
        /// フラグがたてられて、オブジェクトがDestoryされたら
        /// シーン読み込み自体は完了しているがオブジェクト更新済みの
        /// シーンへ切り替えたい場合は、引数はLoadSceneMode.Single
        /// isUnloadBeforeSceneにはfalseを渡す
        /// </summary>
        /// <returns>The scene.</returns>
        /// <param name="scene_name">Scene name.</param>
        /// <param name="mode">Mode.</param>
        /// <param name="arg">Argument.</param>
        /// <param name="isUnloadBeforeScene">If set to <c>true</c> unloads the before scene.</param>
        public AsyncOperation loadScene(string scene_name
										, [UnityEngine.Internal.DefaultValue("LoadSceneMode.Additive")] LoadSceneMode mode
										, SceneControlArg arg = null
										, bool isUnloadBeforeScene = false)
		{
			// シーンモードがシングルならあらかじめロードした全てのシーンを削除
			// 残っていたら次のシーンを呼ぶと削除出来ていないカメラが
			// 残りReferencedataをnullで呼ぼうとして例外が発生する
			// シーンアセットを削除するには必要な処理です
			if (mode == LoadSceneMode.Single) {

				// Unloading with notRemoveList true leaves the list unchanged while it is being
				// enumerated; it is cleared afterwards. The active scene made the request and waits
				// for AllowNextScene, so it stays until the Single load replaces it.
				foreach (var s in this.LoadedScene) {
					if (s != SceneManager.GetActiveScene().name) {
						this.UnloadScene(s, true);
					}
				}
				// リストをクリア
				this.LoadedScene.Clear();
			}

			// シーンの初期化でスタートする場合はリソースを解放したい
			if (!this.is_releasingMemory_mode) {
				// In release mode before_scene already holds the scene left at the first stage and
				// must not become the intermediate scene.
				Scene scene = SceneManager.GetActiveScene();
				Debug.Log("before scene:" + scene.name);
				this.before_scene = scene.name;
			}

			//--------------
			// 新方式リソース解放処理
			if (true)
			{
				// 解放モードの場合は解放GameObjectを挟んだ解放する
				if (scene_name != "Loading" && 
				    this.is_releasingMemory_mode == false) {
					// Every target except Loading is redirected: the real target, mode and unload
					// flag are saved and ReleasingMemory is loaded additively. For example
					// loadScene("A", Single) first loads ReleasingMemory, and Update later loads A
					// with Single.
					this._rmAfterLoad_scene    = scene_name;
					scene_name		 = string_ReleasingMemory;

					this._rmMode				= mode;
					mode			= LoadSceneMode.Additive;

					this._rmunload_before_scene = isUnloadBeforeScene;
					isUnloadBeforeScene			= false;

					this.is_releasingMemory_mode    = true;
				}
			}

			
			this.arg					  = arg;
			this.load_scene				  = scene_name;
			this.is_unload_before_scene   = isUnloadBeforeScene;

			// シーン読み込みが完了して、次シーンが出現後、この以前シーンを消します
			if (this.is_unload_before_scene == true) {
				this.UnloadBeforeScene ();
			}
			
			// シーンのロード
			AsyncOperation async = null;
			// A name already listed is not reloaded and null is returned, but is_loading is still
			// set so Update switches to it.
			if (!this.LoadedScene.Contains (scene_name)) {
				Debug.Log("Load scene:" + scene_name);
				this.LoadedScene.Add (scene_name);
				async = SceneManager.LoadSceneAsync (scene_name, mode);
			}
			
			// シーンの読み込み状態をON
			this.is_loading = true;

			return async;

		}

		/// <summary>
		/// Loads before_scene directly, skipping the intermediate scene, and records the current
		/// scene as the new before_scene, so repeated calls alternate between two scenes.
		/// </summary>
		public AsyncOperation loadBeforeScene([UnityEngine.Internal.DefaultValue("LoadSceneMode.Additive")] LoadSceneMode mode, SceneControlArg arg = null, bool isUnloadBeforeScene = false)
		{
			
			// モードがシングルの場合は全てアンロード
			if (mode == LoadSceneMode.Single) {
				// Only the list is cleared here; the Single load itself closes the open scenes.
				this.LoadedScene.Clear();
			}
			
			// before_scene は次に切り替えるシーンへ切り替えます
			// 現在のシーンを新たに記憶する必要があります
			string tmp = this.before_scene;
			
			this.arg = arg;
			this.load_scene = tmp;
			this.is_unload_before_scene = isUnloadBeforeScene;
			
			// stackを破棄
			Scene scene = SceneManager.GetActiveScene();
			Debug.Log("before scene:" + scene.name);
			this.before_scene = scene.name;
			
			// シーン読み込みが完了して、次シーンが出現後、この以前シーンを消します
			if (this.is_unload_before_scene == true) {
				this.UnloadBeforeScene ();
			}
			
			// シーンのロード
			AsyncOperation async = null;
			if (!this.LoadedScene.Contains (tmp)) {
				Debug.Log("Load scene:" + tmp);
				this.LoadedScene.Add (tmp);
				async = SceneManager.LoadSceneAsync (tmp, mode);
			}
			
			// シーンの読み込み状態をON
			this.is_loading = true;

			return async;
		}

		/// <summary>
		/// 以前読み込んだシーンをアンロードして、シーンリストから削除する
		/// </summary>
		void UnloadBeforeScene()
		{
			this.UnloadScene(this.before_scene);
			this.before_scene = string.Empty;
		}

		/// <summary>
		/// 指定したシーンを解放してGCCollectします
		/// notRemoveList trueでメモリからは消えるがキャッシュが残り
		/// trueにするとメモリから消してキャッシュからは消えないので
		///　アプリケーションの再起動が必要になる???
		/// </summary>
		/// <param name="scene_name">Scene name.</param>
		void UnloadScene(string scene_name, bool notRemoveList = false)
		{
			// Names not in LoadedScene are ignored.
			if (this.LoadedScene.Contains(scene_name)) {
				if (!notRemoveList) {
					this.LoadedScene.Remove(scene_name);
				}

				SceneManager.UnloadScene(scene_name);

				//Destroyの呼び出しが完了するのはフレーム単位のため
				//GCCollectを同フレームに呼ぶとDestroy済みのアセットのメモリが開放されない対策
				Invoke("ReleaseMemoryGCclear", 0.1f);
			}
		}

		/// <summary>
		/// アセットの開放認定処理とメモリの開放作業
		/// </summary>
		public void ReleaseMemoryGCclear()
		{

			// シーンで使われていないアセットを開放表明して、実メモリをクリアに向かわせる
			Resources.UnloadUnusedAssets();
			global::System.GC.Collect();
		}
	}

	/// <summary>
	/// 任意でForWordingSceneＦＳＭへ受け渡すデータをタグで管理
	/// </summary>
	public class SceneControlArg {

	}
}
