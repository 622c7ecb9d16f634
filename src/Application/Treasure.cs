/*
 * Runs one treasure box button. SetTreasure stores a box's data and computes its open time from
 * server time. Update shows the remaining time as a countdown, or a colour-cycling Open!! once the
 * box is open. onClick only raises isClickTreasure for the menu to read and clear. A locked box is
 * dimmed and not clickable, and its countdown does not run until UnLock or setOpenTimeNow.
 */
using System;
using UnityEngine;
using UnityEngine.UI;  
using Game.Application.Common;
using Game.System;

namespace Game.Application
{
	/// <summary>
	/// トレジャー
	/// </summary>
	public class Treasure : MonoBehaviour
	{

		/// <summary>
		/// 宝箱を開くまでの時間
		/// </summary>
		public  Text resultTime;
		public  Image icon;

		public Button button;
        
		/// <summary>
		/// 個体ＩＤ
		/// </summary>
		public string		_objectId;
		public ChestType	_type;
		/// <summary>
		/// 結果にかかるまでのタイム
		/// </summary>
		public TimeSpan		_resultTime;
		public DateTime		_openTime;
		public int			_contentNum;
		/// <summary>
		/// 鍵がかかっている
		/// </summary>
		public bool			_locked;
		
		public Sprite[] treasuresImage;
		
		/// <summary>
		/// 宝箱クリック
		/// クリックしたのを管理メニューに知らせる
		/// </summary>
		public bool isClickTreasure;

		private Color[] colorValid   = { new Color(1f,1f,1f,1f), new Color(1f,1f,1f,1f) };
		private Color[] colorInvalid = { new Color(0.5f,0.5f,0.5f,1f),new Color(0.5f,0.5f,0.5f,1f) };

		void Update()
		{			
			if(isOpened()==false)
			{
				resultTime.text = getResultTimeString();
			
			}
			else
			{
				//すでに作成済みであれば時間は０になっているのを確認
				_resultTime = TimeSpan.Zero;

				resultTime.text = "Open!!";
				float tempRange = 0;
				// Hue follows the current millisecond, e.g. 250 ms gives 0.25, so the label cycles
				// through the colour wheel once a second.
				tempRange = this.getNowDateTime().Millisecond/1000.0f;
				tempRange = Mathf.Clamp01(tempRange);

				{	
					//光る色
					Color tempColor = Color.HSVToRGB(tempRange,1,1);
					resultTime.color = tempColor;
				}
			}
		}

		/// <summary>
		/// 宝箱データを設定する
		/// </summary>
		public void SetTreasure(ReincarnationMenu.TreasureData tr)
		{
			_objectId 		=tr.objectId;
			_type 			=tr.type;
			_resultTime		=tr.resultTime;
			_openTime		=getNowDateTime().Add(tr.resultTime);
			_locked			=tr.locked;
			_contentNum     = tr.contentNum;
			resultTime.color= Color.HSVToRGB(0, 0, 1);
			icon.sprite 	=treasuresImage[(int)tr.type];

			//色を変える
			setColor( !_locked );
			
			this.button.enabled = !_locked;
			
			isClickTreasure = false;
		}

		private DateTime getNowDateTime()
		{
			return SingletonMonoBehaviour<ServerTime>.Instance.GetNow();
		}

		public bool isOpened()
		{
			// One second of slack: a box due at 12:00:00.5 already counts as open at 11:59:59.8.
			return _locked==false&&_openTime <= this.getNowDateTime().Add(new TimeSpan(0,0,1));
		}

		public string getResultTimeString()
		{
			// A locked box keeps its stored _resultTime, so the shown time does not run down.
			if(_locked==false)
			{
				_resultTime = _openTime - this.getNowDateTime();
			}


			string tempString = ":";
			// Days are folded into the hours, e.g. 1 day 2 h 3 min 4 s shows 26:03:04.
			string tempResultTime = string.Format("{1}{0}{2:00}{0}{3:00}", tempString,_resultTime.Hours + _resultTime.Days * 24, _resultTime.Minutes, _resultTime.Seconds);

			return tempResultTime;
		}

		public void UnLock()
		{
			if(_locked==true)
			{
				_locked = false;
				setColor( true );
				// The countdown restarts from the stored _resultTime, the time left while the box
				// was locked.
				_openTime = getNowDateTime().Add(_resultTime);

				this.button.enabled = true;
			}
		}

		public void onClick()
		{
			isClickTreasure = true;
		}
		
		/// <summary>
		/// 鍵アイテム使用時に使う
		/// すぐに開くようにしたい
		/// </summary>
		public void setOpenTimeNow()
		{
			// UnLock runs first so a locked box is also enabled and brightened; the open time is
			// then moved to now.
			UnLock();

			_openTime = getNowDateTime();
			_resultTime = _openTime - this.getNowDateTime();
		}

		private void setColor(bool open)
		{//true ならば色を明るく、false ならば色を暗くする
			if( open ) {
				// Index 1 colours this object's own Image, index 0 the icon.
				this.GetComponent<Image>().color = this.colorValid[1];
				icon.color = this.colorValid[0];
			} else {
				this.GetComponent<Image>().color = this.colorInvalid[1];
				icon.color = this.colorInvalid[0];
			}
		}

	}
}
