/*
 * Plays a chest-opening sequence and emits one TreasureItem per entry of the list.
 * startShowTreasureOpen sets the chest sprites, the list and the callback. Update then steps
 * through the states on elapsedTime: a fall, the shake clip, a pause, one item every 0.1 s and a
 * final wait. It then calls the callback once and enters end, which isFinished reports.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Application.Common;

namespace Game.Application
{
    public class ShowTreasureOpen : MonoBehaviour
	{
		private const string AnimName_ChestShake = "TreasureChest@Shake";

		private const float duration = 4f;

		public GameObject TreasureChest;
		public Animator chestAnim;


		public Sprite[] chestHeadImages;

		public Sprite[] chestBoxImages;

		public SpriteRenderer chestHead;

		public SpriteRenderer chestBox;

		public enum State
		{
			start,
			treasure_fall,
			treasure_shake,
			open,
			emission,
			emission_end_wait,
			emission_end,
			close,
			end,
		}

		public global::System.Action endCallBack;

		public struct TreasureItemList
		{
			public int charaUID;
			public int artifactUID;
		}
		public List<TreasureItemList> treasureItemList;

		public State state;

		public int emissionIndex = 0;	//発射数カウンタ

		/// <summary>
		/// Grows every frame in every state and is reset at each timed step, so each wait counts
		/// from the last reset.
		/// </summary>
		public float elapsedTime;

		void Awake() {
			emissionIndex = 0;
		}

		void Update () 
		{
			elapsedTime += Time.deltaTime;
			switch( state ) {
				case State.start:
					break;
				case State.treasure_fall:
					// Counts from the start call, so the shake begins just over 2 s after it.
					if( elapsedTime > 2f ) {
						chestAnim.Play(AnimName_ChestShake, 0, 0.0f);
						state = State.treasure_shake;
					}
					break;  
				case State.treasure_shake:
					var anim_shake = chestAnim.GetCurrentAnimatorStateInfo(0);
					if (anim_shake.IsName(AnimName_ChestShake)) {
						if( chestAnim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f ) {
							// 開くイベント開始
							elapsedTime = 0f;
							state = State.open;
                        }
                    }
					break;  
				case State.open:
					if (elapsedTime > 0.75f) {
                        elapsedTime = 0f;
						state = State.emission;
                    }
					break;  
				case State.emission:
					// Example with 3 items: they appear about 0.1, 0.2 and 0.3 s into emission,
					// and the next tick at about 0.4 s moves to the final 4 s wait.
					if( elapsedTime > 0.1f ) {
						elapsedTime = 0f;
						CreateTreasureItem();
					}
					break;
				case State.emission_end_wait:
					if( elapsedTime > ShowTreasureOpen.duration ) {
						state = State.emission_end;
					}
					break;
				case State.emission_end:
					state = State.close;
					break;
				case State.close:
					if( endCallBack != null ) {
						endCallBack();
					}
					state = State.end;
					break;
				case State.end:
					break;
			}
		}

		public bool isFinished()
		{
			return state == State.end;
		}

		public void startShowTreasureOpen( ChestType chestType, List<TreasureItemList> list, global::System.Action endCallBack) 
		{
			treasureItemList = list;
			// ChestType is used as an index, so both sprite arrays must be ordered by its values.
			chestHead.sprite = chestHeadImages[(int)chestType];
			chestBox.sprite = chestBoxImages[(int)chestType];

			this.endCallBack = endCallBack;
			elapsedTime = 0f;
			// Calls PlayTreasureOpenSe by name 1.27 s later.
			Invoke( "PlayTreasureOpenSe", 1.27f );
			state = State.treasure_fall;
		}

		

		void CreateTreasureItem()
		{
			if( emissionIndex < treasureItemList.Count ) {
				//プレハブを取得
				GameObject prefab = (GameObject)Resources.Load("Prefabs/UI/ReincarnationMenu/TreasureItem");
				//インスタンスを生成
				Vector3 pos = TreasureChest.transform.localPosition;
				pos.y += 0.3f;
				GameObject bomb = (GameObject)Instantiate(prefab, pos, Quaternion.identity);
				int charaUID;
				int artifactUID;
				var  tr = treasureItemList[emissionIndex];
				charaUID = tr.charaUID;
				artifactUID = treasureItemList[emissionIndex].artifactUID;
				bomb.GetComponent<TreasureItem>().Initialize(charaUID, artifactUID ,emissionIndex);
				emissionIndex++;
				// Each item is removed 4 s after it appears, the same length as the final wait.
				Destroy(bomb, 4f);
				Main.AudioManager.PlaySe( "SE_GACHA_OPEN_0002" );
			}
			else {
				elapsedTime = 0f;
				state = State.emission_end_wait;
			}
		}

        private void PlayTreasureOpenSe()
		{
			Main.AudioManager.PlaySe( "SE_GACHA_OPEN_0001" );
        }
	}
}
