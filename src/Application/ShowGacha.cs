/*
 * Plays the reveal sequence for a list of character ids, one card per tap. StartShowGacha resets
 * the view and waits for a first tap; each card then plays a symbol animation, and when that ends
 * the rarity text, sound, result icon and voice are shown before the next tap is awaited. The tap
 * and skip buttons only set _isTouch or jump to end, and Update advances the states, reaching end
 * after the last card or on skip; GachaPortal polls isFinished for that.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;


/*
 * ShowGacha
 * Gacha結果表示を統括するクラス
 */



namespace Game.Application
{
	public class ShowGacha : MonoBehaviour
	{
		// シリアライズ属性はクラスを跨いで参照されるので,publicにしてます

        public enum State
        {
            start,
            tapWait,
            tapShow,
            cardOpenStart,
            cardOpenShow,
            cardOpenEnd,
            nextTapWait,
            nextOpen,
            end
        }
        
        public enum textsType
        {
            tapMessage,
            skipButton,
            cardRearity
        }

        public State state = State.start;
        public List<int> _cards;

        // unity inspector val
        public GameObject symbol;
        public GameObject flash;
        public GameObject card;
        public GameObject maskFrame;
        public GameObject tap;
        public GameObject rearity;
        public GameObject showIcons;
        public Text[] texts;

        public Animator symbolAnim = null;

        /// <summary>
        /// Set by the tap button and consumed by Update, which reads it only in tapWait and
        /// nextTapWait.
        /// </summary>
        public bool _isTouch;
        public float elapsedTime;
        public int showIndex;



		// Use this for initialization
		void Start()
		{

		}



		void Awake()
		{
			_isTouch					= false;
			
            // Labels are set once on Awake and are not changed by a new sequence.
            texts[(int)textsType.tapMessage].text   = "タップ！";
            texts[(int)textsType.skipButton].text   = "スキップ";
		}



		
		// Update is called once per frame
		void Update()
		{
			elapsedTime += Time.deltaTime;

			switch ( state )
			{
				case State.start:
					break;
				


				case State.tapWait:
				    if ( _isTouch )
				    {
	                    Main.AudioManager.PlaySe( "SE_GACHA_TAP_0001" );
				        state = State.tapShow;                            
				        _isTouch = false;
				    }
					break;

				case State.tapShow:

					// One-frame pass-through from the first tap to the first card reveal.
					state = State.cardOpenStart;
					break;


				case State.cardOpenStart:
				    // The animator stays off from StartShowGacha until here, so the symbol stays
				    // still until the first tap.
				    symbolAnim.enabled = true;
				    // showIndex is still 0 here, as set by StartShowGacha, so the first card is
				    // shown.
				    SetCard();
				    symbolAnim.Play( "Symbol@flash", 0, 0 );
					state = State.cardOpenShow;
					break;

				case State.cardOpenShow:

		            AnimatorStateInfo currentState = symbolAnim.GetCurrentAnimatorStateInfo(0);
		            if ( currentState.IsName("Symbol@flash") )
		            {
			            // 再生中のアニメーションの進行度を取得（アニメーションが終わってたら 1.0 を超える）
						if ( symbolAnim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1 )
						{
		                    // All four reveal steps read _cards[showIndex], so the index must not
		                    // change before they have run.
		                    SetCardRarityText();
		                    PlayGetCardSe();
		                    showIcon();
		                    playVoiceGetChara();
					        state = State.cardOpenEnd;
						}
					}
					break;
	

				case State.cardOpenEnd:
					state = State.nextTapWait;
					break;



				case State.nextTapWait:
					if ( _isTouch )
					{
						_isTouch = false;
                        // With 10 cards, the tap after the tenth reveal makes showIndex 10 and
                        // ends the sequence.
                        showIndex++;

                        if( showIndex < _cards.Count )
                        {
		                    Main.AudioManager.PlaySe( "SE_GACHA_TAP_0001" );
	                        SetCard();
	                        symbolAnim.Play( "Symbol@replay", 0, 0 );
	                        state = State.nextOpen;
                        }
                        else
                        {
                            stopVoiceGetChara();
                            state = State.end;
	                    }
					}
					break;

				case State.nextOpen:
                    AnimatorStateInfo currentState2 = symbolAnim.GetCurrentAnimatorStateInfo(0);
                    if ( currentState2.IsName("Symbol@replay") )
                    {
                        // 再生中のアニメーションの進行度を取得（アニメーションが終わってたら 1.0 を超える）
                        if ( symbolAnim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1 )
                        {
                            SetCardRarityText();
                            PlayGetCardSe();
                            showIcon();
                            playVoiceGetChara();
	                        // Taps made while the replay animation played are dropped, so each
	                        // next card needs a new tap.
	                        _isTouch = false;
                            state = State.nextTapWait;
                        }
                    }
					break;



				case State.end:
					break;
			}
		}



        public void onClickTap()
        {
	        _isTouch = true;
        }

		public void onClickSkip()
		{
			// Skip works in any state and stops a voice that may still be playing.
			_isTouch = false;
			stopVoiceGetChara();
			state = State.end;
		}


        public bool isFinished()
        {
	        return ( state == State.end )? true: false;
        }


        public void StartShowGacha( List<int> cards )
		{
			// The list is stored by reference, not copied.
			_cards  = cards;
			showIndex = 0;
			elapsedTime = 0.0f;

            symbol.SetActive( true );
            flash.SetActive( true );
            card.SetActive( false );
            tap.SetActive( true );

			// 最初は非アクティブ
			symbolAnim.enabled = false;

            maskFrame.SetActive( false );
            texts[(int)textsType.cardRearity].text = string.Empty;
            showIcons.GetComponent<showIcons>().SetHide();
            
			_isTouch = false;

			state = State.tapWait;
		}




        void SetCard()
        {
            int cardId = _cards[showIndex];
            int gropeLevel = 0;

            card.GetComponent<CharacterCARD3D>().setCard( cardId, gropeLevel );
        }



        void SetCardRarityText()
        {
            string text = string.Empty;
            // Only R, SR and UR have text; any other rarity leaves the label empty, but the
            // animation still plays.
            switch (Main.MasterDataManager.GetCharacterMasterData(_cards[showIndex]).char_rarity)
            {
                case Common.RarityType.R:
		            text = "レアＧＥＴ！";
                    break;
                case Common.RarityType.SR:
		            text = "スーパーレアＧＥＴ！";
                    break;
                case Common.RarityType.UR:
		            text = "ウルトラレアＧＥＴ！";
                    break;
            }
	        texts[(int)textsType.cardRearity].text = text;
            rearity.GetComponent<Animator>().Play("rearity@IN", 0, 0);
        }
        
        
        void ClearCardRarityText()
        {
	        texts[(int)textsType.cardRearity].text = string.Empty;
        }
        
        void showIcon()
        {
            int cardId = _cards[showIndex];
            // showIcons needs an icon slot for every index, for example ten for a ten-pull.
            showIcons.GetComponent<showIcons>().Initialize( showIndex, cardId );
        }



        void PlayGetCardSe()
        {
            int cardId          = _cards[showIndex];
            Common.RarityType rarity = Main.MasterDataManager.GetCharacterMasterData( cardId ).char_rarity;
            // R's sound is the default, so any rarity other than SR or UR also plays it.
            string seName       = "SE_GACHA_R_0001";
            
            switch ( rarity )
            {
                case Common.RarityType.SR: seName = "SE_GACHA_SR_0001"; break;
                case Common.RarityType.UR: seName = "SE_GACHA_UR_0001"; break;
            }

            Main.AudioManager.PlaySe( seName );
        }



        void playVoiceGetChara()
        {
	        int cardId = _cards[showIndex];
            string name = Utility.VoiceSelector.getVoiceName( Utility.VoiceSelector.VoiceSelectType.gacha, cardId );
            Main.AudioManager.PlayVoice( name );
        }

        
        void stopVoiceGetChara()
        {
            Main.AudioManager.StopVoice( 0 );
        }
	}
}
