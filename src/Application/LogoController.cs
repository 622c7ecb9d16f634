/*
 * Plays a sequence of logo sprites, each fading in, holding for a set time and fading out, through
 * a State enum that moves forward one step at a time. Update does nothing until isStart is set,
 * either from AutoStart or by UpdateStart. After each fade-out, SetNextDisplayParameter moves on
 * to the next sprite and restarts at Start. When no sprites are left, the state stays at End and
 * IsEnd becomes true. The fades go through the shared FadeManager, so its IsFadeing state decides
 * when the wait states move on.
 */
using UnityEngine;
using UnityEngine.UI;
using Main;

namespace Game.Application
{
    /// <summary>
    /// ロゴコントローラー
    /// </summary>
    public class LogoController : MonoBehaviour
    {
        // ロゴの状態
        private enum State
        {
            Start,       // 開始
            ChangeLogo,  // ロゴ切り替え
            FadeInStart, // フェードイン開始
            FadeInWait,  // フェードイン待機
            Display,     // 表示中
            FadeOutStart,// フェードアウト開始
            FadeOutWait, // フェードアウト待機
            End,         // 終了
        }

        private State state;                      // ロゴの状態
        private int logoSpriteIndex;              // ロゴ画像のインデックス
        private float logoDisplayTimer;           // ロゴの表示タイマー

        // ロゴコントローラー開始するかどうか
        private bool isStart;

        /// <summary> ロゴのフェード時間 </summary>
        [SerializeField]
        private float LogoFadeTime = 1.0f;

        /// <summary> ロゴの表示時間 </summary>
        [SerializeField]
        private float LogoDisplayTime = 2.0f;

        /// <summary> 自動開始 </summary>
        [SerializeField]
        private bool AutoStart;

        /// <summary> 背景のイメージ </summary>
        [SerializeField]
        private Image BackGroundImage;

        /// <summary> ロゴのイメージ </summary>
        [SerializeField]
        private Image LogoImage;

        /// <summary> ロゴの画像 </summary>
        [SerializeField]
        private Sprite[] LogoSprites;

		// ロゴのSE
		[SerializeField]
        private string[] LogoSE;

        /// <summary>
        /// 初期化
        /// </summary>
        private void Awake()
        {
            // With AutoStart off, the sequence waits for UpdateStart, which InitializeScene calls
            // on every frame.
            isStart = AutoStart;
        }

        /// <summary>
        /// 開始
        /// </summary>
        private void Start()
        {
            // デバイスサイズに合わせて背景サイズを変更
            BackGroundImage.rectTransform.sizeDelta = new Vector2(Screen.width, Screen.height);

            // SetNextDisplayParameter increments the index first, so starting at -1 makes the
            // first sprite index 0.
            logoSpriteIndex = -1; // 開始時はインデックスは0ではなく-1にしておく
			FadeManager.FadeOut (0.0f); // ロゴを開始前に黒へ
            SetNextDisplayParameter();
        }

        /// <summary>
        /// 更新
        /// </summary>
        private void Update()
        {
			// State is not advanced before start, so the sequence begins at Start.
			if (!isStart) return;

            // 状態によって処理を切り替える
            switch (state)
            {
                case State.Start:       ExecStartState();       break;
                case State.ChangeLogo:  ExecChangeLogoState();  break;
                case State.FadeInStart: ExecFadeInStartState(); break;
                case State.FadeInWait:  ExecFadeInWaitState();  break;
                case State.Display:     ExecDisplayState();     break;
                case State.FadeOutStart:ExecFadeOutStartState();break;
                case State.FadeOutWait: ExecFadeOutWaitState(); break;
                case State.End:         ExecEndState();         break;
            }
        }

		/// <summary>
		/// 開始
		/// </summary>
		public void UpdateStart()
		{
			isStart = true;
		}

        /// <summary>
        /// ロゴ表示をスキップ
        /// </summary>
        public void Skip()
        {
            // In the fade states Skip has no effect, so it only shortens the hold time.
            if (state == State.Display)
            {
                // ExecDisplayState still adds deltaTime before comparing, so the step to
                // FadeOutStart happens on the next Display update.
                logoDisplayTimer = LogoDisplayTime; // タイマーを表示時間にすることによってスキップする
            }
        }

        /// <summary>
        /// 終了しているかどうか
        /// </summary>
        public bool IsEnd()
        {
            return state == State.End;
        }


        /// <summary>
        /// 状態を更新
        /// </summary>
        private void StepState()
        {
            // The order in which State is declared is the order of execution, so reordering its
            // members changes the sequence. ExecEndState never calls this, which keeps the state
            // at End.
            ++state;
        }

        /// <summary>
        /// 次の表示パラメーターをセット
        /// </summary>
        private void SetNextDisplayParameter()
        {
            // Going back to Start runs the full fade-in, hold and fade-out cycle again for the new
            // sprite.
            state = State.Start;
            logoDisplayTimer = 0.0f;
            ++logoSpriteIndex;
            
            // 画像の大きさを変更
            LogoImage.rectTransform.sizeDelta = new Vector2(Screen.width, Screen.width);
        }

        /// <summary>
        /// ロゴのSEを再生
        /// </summary>
        private void PlayLogoSE()
        {
            // A missing or empty entry plays no sound, so LogoSE may be shorter than LogoSprites.
            if (logoSpriteIndex < LogoSE.Length && !string.IsNullOrEmpty(LogoSE[logoSpriteIndex]))
            {
                // The exact value "LogoSeRandom" loads from the path PathGenerator provides; any
                // other name loads from the Logo SE folder under Resources.
                if (LogoSE[logoSpriteIndex] == "LogoSeRandom") {
					string path = Game.Application.Utility.PathGenerator.GetLogoSePath();
					var load = UnityEngine.Resources.Load<AudioClip> (path);
					Main.AudioManager.PlayVoice (load);
				} else {
					var path = "LocalData/Audio/SE/Logo/" + LogoSE [logoSpriteIndex];
					var load = Resources.Load<AudioClip> (path);
					Main.AudioManager.PlayVoice (load);
				}
            }
        }

        /// <summary>
        /// 開始
        /// </summary>
        private void ExecStartState()
        {
            StepState();
        }

        /// <summary>
        /// ロゴ切り替え
        /// </summary>
        private void ExecChangeLogoState()
        {
            // LogoSprites needs at least one entry, because index 0 is read on the first pass.
            LogoImage.sprite = LogoSprites[logoSpriteIndex];
            StepState();
        }

        /// <summary>
        /// フェードイン開始
        /// </summary>
        private void ExecFadeInStartState()
        {
            FadeManager.FadeIn(LogoFadeTime);
            StepState();
        }

        /// <summary>
        /// フェードイン待機
        /// </summary>
        private void ExecFadeInWaitState()
        {
            // The sound plays only once the logo is fully shown.
            if (!FadeManager.IsFadeing())  // フェード終了待ち
            {
                PlayLogoSE();
                StepState();
            }
        }

        /// <summary>
        /// 表示
        /// </summary>
        private void ExecDisplayState()
        {
            // ロゴ表示タイマーを更新
            logoDisplayTimer += Time.deltaTime;

            // With the default 2.0 seconds, the logo holds for 2 seconds after its fade-in ends.
            if (LogoDisplayTime <= logoDisplayTimer) // ロゴ表示終了
            {
                StepState();
            }
        }

        /// <summary>
        /// フェードアウト開始
        /// </summary>
        private void ExecFadeOutStartState()
        {
            FadeManager.FadeOut(LogoFadeTime);
            StepState();
        }

        /// <summary>
        /// フェードアウト待機
        /// </summary>
        private void ExecFadeOutWaitState()
        {
            if (!FadeManager.IsFadeing())  // フェード終了待ち
            {
                // With 3 sprites, after index 2 fades out nextIndex is 3, which is not below 3, so
                // the state moves to End while the screen is still faded out.
                int nextIndex = logoSpriteIndex + 1;

                // 次のロゴがあれば
                if (nextIndex < LogoSprites.Length)
                {
                    SetNextDisplayParameter();
                }
                else
                {
                    StepState();
                }
            }
        }

        /// <summary>
        /// 終了
        /// </summary>
        private void ExecEndState()
        {
        }
    }
}
