/*
 * Drives a paged character detail view as a state machine. The start method stores the unit, sets
 * the lock buttons and contents, then turns from page -1 to page 0. Paging works only in wait: a
 * turn disables UI touch, and Update re-enables it after 0.33 s. Opening and closing the
 * illustration each pass through a one-frame state. Lock toggles go to the server, and the local
 * flag changes only on success. Back sets end, which the host polls before destroying this object.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Game.Component;
using Game.Application.Event;

namespace Game.Application{
	public class CharacterDetailInfomationEntity : MonoBehaviour {

		public enum State{
			start,
			wait,
			back,
			forward,
			view_open,
			view,
			view_close,
			end
		};

		public GameObject characterDetailInfomationMainMenu;
		public GameObject characterIllustrationMenu;

		public UnitData _unitData;
		public Animator[] pageAnim;
		public pageArrow _pageArrow;
		public pageCounter _pageCounter;
		public ContentsPage _contentsPage;

		public GameObject LockButton;
		public GameObject UnlockButton;

		public State state;
		public int page;
		public float elapsedTime;

		const string pageAnim_INright	= "CharacterDetailInfomationPage@INrignt";
		const string pageAnim_OUTleft	= "CharacterDetailInfomationPage@OUTleft";
		const string pageAnim_INleft	= "CharacterDetailInfomationPage@INleft";
		const string pageAnim_OUTright	= "CharacterDetailInfomationPage@OUTright";

		void Awake(){
		}

		void Update(){
			// elapsedTime always accumulates; only page turns reset it, so its value matters only
			// in back and forward.
			elapsedTime += Time.deltaTime;
			switch (state) {
			case State.start:
				break;
			case State.wait:
				break;
			case State.back:
			case State.forward:
				if (elapsedTime > 0.33f) {
					Main.SetTouchEventUI (true);
					state = State.wait;
				}
				break;
			case State.view_open:
				// A tap on the illustration during this frame is ignored, because onClickVewImage
				// requires view.
				state = State.view;
				break;
			case State.view:
				break;
			case State.view_close:
				state = State.wait;
				break;
			case State.end:
				break;
			}
		}

		public bool isFineshed(){
			return state == State.end;
		}

		public void onClickViewButton(){
			if (state == State.wait) {
				characterDetailInfomationMainMenu.SetActive (false);
				characterIllustrationMenu.SetActive (true);
				// The illustration texture is loaded on every open.
				characterIllustrationMenu.GetComponent<UnityEngine.UI.RawImage> ().texture = Main.LoadManager.Load<Texture> (Utility.PathGenerator.GetCharacterIllustrationImagePath(this._unitData.ID));
				state = State.view_open;
			}
		}

		public void onClickVewImage(){
			if (state == State.view) {
				characterIllustrationMenu.SetActive (false);
				characterDetailInfomationMainMenu.SetActive (true);
				state = State.view_close;
			}
		}

		public void onClickLockButton()
		{
			ExecLock();
		}

		/// <summary>
		/// Both buttons call the same toggle; ExecLock requests the inverse of IsLock.
		/// </summary>
		public void onClickUnlockButton()
		{
			ExecLock();
		}

		private void ExecLock()
		{
			GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().OpenInputCutVeil();

			Main.LoadManager.ShowLoadingIndicator(Game.System.LoadManager.IndicatorType.Big, Game.System.LoadManager.IndicatorPosition.Center);
			// IsLock stays unchanged here; ReceivedSaveLockFlag flips it only on OK.
			Main.NetworkManager.SaveLockFlagCharacter(this._unitData.ObjectID, !this._unitData.IsLock, this.ReceivedSaveLockFlag);
		}

		public void onClickLEFT(){
			if (state == State.wait) {
				startBack ();
			}
		}	

		public void onClickRIGHT(){
			if (state == State.wait) {
				startForward ();
			} 
		}

		public void onClickBack(){
			if (state != State.end) {
				Main.AudioManager.PlaySe ("SE_MENU_CLOSE_0001");
				// Repeat calls are skipped, so the close sound plays once.
				state = State.end;
			}
		}

		/// <summary>
		/// Does nothing on the last page.
		/// </summary>
		void startForward (){
			// With 3 pages, page -1 only plays page 0's IN animation; at page 2 nothing happens
			// and touch stays enabled.
			if (page < pageAnim.Length - 1) {
				Main.SetTouchEventUI (false);
				if (page >= 0) {
					pageAnim [page].Play (pageAnim_OUTleft, 0, 0.0f);
				}
				int target = page + 1;
				if (target < pageAnim.Length) {
					pageAnim [target].Play (pageAnim_INright, 0, 0.0f);
					page = target;
				}
				_pageArrow.updateArrow (page, pageAnim.Length);
				_pageCounter.updatePageCounter (page);
				Main.AudioManager.PlaySe ("SE_MENU_OPEN_0001");
				elapsedTime = 0.0f;
				state = State.forward;
			} 
		}

		/// <summary>
		/// There is no guard here: at page 0, target -1 is skipped, so page stays 0, but touch is
		/// still locked for 0.33 s and the sound plays.
		/// </summary>
		void startBack (){
			Main.SetTouchEventUI (false);
			if (page > 0) {
				pageAnim [page].Play (pageAnim_OUTright, 0, 0.0f);
			} 
			int target = page - 1;
			if (target >= 0) {
				pageAnim [target].Play (pageAnim_INleft, 0, 0.0f);
				page = target;					
			}
			_pageArrow.updateArrow (page, pageAnim.Length);
			_pageCounter.updatePageCounter (page);
			Main.AudioManager.PlaySe ("SE_MENU_OPEN_0001");
			elapsedTime = 0.0f;
			state = State.back;
		}

		public void startCharacterDetailInfomationMenu(UnitData unitData){
			this._unitData = unitData;
			this.SetupLockButton();

			this._contentsPage.Initialize(this._unitData);

			// Starting at -1 makes startForward skip the OUT animation and enter page 0.
			page = -1;
			startForward ();
		}

		private void SetupLockButton()
		{
			if (this._unitData.IsLock)
			{
				this.LockButton.SetActive(false);
				this.UnlockButton.SetActive(true);
			}
			else
			{
				this.LockButton.SetActive(true);
				this.UnlockButton.SetActive(false);
			}
		}

		private void ReceivedSaveLockFlag(NetworkCommonMessage msg)
		{
			// The indicator and veil are cleared whatever the result.
			Main.LoadManager.HiddenLoadingIndicator();
			GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().CloseInputCutVeil();

			if (msg == NetworkCommonMessage.OK)
			{
				this._unitData.SetLock(!this._unitData.IsLock);
				this.SetupLockButton();

				// Other listeners are told of the change by UID.
				Main.EventManager.SendUpdateLock(this, new LockArgs(this._unitData.UID));
			}
			else
			{
				// On failure a connection-error dialog opens, and the lock state and buttons stay
				// as they were.
				GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open("接続エラー\n\nサーバーに接続できません。\nインターネットの接続を確認して、再度お試しください。", InfomationMenu.ButtonType.ok, null, TextAnchor.MiddleLeft);
			}
		}
	}
}
