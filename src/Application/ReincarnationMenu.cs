/*
 * Drives the rebirth menu. StartReincarnationMenu fills the texts, builds one Treasure button per
 * entry and plays the open animation; Update then runs a state machine that waits on animator
 * layer 0 and on a TreasureInfoMenu popup. While in select, clicked buttons open the popup. OK or
 * Cancel play the close animation, and the caller polls isClick_OK or isClick_CANCEL, which report
 * true only once the close has finished. startTreasureOpen plays the close animation for a chosen
 * box, whose data GetOpenTreasureObjectId and GetOpenTreasureChestType then read from
 * treasureList.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game.Application.Common;
using UnityEngine.UI;  // UI用の名前空間

namespace Game.Application
{
    public class ReincarnationMenu : MonoBehaviour
    {
		// Animation名
		const string openAnimationName = "reincarnationMenu@open";
		const string closeAnimationName = "reincarnationMenu@close";

		public Animator menuAnim;
		public List<GameObject> contents;
		public GameObject contentsFolder;
		public Text	_textMenuTitle;
		public Text _textMenuInfo;
		public Text _textTreasureTitle;
		public Text _textTreasureInfo;
		/// <summary>
		/// Index into treasureList of the box passed to startTreasureOpen.
		/// </summary>
		public int _treasureBoxIndex;

		public enum State
		{
			start,
			open,
			select,
			treasureInfoOpen,		// 宝箱選択メニューを開いた
			treasureInfoSelect,		// 宝箱を選択中
			treasureInfoClose,		// 宝箱を選択し、宝箱選択メニューを閉じた
			treasureOpenEventStart,	// 宝箱を開く
			treasureOpenEventShow,	// 宝箱を開いてメッセージ表示
			close,
			end,

		}
		public State state;

		/// <summary>
		/// Popup created on the first treasure click and reused afterwards; it is parented under
		/// another canvas, so this menu destroys it itself.
		/// </summary>
		public GameObject treasureInfo;

		private bool isClick_OK_Button;
		private bool isClick_Cancel_Button;
		/// <summary>
		/// Per-box data passed in by the caller and forwarded to the Treasure buttons and the
		/// popup.
		/// </summary>
		public struct TreasureData
		{
			public  string objectId;
			public  ChestType type;
			public  TimeSpan resultTime;
			public  bool locked;
			public int contentNum;
		}
		public List<TreasureData> treasureList;
		/// <summary>
		/// 時の宝箱出現率ボーナス　%
		/// </summary>
		public float _AppearanceRatioG;
		public float _AppearanceRatioS;
		/// <summary>
		/// 広告視聴
		/// </summary>
		public bool _adService;

		void Awake() 
		{
			isClick_OK_Button = false;
			isClick_Cancel_Button = false;
			treasureInfo = null;
			state = State.start;
		}

		void OnDestroy()
		{
			// The popup is not a child of this object, so without this it would outlive this
			// object.
			if( treasureInfo != null )
			{
				Destroy(treasureInfo);
				treasureInfo = null;
			}
		}



		void Update()
		{
			switch( state ) {
			case State.start:
				break;
			case State.open:
				var anim_open = menuAnim.GetCurrentAnimatorStateInfo(0);
				if( anim_open.normalizedTime >= 1.0f ) {
					state = State.select;
				}
				break;
			case State.select:
				watching();
				break;
			case State.treasureInfoOpen:
				// Waits one frame before polling the popup it has just started.
				state = State.treasureInfoSelect;
				break;
			case State.treasureInfoSelect:
				// Once the popup reports it is finished, it is hidden rather than destroyed, and
				// the buttons are watched again.
				bool isEnd = treasureInfo.GetComponent<TreasureInfoMenu>().isFinished();
				if( isEnd ) {
					treasureInfo.SetActive(false);
					state = State.select;
				}
				break;
			case State.treasureInfoClose:
				break;
			case State.treasureOpenEventStart:
				var anim_close = menuAnim.GetCurrentAnimatorStateInfo(0);
				// Checking the clip name stops the previous clip's state, still reported just
				// after Play, from ending the wait early.
				if( anim_close.IsName( closeAnimationName ) )
				{
					var anim_open_close = menuAnim.GetCurrentAnimatorStateInfo(0);
					if( anim_open_close.normalizedTime >= 1.0f ) {
						// 開くイベント開始
						state = State.treasureOpenEventShow;
					}
				}
				break;
			case State.treasureOpenEventShow:
				// 開くイベント終了待ち
				break;
			case State.close:
                var anim_end = menuAnim.GetCurrentAnimatorStateInfo(0);
				// Only after the close clip has run does the menu reach end, which isClick_OK and
				// isClick_CANCEL wait for.
				if(anim_end.normalizedTime >= 1.0f ) {
					if( treasureInfo != null )
					{
						Destroy(treasureInfo);
						treasureInfo = null;
					}
                    state = State.end;
				}
				break;
			case State.end:
				break;

			}
		}

		public void StartReincarnationMenu( int syouNo, int count, float gRatio, float sRatio, bool adService, List<TreasureData> list)
		{
			_adService = adService;
			_AppearanceRatioG = gRatio;
			_AppearanceRatioS = sRatio;

			// The ratios must be stored before SetText, which formats _AppearanceRatioG and
			// _AppearanceRatioS into the info text.
			SetText( syouNo, count );
			SetTreasure(list);
			// Copied on every call, so it matches the new buttons.
			treasureList = new List<TreasureData>(list);
			menuAnim.Play( openAnimationName, 0, 0.0f );
            state = State.open;
		}

		/// <summary>
		/// 監視
		/// </summary>
		void watching()
		{
			for( int i = 0; i < contents.Count; i++ ) {
				var watch = contents[i].GetComponent<Treasure>();
				// The flag is cleared here so each click opens the popup once.
				if( watch.isClickTreasure ) {
					watch.isClickTreasure = false;
					if( treasureInfo == null )
					{
						GameObject prefabTreasure = (GameObject)Resources.Load("Prefabs/UI/ReincarnationMenu/TreasureInfoMenu");
						treasureInfo = (GameObject)Instantiate(prefabTreasure, Vector3.zero, Quaternion.identity);
						// Looks up the scene object named InfoMenuCanvas, so that object must
						// exist when a box is first clicked.
						treasureInfo.transform.SetParent(UnityEngine.GameObject.Find("InfoMenuCanvas").transform, false);
						treasureInfo.transform.SetSiblingIndex(1);
					}
					else
					{
						treasureInfo.SetActive(true);
					}

					// Lock state, type, time and content count come from the button, so an unlock
					// or a remaining time set after StartReincarnationMenu is reflected. objectId
					// comes from treasureList at the same index.
					ReincarnationMenu.TreasureData tr;
					tr.locked = watch._locked;
					tr.objectId = treasureList[i].objectId;
					tr.type = watch._type;
					tr.resultTime = watch._resultTime;
					tr.contentNum = watch._contentNum;
					treasureInfo.GetComponent<TreasureInfoMenu>().StartTreasureInfoMenuMenu(i,_adService, tr);
                    
					state = State.treasureInfoOpen;
				}
			}
		}

		/// <summary>
		/// 取得できる宝箱をセットする
		/// </summary>
		/// <param name="list"></param>
		private void SetTreasure(List<TreasureData> list)
		{
			if( contents == null )
			{
				contents = new List<GameObject>();
			}
			// The earlier buttons are removed first, so the indices match the list.
			contents.ForEach(Destroy);
			contents.Clear();

			foreach(TreasureData li in list)
			{
				GameObject prefabbutton = (GameObject)Resources.Load("Prefabs/UI/ReincarnationMenu/Treasure");
				var TreasureListButton = (GameObject)Instantiate(prefabbutton, Vector3.zero, Quaternion.identity);
				if( contentsFolder != null )
				{
					TreasureListButton.transform.SetParent(contentsFolder.transform, false);
					TreasureListButton.GetComponent<Treasure>().SetTreasure(li);
					contents.Add( TreasureListButton );
				}
			}
		}

		private void SetText( int syouNo, int count )
		{
			_textMenuTitle.text = "時間逆行";
            // 0.# shows at most one decimal, e.g. 12.34 gives 12.3 and 5 gives 5.
            string ratio = string.Format("金{0:0.#}％、銀{1:0.#}％", _AppearanceRatioG,_AppearanceRatioS);
            _textMenuInfo.text = string.Format("あなたは時間逆行のチカラによって\n現在の進捗をリセットして\n第{0}章\nを再出発できます。\n\n時間逆行時はステージ進行に応じて\n宝箱を入手できます。\n現在確定報酬：<color=yellow>{1}</color>\nボーナス出現率:<color=yellow>{2}</color>", syouNo.ToString().ToUpper(), count.ToString().ToUpper() , ratio );
			
			_textTreasureTitle.text = "宝箱ストック";
			_textTreasureInfo.text = "※宝箱は最大４つまでストックできます。\n※タイマーが0になると報酬を獲得できます。";

		}

		public void Close()
		{
			menuAnim.Play( closeAnimationName, 0, 0.0f );
			state = State.close;
		}


		public bool isClick_OK()
		{
			// True only when OK was pressed and the close animation has finished, so callers can
			// poll it every frame.
			if( isClick_OK_Button && state == State.end )
				return true;

			return false;
		}
		public bool isClick_CANCEL()
		{
			if( isClick_Cancel_Button && state == State.end )
				return true;

			return false;
		}

		public bool isClick_TREASURE_OPEN()
		{
			// True from startTreasureOpen onward, both while the close clip plays and after it
			// ends.
			if( state == State.treasureOpenEventStart || state == State.treasureOpenEventShow )
				return true;
			return false;
		}
		public string GetOpenTreasureObjectId()
		{
			return treasureList[_treasureBoxIndex].objectId;
		}

		public ChestType GetOpenTreasureChestType()
		{
			return treasureList[_treasureBoxIndex].type;
		}

		public void onClickOK()
		{
			isClick_OK_Button = true;
			Close();
		}

		public void onClickCancel()
		{
			isClick_Cancel_Button = true;
			Close();
		}

		public void UnlockTreasure(int index)
		{
			if (index < contents.Count) {
				var watch = contents[index].GetComponent<Treasure>();
				watch.UnLock();
			}
		}


		public void SetTreasureOpenTimeNow( int index )
		{
			if (index < contents.Count) {
				var watch = contents[index].GetComponent<Treasure>();
				watch.setOpenTimeNow();
			}
		}

		public void startTreasureOpen(int index)
		{
			menuAnim.Play( closeAnimationName, 0, 0.0f );
			// Stored for GetOpenTreasureObjectId and GetOpenTreasureChestType, which index
			// treasureList with it.
			_treasureBoxIndex = index;
			state = State.treasureOpenEventStart;
		}
	}
}
