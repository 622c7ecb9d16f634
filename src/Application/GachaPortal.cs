/*
 * Drives the gacha shop screen as a per-frame state machine. Awake requests the gacha schedule,
 * and its callback filters and sorts the entries into one GachaContent button each. Update then
 * moves through picking a gacha, confirming a pull, playing the ShowGacha sequence, listing the
 * acquired characters and showing the lineup. Buttons and network callbacks open dialogs or panels
 * and set state, while Update polls the shared InfoMenuCanvas dialog, ShowGacha, AcquiredViewer
 * and LineupMenu each frame to decide when to advance. selectIndex ties the chosen button in
 * contents to the later price, lineup and pull requests.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;


/*
 * GachaPortal
 * ガチャメニューのベース
 * ガチャ情報のボタンを押して
 *　ガチャ画面に飛ぶ
 *
 *
 *
 *
 * 【フォルダー構成】
 * GameObject（メニュー表示領域）：
 * └ Sprites
 * 　├ Header（WRAP）
 *　　│　└ Handler
 * 　├ TitleText
 * 　├ Body
 * 　│　├ GachaContent     ※1ガチャ情報
 * 　│　└ GachaContent     ※1ガチャ情報
 *　　└ Footer（WRAP）
 *　　　└ BackButton
 *
 *
 */


namespace Game.Application
{
	public class GachaPortal : MonoBehaviour
	{
		// シリアライズ属性はクラスを跨いで参照されるので,publicにしてます

        // ProtalMenuState管理
		public enum State
        {
            /// <summary>
            /// Initial state while the schedule request is pending, and also the state set on
            /// leaving for the stage scene; Update does nothing in it, and only the back button
            /// reacts.
            /// </summary>
            start,
            
			// ガチャショップメニュー関連
			menuOpen,
			menuSelect,

			// ガチャ内容関連
			gachaContentOpen,
			gachaContentMenuSelect,

			// 購入ダイアログ関係
			gachaLastCheck,
			waitGacha,

            // ガチャ結果表示
            showGacha,
            showGachaEnd,

            // 所持数上限表示
            inventoryOver,

            // 入手キャラ一覧表示
            acquiredView,
            acquiredViewEndCheck,
            presentBoxDialog,
            acquiredViewEnd,

            // ラインナップ表示
            waitLineup,
            lineup,
            lineupEnd

        }
        /// <summary>
        /// Each value is used as an index into texts, so the inspector array must hold its Text
        /// components in exactly this order and have at least seven entries.
        /// </summary>
        public enum textsType
        {
            Buy1Button_price,
            Buy1Button_info,
            Buy10Button_price,
            Buy10Button_info,
            HeaderText,
            FooterText,
            contentSalesText
        }

        // unity inspector val
		public GameObject menuCanvas;
		public GameObject showGacha;
		/// <summary>
		/// One GachaContent object per listed gacha, in display order; selectIndex indexes into
		/// this list.
		/// </summary>
		public List<GameObject> contents = null;
		public GameObject contentsFolder;
		public GameObject menuShop;
		public GameObject menuContent;
	    public GameObject contentSheet;
	    public GameObject lineupMenu;
        public GameObject acquiredViewer;
        /// <summary>
        /// Advanced only by Update, the button handlers and the network and dialog callbacks below;
        /// several states are one-frame pass-throughs.
        /// </summary>
        public State state = State.start;
        /// <summary>
        /// Character ids from the last pull, characters first and presents after, handed to
        /// AcquiredViewer once the result sequence ends.
        /// </summary>
        public List<int> acquiredCards = null;
        /// <summary>
        /// Only element 1 is written here, for the ten-pull info image, so the array needs at least
        /// two entries.
        /// </summary>
        public Image[] buyInfo;
        public Text[] texts;
        public Text diaCountText;

        /// <summary>
        /// -1 marks that nothing has been shown yet, so the first updateDiaCount writes the label
        /// unless the total is itself -1.
        /// </summary>
        public int _diaCount = -1;
		/// <summary>
		/// Set by the buy button handlers and read by Update only after OK is pressed, to choose
		/// between a single pull and a ten-pull.
		/// </summary>
		public Common.GachaType gachaType;
	    // inner val
		int selectIndex;
        /// <summary>
        /// True when the last pull returned presents; acquiredViewEndCheck uses it to decide
        /// whether the present box notice is shown.
        /// </summary>
        bool _isPresentBox;

		// Use this for initialization
		void Awake()
		{
			_diaCount = -1;

	        Main.FadeManager.FadeIn(0);

	        // ガチャのスケジュールを取得します。
			Main.LoadManager.ShowLoadingIndicator( Game.System.LoadManager.IndicatorType.Big, Game.System.LoadManager.IndicatorPosition.Center );
	        // The reply comes through ReceivedGetGachaSchedule, which hides the loading indicator;
	        // until then state stays start.
	        Main.NetworkManager.GetGachaSchedule( ReceivedGetGachaSchedule );

	        // No gacha is selected yet; the lineup and buy handlers index contents with
	        // selectIndex, so they rely on watching having set it first.
	        selectIndex = -1;
		}



        // フッタのバックボタンを押した時のコールバック
        public void onClickFooterBack()
        {
	        // Only start, menuSelect and gachaContentMenuSelect react to back; in every other
	        // state, such as during a pull or while a dialog is open, the press is ignored.
	        if ( state == State.start )
	        {
		        // リストを取得できませんでした。
				GoBackStageScene();
	        }
	        else if ( state == State.menuSelect )
	        {
				GoBackStageScene();
	        }
	        else if ( state == State.gachaContentMenuSelect )
	        {
		        // ガチャメニュー表示
		        menuContent.SetActive( false );
		        menuShop.SetActive( true );

				// menuOpen turns into menuSelect on the next Update, which resumes polling the
				// list buttons.
				state = State.menuOpen;
	        }
        }

		public void onClickFooterBattle()
		{
			// Leaves for the stage scene in any state, unlike the back button.
			GoBackStageScene();
		}
        

        // ラインナップボタン押下時のコールバック
        public void onClickLineupButton()
        {
            // 入力を遮断する
            GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().OpenInputCutVeil();

            // ロード中アイコンを表示
            Main.LoadManager.ShowLoadingIndicator( Game.System.LoadManager.IndicatorType.Big, Game.System.LoadManager.IndicatorPosition.Center );

            // ガチャデータを取得します。
			string gachaId = contents[selectIndex].GetComponent<GachaContent>().contentData.gachaID;
			
			// The veil and the indicator stay up until ReceivedGachaData closes them, and
			// waitLineup keeps Update idle meanwhile.
			Main.NetworkManager.GetGachaData( gachaId, ReceivedGachaData );
	        state = State.waitLineup;
        }


        // 1つガチャのボタン押下時のコールバック
        public void onClickBuy1Button()
        {
			string msg;

			// CheckUnitLimit is given the number of characters this pull adds; when it returns
			// true the pull is refused before any confirmation appears.
			if ( Main.Registry.UnitData.CheckUnitLimit(1) )
			{
				GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open("キャラクターの所持上限を超えるため開けません。\n所持数をキャラクター強化やアミュレット強化などで減らして下さい。", InfomationMenu.ButtonType.ok, null );
				// Update waits for OK on this notice and then returns to gachaContentMenuSelect.
				state = State.inventoryOver;
				return;
	        }

	        // The confirmation shows the gacha name, the single-pull price and the cached diamond
	        // count; for example Price1 300 with 1200 diamonds shows 300 and 1200.
	        msg = string.Format
	        (
		        "\n{0}を利用します。\nよろしいですか？\n\n{1}：{2}ダイヤ\n所持ダイヤ：{3}ダイヤ",
		        contents[selectIndex].GetComponent<GachaContent>().contentData.gachaName,
		        "１回ガチャ",
		        contents[selectIndex].GetComponent<GachaContent>().contentData.Price1.ToString(),
		        _diaCount.ToString()
	        );

	        GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open( msg, InfomationMenu.ButtonType.ok_cancel, null, TextAnchor.MiddleCenter );

	        // No request is sent here; gachaType only records which pull to run once Update sees
	        // OK on the dialog.
	        gachaType = Common.GachaType.One;
	        state = State.gachaLastCheck;
        }


        // 10個ガチャのボタン押下時のコールバック
        public void onClickBuy10Button()
        {
			string msg;

			// Same check as the single pull, but with 10, the number of characters a ten-pull
			// adds.
			if ( Main.Registry.UnitData.CheckUnitLimit(10) )
			{
				GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open("キャラクターの所持上限を超えるため開けません。\n所持数をキャラクター強化やアミュレット強化などで減らして下さい。", InfomationMenu.ButtonType.ok, null );
				state = State.inventoryOver;
				return;
	        }

	        msg = string.Format
	        (
		        "\n{0}を利用します。\nよろしいですか？\n\n{1}：{2}ダイヤ\n所持ダイヤ：{3}ダイヤ",
				contents[selectIndex].GetComponent<GachaContent>().contentData.gachaName,
				"１０回ガチャ",
				contents[selectIndex].GetComponent<GachaContent>().contentData.Price10.ToString(),
				_diaCount.ToString()
	        );

	        GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open( msg, InfomationMenu.ButtonType.ok_cancel, null, TextAnchor.MiddleCenter );

			// Ten makes Update call GachaTenTimes instead of GachaOnce.
			gachaType = Common.GachaType.Ten;
	        state = State.gachaLastCheck;
        }



		
	    // Update is called once per frame
	    void Update()
	    {
            // Runs every frame in every state, so the diamond label follows the registry, for
            // example after a pull spends diamonds.
            updateDiaCount();

	        switch( state )
	        {
			case State.start:
				break;

			// One-frame pass-through, so the list becomes selectable on the frame after it is
			// built or reopened.
			case State.menuOpen:
                state = State.menuSelect;
				break;

			case State.menuSelect:
				// watching checks each button's _isClick flag on every frame while the list is
				// shown.
				watching();
				break;



			// Reached from watching or after the expired-gacha notice; swaps the shop list for the
			// content panel and then waits for its buttons.
			case State.gachaContentOpen:
				// ガチャ内容表示
				menuShop.SetActive( false );
				menuContent.SetActive( true );

				state = State.gachaContentMenuSelect;
				break;

			case State.gachaContentMenuSelect:

				break;



			// ガチャ購入前最終チェック
			case State.gachaLastCheck:

				// 「いいえ」を押した場合
				if( GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().isClick_CANCEL() )
				{
					// Cancel returns to the content panel without sending any request.
					state = State.gachaContentMenuSelect;
				}
				else if( GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().isClick_OK() )
				{
					// ガチャの有効期間が正しいかチェック
					if( contents[selectIndex].GetComponent<GachaContent>().contentData.limitDate < System.SingletonMonoBehaviour<System.ServerTime>.Instance.GetNow() )
					{
						// ガチャは有効期間外です
						GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open( "このガチャは現在利用できません。", InfomationMenu.ButtonType.ok );
				        // limitDate is compared with server time, not device time; an expired
				        // gacha goes back through gachaContentOpen, so Update reaches
				        // gachaContentMenuSelect on the next frame while the notice is still open.
				        state = State.gachaContentOpen;
						break;
					}

		            // Input stays blocked until ReceivedGacha closes the veil again.
		            GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().OpenInputCutVeil();

		            // ロード中アイコンを表示
		            Main.LoadManager.ShowLoadingIndicator( Game.System.LoadManager.IndicatorType.Big, Game.System.LoadManager.IndicatorPosition.Center );
		            
		            // ガチャ実行
                    string gachaId = contents[selectIndex].GetComponent<GachaContent>().contentData.gachaID;

                    if( gachaType == Common.GachaType.Ten )
                    {
                        Main.NetworkManager.GachaTenTimes( gachaId, ReceivedGacha );
                    }
                    else
                    {
                        Main.NetworkManager.GachaOnce( gachaId, ReceivedGacha );
                    }

                    // waitGacha is idle; only ReceivedGacha moves on, to showGacha on success or
                    // through an error dialog back to gachaContentMenuSelect.
                    state = State.waitGacha;
				}
				else
				{
					// はい、いいえの選択を待ち

				}

				break;
				
			case State.waitGacha:
				break;
				



            // ガチャ演出表示
            case State.showGacha:
                // ShowGacha reports finished once its own state reaches end, after the last card
                // or a skip.
                if ( showGacha.GetComponent<ShowGacha>().isFinished() )
                {
                    // The menu canvas comes back and the result view is hidden before the acquired
                    // list opens on the next frame.
                    ShowGachaEnd();
                    state = State.showGachaEnd;
                }
                break;

            case State.showGachaEnd:
                openAcquiredViewer();
                state = State.acquiredView;
                break;



            // 所持数上限ダイアログが表示された
            case State.inventoryOver:
                if ( GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().isClick_OK() )
                {
                    state = State.gachaContentMenuSelect;
                }
                break;



            // 入手キャラ一覧が表示された
            case State.acquiredView:
                // The acquired list is polled until its viewer reports finished.
                if ( acquiredViewer.GetComponent<AcquiredViewer>().isFineshed() )
                {
                    state = State.acquiredViewEndCheck;
                }
                break;

            case State.acquiredViewEndCheck:
                // Presents mean some characters went past the limit, so the notice is shown only
                // then, and its OK leads on to acquiredViewEnd.
                if( _isPresentBox )
                {
                    GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open( "キャラクターの所持上限数を超えた分は\nプレゼントＢＯＸに送りました。", InfomationMenu.ButtonType.ok );
                    state = State.presentBoxDialog;
                }
                else
                {
                    state = State.acquiredViewEnd;
                }
                break;

            case State.presentBoxDialog:
                if( GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().isClick_OK() )
                {
                    state = State.acquiredViewEnd;
                }
                break;

            case State.acquiredViewEnd:
                state = State.gachaContentMenuSelect;
                break;



            // ラインナップメニュー
            case State.waitLineup:
                break;

            case State.lineup:
                // LineupMenu reaches end only after its close animation finishes; the menu object
                // is deactivated here, not by LineupMenu.
                if ( lineupMenu.GetComponent<LineupMenu>().isFineshed() )
                {
                    lineupMenu.SetActive( false );
                    state = State.lineupEnd;
                }
                break;

            case State.lineupEnd:
                state = State.gachaContentMenuSelect;
                break;

	        }
	    }





	    // start
        // api を通して契約したガチャコンテンツリストを受け取る
		public void StartGachaShop( List<GachaContent.contentsData> contentsList )
		{
            // シーンに複数ガチャボタン作成
            if( contents == null )
            {
	            contents = new List<GameObject>();
            }
			else
			{
	            contents.Clear();
			}


            // Entries are added in the order given, so list order is display order; state turns to
            // menuOpen only when at least one entry exists, and an empty list leaves it unchanged.
            foreach( var item in contentsList )
            {
                GameObject childPrefab = (GameObject) Resources.Load("Prefabs/UI/Gacha/GachaContent");
                GameObject child = (GameObject)Instantiate( childPrefab, Vector3.zero, Quaternion.identity );

                // false keeps the prefab's local layout instead of preserving its world position
                // under the new parent.
                child.transform.SetParent(contentsFolder.transform, false);
                child.GetComponent<GachaContent>().Initialize( item );

                contents.Add( child );

		        // ガチャ表示します。
                state = State.menuOpen;
            }

            texts[(int)textsType.HeaderText].text = string.Empty;
            texts[(int)textsType.FooterText].text = "ガチャ";
		}



		// get touch 
		void watching()
		{
			for( int i=0; i < contents.Count; i++ )
			{
				// シートに表示しているガチャ情報をクリアする 
				foreach (Transform child in contentSheet.transform)
				{
					// Unity defers Destroy to the end of the frame, so the foreach over the
					// transform is not disturbed; because this runs on every loop pass, the sheet
					// is emptied on every frame spent in menuSelect.
					UnityEngine.Object.Destroy( child.gameObject );
				}


				// The flag is reset so the same click is not handled again when the list is shown
				// later.
				if ( contents[i].GetComponent<GachaContent>()._isClick )
				{
					// フラグを戻す
					contents[i].GetComponent<GachaContent>()._isClick = false;

					// The preview on contentSheet is a separate GachaContent instance built from
					// the selected button's data, not the button itself.
					GameObject childPrefab = (GameObject) Resources.Load("Prefabs/UI/Gacha/GachaContent");
                	GameObject child = (GameObject) Instantiate( childPrefab, Vector3.zero, Quaternion.identity );
                	child.transform.SetParent(contentSheet.transform, false );
                	child.GetComponent<GachaContent>().Initialize( contents[i].GetComponent<GachaContent>().contentData );

                	// Button labels and prices come from the selected entry's data, for example
                	// 300 and 3000 as set by SetupGachaShop.
                	texts[(int)textsType.Buy1Button_info  ].text = "１回召喚";
                	texts[(int)textsType.Buy10Button_info ].text = "１0回召喚";
                	texts[(int)textsType.Buy1Button_price ].text = contents[i].GetComponent<GachaContent>().contentData.Price1.ToString();
                	texts[(int)textsType.Buy10Button_price].text = contents[i].GetComponent<GachaContent>().contentData.Price10.ToString();
                	texts[(int)textsType.contentSalesText ].text = contents[i].GetComponent<GachaContent>().contentData.salesMessage.ToString();

					// Must be set before updateBuyInfo, which reads contents[selectIndex].
					selectIndex = i;

					updateBuyInfo();

					// ガチャ内容表示
					state = State.gachaContentOpen;

					// The first clicked button wins and the loop stops, so at most one selection
					// is made per frame.
					break;
				}
			}
		}



        // ステージシーンに戻る
        void GoBackStageScene()
        {
	        // Back can be pressed in start while the schedule request is still pending, so that
	        // request is cancelled before leaving.
	        Main.NetworkManager.CancelGetGachaSchedule();

            Main.FadeManager.FadeOut(0);
            // The stage scene is loaded additively; this scene is unloaded with it, so the next
            // visit builds it anew and fetches the schedule again.
            Main.SceneControl.loadScene( "Stage", UnityEngine.SceneManagement.LoadSceneMode.Additive, null, true );

            state = State.start;
        }



        void setMenuActive( bool flag )
        {
	        menuCanvas.SetActive( flag );
        }




        /// <summary>
        /// _isPresentBox is kept for acquiredViewEndCheck, and the menu canvas is hidden while the
        /// result sequence plays.
        /// </summary>
        void ShowGchaStart( List<int> cards, bool isPresentBox )
        {
            _isPresentBox = isPresentBox;
            showGacha.GetComponent<ShowGacha>().StartShowGacha( cards );
            setMenuActive( false );
            showGacha.SetActive( true );
        }
        void ShowGachaEnd()
        {
            setMenuActive( true );
            showGacha.SetActive( false );
        }



        // ガチャリスト取得完了
        void ReceivedGetGachaSchedule( List<GachaScheduleDatastore> scheduleList, DatastoreMessage msg )
        {
	        Main.LoadManager.HiddenLoadingIndicator();

	        // A failed reply and an empty list both lead to the error dialog, and closing it
	        // returns to the stage scene.
	        if ( msg == DatastoreMessage.Success && scheduleList != null && 0 < scheduleList.Count )
	        {
				SetupGachaShop( scheduleList );
	        }
	        else
	        {
				// リストを取得できませんでした。
		        GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open ( "接続エラー\n\nサーバーに接続できません。\nインターネットの接続を確認して、再度お試しください。", InfomationMenu.ButtonType.ok, ListErrorDialogClosedCallBack );
			}
        }



        // ガチャ回した完了
        void ReceivedGacha( JsonCharacter[] characters, JsonPresentCharacter[] presents, NetworkGachaMessage msg )
        {
	        GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().CloseInputCutVeil();
	        Main.LoadManager.HiddenLoadingIndicator();

            // Succeeds only on Success with at least one character or present; for example,
            // Success with both arrays empty is handled as a connection error.
            if( msg==NetworkGachaMessage.Success && ((characters!=null && 0<characters.Length)||(presents!=null && 0<presents.Length)) )
            {
                // Ids are collected characters first, then presents; for example, 8 characters and
                // 2 presents give 10 ids with the presents last.
                List<int> cards = new List<int>();
                
                if( characters!=null )
                {
                    for( int i=0; i<characters.Length; i++ )
                    {
                        cards.Add( characters[i].char_id );
                    }
                }

                if( presents!=null )
                {
                    for( int i=0; i<presents.Length; i++ )
                    {
                        cards.Add( presents[i].char_id );
                    }
                }

                acquiredCards = cards;

                // Any present means the notice about the present box is shown after the acquired
                // list.
                bool isPresentBox = ( presents!=null && 0<presents.Length )? true: false;

                ShowGchaStart( cards, isPresentBox );
                state = State.showGacha;
            }
            else
            {
	            // エラーダイアログ表示
				if( msg == NetworkGachaMessage.NotEnoughtDiamonds )
				{
			        // NotEnoughtDiamonds gets its own message and every other failure shows the
			        // connection error; closing either returns to gachaContentMenuSelect.
			        GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open
			        ( "ダイヤ\n\nダイヤが不足しています。", InfomationMenu.ButtonType.ok, GachaErrorDialogClosedCallBack );
				}
				else
				{
			        GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open
			        ( "接続エラー\n\nサーバーに接続できません。\nインターネットの接続を確認して、再度お試しください。", InfomationMenu.ButtonType.ok, GachaErrorDialogClosedCallBack );
			    }
            }
        }



        // ガチャデータ取得完了
        void ReceivedGachaData( GachaDatastore data, DatastoreMessage msg )
        {
			GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().CloseInputCutVeil();
            Main.LoadManager.HiddenLoadingIndicator();
                                                
            if( msg == DatastoreMessage.Success )
            {
                lineupMenu.SetActive( true );
                // The lineup receives the character id list and the UR, SR and R rates from the
                // gacha data.
                lineupMenu.GetComponent<LineupMenu>().StartLineupMenu( data.charaIdList, data.UR, data.SR, data.R );
                state = State.lineup;
            }
            else
            {
	            // エラーダイアログ表示
			   GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open
			   ( "接続エラー\n\nサーバーに接続できません。\nインターネットの接続を確認して、再度お試しください。", InfomationMenu.ButtonType.ok, GachaDataErrorDialogClosedCallBack );
            }
        }
        
        
        // リストエラーダイアログ
        void ListErrorDialogClosedCallBack( InfomationMenu.Message msg )
        {
	        // A list that cannot be loaded leaves nothing to show, so closing the error leaves the
	        // screen.
	        GoBackStageScene();
        }


        // ガチャエラーダイアログ
        void GachaErrorDialogClosedCallBack( InfomationMenu.Message msg )
        {
	        state = State.gachaContentMenuSelect;
        }


        // ガチャデータエラーダイアログ
        void GachaDataErrorDialogClosedCallBack( InfomationMenu.Message msg )
        {
	        state = State.gachaContentMenuSelect;
        }



        // api を通して契約したガチャコンテンツリストを受け取る
		void SetupGachaShop( List<GachaScheduleDatastore> scheduleList )
		{
		    // List.Sort is not stable, so entries with equal priority may appear in any order.
		    scheduleList.Sort( CompareByGachaScheduleAscendingOrder );

            List<GachaContent.contentsData> contentsList = new List<GachaContent.contentsData>();
            foreach( var item in scheduleList )
            {
	            // 比較対象側が大きい場合はバージョンが低いのでスキップしてしまう
				Version currentAppVersion	= new Version( Game.System.AppVersion.GetVersion() );
				// Version compares each part as a number, so app version 1.2.0 is lower than a
				// gacha needing 1.10 and that gacha is skipped.
				Version gachaAppVersion		= new Version( item.appVersion );

				// サーバー側ガチャのバージョンが高ければ表示しない
				if ( currentAppVersion < gachaAppVersion )
				{
					// スキップ
					continue;
				}
				else
				{
	                // gcontent is a local struct, so every field is assigned before it is added,
	                // as C# requires before the value is used.
	                GachaContent.contentsData gcontent;
	                gcontent.gachaID = item.objectId;
	                gcontent.gachaName = item.title;
	                gcontent.bunnerName = item.banner;
	                gcontent.salesMessage = item.sales;
	                // Prices are fixed at 300 and 3000 for every entry, whatever the schedule
	                // entry holds.
	                gcontent.Price1 = 300;
	                gcontent.Price10 = 3000;
	                gcontent.limitDate = item.endDate;
	                // Every entry gets the same ten-pull info image path, which updateBuyInfo
	                // loads on selection.
	                gcontent.buy10ButtonInfoImageFileNamwe = "_DesignAct/cmn_gacha_SRfixed";
	                contentsList.Add( gcontent );
				}
            }

            // If every entry was skipped the list is empty and StartGachaShop adds no buttons.
            StartGachaShop( contentsList );
		}



		/// <summary>
		/// Sorts by ascending priority; for example, priorities 3, 1 and 2 are listed in the order
		/// 1, 2, 3.
		/// </summary>
		private int CompareByGachaScheduleAscendingOrder( GachaScheduleDatastore a, GachaScheduleDatastore b )
		{
			// 優先度が 小さいものが上に表示されるように比較する
			if( a.priority > b.priority )
				return 1;	//down

			if( a.priority < b.priority )
				return -1;	//up

			return 0;
		}



        private void openAcquiredViewer()
        {
            // Uses the ids stored by ReceivedGacha for the last pull.
            acquiredViewer.GetComponent<AcquiredViewer>().StartAcquiredViewer( acquiredCards );
        }

        private void updateDiaCount()
        {
            int new_diaCount = Main.Registry.UserInfo.GetDiamondTotal();

            // The label is rewritten only when the total changes.
            if( _diaCount!=new_diaCount )
            {
                _diaCount = new_diaCount;
                diaCountText.text = new_diaCount.ToString();
            }
        }


        /// <summary>
        /// Shows the selected gacha's ten-pull info image in buyInfo[1], or clears it when no file
        /// name is set.
        /// </summary>
        private void updateBuyInfo() {
          string buy10ButtonInfoImageFileNamwe = contents[selectIndex].GetComponent<GachaContent>().contentData.buy10ButtonInfoImageFileNamwe;

          if ( String.IsNullOrEmpty (buy10ButtonInfoImageFileNamwe)) {
            buyInfo[1].sprite = null;
          } else {
            buyInfo[1].sprite =  Main.LoadManager.Load<Sprite>( buy10ButtonInfoImageFileNamwe );
          }
        }
	}
}
