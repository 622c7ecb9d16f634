/*
 * Scrolls a single Text leftward when its preferred width exceeds its panel's width. SetText swaps
 * the string and enters setting. The next Update resizes the text and either stops in wait or
 * computes an end position and starts a loop. The loop waits 1 s, scrolls at 20 units per second
 * to the end, holds 3 s, snaps back to the start, holds 3 s, and scrolls again. One countdown,
 * time, drives every pause.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.Application {
/// <summary>
/// テキストのスクロールを行う
/// </summary>
	public class TextScrollController : MonoBehaviour
	{
		public enum State : int
		{
			wait = 0,
			setting, 
			reWait,
			rolling, 
			rollEndWait,
		}

		const float _1ST_WAIT_TIME = 1f;                    //初回表示、スクロール開始までの待ち時間
        const float _SCROOL_FINISHED_WAIT_TIME = 3f;        //スクロール終了位置で停止している時間
        const float _RESCROLL_WAIT_TIME = 3f;               //再スクロールまで停止している時間
        const float _SCROOL_SPEED = 20f;                    //スクロールスピード

		public Text text;
        public float textPanelWidth;                 //テキスト表示枠のサイズ
        public float rollEndPosX;                    //スクロール終了位置
        public Vector2 startTextPos;                 //スタート位置を表す
        public float time;
        public State _state = State.wait;

		void Awake()
		{
			_state = State.wait;
            // A y of 100 marks the start position as not yet captured. UpdateSetting then takes
            // the text's current position, which clears the marker only if that position's y is 0.
            startTextPos = new Vector2(0,100);
		}

        // Update is called once per frame
        void Update()
        {
            // Counts down in every state, so it is already at or below zero when reWait hands over
            // to rolling.
            time -= Time.deltaTime;
            
            switch(_state){
                //非アクティブ
                case State.wait:
                    break;
                
                //アクティブ時状態更新
                case State.setting:
                    UpdateSetting();
                    break;
            
                //フォント流れストップ中
                case State.reWait:
                    if(time <= 0.0f)
                    {
                        _state = State.rolling;
                    }
                    break;

                //フォント流し中
                case State.rolling:
                    //アクティブ時で流してないか初回のみ流す
                    if(time <= 0.0f)
                    {
                        Vector2 pos = text.transform.localPosition;
                        // Movement scales with frame time, so the speed does not depend on frame
                        // rate; x may end slightly past rollEndPosX.
                        pos.x -= Time.deltaTime * _SCROOL_SPEED;
                        text.transform.localPosition = pos;
                        if(pos.x <= rollEndPosX)
                        {
                            time = _SCROOL_FINISHED_WAIT_TIME;
                            _state = State.rollEndWait;
                        }
                    }
                    break;

                case State.rollEndWait:
                    //一周したかどうか
                    if ( time <= 0.0f )
                    {
                        text.transform.localPosition = startTextPos;
                        time = _RESCROLL_WAIT_TIME;
                        _state = State.reWait;
                    }
                    break;
            
            }

        }

		
        //テキストを差し替えて設定状態にする
        public void SetText(string text)
		{
			this.text.text = text;
            _state = State.setting;
            
		}
        
        private void UpdateSetting()
        {
            AdjustSize();

            RectTransform rec	= (RectTransform)GetComponent(typeof(RectTransform));
            textPanelWidth	= rec.sizeDelta.x;
            
            //テキストの大きさが、パネルのサイズより小さい場合流さない
            Vector2 v = text.rectTransform.sizeDelta;

            //テキストがCanvasパネル内か窺う
            if( v.x <= textPanelWidth ) {
                //流していたテキストは開始位置に戻す
                if(startTextPos.y == 0){
                    // Only a captured start position is restored here; while the marker is still
                    // set, the text stays where it is.
                    text.transform.localPosition = startTextPos;
                }
                _state = State.wait;
                return;
            }

            //アクティブ非アクティブ状態に置いて、開始Transformを保持したり開始Transformにする状態を操作する
            if(startTextPos.y != 0){
                startTextPos = text.transform.localPosition;
            }else{
                text.transform.localPosition = startTextPos;
            }
            

            //終了位置と流れる時間をパックアップ
            rollEndPosX = startTextPos.x - (text.rectTransform.sizeDelta.x-textPanelWidth);
            time = _1ST_WAIT_TIME;
            _state = State.rolling;
        }

        //自動サイズ調整
        private void AdjustSize()
        {
            // Sizing to preferredWidth makes the width compared in UpdateSetting cover the whole
            // string.
            text.rectTransform.sizeDelta = new Vector2(text.preferredWidth, text.preferredHeight);
        }
	}
}
