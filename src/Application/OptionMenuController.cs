/*
 * Handles the option menu. It hides the account button when the settings disable account linking,
 * shows the app version, opens the diamond and account-link dialogs, and moves to other scenes.
 * Scene changes fade out for 0.1 and load additively with an argument object. The settings and
 * GooglePlayGames scenes get the current area's background file name, and the portal pages go
 * through LoadWebPortalScene with a URL. Each portal button first checks network reachability;
 * when offline it opens the shared information dialog asking the user to connect instead of
 * loading.
 */
using UnityEngine.Purchasing;
using UnityEngine;
using UnityEngine.SceneManagement;
using Game.System;
using Game.Application.UI;
using UnityEngine.UI;


namespace Game.Application
{
	public class OptionMenuController : MonoBehaviour
	{

		// ---------------------------------------
		// Public SerializeFields
		// ---------------------------------------
		[SerializeField]
		private StageScene StageScene;


		[SerializeField]
		private CommonMenuController ParentMenuController;


		[SerializeField]
		private GameObject AccountButton;


		[SerializeField]
		private GameObject DiamondDialog;


		[SerializeField]
		private GameObject AccountLinkDialog;

		[SerializeField]
		private Text VerText;




		// ---------------------------------------
		// Public Methods
		// ---------------------------------------
		private void Awake()
		{
			//－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－
			// プロジェクトの設定で外部変数を切っている場合はアカウント設定を出さない
			//－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－
			if( Main.Registry.Settings.disableAccountLink ) {
				// Done once in Awake; nothing in this class shows the button again.
				this.AccountButton.SetActive( false );
			}


			//－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－
			// バージョン情報の表示
			//－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－－
			this.VerText.text = "Ver:" + AppVersion.GetVersion();

		}//Awake()


		public void OnBackButton()
		{
			// The back button closes only through Close, while the battle button below uses
			// AllClose.
			this.ParentMenuController.Close();
		}//OnBackButton()


		public void OnBattleButton()
		{
			this.ParentMenuController.AllClose();
		}//OnBattleButton()


		public void OnSettingsButton()
		{
			Main.FadeManager.FadeOut( .1f );

			// The settings scene gets the same background file name as the current stage area.
			var param = new SettingsSceneArg( this.StageScene.Area.AreaData.BgFileName );
			Main.SceneControl.loadScene( "Settings", LoadSceneMode.Additive, param );
		}//OnSettingsButton()


		// Google Play Games 画面（設定と同じく背景を渡す）
		public void OnGooglePlayGamesButton()
		{
			Main.FadeManager.FadeOut( .1f );

			// Passes the background the same way as the settings button, so both scenes share the
			// stage's background name.
			var param = new GooglePlayGamesSceneArg( this.StageScene.Area.AreaData.BgFileName );
			Main.SceneControl.loadScene( "GooglePlayGames", LoadSceneMode.Additive, param );
		}//OnGooglePlayGamesButton()


		public void OnDiamondButton()
		{
			// Counts are read from the registry each time the dialog opens, so it shows current
			// values.
			this.DiamondDialog.GetComponent<Application.DiamondDialogController>().Initialize(
			Main.Registry.UserInfo.Diamond, Main.Registry.UserInfo.FreeDiamond );
			// Initialized before activation so the first visible frame already has the new text.
			this.DiamondDialog.SetActive( true );
		}//OnDiamondButton()


		public void OnDiamondDialogButtonOK()
		{
			this.DiamondDialog.SetActive( false );
		}//OnDiamondDialogButtonOK()


		public void OnAccountButton()
		{
			// ID 表示は開くたびに
			this.AccountLinkDialog.GetComponent<AccountLinkDialogController>().Initialize();
			// Initialize runs before activation, so the dialog starts in Standby with reset texts.
			this.AccountLinkDialog.SetActive( true );
		}//OnAccountButton()


		public void OnAccountDialogButtonCancel()
		{
			// Deactivating only hides the dialog; a code already shown is cleared by the next
			// Initialize.
			this.AccountLinkDialog.SetActive( false );
		}//OnAccountDialogButtonCancel()


		public void OnNotificationButton()
		{
			//--------------------------------------
			// ポータル画面へ遷移
			//--------------------------------------
			if( NetworkCheker.CheckNetworkReachability() ) {
				// Reached only when the reachability check passes; offline, the information dialog
				// asks the user to connect.
				this.LoadWebPortalScene( "https://info.portal.example/news" );
			} else {
				GameObject.Find( "InfoMenuCanvas" ).GetComponent<Application.UI.InfomationMenu>().Open(
					message: "ネットワークに接続して下さい。"
				, buttonType: InfomationMenu.ButtonType.ok
				, callback: null
				, anchor: TextAnchor.MiddleLeft
				);
			}
		}//OnNotificationButton()


		public void OnFAQButton()
		{
			//--------------------------------------
			// ポータル画面へ遷移
			//--------------------------------------
			if( NetworkCheker.CheckNetworkReachability() ) {
				// Uses the same reachability check and offline dialog as the notification button.
				this.LoadWebPortalScene( "https://info.portal.example/support" );
			} else {
				GameObject.Find( "InfoMenuCanvas" ).GetComponent<Application.UI.InfomationMenu>().Open(
					message: "ネットワークに接続して下さい。"
				, buttonType: InfomationMenu.ButtonType.ok
				, callback: null
				, anchor: TextAnchor.MiddleLeft
				);
			}
		}//OnFAQButton()


		public void OnRulesButton()
		{
			//--------------------------------------
			// ポータル画面へ遷移
			//--------------------------------------
			if( NetworkCheker.CheckNetworkReachability() ) {
				// Uses the same reachability check and offline dialog as the notification button.
				this.LoadWebPortalScene( "https://www.portal.example/info/terms/" );
			} else {
				GameObject.Find( "InfoMenuCanvas" ).GetComponent<Application.UI.InfomationMenu>().Open(
					message: "ネットワークに接続して下さい。"
				, buttonType: InfomationMenu.ButtonType.ok
				, callback: null
				, anchor: TextAnchor.MiddleLeft
				);
			}
		}//OnRulesButton()


		public void OnPrivacyPolicyButton()
		{
			//--------------------------------------
			// ポータル画面へ遷移
			//--------------------------------------
			if( NetworkCheker.CheckNetworkReachability() ) {
				// Uses the same reachability check and offline dialog as the notification button.
				this.LoadWebPortalScene( "https://www.portal.example/info/privacy/" );
			} else {
				GameObject.Find( "InfoMenuCanvas" ).GetComponent<Application.UI.InfomationMenu>().Open(
					message: "ネットワークに接続して下さい。"
				, buttonType: InfomationMenu.ButtonType.ok
				, callback: null
				, anchor: TextAnchor.MiddleLeft
				);
			}
		}//OnPrivacyPolicyButton()


		public void OnCreditButton()
		{
			//--------------------------------------
			// ポータル画面へ遷移
			//--------------------------------------
			if( NetworkCheker.CheckNetworkReachability() ) {
				// Uses the same reachability check and offline dialog as the notification button.
				this.LoadWebPortalScene( "https://www.portal.example/info/credit/" );
			} else {
				GameObject.Find( "InfoMenuCanvas" ).GetComponent<Application.UI.InfomationMenu>().Open(
					message: "ネットワークに接続して下さい。"
				, buttonType: InfomationMenu.ButtonType.ok
				, callback: null
				, anchor: TextAnchor.MiddleLeft
				);
			}
		}//OnCreditButton()


		/// <summary>
		/// isLoadWaitEnable defaults to true, and every caller in this class keeps the default.
		/// Both the URL and the flag go into the WebViewPortal scene argument.
		/// </summary>
		private void LoadWebPortalScene( string url, bool isLoadWaitEnable = true )
		{
			Main.FadeManager.FadeOut( .1f );

			var param = new WebViewPortalSceneArg( url, isLoadWaitEnable );
			Main.SceneControl.loadScene( "WebViewPortal", LoadSceneMode.Additive, param );
		}//LoadWebPortalScene()



	}//class OptionMenuController
}//namespace
