/*
 * Plays the on-screen result sequence for four enhancement operations: character buildup,
 * character evolution, artifact buildup and artifact inheritance. Initialize must be called first
 * with an InitData; it loads the sprites, sets the mode and resets subState to 0. From then on,
 * Update calls one step method per frame, and that method advances subState when an animator's
 * normalized time, elapsTime, the orbiting material icons or the skip flag allow it. Shared state:
 * elapsTime is accumulated every frame, _skip is set by the skip button, and _isTouch is set by
 * the touch event subscribed in Start. Each sequence ends by waiting for a touch, fading out and
 * raising _isFinished, which callers poll through IsFinished.
 */
using UnityEngine;
using System.Collections.Generic;
using Game.Application.Utility;
using Game.System;

using UnityEngine.UI;

namespace Game.Application
{
	public class CharacterFactory : MonoBehaviour
	{
		[SerializeField] public GameObject CardImage;
	    /// <summary>
	    /// Pool of material icon objects. SetCombineCharaIcons and SetCombineArtifactIcons activate
	    /// the first entries, one per material ID. The motion helpers act only on active entries,
	    /// and each active entry needs a SpriteRenderer and a FactoryIcon component.
	    /// </summary>
	    [SerializeField] public List<GameObject> CombineCharaIcons;
	    [SerializeField] public GameObject BaseCharaIcon;           //素材のキャラクター
	    [SerializeField] public GameObject CombineCharaIcon;        //合成されるキャラクター
    
	    [SerializeField] public GameObject ArtifactIcon;
    
		[SerializeField] public GameObject TelopMessage;
	
	    [SerializeField] public Animator BaseCharaIconAnim;
	    [SerializeField] public Animator CombineCharaIconAnim;
	    [SerializeField] public Animator ArtifactIconAnim;
	    [SerializeField] public Animator CardImageAnim;
	    [SerializeField] public Animator TelopMessageAnim;

		[SerializeField] public Text skipButtonText;
		[SerializeField] public GameObject skipButton;

		/// <summary>
		/// Local positions used by the evolution and inherit sequences. Artifact buildup also moves
		/// the artifact icon to BaseIconPos.
		/// </summary>
		private Vector2 BaseIconPos = new Vector2(0.0f, 1.0f);      //素材キャラ回転中心座標
		private Vector2 CombineIconPos = new Vector2(0.0f, -3.0f);  //合成キャラ表示座標
		private Vector2 ArtifactSuccessPos = new Vector2(-3.0f,4.0f);//アーティファクト成功表示座標

	    public enum FactoryType
		{
			buildup_chara,    // キャラクター強化
			evolution_chara,  // キャラクター進化
			buildup_artifact, // アーティファクト強化
			inherit_artifact  // アーティファクト継承
		}

        /// <summary>
        /// new FactoryType() yields the first member, buildup_chara; Initialize overwrites it from
        /// InitData.type.
        /// </summary>
        public FactoryType _type = new FactoryType();
	    /// <summary>
	    /// Step code of the current sequence, using 0, 100, 110, 200, 210, 300, 400, 9000, 9100,
	    /// 9900 and 9999; 9999 does nothing and the object stays there.
	    /// </summary>
	    public int subState;

		/// <summary>
		/// Grows by Time.deltaTime every frame. Steps zero it before a timed wait, so "elapsTime
		/// &gt; 1.0f" means more than one second since that reset.
		/// </summary>
		public float elapsTime;
		/// <summary>
		/// Copy of the data passed to Initialize, read later for result, bigSuccess, mainCardId and
		/// startNum.
		/// </summary>
		private InitData initData = new InitData();

		private bool _isFinished;
		/// <summary>
		/// Set by any touch start. Step 9000 clears it, so only touches after the one-second
		/// lockout can start the fade.
		/// </summary>
		private bool _isTouch;
		/// <summary>
		/// Once set, it stays true across frames, so each later step that tests it passes on its
		/// first frame until a step clears it; Initialize does not reset it.
		/// </summary>
		private bool _skip;
		/// <summary>
		/// Audio source found for the SE started in step 0, kept so that the sound can be stopped
		/// when the result telop finishes.
		/// </summary>
		SePlayer.SeSourceData seSourceData;

		//	キャラクター画像工場の初期化用データ
		public struct InitData
		{
			public FactoryType type;			//!< 何の工場か
			public int mainCardId;				//!< 素材となるキャラのID
			/// <summary>
			/// Also passed to CharacterCARD3D.setCard; playVoiceEvolution picks the lastform voice
			/// when it is 3.
			/// </summary>
			public int startNum;				//!< 進化段階(素材リストの更新を行2つに設定するならば1を入れる。3つならば2)
			/// <summary>
			/// Evolution reads index 0, so it needs at least one entry; artifact buildup treats
			/// these values as artifact IDs.
			/// </summary>
			public List<int> combineCharaId;	//!< 合成に使用するキャラのID
			public int ArtifactId;              //!< 使用されるアーティファクトのID
			/// <summary>
			/// Read only for inherit_artifact, where false selects the failure sequence.
			/// </summary>
			public bool result;					//!< 失敗か成功か
			/// <summary>
			/// Selects telop image 1 instead of 0 and the second success SE in setSuccessText and
			/// PlaySuccessSe.
			/// </summary>
			public bool bigSuccess;				//!< 大成功
		};

		/// <summary>
		/// Resets the input flags and subscribes to touch starts. If no MultiTouchDevice instance
		/// exists, nothing sets _isTouch, and the sequences stay at step 9100.
		/// </summary>
		void Start () 
		{
			_isTouch = false;
			_skip = false;
			if (SingletonMonoBehaviour<MultiTouchDevice>.Instance != null) {
				SingletonMonoBehaviour<MultiTouchDevice>.Instance.TouchStart += OnTouch;
            }
			skipButtonText.text = "スキップ";
		}

		/// <summary>
		/// Unsubscribes so the device no longer calls OnTouch on a destroyed object.
		/// </summary>
		void OnDestroy()
		{
			if (SingletonMonoBehaviour<MultiTouchDevice>.Instance != null) {
				SingletonMonoBehaviour<MultiTouchDevice>.Instance.TouchStart -= OnTouch;
			}
		}

		void OnTouch(object sender, CustomInputEventArgs e)
		{
			_isTouch = true;
		}
	
		public void onClickSkip(){
			_skip = true;
		}

		/// <summary>
		/// elapsTime grows before the step method runs, so a step that zeroes it starts counting on
		/// the next frame. Dispatch continues after _isFinished, but step 9999 does nothing.
		/// </summary>
		void Update () 
		{
			elapsTime += Time.deltaTime;

			switch (_type) 
			{
			case FactoryType.buildup_chara:
				UpdateBuildupChara ();
				break;
			case FactoryType.evolution_chara:
				UpdateEvolution_chara ();
				break;
			case FactoryType.buildup_artifact:
				UpdateBuildup_artifact ();
				break;
			case FactoryType.inherit_artifact:
				// InitData.result chooses between the success and failure inheritance sequences,
				// both driven by the same subState.
				if(this.initData.result){
					UpdateInherit_artifact ();
				}else{
					UpdateInherit_artifact_failed ();	//!< 継承失敗時
				}
				break;
			}
		}

		///< 演出終了チェック
		public bool IsFinished()
		{
			return _isFinished;
		}

		///< 初期化
		public void Initialize(InitData data)
		{
			// Resets _isFinished and subState but not _skip, _isTouch or elapsTime. The base
			// character and artifact sprites are loaded in every mode, whether or not they are
			// shown.
			initData = data;
			_type = data.type;
			_isFinished = false;

			CardImage.GetComponent<CharacterCARD3D> ().setCard (data.mainCardId, data.startNum);

			string iconFile = PathGenerator.GetUnitIconImagePath (data.mainCardId);
			BaseCharaIcon.GetComponent<SpriteRenderer> ().sprite = Main.LoadManager.Load<Sprite> (iconFile);
			string artifactFile = PathGenerator.GetArtifactImagePath (data.ArtifactId);
			ArtifactIcon.GetComponent<SpriteRenderer> ().sprite = Main.LoadManager.Load<Sprite> (artifactFile);

			subState = 0;

			switch (_type) 
			{
			// Card and base icon visible, artifact hidden, and the pool filled with character
			// icons for the orbit motion.
			case FactoryType.buildup_chara:
				CombineCharaIconAnim.enabled = false;
				CardImageAnim.enabled = false;
				ArtifactIconAnim.enabled = false;
				CardImage.GetComponent<SpriteRenderer> ().enabled = true;
				CardImage.GetComponent<CharacterCARD3D> ().SetStartsSpriteRendererEnable (true);
				ArtifactIcon.GetComponent<SpriteRenderer> ().enabled = false;
				SetCombineCharaIcons (data);
				break;
			case FactoryType.evolution_chara:
				CombineCharaIconAnim.enabled = true;
				CardImage.GetComponent<SpriteRenderer> ().enabled = false;
				CardImage.GetComponent<CharacterCARD3D> ().SetStartsSpriteRendererEnable (false);
				ArtifactIcon.GetComponent<SpriteRenderer> ().enabled = false;
				ArtifactIconAnim.enabled = false;
				// Evolution uses the single CombineCharaIcon instead of the pool, so every pool
				// entry is deactivated.
				ClearCombineCharaIcons ();
				// 進化素材
				CombineCharaIcon.SetActive (true);
				// Throws if combineCharaId is empty, because index 0 is read without a check.
				string combineFile = PathGenerator.GetUnitIconImagePath (data.combineCharaId [0]);
				CombineCharaIcon.GetComponent<SpriteRenderer> ().sprite = Main.LoadManager.Load<Sprite> (combineFile);
				break;
			case FactoryType.buildup_artifact:
				CombineCharaIconAnim.enabled = false;
				CardImageAnim.enabled = false;
				CardImage.GetComponent<SpriteRenderer> ().enabled = true;
				CardImage.GetComponent<CharacterCARD3D> ().SetStartsSpriteRendererEnable (true);
				ArtifactIcon.GetComponent<SpriteRenderer> ().enabled = true;
				// The base character icon is hidden and the artifact icon takes its place as the
				// target.
				BaseCharaIcon.GetComponent<SpriteRenderer> ().enabled = false;
				// The pool shows artifact images whose IDs come from combineCharaId.
				SetCombineArtifactIcons (data);
				break;
			case FactoryType.inherit_artifact:
				CombineCharaIconAnim.enabled = true;
				CardImage.GetComponent<SpriteRenderer> ().enabled = false;
				ArtifactIcon.GetComponent<SpriteRenderer> ().enabled = false;
				// Inheritance uses no material icons; the artifact icon is positioned in step 0 of
				// the sequence.
				ClearCombineCharaIcons ();
				break;
			}
		}

		///< 合成素材アイコンを全て非表示
		void ClearCombineCharaIcons()
		{
			// Deactivating them also makes IfActionEndCombineCharaIcons and
			// SetActionCombineCharaIcons skip every entry.
			for (int i = 0, imax = CombineCharaIcons.Count; i < imax; i++) 
			{
				CombineCharaIcons [i].SetActive (false);
			}
		}

		///< 合成素材キャラアイコンの設定
		void SetCombineCharaIcons(InitData data)
		{
			// Each entry is deactivated first, then the first min(pool size, ID count) entries get
			// a sprite and are reactivated. For example, with a pool of 5 and 3 IDs, entries 0 to
			// 2 are shown and entries 3 and 4 stay hidden; IDs beyond the pool size are ignored.
			for (int i = 0, imax = CombineCharaIcons.Count; i < imax; i++) 
			{
				CombineCharaIcons [i].SetActive (false);
				if (i < data.combineCharaId.Count) 
				{
					string _file = PathGenerator.GetUnitIconImagePath (data.combineCharaId [i]);
					CombineCharaIcons [i].GetComponent<SpriteRenderer> ().sprite = Main.LoadManager.Load<Sprite> (_file);
					CombineCharaIcons [i].SetActive (true);
				}
			}
		}

		///< 合成素材アーティファクトアイコンの設定
		void SetCombineArtifactIcons(InitData data)
		{
			// Same activation pattern as SetCombineCharaIcons, but with artifact image paths.
			for (int i = 0, imax = CombineCharaIcons.Count; i < imax; i++) 
			{
				CombineCharaIcons [i].SetActive (false);
				if (i < data.combineCharaId.Count) 
				{
					string _file = PathGenerator.GetArtifactImagePath (data.combineCharaId [i]);
					CombineCharaIcons [i].GetComponent<SpriteRenderer> ().sprite = Main.LoadManager.Load<Sprite> (_file);
					CombineCharaIcons [i].SetActive (true);
				}
			}
		}

		///< キャラクター強化
		private void UpdateBuildupChara()
		{
			switch (subState) 
			{
			// Starts the icons orbiting in standby, shows the target, starts the SE and shows the
			// skip button.
			case 0:
				// 合成素材
				SetActionCombineCharaIcons (0);
				// 強化対象
				BaseCharaIconAnim.Play ("Dummy",0,0.0f);
				CardImage.GetComponent<SpriteRenderer> ().enabled = true;
				CardImage.GetComponent<CharacterCARD3D> ().SetStartsSpriteRendererEnable (true);
				BaseCharaIcon.GetComponent<SpriteRenderer> ().enabled = true;
				Main.AudioManager.PlaySe ("SE_UNIT_GROW_0001");
				// Looks up the source now playing this SE so that step 400 can stop it.
				seSourceData = Main.AudioManager.GetSameAudioSource ("SE_UNIT_GROW_0001");
				skipButton.SetActive (true);
				subState = 100;
				break;
			case 100:
				// Waits until every active material icon has finished its standby motion. With no
				// active icons, the check passes on the first frame.
				if (IfActionEndCombineCharaIcons () || _skip) 
				{
					// Zeroed here so that step 110 holds the orbit for two seconds.
					elapsTime = 0.0f;
					subState = 110;
				}
				break;
			case 110:
				if (elapsTime > 2.0f || _skip) 
				{
					// 合成素材吸収モーション開始
					SetActionCombineCharaIcons (1);
					subState = 200;
				}
				break;
			case 200:
				if (IfActionEndCombineCharaIcons () || _skip) 
				{
					// 対象キャラクターをフラッシュ
					BaseCharaIconAnim.enabled = true;
					BaseCharaIconAnim.Play ("FactoryCHIconFlash",0,0.0f);
					subState = 210;
				}
				break;
			case 210:
				// Requires a child named "Flash" under the base icon. This test and the next one
				// are independent, so the card can turn white and the materials can hide while the
				// flash animation is still running; with _skip set, both happen in the same frame.
				if (BaseCharaIcon.transform.FindChild ("Flash").gameObject.transform.localScale.x >= 8.0f || _skip) 
				{
					// キャラカード表示開始
					CardImage.GetComponent<SpriteRenderer> ().color = Color.white;
					CardImage.GetComponent<CharacterCARD3D> ().SetStartsSpriteRendererColor (Color.white);
					SetActionCombineCharaIcons (99);
				}
				// A normalizedTime of 1 or more means the current animation has played through
				// once.
				if (BaseCharaIconAnim.GetCurrentAnimatorStateInfo (0).normalizedTime >= 1.0f || _skip) 
				{
					// カードを膨らませる	
					CardImageAnim.enabled = true;
					CardImageAnim.Play ("FactoryCardSwell",0,0.0f);
					subState = 300;
				}
				break;
			case 300:
				// カードの膨張が終わる
				if (CardImageAnim.GetCurrentAnimatorStateInfo (0).normalizedTime >= 1.0f || _skip) 
				{
					// Shows the telop and plays the success SE chosen by bigSuccess.
					setSuccessText();
					skipButton.SetActive(false);
					subState = 400;
				}
				break;
			case 400:
				// 強化成功失敗テキストが表示され終わる
				if (TelopMessageAnim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f || _skip)
				{
					// Cleared here so that a later run started by Initialize does not begin
					// already skipping; the touch and fade steps never test it.
					_skip = false;
					seSourceData.audioSource.Stop();
					playVoiceBuildup();
					// Starts the one-second lockout before touches are accepted.
					elapsTime = 0.0f;
					subState = 9000;
				}
				break;
			case 9000:
				// Touches made before this point are discarded by clearing the flag.
				if (elapsTime > 1.0f)
				{
					// タッチ解禁
					_isTouch = false;
					subState = 9100;
				}
				break;
			case 9100:
				if (_isTouch)
				{
					// フェード開始
					Main.FadeManager.FadeOut(0.1f);
					subState = 9900;
				}
				break;
			case 9900:
				// Only after the fade does IsFinished report true, so the caller can switch
				// screens while the screen is dark.
				if (Main.FadeManager.IsFadeing() == false)
				{
					// フェードが終わる
					_isFinished = true;
					subState = 9999;
				}
				break;
			case 9999:
				// 外部処理
				break;
			}
		}

		///< キャラクター進化
		private void UpdateEvolution_chara()
		{
			switch (subState) 
			{
			// Disables the animators and restarts them on "Dummy", then places both icons at their
			// fixed positions before the one-second wait.
			case 0:
				CardImageAnim.enabled = false;
				BaseCharaIconAnim.enabled = false;
				CombineCharaIconAnim.enabled = false;
				CardImageAnim.Play ("Dummy",0,0.0f);
				BaseCharaIconAnim.Play ("Dummy",0,0.0f);
				CombineCharaIconAnim.Play ("Dummy",0,0.0f);
				CardImage.GetComponent<SpriteRenderer> ().enabled = false;
				BaseCharaIcon.GetComponent<SpriteRenderer> ().enabled = true;
				BaseCharaIcon.GetComponent<SpriteRenderer> ().color = Color.white;
				CombineCharaIcon.GetComponent<SpriteRenderer> ().enabled = true;
				CombineCharaIcon.GetComponent<SpriteRenderer> ().color = Color.white;
				BaseCharaIcon.transform.localPosition = BaseIconPos;
				CombineCharaIcon.transform.localPosition = CombineIconPos;
				Main.AudioManager.PlaySe ("SE_UNIT_GROW_0001");
				seSourceData = Main.AudioManager.GetSameAudioSource ("SE_UNIT_GROW_0001");
				skipButton.SetActive (true);
				elapsTime = 0.0f;
				subState = 100;
				break;
			case 100:
				if( elapsTime > 1.0f || _skip )
				{
					// 進化素材吸収モーション開始
					CombineCharaIconAnim.enabled = true;
					CombineCharaIconAnim.Play ("FactoryCombineIcons@EvolutionStart",0,0.0f );
					subState = 200;
				}
				break;
			case 200:
				// Reads the animator that was started in step 100.
				AnimatorStateInfo i = CombineCharaIconAnim.GetCurrentAnimatorStateInfo(0);
				if( i.normalizedTime >= 1.0f || _skip )
				{
					// 合成素材非表示に移行
					CombineCharaIconAnim.Play ("FactoryCombineIcons@EvolutionFadeout",0,0.0f );
					// キャラクター表示モーション開始
					BaseCharaIconAnim.enabled = true;
					BaseCharaIconAnim.Play ("FactoryCHIconFadeout",0,0.0f );
					// キャラカード表示
					CardImageAnim.enabled = true;
					CardImage.GetComponent<CharacterCARD3D> ().SetStartsSpriteRendererEnable (true);
					CardImageAnim.Play ("FactoryCardFadein",0,0.0f );
					subState = 210;
				}
				break;
			case 210:
				// After Play in step 200, the current state of CombineCharaIconAnim is the
				// fade-out, so this waits for that fade to end.
				AnimatorStateInfo j = CombineCharaIconAnim.GetCurrentAnimatorStateInfo(0);
				if( j.normalizedTime >= 1.0f || _skip )
				{
					elapsTime = 0.0f;
					subState = 300;
				}
				break;
			case 300:
				if( elapsTime > 1.0f || _skip )
				{
					// 進化成功テキスト表示
					string _file=PathGenerator.GetCharacterFactoryTelopMessage(3);
					TelopMessage.GetComponent<SpriteRenderer>().sprite = Main.LoadManager.Load<Sprite>(_file);
					TelopMessageAnim.Play("FactoryTelopSccess",0,0.0f);
					skipButton.SetActive(false);
					subState = 400;
				}
				break;
			case 400:
				if (TelopMessageAnim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f || _skip)
				{
					_skip = false;
					seSourceData.audioSource.Stop();
					// Plays the evolution or lastform voice after the SE stops.
					playVoiceEvolution();
					elapsTime = 0.0f;
					subState = 9000;
				}
				break;
			case 9000:
				if (elapsTime > 1.0f)
				{
					_isTouch = false;
					subState = 9100;
				}
				break;
			case 9100:
				if (_isTouch)
				{
					Main.FadeManager.FadeOut(0.1f);
					subState = 9900;
				}
				break;
			case 9900:
				if (Main.FadeManager.IsFadeing() == false)
				{
					_isFinished = true;
					subState = 9999;
				}
				break;
			case 9999:
				break;
			}
		}

		///< 武器強化
		private void UpdateBuildup_artifact()
		{
			switch (subState) 
			{
			// The circle center used by the helper is BaseCharaIcon's local position, even though
			// that icon is hidden in this mode.
			case 0:
				// 合成素材
				SetActionCombineCharaIcons (0);
				// 強化対象
				BaseCharaIconAnim.enabled = false;
				ArtifactIconAnim.enabled = false;
				CardImage.GetComponent<SpriteRenderer> ().enabled = true;
				CardImage.GetComponent<CharacterCARD3D> ().SetStartsSpriteRendererEnable (true);
				BaseCharaIcon.GetComponent<SpriteRenderer> ().enabled = false;
				ArtifactIcon.GetComponent<SpriteRenderer> ().enabled = true;
				// The artifact icon sits at the orbit center so that the materials gather into it.
				ArtifactIcon.transform.localPosition = BaseIconPos;
				Main.AudioManager.PlaySe ("SE_UNIT_GROW_0001");
				seSourceData = Main.AudioManager.GetSameAudioSource ("SE_UNIT_GROW_0001");
				skipButton.SetActive (true);
				subState = 100;
				break;
			case 100:
				if (IfActionEndCombineCharaIcons () || _skip) 
				{
					elapsTime = 0.0f;
					subState = 110;
				}
				break;
			case 110:
				if (elapsTime > 2.0f || _skip) 
				{
					// 合成素材吸収モーション開始
					SetActionCombineCharaIcons (1);
					subState = 200;
				}
				break;
			case 200:
				if (IfActionEndCombineCharaIcons () || _skip) 
				{
					// 対象アーティファクトをフラッシュ
					ArtifactIconAnim.enabled = true;
					ArtifactIconAnim.Play ("FactoryArtifactIconFlash",0,0.0f);
					subState = 210;
				}
				break;
			case 210:
				// Needs a child named "Flash" under the artifact icon. The card reveal and the
				// icon hiding can happen before the flash animation ends.
				if (ArtifactIcon.transform.FindChild ("Flash").gameObject.transform.localScale.x >= 8.0f || _skip) 
				{
					// キャラカード表示開始
					CardImage.GetComponent<SpriteRenderer> ().color = Color.white;
					CardImage.GetComponent<CharacterCARD3D> ().SetStartsSpriteRendererColor (Color.white);
					SetActionCombineCharaIcons (99);
				}
				if (ArtifactIconAnim.GetCurrentAnimatorStateInfo (0).normalizedTime >= 1.0f || _skip) 
				{
					// カードを膨らませる	
					CardImageAnim.enabled = true;
					CardImageAnim.Play ("FactoryCardSwell",0,0.0f);
					// アーティファクトを透過
					ArtifactIconAnim.Play ("FactoryArtifactIconFadeout",0,0.0f);
					subState = 300;
				}
				break;
			case 300:
				// カードの膨張が終わる
				if (CardImageAnim.GetCurrentAnimatorStateInfo (0).normalizedTime >= 1.0f || _skip) 
				{
					// Unlike character buildup, _skip is cleared here, before the telop, so step
					// 400 waits for the whole telop animation; this sequence plays no voice.
					_skip = false;
					seSourceData.audioSource.Stop();
					skipButton.SetActive(false);
					setSuccessText();
					subState = 400;
				}
				break;
			case 400:
				// 強化成功失敗テキストが表示され終わる
				if (TelopMessageAnim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
				{
					elapsTime = 0.0f;
					subState = 9000;
				}
				break;
			case 9000:
				if (elapsTime > 1.0f)
				{
					// タッチ解禁
					_isTouch = false;
					subState = 9100;
				}
				break;
			case 9100:
				if (_isTouch)
				{
					// フェード開始
					Main.FadeManager.FadeOut(0.1f);
					subState = 9900;
				}
				break;
			case 9900:
				if (Main.FadeManager.IsFadeing() == false)
				{
					// フェードが終わる
					_isFinished = true;
					subState = 9999;
				}
				break;
			case 9999:
				// 外部処理
				break;
			}
		}

		/// < ギア継承
		private void UpdateInherit_artifact()
		{
			switch (subState) 
			{
			case 0:
				CardImageAnim.enabled = false;
				BaseCharaIconAnim.enabled = false;
				CombineCharaIconAnim.enabled = false;
				ArtifactIconAnim.enabled = false;
				CardImageAnim.Play ("Dummy",0,0.0f);
				BaseCharaIconAnim.Play ("Dummy",0,0.0f);
				CardImage.GetComponent<SpriteRenderer> ().enabled = false;
				BaseCharaIcon.GetComponent<SpriteRenderer> ().enabled = true;
				BaseCharaIcon.GetComponent<SpriteRenderer> ().color = Color.white;
				BaseCharaIcon.transform.localPosition = BaseIconPos;
				// The artifact starts below the character at CombineIconPos and later moves up to
				// ArtifactSuccessPos.
				ArtifactIcon.transform.localPosition = CombineIconPos;
				// Sorting order 10 draws the artifact above sprites on lower sorting orders.
				ArtifactIcon.GetComponent<SpriteRenderer> ().sortingOrder = 10;   /// NGUIでレンダーキューを作っていることによる処置
				Main.AudioManager.PlaySe ("SE_UNIT_GROW_0001");
				seSourceData = Main.AudioManager.GetSameAudioSource ("SE_UNIT_GROW_0001");
				skipButton.SetActive (true);
				elapsTime = 0.0f;
				subState = 100;
				break;
			case 100:
				if( elapsTime > 1.0f || _skip )
				{
					// 進化素材吸収モーション開始
					ArtifactIconAnim.enabled = true;
					ArtifactIconAnim.Play ("FactoryArtifactIconSuccessionStart",0,0.0f );
					subState = 200;
				}
				break;
			case 200:
				AnimatorStateInfo i = ArtifactIconAnim.GetCurrentAnimatorStateInfo(0);
				if( i.normalizedTime >= 1.0f || _skip )
				{
					// The flash follows directly after the start motion on the same animator.
					ArtifactIconAnim.Play ("FactoryArtifactIconFlash",0,0.0f );
					subState = 210;
				}
				break;
			case 210:
				AnimatorStateInfo k = ArtifactIconAnim.GetCurrentAnimatorStateInfo(0);
				// Waits for the flash, then starts the card fade-in and the artifact fade-out and
				// hides the base character.
				if( k.normalizedTime >= 1.0f || _skip )
				{
					// キャラカード表示
					CardImageAnim.enabled = true;
					CardImageAnim.Play ("FactoryCardFadein",0,0.0f );
					// アーティファクト非表示に移行
					ArtifactIconAnim.enabled = true;
					ArtifactIconAnim.Play ("FactoryArtifactIconFadeout",0,0.0f );
					BaseCharaIconAnim.enabled = false;
					BaseCharaIcon.GetComponent<SpriteRenderer> ().enabled = false;
					elapsTime = 0.0f;
					subState = 300;
				}
				break;
			case 300:
				// Waits one second after the fades start.
				if( elapsTime > 1.0f || _skip )
				{
					_skip = false;
					seSourceData.audioSource.Stop();
					// 継承成功テキスト表示
					ArtifactIcon.transform.localPosition = ArtifactSuccessPos;
					ArtifactIcon.GetComponent<SpriteRenderer> ().color = Color.white;
					setSuccessText();
					skipButton.SetActive(false);
					subState = 400;
				}
				break;
			case 400:
				// No skip test here, because _skip was already cleared in step 300.
				if (TelopMessageAnim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
				{
					elapsTime = 0.0f;
					subState = 9000;
				}
				break;
			case 9000:
				if (elapsTime > 1.0f)
				{
					_isTouch = false;
					subState = 9100;
				}
				break;
			case 9100:
				if (_isTouch)
				{
					Main.FadeManager.FadeOut(0.1f);
					subState = 9900;
				}
				break;
			case 9900:
				if (Main.FadeManager.IsFadeing() == false)
				{
					_isFinished = true;
					subState = 9999;
				}
				break;
			case 9999:
				break;
			}
			
		}

		/// < ギア継承失敗(以前選んだキャラと容姿が違う場合
		private void UpdateInherit_artifact_failed()
		{
			// Matches the success sequence up to the flash, then plays a failure motion and shows
			// the failure telop without a card.
			switch (subState) {
			case 0:
				CardImageAnim.enabled = false;
				BaseCharaIconAnim.enabled = false;
				CombineCharaIconAnim.enabled = false;
				ArtifactIconAnim.enabled = false;
				CardImageAnim.Play ("Dummy", 0, 0.0f);
				BaseCharaIconAnim.Play ("Dummy", 0, 0.0f);
				CardImage.GetComponent<SpriteRenderer> ().enabled = false;
				BaseCharaIcon.GetComponent<SpriteRenderer> ().enabled = true;
				BaseCharaIcon.GetComponent<SpriteRenderer> ().color = Color.white;
				BaseCharaIcon.transform.localPosition = BaseIconPos;
				ArtifactIcon.transform.localPosition = CombineIconPos;
				ArtifactIcon.GetComponent<SpriteRenderer> ().sortingOrder = 10;   /// NGUIでレンダーキューを作っていることによる処置
				Main.AudioManager.PlaySe ("SE_UNIT_GROW_0001");
				seSourceData = Main.AudioManager.GetSameAudioSource ("SE_UNIT_GROW_0001");
				skipButton.SetActive (true);
				elapsTime = 0.0f;
				subState = 100;
				break;
			case 100:
				if (elapsTime > 1.0f || _skip) {
					// 進化素材吸収モーション開始
					ArtifactIconAnim.enabled = true;
					ArtifactIconAnim.Play ("FactoryArtifactIconSuccessionStart", 0, 0.0f);
					subState = 200;
				}
				break;
			case 200:
				AnimatorStateInfo i = ArtifactIconAnim.GetCurrentAnimatorStateInfo (0);
				if (i.normalizedTime >= 1.0f || _skip) {
					ArtifactIconAnim.Play ("FactoryArtifactIconFlash", 0, 0.0f);
					subState = 210;
				}
				break;
			case 210:
				AnimatorStateInfo l = ArtifactIconAnim.GetCurrentAnimatorStateInfo (0);
				if (l.normalizedTime >= 1.0f || _skip) {
					// Runs only after the flash has played through, or at once when skipping.
					ArtifactIconAnim.Play ("FactoryArtifactIconFailed", 0, 0.0f);
					subState = 300;
				}
				break;
			case 300:
				AnimatorStateInfo m = ArtifactIconAnim.GetCurrentAnimatorStateInfo (0);
				if (m.normalizedTime >= 1.0f || _skip) {
					// Disabling the animator stops it in its current pose.
					ArtifactIconAnim.enabled = false;
					// 継承失敗テキスト表示
					string _file = PathGenerator.GetCharacterFactoryTelopMessage (2);
					TelopMessage.GetComponent<SpriteRenderer> ().sprite = Main.LoadManager.Load<Sprite> (_file);
					Main.AudioManager.PlaySe ("SE_UNIT_EVOLUTION_FAIL_0001");
					TelopMessageAnim.Play ("FactoryTelopFailed", 0, 0.0f);
					skipButton.SetActive (false);
					subState = 400;
				}
				break;
			case 400:
				// Unlike the success inheritance path, skip is still active here and can cut the
				// telop short; no voice follows.
				if (TelopMessageAnim.GetCurrentAnimatorStateInfo (0).normalizedTime >= 1.0f || _skip) {
					_skip = false;
					seSourceData.audioSource.Stop ();
					elapsTime = 0.0f;
					subState = 9000;
				}
				break;
			case 9000:
				if (elapsTime > 1.0f) {
					_isTouch = false;
					subState = 9100;
				}
				break;
			case 9100:
				if (_isTouch) {
					Main.FadeManager.FadeOut (0.1f);
					subState = 9900;
				}
				break;
			case 9900:
				if (Main.FadeManager.IsFadeing () == false) {
					_isFinished = true;
					subState = 9999;
				}
				break;
			case 9999:
				break;
			}

		}

		/// ################################################################ 便利関数
		/// ################################################################ 
		/// ################################################################ 

		///<合成に使用するキャラモーション開始
		void SetActionCombineCharaIcons(int type)
		{
			// Angles are spread over the active icons only. For example, with 4 active icons
			// disRadian is π/2, giving 0, π/2, π and 3π/2.
			int totalActiveNum = 0;
			// アクティブ状態の合成素材アイコンの数を取得
			for (int i = 0, imax = CombineCharaIcons.Count; i < imax; i++) 
			{
				if (CombineCharaIcons [i].activeInHierarchy == true) 
				{
					totalActiveNum++;
				}
			}

			// With no active icons this divides by zero, but the loop below then acts on nothing,
			// so the result is never used.
			float disRadian = 2.0f * Mathf.PI / (float)totalActiveNum;

			for (int i = 0, imax = CombineCharaIcons.Count; i < imax; i++) 
			{
				if (CombineCharaIcons [i].activeInHierarchy == true) 
				{
					switch (type) 
					{
					case 0:
						CombineCharaIcons [i].GetComponent<SpriteRenderer> ().enabled = true;
						// The angle uses the pool index i. Because the Set methods activate a
						// contiguous run from index 0, this matches the icon's position among the
						// active ones.
						CombineCharaIcons [i].GetComponent<FactoryIcon> ().startMoveRoundStandby (BaseCharaIcon.transform.localPosition, (float)i * disRadian);
						break;
					case 1:
						CombineCharaIcons [i].GetComponent<FactoryIcon> ().startMoveRoundup ();
						break;
					case 99:
						// Only the renderer is hidden; the object stays active, so it still counts
						// in later checks.
						CombineCharaIcons [i].GetComponent<SpriteRenderer> ().enabled = false;
						break;
					}
				}
			}
		}

		///< 強化素材モーション終了チェック
		bool IfActionEndCombineCharaIcons()
		{
			// Returns false at the first active icon whose FactoryIcon is not finished. It is true
			// when every active icon has finished, or when none are active.
			for (int i = 0, imax = CombineCharaIcons.Count; i < imax; i++) 
			{
				if (CombineCharaIcons [i].activeInHierarchy == true) 
				{
					if (CombineCharaIcons [i].GetComponent<FactoryIcon> ().IsFinished () == false)
					{
						return false;
					}
				}
			}

			return true;
		}

		void setSuccessText()
		{
			// The telop image index is 1 for a big success and 0 otherwise.
			int num = initData.bigSuccess ? 1 : 0;
			string _file=PathGenerator.GetCharacterFactoryTelopMessage(num);
			TelopMessage.GetComponent<SpriteRenderer>().sprite = Main.LoadManager.Load<Sprite>(_file);
			PlaySuccessSe();
			// The same telop animation is used for every success, including evolution.
			TelopMessageAnim.Play("FactoryTelopSccess",0,0.0f);
		}

		void PlaySuccessSe()
		{
			// Chooses the big-success SE when bigSuccess is set and the normal success SE
			// otherwise.
			var result = initData.bigSuccess ? "SE_UNIT_GROW_SUCCESS_0002": "SE_UNIT_GROW_SUCCESS_0001";
			Main.AudioManager.PlaySe (result);
		}


	    void playVoiceBuildup()
	    {
		    // Chooses the reinforce voice for the main card's ID.
		    var voiceType = VoiceSelector.VoiceSelectType.reinforce; // 強化
		    var baseCharaId = initData.mainCardId;
		    var voiceName = VoiceSelector.getVoiceName(voiceType, baseCharaId);
			Main.AudioManager.PlayVoice(voiceName);
	    }

	    void playVoiceEvolution()
	    {
			// startNum 3 selects the lastform voice; any other stage selects evolution.
			var voiceType = initData.startNum==3 ? VoiceSelector.VoiceSelectType.lastform : VoiceSelector.VoiceSelectType.evolution; // 最終形態，進化
		    var baseCharaId = initData.mainCardId;
		    var voiceName = VoiceSelector.getVoiceName(voiceType, baseCharaId);
			Main.AudioManager.PlayVoice(voiceName);
	    }

	}
}
