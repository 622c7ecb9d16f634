/*
 * Shows one gacha entry, either as a button in the shop list or as the preview on the content
 * sheet. Initialize stores a contentsData value and fills the end-time label and the banner image
 * from it, and onClick raises _isClick, which GachaPortal polls each frame and then clears.
 */
using UnityEngine;
using UnityEngine.UI;


/*
 * GachaContent
 * GachaPortalの子供で
 * 所属する情報を一覧で表示する役割
 */



using System;
namespace Game.Application
{
	public class GachaContent : MonoBehaviour
	{
		// シリアライズ属性はクラスを跨いで参照されるので,publicにしてます

	    public struct contentsData
	    {
	        public string gachaID;
	        public string gachaName;
            public string bunnerName;
            public string salesMessage;
            public int Price1;
            public int Price10;
            public string buy10ButtonInfoImageFileNamwe;
            public DateTime limitDate;
	    }


	    // unity inspector val
	    public Text serviceTimeText;				// サービス時間情報
        public Image contentImage;                  // 画像
        /// <summary>
        /// contentsData is a struct, so Initialize stores a copy, and later changes to the caller's
        /// value do not reach this field.
        /// </summary>
        public GachaContent.contentsData contentData;

        // inner val
        public bool _isClick = false;

    	// Start is called before the first frame update
    	void Start()
    	{
    		_isClick = false;
    	}



    	// Update is called once per frame
    	void Update()
    	{

    	}



    	// その他関数



    	public void Initialize( GachaContent.contentsData data )
        {
            contentData = data;

            // 情報を分かる範囲にセットしている
            SetServiceTimeText();
            SetSalesMessageText();
            SetContentImage();
        }


        // サービス時間表示
        void SetServiceTimeText()
        {
            DateTime t = contentData.limitDate;
            // M and d print without leading zeros and HH is 24-hour, so an end time of 9:05 pm
            // shows as 21:05.
            string endTime = t.ToString( "M月d日 HH:mm" );

            serviceTimeText.text = string.Format( "開催期間 : {0}まで", endTime );
        }


        // セールスメッセージセット
        void SetSalesMessageText()
        {
	        string salesMessage = contentData.salesMessage;
        }


        // ガチャ画像をセットする
        void SetContentImage()
        {
        	// The banner name is appended to a fixed folder, so a banner name abc loads
        	// Sprite/Gacha/abc.
        	contentImage.sprite =  Main.LoadManager.Load<Sprite>( "Sprite/Gacha/"+contentData.bunnerName );
        }



        // ボタン押下検知
        public void onClick()
        {
            // Stays true until GachaPortal.watching reads it and resets it to false.
            _isClick = true;
        }
	}
}
