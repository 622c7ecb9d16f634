using UnityEngine;
using UnityEngine.Advertisements;	//　こいつが必要じゃ

namespace Game.System
{
	/// <summary>
	/// Drives one rewarded video through a state machine polled each frame. Callers read the
	/// outcome through getState and the is* queries.
	/// </summary>
	public class ads : MonoBehaviour
	{

		public enum State
		{
			invalid = 0,
			start,
			initialize,
			standby,
			play,
			play_judge,
			play_end,
			play_skip,
			errAdsInitError,
			errAdsNotSupported,
			failedToBeShown,
			end,
		};
		public State state;
		public ShowResult _result;

		// Use this for initialization
		void Start()
		{
			Init();
		}

		// Update is called once per frame
		void Update()
		{
			adUpdate();
		}

		void Init()
		{
			//Unityでの広告系処理
			if (Advertisement.isSupported)
			{	//　もしAdvertisementが使用可能であれば

				//　イニシャライズを呼ぶことで使用可能にできる
				Advertisement.Initialize("YOUR_GAME_ID", false);		//　テストフラグを付ける（ゲームモードでテストフラグを立てると動かなくなる）
				Debug.Log("Ads initialized.");
				// Whether initialization is done is checked from the next frame on in adUpdate, not here.
				state = State.start;
			}
			else
			{
				Debug.LogWarning("Ads not supported.");
				state = State.errAdsNotSupported;
			}
		}

		void adUpdate()
		{
			switch (state)
			{
				case State.invalid:
					break;

				case State.start:
					// Initialization finishes asynchronously, so this is polled every frame until it
					// is done; a play asked for before then ends in errAdsInitError.
					if (Advertisement.isInitialized)
					{
						state = State.initialize;
					}
					break;

				case State.initialize:
					// Stays in initialize and polls every frame until the rewardedVideo placement
					// is ready.
					if (Advertisement.IsReady("rewardedVideo"))
					{  //　準備ができていたら（rewardedVideo = 報酬付き動画広告）
						state = State.standby;
					}
					break;

				case State.standby:
					break;

				case State.play:
					break;

				// The callback only records the result; it is logged and turned into a final state
				// here on the next Update.
				case State.play_judge:
					switch (_result)
					{
						case ShowResult.Finished:
							Debug.Log("The ad was successfully shown.");
							state = State.play_end;
							break;
						case ShowResult.Skipped:
							Debug.Log("The ad was skipped before reaching the end.");
							state = State.play_skip;
							break;
						case ShowResult.Failed:
							Debug.LogWarning("The ad failed to be shown.");
							state = State.failedToBeShown;
							break;
					}
					break;
				case State.play_end:
					break;
				case State.play_skip:
					break;

				case State.errAdsInitError:
					break;

				case State.errAdsNotSupported:
					break;

				case State.failedToBeShown:
					break;

				case State.end:
					break;
			}
		}

		/// <summary>
		/// Result callback passed to Advertisement.Show. It stores the outcome and leaves the state
		/// change to adUpdate.
		/// </summary>
		private void HandleShowResult(ShowResult result)
		{
			state = State.play_judge;
			_result = result;
		}

		/// <summary>
		/// 再生開始処理
		/// </summary>
		/// 
		public void startMoviePlay()
		{
			// 準備前（invalid, start, initialize）は再生せず初期化エラーへ
			if (state != State.invalid && state != State.start && state != State.initialize)
			{
				ShowOptions options = new ShowOptions();
				options.resultCallback = HandleShowResult;

				Advertisement.Show("rewardedVideo", options);
				state = State.play;
			}
			else
			{
				state = State.errAdsInitError;
			}
		}

		/// <summary>
		/// 現在の動画再生状態を返す
		/// </summary>
		/// <returns>State</returns>
		public State getState()
		{
			return state;
		}

		/// <summary>
		/// 動画再生正常終了したかどうか
		/// </summary>
		/// <returns>bool再生終了したかどうか</returns>
		public bool isPlayEndSuccess()
		{
			// True only after Finished; Skipped and Failed each have their own query.
			return (state == State.play_end);
		}

		/// <summary>
		/// 再生失敗したかどうか
		/// </summary>
		/// <returns>bool:エラーかどうか</returns>
		public bool isPlayFailed()
		{
			return (state == State.failedToBeShown);
		}

		/// <summary>
		/// ユーザーによるスキップで再生終了したかどうか
		/// </summary>
		/// <returns>正常な広告終了ではない, 向こうでASSERTする</returns>
		public bool isSkipPlayEnd()
		{
			return (state == State.play_skip);
		}

		/// <summary>
		/// 広告を初期化していない場合
		/// </summary>
		/// <returns>おかしい</returns>
		public bool isInitError()
		{
			return (state == State.errAdsInitError);
		}
		/// <summary>
		/// 端末が広告に未対応(良く分からない)
		/// </summary>
		/// <returns>配信不可能</returns>
		public bool isNotCovered()
		{
			return (state == State.errAdsNotSupported);
		}


	}
}
