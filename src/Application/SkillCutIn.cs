/*
 * Plays an active-skill cut-in. Initialize loads the character's cut-in sprite, line of text and
 * voice, reads the skill effect prefab names from the unit's Character component, and sets state
 * to show. Update then runs a per-frame state machine. Once the cut-in animation and voice are
 * done, it announces the skill and starts the character's skill animation and an optional SSR
 * effect. After the animation callback it starts the main effect and applies damage, then chains
 * an optional one-shot buff and a looping aura. stopSkillEffect finishes every effect still held
 * and deactivates the object.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Application;
using Game.Application.Utility;
using Common = Game.Application.Common;
using System;
using Game.System;
namespace Game.Application { 
	public class SkillCutIn : MonoBehaviour
	{
		/// <summary>
		/// An empty or null name skips its stage. No SSR name goes straight to skill, no main name
		/// ends the cut-in without damage, and no buff name ends after the main effect.
		/// </summary>
		private string _skillEffectPrefabNameSSR = null;     //!< スキルエフェクトプレハブのリソース名
		private string _skillEffectPrefabName = null;				//!< スキルエフェクトプレハブのリソース名
		private string _skillOneshotBuffEffectPrefabName = null;	//!< スキルのバフエフェクトプレハブのリソース名

		private GameObject _skillEffectSSR = null;
		private GameObject _skillEffect = null;		//!< スキルエフェクトプレハブ
		private GameObject _skillOneShotBuffEffect = null;	//!< スキルのバフエフェクトプレハブ
		private GameObject _skillLoopBuffEffect = null;	//!< スキルのループバフエフェクトプレハブ

		private string		voiceName;
		private AudioSource	voice;
		private int			voiceIndex;

		public enum State : int
		{
			standby = 0,
			show,			//!< カットイン表示準備
			skill_SSR,		//!< ストレートスキル演出
			skill,			//!< ストレートスキル演出
			skill_wait,		//!< スキルダメージ表示待ち
			skill_buff_wait,//!< バフ表示待ち
			loop_skill_end,	//!< ループ演出終了待ち
			end,
		}

		private Common.SkillType _skill_type;
		
		/// <summary> アニメーションが終了したかどうか</summary>
		private bool isSkillAnimationEnd = false;

		private int charId;
		private int charaUid;
		private int _skillSlotNo;
		public State state;
		private SkillEffectManager skilleffectManager;
		
		[SerializeField] public Image charaImage;
		[SerializeField] private Animator Animator;
		public Text characterWords;
		
		public void Initialize( int char_id, int uid, int skillSlotNo )
		{
			isSkillAnimationEnd = false;
			charId = char_id;
			characterWords.fontSize = 52;
			characterWords.alignment = TextAnchor.MiddleCenter;
			
			charaUid = uid;
			_skillSlotNo = skillSlotNo;
			// Random.Range(0, 100) yields 0 to 99, so 51 of the 100 values pick line and voice 2
			// and 49 pick 1.
			voiceIndex = ( UnityEngine.Random.Range(0, 100) <= 50 ) ? 2 : 1;

			Registry registry = Main.Registry;
			RegistryCache cache = registry.Cache;

			// The unit must already be in UnitObjectCache under uid with a Character component,
			// since its prefab names are read from it.
			GameObject charaObject = cache.UnitObjectCache[uid];
			_skillEffectPrefabNameSSR = charaObject.GetComponent<Character>()._skillEffectPrefabNameSSR;
			_skillEffectPrefabName = charaObject.GetComponent<Character>()._skillEffectPrefabName;
			_skillOneshotBuffEffectPrefabName = charaObject.GetComponent<Character>()._skillOneshotBuffEffectPrefabName;
			charaImage.sprite = Main.LoadManager.Load<Sprite>(PathGenerator.GetActiveSkillCutinImagePath(charId));

			string voice_txt = string.Empty;
			if ( voiceIndex == 1)
			{	
				voice_txt = Main.MasterDataManager.GetCharacterMasterData(char_id).char_act_skill_txt_id1;
			}
			else
			{
				voice_txt = Main.MasterDataManager.GetCharacterMasterData(char_id).char_act_skill_txt_id2;
			}
			
			characterWords.text = Main.TextManager.GetText(voice_txt, false);

			int activeSkillMasterId = Main.MasterDataManager.GetCharacterMasterData(char_id).char_act_skill_id;

			
			// For char_id 7 and voiceIndex 2 this gives CH0007_voice_skill_02; the same index
			// chose the text line above, so voice and subtitle match.
			voiceName = string.Format( "CH{0:D4}_voice_skill_{1:D2}", char_id, voiceIndex);
			
			UnityEngine.Debug.Log(voiceName);
			
			
			// The voice starts here, so the show state also waits for it to end before the skill
			// fires.
			PlaySkillVoice();
			_skill_type = ( Common.SkillType )Main.MasterDataManager.GetActiveSkillMaster( activeSkillMasterId ).act_skill_base;
			state = State.show;
		}
		

		private void OnSpawned()
		{
			transform.localPosition = new Vector3( -800.0f, 0.0f, 0.0f );
			Animator.SetTrigger("Open");
			
			// Clearing these keeps stopSkillEffect from finishing effects left over from an
			// earlier use.
			_skillEffectSSR = null;
			_skillEffect = null;
			_skillOneShotBuffEffect = null;
			_skillLoopBuffEffect = null;

			// The GameObject named Scene must carry both StageScene and SkillEffectManager; every
			// state from show on uses the manager found here.
			StageScene stagescene = GameObject.Find("Scene").GetComponent<StageScene>();
			skilleffectManager = stagescene.GetComponent<SkillEffectManager>();
		}

		private void OnDespawned()
		{
			gameObject.transform.gameObject.SetActive( false );
		}

		/// <summary>
		/// Handed to the character's PlaySkillAnimation in the show state; the skill state holds
		/// until this flag is set, and Initialize clears it again.
		/// </summary>
		private void SkillAnimationEndCallback()
		{
			isSkillAnimationEnd = true;
		}

		private void Update()
		{
			switch ( state )
			{
			case State.standby:
				break;
			case State.show:
				{
					// The event and skill animation fire once, only after the cut-in animation and
					// the voice are both finished.
					if ( IsEndShowingCutin() == true )
					{
						//! スキル発動枠イベント発行
						Game.Application.Event.OnActiveSkillEventArgs eventArgs = new Game.Application.Event.OnActiveSkillEventArgs();
						eventArgs.SetSkillActionStartParameter( _skillSlotNo, charaUid );
						Main.EventManager.SendActiveSkillEvent( this, eventArgs );

						GameObject.Find("Scene").GetComponent<StageScene>().StageMainCharacterController.GetCharacterScript( _skillSlotNo ).PlaySkillAnimation( SkillAnimationEndCallback );

						if ( !string.IsNullOrEmpty( _skillEffectPrefabNameSSR ) )
						{
							_skillEffectSSR = skilleffectManager.StartSkillEffect( _skillEffectPrefabNameSSR, charaUid, "Particles");
							// Waiting in skill_SSR is useful only if the effect removes itself,
							// which needs ParticleAutoDestroyForPoolObject; otherwise go straight
							// on. Character 25 is hidden only while it waits there.
							if(_skillEffectSSR && _skillEffectSSR.GetComponent<ParticleAutoDestroyForPoolObject>() != null)
							{
								if(charId == 25)
									GameObject.Find("Scene").GetComponent<StageScene>().StageMainCharacterController.GetCharacterScript( _skillSlotNo ).setVisible(false);
								state = State.skill_SSR;
							}
							else
							{
								state = State.skill;
							}
						}
						else
						{
							state = State.skill;
						}
					}
				}
				break;

			case State.skill_SSR:
				{
					//エフェクトが削除されてなかったら終了しない
					if(!skilleffectManager.IsExist(_skillEffectSSR,"Particles"))
					{
						if(charId == 25)
							GameObject.Find("Scene").GetComponent<StageScene>().StageMainCharacterController.GetCharacterScript( _skillSlotNo ).setVisible(true);
						state = State.skill;
					}
				}
				break;

			case State.skill:
				{
					if ( !string.IsNullOrEmpty( _skillEffectPrefabName ) )
					{
						if( isSkillAnimationEnd == true )
						{
							// Damage is applied in the same frame the main effect starts. If the
							// effect has SkillEffectControl, it is moved to (-2,0).
							_skillEffect = skilleffectManager.StartSkillEffect( _skillEffectPrefabName, charaUid, "Particles");
							SkillEffectControl skillEffectControl = _skillEffect.GetComponent<SkillEffectControl>();
							if(skillEffectControl != null)
							{
								skillEffectControl.setPosition(new Vector2(-2,0));
							}
							//攻撃を当てる
							BattleCalculator.SetSkillDamage( charaUid, _skill_type, false );
							state = State.skill_wait;
						}
					}
					else
					{
						state = State.end;
					}
				}
				break;
			case State.skill_wait:
				// Polls until the manager no longer holds the main effect in Particles, so the
				// buff follows the attack effect instead of overlapping it.
				if ( skilleffectManager.IsExist( _skillEffect, "Particles" ) == false )
				{
					if ( !string.IsNullOrEmpty( _skillOneshotBuffEffectPrefabName ) )
					{
						_skillOneShotBuffEffect = skilleffectManager.StartSkillEffect( _skillOneshotBuffEffectPrefabName, charaUid, "Particles");
						state = State.skill_buff_wait;
						//攻撃エフェクトが終わり、バフ待ち
					}
					else
					{
						state = State.end;
					}
				}
				break;
			case State.skill_buff_wait:
				// Runs on the frame after the one-shot buff starts, without waiting for it; the
				// loop aura stays in the Buff group until stopSkillEffect.
				_skillLoopBuffEffect = skilleffectManager.StartSkillEffect( "Aura_06_Loop", charaUid, "Buff" );
				state = State.end;
				break;
			case State.loop_skill_end:
				break;
			case State.end:
				break;
			}
		}

		public bool IsEndShowingCutin()
		{
			// A null voice counts as finished; otherwise any playback time above zero counts as
			// still playing. normalizedTime >= 1 means layer 0's current state has played through
			// at least once.
			bool playingVoice = (voice != null && (voice.time > 0 || voice.isPlaying));
			return	GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime >= 1 && !playingVoice;
		}
		public void stopSkillEffect()
		{
			// Each effect is cleared after finishing, so a second call finishes nothing and only
			// deactivates again.
			if ( _skillEffectSSR != null )
			{
				skilleffectManager.FinishSkillEffect( _skillEffectSSR, "Particles" );
				_skillEffectSSR = null;
			}

			if ( _skillEffect != null )
			{
				skilleffectManager.FinishSkillEffect( _skillEffect, "Particles" );
				_skillEffect = null;
			}
			if ( _skillOneShotBuffEffect != null )
			{
				skilleffectManager.FinishSkillEffect( _skillOneShotBuffEffect, "Particles" );
				_skillOneShotBuffEffect = null;
			}
			
			if ( _skillLoopBuffEffect != null )
			{
				// Finished in "Buff", where it was started.
				skilleffectManager.FinishSkillEffect( _skillLoopBuffEffect, "Buff" );
				_skillLoopBuffEffect = null;
			}
			OnDespawned();
		}

		private void PlaySkillVoice()
		{
			if ( !string.IsNullOrEmpty( voiceName ) )
			{
				voice = Main.AudioManager.PlayVoice( voiceName );
			}
		}
	}
}
