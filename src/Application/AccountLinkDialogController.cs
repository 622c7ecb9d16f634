/*
 * Drives the account-link dialog: it shows the player's game ID and, on request, gets a link code
 * from the server and shows it with its expiry date. Code creation is limited to two per calendar
 * day by server time, tracked in the saved AccountLink data. A request runs as a chain of
 * callbacks: GetLinkPassword, then CreateLinkCode with the first password returned, and on a
 * failed creation a Login call. While a request is in flight the input-blocking veil and the big
 * loading indicator are shown, and each end of the chain hides them again.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Game.System;
using Game.Application;
using UnityEngine.UI;
using Game.Application.UI;

namespace Game.Application
{
	public class AccountLinkDialogController : MonoBehaviour
	{
		/// <summary>
		/// Holds a fixed label line followed by the user's game ID; UpdateStandby refills it if it
		/// becomes empty.
		/// </summary>
		[SerializeField]
		private Text GameIdText;


		/// <summary>
		/// After Initialize this shows a not-issued placeholder until a code arrives.
		/// </summary>
		[SerializeField]
		private Text CodeText;


		/// <summary>
		/// Cleared by Initialize and filled only on a successful code creation.
		/// </summary>
		[SerializeField]
		private Text ValidatedPeriodText;


		// ---------------------------------
		// Privateメンバ変数
		// ---------------------------------

		private enum State
		{
			/// <summary>
			/// Update dispatches only this state, to UpdateStandby.
			/// </summary>
			Standby,
			RetryLogin,
		}

		private State state;
		/// <summary>
		/// Holds the last GetLinkPassword result so that ReceivedCreateLinkCode can read
		/// passwords[0].createDate for the expiry; it is set back to null after a successful
		/// creation.
		/// </summary>
		private List<LinkPassword> passwords;



		// ---------------------------------
		// Privateメソッド
		// ---------------------------------

		private void Start()
		{
			this.state = State.Standby;
			this.passwords = null;

		}//Start()


		private void Update()
		{

			switch( this.state ) {
				case State.Standby:
					this.UpdateStandby();
					break;
			}

		}//Update()


		// ---------------------------------
		// Publicメソッド
		// ---------------------------------
		public void Initialize()
		{
			// The option menu calls this each time it opens the dialog, so the ID, code and expiry
			// texts reset on every opening.
			this.GameIdText.text = "あなたのID\n" + Main.Registry.UserInfo.GameID;
			this.CodeText.text = "発行されていません";
			this.ValidatedPeriodText.text = string.Empty;

			this.state = State.Standby;

		}//Initialize()


		public void UpdateStandby()
		{

			// Runs every frame while in Standby and restores the ID label if something emptied it.
			if( this.GameIdText.text.Length == 0 ) {
				this.GameIdText.text = "あなたのID\n" + Main.Registry.UserInfo.GameID;
			}

		}//UpdateStandby()


		public void OnPushCreateCodeButton()
		{

			// The same server-time source is written to LastCreateDate on success, so the stored
			// date and this comparison use one clock.
			var now = ServerTime.Instance.GetNow();

			// Only the calendar date matters. For example, a last creation at 23:59 and a request
			// at 00:01 the next day differ in Day, so the count resets to 0.
			if( Main.SaveManager.AccountLink.LastCreateDate.Year != now.Year ||
				Main.SaveManager.AccountLink.LastCreateDate.Month != now.Month ||
				Main.SaveManager.AccountLink.LastCreateDate.Day != now.Day ) {

				Main.SaveManager.AccountLink.CreateCount = 0;
			} else {

				// Two creations already made on the same day refuse a third. The count rises only
				// on success, so failed attempts do not use up the limit.
				if( 2 <= Main.SaveManager.AccountLink.CreateCount ) {

					GameObject.Find( "InfoMenuCanvas" ).GetComponent<Application.UI.InfomationMenu>().Open(
						message: "連携コード\n\n一日のコード発行上限に達しました。\n明日以降に再度お試しください。",
						buttonType: InfomationMenu.ButtonType.ok,
						callback: null,
						anchor: TextAnchor.MiddleLeft
					);

					return;
				}
			}

			// The veil and indicator stay up until one of the callbacks hides them.
			GameObject.Find( "InfoMenuCanvas" ).GetComponent<Application.UI.InfomationMenu>().OpenInputCutVeil();
			Main.LoadManager.ShowLoadingIndicator( LoadManager.IndicatorType.Big, LoadManager.IndicatorPosition.Center );
			Main.NetworkManager.GetLinkPassword( this.ReceivedGetLinkPassword );

		}//OnPushCreateCodeButton()


		private void ReceivedGetLinkPassword( List<LinkPassword> passwords, DatastoreMessage msg )
		{

			// A null or empty list counts as failure because CreateLinkCode needs passwords[0].
			if( msg == DatastoreMessage.OK && passwords != null && 0 < passwords.Count ) {
				this.passwords = passwords;
				Main.NetworkManager.CreateLinkCode( passwords[0], this.ReceivedCreateLinkCode );
			} else {


				// Hides the veil and indicator before the error dialog so the user can press its
				// OK button.
				GameObject.Find( "InfoMenuCanvas" ).GetComponent<Application.UI.InfomationMenu>().CloseInputCutVeil();
				Main.LoadManager.HiddenLoadingIndicator();

				GameObject.Find( "InfoMenuCanvas" ).GetComponent<Application.UI.InfomationMenu>().Open(
					message: "接続エラー\n\nサーバーに接続できません。\nインターネットの接続を確認して、再度お試しください。",
					buttonType: InfomationMenu.ButtonType.ok,
					callback: null,
					anchor: TextAnchor.MiddleLeft
				);

			}

		}//ReceivedGetLinkPassword()


		private void ReceivedCreateLinkCode( string code, DatastoreMessage msg )
		{

			// On success the expiry shown is the first password's createDate plus 14 days. For
			// example, a createDate of 2 March shows 16 March in yyyy/MM/dd form.
			if( msg == DatastoreMessage.OK ) {

				//----------------------------------------------------------
				// COGS側の処理で、16日あとの23時00分に、N日+14日で発行されていたので、
				// このアプリ側も合わせた。-> .AddDays( 14.0 ) とする
				// でも、期限については、有効期限チェックして発行してくれた方が安心だと思う。
				//----------------------------------------------------------
				var date = this.passwords[0].createDate.AddDays( 14.0 );
				this.CodeText.text = code;
				this.ValidatedPeriodText.text = "有効期間：" + date.ToString( "yyyy/MM/dd" ) + "まで";

				GameObject.Find( "InfoMenuCanvas" ).GetComponent<Application.UI.InfomationMenu>().CloseInputCutVeil();
				Main.LoadManager.HiddenLoadingIndicator();


				// Recorded only after a successful creation. The first code of a day sets the
				// count to 1, the second to 2, and a third request is refused.
				Main.SaveManager.AccountLink.LastCreateDate = ServerTime.Instance.GetNow();
				Main.SaveManager.AccountLink.CreateCount++;
				Main.SaveManager.AccountLink.Save();

				//コードが使い回されていたので、毎回消費する必要がある。
				this.passwords = null;

			} else {
				// A failed creation does not show an error here; it tries Login, and the veil
				// stays up until ReceivedLogin.
				Main.NetworkManager.Login( this.ReceivedLogin );
			}

		}//ReceivedCreateLinkCode()


		private void ReceivedLogin( UserDatastore user, NetworkCommonMessage msg )
		{

			// Hides the veil and indicator in both branches before any dialog opens.
			GameObject.Find( "InfoMenuCanvas" ).GetComponent<Application.UI.InfomationMenu>().CloseInputCutVeil();
			Main.LoadManager.HiddenLoadingIndicator();

			if( msg == NetworkCommonMessage.OK ) {

				GameObject.Find( "InfoMenuCanvas" ).GetComponent<Application.UI.InfomationMenu>().Open(
					message: "接続エラー\n\nサーバーに接続できません。\nインターネットの接続を確認して、再度お試しください。",
					buttonType: InfomationMenu.ButtonType.ok,
					callback: null,
					anchor: TextAnchor.MiddleLeft
				);

			} else {
				// Only the failure branch passes a callback. Closing this dialog runs
				// ErrorDialogClosedCallBack, which shows the veil again and calls Login, so the
				// error can repeat for as long as login fails.
				GameObject.Find( "InfoMenuCanvas" ).GetComponent<Application.UI.InfomationMenu>().Open(
					message: "接続エラー\n\nサーバーに接続できません。\nインターネットの接続を確認して、再度お試しください。",
					buttonType: InfomationMenu.ButtonType.ok,
					callback: this.ErrorDialogClosedCallBack,
					anchor: TextAnchor.MiddleLeft
				);
			}

		}//ReceivedLogin()


		private void ErrorDialogClosedCallBack( InfomationMenu.Message msg )
		{
			GameObject.Find( "InfoMenuCanvas" ).GetComponent<Application.UI.InfomationMenu>().OpenInputCutVeil();
			Main.LoadManager.ShowLoadingIndicator( LoadManager.IndicatorType.Big, LoadManager.IndicatorPosition.Center );
			Main.NetworkManager.Login( this.ReceivedLogin );
		}

	}//class AccountLinkDialogController


}//namespace
