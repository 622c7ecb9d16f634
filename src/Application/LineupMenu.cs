/*
 * Shows a gacha lineup as a popup. StartLineupMenu stores the character ids and rarity rates,
 * writes the rate line, builds one CharaICON per id and plays the open animation. onClickClose
 * plays the close animation, Update waits for it to finish and moves to end, and the caller polls
 * isFineshed and then deactivates the object.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Game.Application
{
	public class LineupMenu : MonoBehaviour
	{
        // Animation名
        const string openAnimationName = "reincarnationMenu@open";
        const string closeAnimationName = "reincarnationMenu@close";

		public enum State
		{
			start,
			browsing,
			menuClose,
			end
		}

		// unity inspector val
        public State state = State.start;
        public Animator menuAnim;
        public GameObject contentsLineup;
		public Text ratioText;
        public List<GameObject> contents = null;


		public List<int> _chrList;
		public float _rateUR;
		public float _rateSR;
		public float _rateR;


		// inner val


		// Use this for initialization
		void Awake()
		{

		}



		
		// Update is called once per frame
		void Update()
		{
			switch ( state )
			{
				case State.start:
					break;
				


				case State.browsing:
					break;

				case State.menuClose:

		            // IsName is checked first because right after Play the animator can still
		            // report the previous state, whose progress must not count.
		            AnimatorStateInfo currentState = menuAnim.GetCurrentAnimatorStateInfo(0);
		            if ( currentState.IsName(closeAnimationName) )
		            {
			            // 再生中のアニメーションの進行度を取得（アニメーションが終わってたら 1.0 を超える）
						if ( menuAnim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1 )
						{
							state = State.end;
						}
					}
					break;


				case State.end:
					break;
			}
		}



		// 開始
		public void StartLineupMenu( List<int> chrList, float rateUR, float rateSR, float rateR )
		{
			_chrList	= chrList;
			_rateUR 	= rateUR;
			_rateSR 	= rateSR;
			_rateR 		= rateR;
			
			// 0.## keeps up to two decimals and drops trailing zeros, so a rate of 3 shows as 3%
			// and 2.5 as 2.5%.
			ratioText.text = string.Format( "UR:{0:0.##}% SR:{1:0.##}% R:{2:0.##}%", _rateUR, _rateSR, _rateR );
            setContentsLineup();

            menuAnim.Play( openAnimationName, 0, 0 );
            // Setting browsing also clears an earlier end, so the same menu can be started again.
            state = State.browsing;
		}



        
        // 閉じるボタン押下時
        public void onClickClose()
        {
	        // Close works only while browsing, so pressing it again during the animation does not
	        // restart the close.
	        if( state == State.browsing )
	        {
	            menuAnim.Play( closeAnimationName, 0, 0 );
	            state = State.menuClose;
	        }
        }



        public bool isFineshed()
        {
	        bool ret = false;
	        
            if ( state==State.end )
            {
				ret = true;
            }
	        
	        return ret;
        }


        private void setContentsLineup()
        {
            // シーンに複数キャラアイコン作成
            if( contents == null )
            {
	            contents = new List<GameObject>();
            }
			contents.Clear();


            foreach (Transform child in contentsLineup.transform)
			{
				// Old icons are destroyed at the end of the frame, after the new ones have already
				// been added.
				Object.Destroy( child.gameObject );
			}
			


			foreach( var chr_id in _chrList )
            {
                GameObject childPrefab = (GameObject) Resources.Load("Prefabs/UI/Gacha/CharaICON");
                GameObject child = Instantiate( childPrefab );

                child.transform.SetParent( contentsLineup.transform, false );
                contents.Add( child );

                child.GetComponent<CharaICON>().Initialize( chr_id );
            }
        }
	}



}
