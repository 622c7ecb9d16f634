/*
 * Runs the loading screen as a two-level state machine. mainState picks a phase: login,
 * maintenance check, terms, account link or new name, app version, unit, deck and achievement
 * load, presents, login bonus, prologue, penalty and stage load. subState, cast to that phase's
 * enum, picks the step within it. SceneUpdate sends each call to the phase handler, which either
 * does its work and calls Step or waits; network callbacks and dialog buttons also call Step, and
 * each Step* method switches to the next phase once subState reaches its enum's Max. Skip* methods
 * jump over a phase but still add its share to progressTarget, and UpdateProgress eases the bar
 * toward that target. Failed requests usually open a dialog whose close callback restarts at Login
 * (StartState), restarts at the maintenance check (ResetState) or retries the request.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine.SceneManagement;
using Game.System;
using Game.Application.Utility;

namespace Game.Application {
	/// <summary>
	/// ローディングシーンクラス定義.
	/// </summary>
	public class LoadingScene : SceneBase {
		#region Enum
		/// <summary>
		/// メインステート.
		/// </summary>
		public enum MainState
		{
			/// <summary>
			/// Phases in the order the Step* methods chain them. Each transition is hard-coded in
			/// its Step* or Skip* method, so reordering these members alone does not change the
			/// flow. Max is the idle state entered after the stage scene is allowed; SceneUpdate's
			/// switch does nothing for it.
			/// </summary>
			Login,
			CheckMaintenance,
			CheckRules,
			CheckAccount,
			CheckApp,
			LoadUnit,
			LoadDeck,
			LoadAchievement,
			CheckPresent,
			CheckBonus,
			CheckPrologue,
			CheckPenalty,
			LoadScene,
			Max
		}

		/// <summary>
		/// ログイン確認ステート.
		/// </summary>
		public enum LoginState
		{
			/// <summary>
			/// Each sub-state enum numbers its steps from 0 because subState is cast to it
			/// directly, and its Max member is the step count after which the phase ends. Here Max
			/// is 9, the nine Login steps that ResetState counts as already done when it sets the
			/// bar.
			/// </summary>
			CheckUserInfo,
			RequestLogin,
			WaitLogin,
			WriteUserPlat,
			WaitWriteUserPlat,
			GetPlayer,
			WaitGetPlayer,
			WritePlayerPlat,
			WaitWritePlayerPlat,
			Max
		}

		/// <summary>
		/// メンテナンス確認ステート.
		/// </summary>
		public enum CheckMaintenanceState
		{
			/// <summary>
			/// Three steps. The phase stays in CheckMaintenanceInfo for as long as the server
			/// reports maintenance.
			/// </summary>
			GetServerInfo,
			WaitGetServerInfo,
			CheckMaintenanceInfo,
			Max
		}

		/// <summary>
		/// 利用規約確認ステート.
		/// </summary>
		public enum CheckRulesState
		{
			/// <summary>
			/// Two steps. SkipCheckRules adds progress for both when the saved terms version
			/// already matches the server's.
			/// </summary>
			CheckVersion,
			ConsentRules,
			Max
		}

		/// <summary>
		/// コード入力ステート.
		/// </summary>
		public enum CheckAccountState
		{
			CheckAccount,
			WaitDialogInput,
			Max
		}

		/// <summary>
		/// アプリVer確認ステート.
		/// </summary>
		public enum CheckAppState
		{
			CheckVersion,
			WaitUpdate,
			Max
		}

		/// <summary>
		/// キャラクター読み込みステート.
		/// </summary>
		public enum LoadUnitState {
			/// <summary>
			/// Seven steps. The character and artifact lists are fetched one after the other
			/// because CreateUnitList needs both, and then the game ID is confirmed.
			/// </summary>
			RequestCharacterList,
			WaitReceivedForCharacterList,
			RequestArtifactList,
			WaitReceivedForArtifactList,
			CreateUnitList,
			CheckGameID,
			WaitGetGameId,
			Max
		}

		/// <summary>
		/// デッキ読み込みステート.
		/// </summary>
		public enum LoadDeckState
		{
			RequestDeck,
			WaitReceivedForDeck,
			CreateDeck,
			Max
		}

		/// <summary>
		/// アチーブメント読み込みステート.
		/// </summary>
		public enum LoadAchievementState
		{
			RequestAchievement,
			WaitReceivedAchievement,
			Max
		}

		/// <summary>
		/// プレゼント確認ステート.
		/// </summary>
		public enum CheckPresentState
		{
			/// <summary>
			/// Six steps. WaitAddPresent is passed at once when no scheduled present needs adding.
			/// </summary>
			GetPresentSchedule,
			WaitGetPresentSchedule,
			GetPresentList,
			WaitGetPresentList,
			CollatePresent,
			WaitAddPresent,
			Max
		}

		/// <summary>
		/// ログインボーナス確認ステート.
		/// </summary>
		public enum CheckBonusState
		{
			/// <summary>
			/// Ten steps, the longest phase. Once isSkipBonus is set, each remaining step only
			/// calls Step, so the phase still walks through all ten sub-states and adds all ten to
			/// progressTarget.
			/// </summary>
			Init,
			GetBonusSchedule,
			WaitGetBonusSchedule,
			GetBonusSheet,
			WaitGetBonusSheet,
			GetBonusList,
			WaitGetBonusList,
			CollateBonus,
			GetBonus,
			WaitGetBonus,
			Max
		}

		/// <summary>
		/// プロローグ確認ステート.
		/// </summary>
		public enum CheckPrologueState
		{
			/// <summary>
			/// Four steps. SkipCheckPrologue adds all four when the prologue was already seen.
			/// </summary>
			LoadPrologue,
			WaitPrologue,
			SavePrologue,
			WaitSavePrologue,
			Max
		}

		/// <summary>
		/// ペナルティ確認ステート.
		/// </summary>
		public enum CheckPenaltyState
		{
			/// <summary>
			/// Three steps. SkipCheckPenalty adds all three when no scenario mark is set.
			/// </summary>
			CheckPenalties,
			SavePenaltyData,
			WaitSavePenaltyData,
			Max
		}

		/// <summary>
		/// シーンロードステート.
		/// </summary>
		public enum LoadSceneState
		{
			/// <summary>
			/// Four steps. From LoadStageScene on, progress is rescaled to fill whatever is left of
			/// the bar.
			/// </summary>
			LoadStageScene,
			WaitLoadStageScene,
			Fadeout,
			WaitFadeout,
			Max
		}
		#endregion

		#region SerializeField
		/// <summary>
		/// プログレスバー.
		/// </summary>
		[SerializeField]
		public Slider ProgressBar	= null;

		/// <summary>
		/// パーセント表示テキスト.
		/// </summary>
		[SerializeField]
		public Text PercentageText	= null;

		/// <summary>
		/// アカウント引継ぎ確認ダイアログ.
		/// </summary>
		[SerializeField]
		private GameObject AccountTakeoverConfirmDialog = null;

		/// <summary>
		/// 引継ぎコード入力ダイアログ.
		/// </summary>
		[SerializeField]
		private GameObject AccountTakeoverCodeDialog	= null;

		/// <summary>
		/// 引継ぎコード入力フィールドテキスト.
		/// </summary>
		[SerializeField]
		private Text AccountCodeInputFieldText = null;

		/// <summary>
		/// アプリバージョンアップダイアログ.
		/// </summary>
		[SerializeField]
		private GameObject AppVerDialog = null;

		/// <summary>
		/// メンテナンスダイアログ.
		/// </summary>
		[SerializeField]
		private GameObject MaintenanceDialog = null;

		/// <summary>
		/// 利用規約確認ダイアログ.
		/// </summary>
		[SerializeField]
		private GameObject RulesDialog = null;

		/// <summary>
		/// プレイヤーネーム登録ダイアログ.
		/// </summary>
		[SerializeField]
		private GameObject NameEntryDialog	= null;

		/// <summary>
		/// プレイヤーネーム入力フィールド.
		/// </summary>
		[SerializeField]
		private InputField NameEntryInputField = null;
		#endregion

		#region Member variable
		/// <summary>
		/// メインステート.
		/// </summary>
		MainState mainState;

		/// <summary>
		/// サブステート.
		/// </summary>
		int subState;

		/// <summary>
		/// プログレス.
		/// </summary>
		float progress;

		/// <summary>
		/// プログレスベース値.
		/// </summary>
		float progressBase;

		/// <summary>
		/// プログレス目標値.
		/// </summary>
		float progressTarget;

		/// <summary>
		/// 1ステップ当たりのプログレス.
		/// </summary>
		float progressPerStep;

		/// <summary>
		/// Set in Start. OnEnable reads it so that the enable Unity runs between Awake and Start
		/// does not start a second fade-in on top of Start's own.
		/// </summary>
		bool isStarted;

		/// <summary>
		/// サーバ情報.
		/// </summary>
		ServerDatastore server;

		/// <summary>
		/// ログインリトライカウンタ.
		/// </summary>
		int loginRetryCounter;

		/// <summary>
		/// キャラクターリストリトライカウンタ.
		/// </summary>
		int characterListRetryCounter;

		/// <summary>
		/// ログインボーナススケージュール.
		/// </summary>
		List<LoginBonusScheduleDatastore> bonusScheduleList;

		/// <summary>
		/// ログインボーナスシート.
		/// </summary>
		List<LoginBonusSheetDatastore> bonusSheetList;

		/// <summary>
		/// ログインボーナス.
		/// </summary>
		List<LoginBonusDatastore> bonusList;

		/// <summary>
		/// 受け取るログインボーナス.
		/// </summary>
		List<LoginBonusSheetDatastore> getBonusList;

		/// <summary>
		/// ログインボーナス受け取りカウンタ.
		/// </summary>
		int bonusGetCounter;

		/// <summary>
		/// プレゼント予定リスト.
		/// </summary>
		List<PresentScheduleDatastore> presentScheduleList;
		
		/// <summary>
		/// プレゼントリスト.
		/// </summary>
		List<PresentInfo> presentList;

		/// <summary>
		/// Set by CollatePresent when at least one present schedule has no matching present.
		/// WaitAddPresent holds the flow only while it is true.
		/// </summary>
		bool isAddPresent;
		/// <summary>
		/// Set when the bonus schedule, the sheet list or the list of bonuses to claim turns out
		/// empty. Every later CheckBonus step then only calls Step. InitBonusState clears it.
		/// </summary>
		bool isSkipBonus;

		/// <summary>
		/// ユニット情報.
		/// </summary>
		UnitDatastore unitData;

		/// <summary>
		/// キャラクター情報.
		/// </summary>
		List<CharacterDatastore> characterDataList;

		/// <summary>
		/// アーティファクト情報.
		/// </summary>
		List<ArtifactDatastore> artifactDataList;

		/// <summary>
		/// プレイヤー作成済みかどうか.
		/// </summary>
		bool isCreateTutorialCharacter;
		#endregion

		#region Unityコールバック
		/// <summary>
		/// Unityコールバック.
		/// イネーブル.
		/// </summary>
		private void OnEnable() 
		{
			if (isStarted)
			{
				// Same 0.1 second duration as the fade-outs in LoadPrologue and
				// LoadWebPortalScene.
				Main.FadeManager.FadeIn(0.1f);
			}

			// Only the CheckPrologue phase reacts to being enabled again. WaitPrologue does
			// nothing by itself, so this Step is what moves the phase from WaitPrologue to
			// SavePrologue.
			if (mainState == MainState.CheckPrologue)
			{
				// プロローグ確認中に戻ってきたら次へ進める
				Step();
			}
		}

		/// <summary>
		/// Unityコールバック.
		/// 起動.
		/// </summary>
		private void Awake() 
		{
			isCreateTutorialCharacter = false;

			// 状態値初期化
			StartState();

			// 進行ウェイト
			const float WAIT_STEP = 57.0f;
			// 57 is the sum of every sub-state enum's Max (9+3+2+2+2+7+3+2+6+10+4+3+4). One step
			// is therefore 1/57 ≈ 0.0175 of the bar, and walking every step fills it. If a
			// sub-state is added or removed, this constant and the Skip* amounts have to change
			// with it.
			progressPerStep = 1.0f / WAIT_STEP;
		}

		/// <summary>
		/// Unityコールバック.
		/// 初期化.
		/// </summary>
		private void Start()
		{
			isStarted = true;

			// フェードイン
			Main.FadeManager.FadeIn(0.5f);
		}

		/// <summary>
		/// シーン更新.
		/// </summary>
		protected override void SceneUpdate() 
		{
			// 各ステート処理
			{
				// Nothing advances while any fade is running, not even the progress bar. So after
				// LoadPrologue or Fadeout starts a fade, the next handler runs only once that fade
				// has ended.
				if (Main.FadeManager.IsFadeing()) {	return; }
				// The bar eases toward progressTarget before the phase handler runs, so a Step
				// made in this call shows on the bar from the next call on.
				UpdateProgress();

				// Exactly one phase handler runs per call, and it runs one sub-step, so a chain of
				// steps that need no reply advances one sub-state per update.
				switch(mainState)
				{
					case MainState.Login:			// ログイン
						Login();
						break;
					case MainState.CheckMaintenance:// メンテナンス確認
						CheckMaintenance();
						break;
					case MainState.CheckRules:		// 利用規約確認
						CheckRules();
						break;
					case MainState.CheckAccount:	// 引継ぎコード入力
						CheckAccountTakeover();
						break;
					case MainState.CheckApp:		// アプリバージョン確認
						CheckAppVer();
						break;
					case MainState.LoadUnit:		// キャラクター読み込み
						LoadUnit();
						break;
					case MainState.LoadDeck:		// デッキ読み込み
						LoadDeck();
						break;
					case MainState.LoadAchievement:	// アチーブメント読み込み
						LoadAchievement();
						break;
					case MainState.CheckPresent:	// プレゼント確認
						CheckPresent();
						break;
					case MainState.CheckBonus:		// ボーナス確認
						CheckBonus();
						break;
					case MainState.CheckPrologue:	// プロローグ確認
						CheckPrologue();
						break;
					case MainState.CheckPenalty:	// ペナルティ確認
						CheckPenalty();
						break;
					case MainState.LoadScene:		// シーン読み込み
						LoadScene();
						break;
					default:
						break;
				}
			}
		}
		#endregion

		private void PlaySE()
		{
			// Loads the loading clip from Resources by its generated path and plays it through the
			// audio manager's voice playback.
			string path = PathGenerator.GetLoadingSePath();
			AudioClip clip = Resources.Load<AudioClip>(path);

			Main.AudioManager.PlayVoice(clip);
		}

		#region State
		/// <summary>
		/// シーンロード.
		/// </summary>
		private void LoadScene()
		{
			// Like every phase handler, this casts subState to the phase's enum. A value at Max
			// falls to default and does nothing, but by then the Step* method has already moved
			// mainState to the next phase.
			LoadSceneState	state	= (LoadSceneState)subState;
			switch (state)
			{
				case LoadSceneState.LoadStageScene:
					LoadStageScene();
					break;
				case LoadSceneState.WaitLoadStageScene:
					WaitLoadStageScene();
					break;
				case LoadSceneState.Fadeout:
					Fadeout();
					break;
				case LoadSceneState.WaitFadeout:
					WaitFadeout();
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// ステージシーン読み込み.
		/// </summary>
		private void LoadStageScene() 
		{
			// The stage scene is requested here, but AllowNextScene is called only after the
			// fade-out, in WaitFadeout.
			RequestLoadScene("Stage");
			Step();

			// From here the bar's remaining share is rescaled. progressBase keeps the target
			// reached so far, and progressPerStep becomes everything left up to 1. Example: at
			// target 0.93 the remainder is 0.07, so a loader progress of 0.5 gives 0.93 + 0.035 =
			// 0.965.
			progressBase = progressTarget;
			progressPerStep = 1 - progressTarget;
		}

		/// <summary>
		/// ステージシーン読み込み完了待ち.
		/// </summary>
		private void WaitLoadStageScene() 
		{
			// Recomputed on every update from the loader's progress rather than accumulated, so
			// the target follows the loader directly.
			progressTarget = progressBase + (progressPerStep * sceneLoader.GetProgress());

			if(sceneLoader.status == SceneLoader.Status.Loaded) {
				// Forced to 1 on completion. The Step right after it adds progressPerStep and
				// pushes the target past 1, which UpdateProgress clamps.
				progressTarget = 1f;
				Step();
			}
		}

		/// <summary>
         /// フェードアウト.
		 /// </summary>
		private void Fadeout()
		{
			Main.FadeManager.FadeOut(0.5f);
			Step();
		}

		/// <summary>
		/// フェードアウト完了待ち.
		/// 念のためシーンチェンジ中のフェードアウト完了を待つ
		/// </summary>
		private void WaitFadeout()
		{
			if (Main.FadeManager.IsFadeing())
			{
				return;
			}

			// Lets the loaded stage scene take over. The following Step reaches LoadSceneState.Max
			// and sets mainState to Max, so this runs once.
			AllowNextScene();
			Step();
		}

		/// <summary>
		/// ステートを開始に戻す
		/// </summary>
		void StartState()
		{
			// Full restart from the first login step with an empty bar. It is used in Awake, after
			// a login error dialog and after a successful account link, so that the flow logs in
			// again with the saved identity.
			mainState = MainState.Login;
			subState	= 0;
			progress	= 0.0f;
			progressTarget	= 0.0f;

			// Both retry counters start over, so each restart gets fresh login and character-list
			// retries.
			loginRetryCounter		= 0;
			characterListRetryCounter = 0;
		}

		/// <summary>
		/// ステートをメンテナンスチェック(ダイアログ処理)に戻す
		/// </summary>
		private void ResetState()
		{
			// Restarts at the maintenance check and keeps the login session. The bar is set to
			// nine steps (9/57 ≈ 0.158), the share of the Login phase, and the server info is
			// fetched again.
			mainState = MainState.CheckMaintenance;
			subState = 0;
			progress = progressPerStep * 9;
			progressTarget = progress;

			// loginRetryCounter is left as it is here; only the character-list retries start over.
			characterListRetryCounter = 0;
		}

		/// <summary>
		/// ステップ進行.
		/// </summary>
		private void Step(bool isStepProgress = true) {
			// Advances within the current phase. It is called from handlers, network callbacks and
			// dialog buttons alike, so it has to run exactly once per finished sub-step, or the
			// phase lands on the wrong sub-state.
			++subState;
			if(isStepProgress) {
				// isStepProgress false moves to the next sub-state without moving the bar, as
				// CheckAccount does when it opens its dialog.
				progressTarget += progressPerStep;
			}

			// After the increment, the phase's Step* method compares subState with its enum's Max.
			// When Max is reached, it switches mainState and resets subState to 0. Phase changes
			// happen only there, in the Skip* methods and in StartState and ResetState.
			switch(mainState)
			{
				case MainState.Login:			// ログイン
					StepLogin();
					break;
				case MainState.CheckMaintenance:// メンテナンス確認
					StepCheckMaintenance();
					break;
				case MainState.CheckRules:		// 利用規約確認
					StepCheckRules();
					break;
				case MainState.CheckAccount:	// 引継ぎコード入力
					StepCheckAccountTakeover();
					break;
				case MainState.CheckApp:		// アプリバージョン確認
					StepCheckApp();
					break;
				case MainState.LoadUnit:		// キャラクター読み込み
					StepLoadUnit();
					break;
				case MainState.LoadDeck:		// デッキ読み込み
					StepLoadDeck();
					break;
				case MainState.LoadAchievement:	// アチーブメント読み込み
					StepLoadAchievement();
					break;
				case MainState.CheckPresent:	// プレゼント確認
					StepCheckPresent();
					break;
				case MainState.CheckBonus:		// ボーナス確認
					StepCheckBonus();
					break;
				case MainState.CheckPrologue:	// プロローグ確認
					StepCheckPrologue();
					break;
				case MainState.CheckPenalty:	// ペナルティ確認
					StepCheckPenalty();
					break;
				case MainState.LoadScene:		// シーン読み込み
					StepLoadScene();
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// ステップ進行：ログイン.
		/// </summary>
		private void StepLogin()
		{
			// 処理の最後までいったら次のステートへ遷移
			if (LoginState.Max <= (LoginState)subState) {
				// 次のステートへ
				mainState = MainState.CheckMaintenance;
				subState = 0;
			}
		}

		/// <summary>
		/// ステップ進行：メンテナンス確認.
		/// </summary>
		private void StepCheckMaintenance()
		{
			// 処理の最後までいったら次のステートへ遷移
			if (CheckMaintenanceState.Max <= (CheckMaintenanceState)subState) {
				// 次のステートへ
				mainState = MainState.CheckRules;
				subState = 0;
			}
		}

		/// <summary>
		/// ステップ進行：利用規約確認.
		/// </summary>
		private void StepCheckRules()
		{
			// 処理の最後までいったら次のステートへ遷移
			if (CheckRulesState.Max <= (CheckRulesState)subState) {
				// 次のステートへ
				mainState = MainState.CheckAccount;
				subState = 0;
			}
		}

		/// <summary>
		/// ステップ進行スキップ：利用規約確認.
		/// </summary>
		private void SkipCheckRules()
		{
			// 次のステートへ
			progressTarget += (progressPerStep * 2);

			// Jumps straight to CheckAccount and adds both rule steps (CheckRulesState.Max) to
			// progressTarget, so the bar ends where the dialog path would have left it.
			mainState = MainState.CheckAccount;
			subState = 0;
		}

		/// <summary>
		/// ステップ進行：アカウント引継ぎ確認.
		/// </summary>
		private void StepCheckAccountTakeover()
		{
			// 処理の最後までいったら次のステートへ遷移
			if (CheckAccountState.Max <= (CheckAccountState)subState) {
				// 次のステートへ
				progressTarget += (progressPerStep * 2);

				// Adds two steps of progress on leaving, the same amount SkipCheckAccountTakeover
				// adds.
				mainState = MainState.CheckApp;
				subState = 0;
			}
		}

		/// <summary>
		/// ステップ進行スキップ：アカウント引継ぎ確認.
		/// </summary>
		private void SkipCheckAccountTakeover()
		{
			// 次のステートへ
			progressTarget += (progressPerStep * 2);

			// Used both when the account is already complete and after a new player name is saved.
			// It adds the two account steps, since the Step(false) calls in CheckAccount added
			// none.
			mainState = MainState.CheckApp;
			subState = 0;
		}

		/// <summary>
		/// ステップ進行：アプリバージョン確認.
		/// </summary>
		private void StepCheckApp()
		{
			// 処理の最後までいったら次のステートへ遷移
			if (CheckAppState.Max <= (CheckAppState)subState) {
				// 次のステートへ
				mainState = MainState.LoadUnit;
				subState = 0;
			}
		}

		/// <summary>
		/// ステップ進行スキップ：アプリバージョン確認.
		/// </summary>
		private void SkipCheckApp()
		{
			// 次のステートへ
			progressTarget += (progressPerStep * 2);

			// Taken when the server's version matches the app's; it adds both CheckApp steps.
			mainState = MainState.LoadUnit;
			subState = 0;
		}

		/// <summary>
		/// ステップ進行：キャラクター読み込み.
		/// </summary>
		private void StepLoadUnit()
		{
			// 処理の最後までいったら次のステートへ遷移
			if (LoadUnitState.Max <= (LoadUnitState)subState) {
				// 次のステートへ
				mainState = MainState.LoadDeck;
				subState = 0;

				// The loading sound plays when entering the deck load, and only for players who
				// have already seen the prologue.
				if (Main.SaveManager.SyncData.Prologue)
				{
					PlaySE();
				}
			}
		}

		/// <summary>
		/// ステップ進行：デッキ読み込み.
		/// </summary>
		private void StepLoadDeck()
		{
			// 処理の最後までいったら次のステートへ遷移
			if (LoadDeckState.Max <= (LoadDeckState)subState) {
				// 次のステートへ
				mainState = MainState.LoadAchievement;
				subState = 0;
			}
		}

		/// <summary>
		/// ステップ進行：アチーブメント.
		/// </summary>
		private void StepLoadAchievement()
		{
			// 処理の最後までいったら次のステートへ遷移
			if (LoadAchievementState.Max <= (LoadAchievementState)subState) {
				// 次のステートへ
				mainState = MainState.CheckPresent;
				subState = 0;
			}
		}

		/// <summary>
		/// ステップ進行：プレゼント確認.
		/// </summary>
		private void StepCheckPresent()
		{
			// 処理の最後までいったら次のステートへ遷移
			if (CheckPresentState.Max <= (CheckPresentState)subState) {
				// 次のステートへ
				mainState = MainState.CheckBonus;
				subState = 0;
			}
		}

		/// <summary>
		/// ステップ進行：ボーナス確認.
		/// </summary>
		private void StepCheckBonus()
		{
			// 処理の最後までいったら次のステートへ遷移
			if (CheckBonusState.Max <= (CheckBonusState)subState) {
				// 次のステートへ
				mainState = MainState.CheckPrologue;
				subState = 0;
			}
		}

		/// <summary>
		/// ステップ進行：プロローグ確認.
		/// </summary>
		private void StepCheckPrologue()
		{
			// 処理の最後までいったら次のステートへ遷移
			if (CheckPrologueState.Max <= (CheckPrologueState)subState) {
				// 次のステートへ
				mainState = MainState.CheckPenalty;
				subState = 0;
			}
		}

		/// <summary>
		/// ステップ進行スキップ：プロローグ確認.
		/// </summary>
		private void SkipCheckPrologue()
		{
			// 次のステートへ
			progressTarget += (progressPerStep * 4);

			// Used when the prologue was already seen. No scenario scene is loaded, and all four
			// prologue steps are added to progress.
			mainState = MainState.CheckPenalty;
			subState = 0;
		}

		/// <summary>
		/// ステップ進行：ペナルティ確認.
		/// </summary>
		private void StepCheckPenalty()
		{
			// 処理の最後までいったら次のステートへ遷移
			if (CheckPenaltyState.Max <= (CheckPenaltyState)subState) {
				// 次のステートへ
				mainState = MainState.LoadScene;
				subState = 0;
			}
		}

		/// <summary>
		/// ステップ進行スキップ：ペナルティ確認.
		/// </summary>
		private void SkipCheckPenalty()
		{
			// 次のステートへ
			progressTarget += (progressPerStep * 3);

			// Taken when no scenario mark calls for a penalty; it adds all three penalty steps.
			mainState = MainState.LoadScene;
			subState = 0;
		}

		/// <summary>
		/// ステップ進行：シーン読み込み.
		/// </summary>
		private void StepLoadScene()
		{
			// 処理の最後までいったら次のステートへ遷移
			if (LoadSceneState.Max <= (LoadSceneState)subState) {
				// 次のステートへ
				mainState = MainState.Max;
				subState = 0;
			}
		}
		#endregion

		#region Update
		/// <summary>
		/// 進行度更新.
		/// </summary>
		private void UpdateProgress() {
			// The bar moves up by 0.01 per update and never passes the target or 1, so it lags
			// behind bursts of Step calls. Example: with a target of 2/57 ≈ 0.0351 and progress at
			// 0, it shows 0.01, 0.02 and 0.03, then 0.0351 on the fourth update.
			progress += 0.01f;
			progress = Mathf.Min(progress, Mathf.Min(progressTarget, 1));
			
			UpdateProgressBar();
			UpdatePercentageText();
		}

		/// <summary>
		/// 進行度バー更新.
		/// </summary>
		private void UpdateProgressBar	()
		{
			ProgressBar.value = progress;
		}

		/// <summary>
		/// 進行度テキスト更新.
		/// </summary>
		private void UpdatePercentageText()
		{
			// The "0" format rounds to a whole number, so a progress of 0.158 shows as "16%".
			PercentageText.text = (progress * 100).ToString("0") + "%";
		}
		#endregion

		#region Button
		/// <summary>
		/// 共通ダイアログボタンコールバック
		/// </summary>
		/// <param name="msg">Message.</param>
		private void LoginErrorDialogClosedCallBack(InfomationMenu.Message msg = InfomationMenu.Message.CLOSE) {
			// Any error in the login phase restarts from the first login step, which also zeroes
			// loginRetryCounter.
			StartState();
		}

		/// <summary>
		/// Dialogs for failures after login land here. They restart at the maintenance check
		/// without logging in again.
		/// </summary>
		private void CommonDialogClosedCallBack(InfomationMenu.Message msg = InfomationMenu.Message.CLOSE)
		{
			ResetState();
		}

		/// <summary>
		/// WEB遷移
		/// </summary>
		/// <param name="url">URL.</param>
		private void LoadWebPortalScene(string url)
		{
			// Short fade-out before the additive web portal scene. SceneUpdate does nothing while
			// this fade runs.
			Main.FadeManager.FadeOut(0.1f);
			WebViewPortalSceneArg arg = new WebViewPortalSceneArg( url, true );
			Main.SceneControl.loadScene( "WebViewPortal", LoadSceneMode.Additive, arg, false );
		}

		/// <summary>
		/// アカウント引継ぎ確認ボタン：新規ゲームスタート.
		/// </summary>
		public void OnAccountTakeoverButtonNewGame() {
			// NGワードマスターデータを格納したのでプレイヤー名登録中は破棄不可
			Main.MasterDataManager.LoadNGWordMasterTable();

			// プレイヤー名登録状態にする
			NameEntryDialog.SetActive(true);

			// 引継ぎ確認を閉じる
			AccountTakeoverConfirmDialog.SetActive(false);
		}

		/// <summary>
		/// アカウント引継ぎ確認ボタン：コード入力へ.
		/// </summary>
		public void OnAccountTakeoverButtonContinue() {
			// 引継ぎ確認を閉じる
			AccountTakeoverConfirmDialog.SetActive(false);

			// 引継ぎコード入力
			AccountTakeoverCodeDialog.SetActive(true);
		}

		/// <summary>
		/// 引継コード入力ボタン：戻る.
		/// </summary>
		public void OnAccountTakeoverButtonCancel() {
			// コード入力を閉じる
			AccountTakeoverCodeDialog.SetActive(false);

			// 引継ぎ確認
			AccountTakeoverConfirmDialog.SetActive(true);
		}

		/// <summary>
		/// 引継コード入力ボタン：進む.
		/// </summary>
		public void OnAccountTakeoverButtonOK() {
			// コード入力欄が空白なら何もしない
			{
				// The check reads the input's Text component, and the same text is sent below. An
				// empty code returns early and leaves the dialog open.
				string accountCode = AccountCodeInputFieldText.text;
				if (string.IsNullOrEmpty(accountCode)) {
					return;
				}
			}

			// 新規ゲーム用のマスターデータなので破棄する
			Main.MasterDataManager.DestroyNGWordMasterTable();

			// ダイアログを閉じる
			AccountTakeoverCodeDialog.SetActive(false);

			// アカウント引継ぎ処理
			Main.LoadManager.ShowLoadingIndicator(LoadManager.IndicatorType.Big, LoadManager.IndicatorPosition.Center);
			// A new UUID is generated for the linked account. Index 0 marks the first attempt, and
			// ReceivedDoAccountLink can send a second one with index 1.
			Main.NetworkManager.DoAccountLink(Game.System.UUID.Generate(), AccountCodeInputFieldText.text, 0, ReceivedDoAccountLink);
		}

		/// <summary>
		/// アカウント引継ぎ確認.
		/// </summary>
		private void CheckAccountTakeover()
		{
			CheckAccountState	state	= (CheckAccountState)subState;
			switch (state)
			{
				case CheckAccountState.CheckAccount:
					CheckAccount();
					break;

				case CheckAccountState.WaitDialogInput:
					WaitDialogInput();
					break;

				default:
					break;
			}
		}

		/// <summary>
		/// アカウントに連携が必要かどうかをチェック.
		/// </summary>
		private void CheckAccount() {
			// 連携済みならスキップ
			if (Main.SaveManager.Account.IsCompleted) {
				// The account is already linked or named, so the whole account phase is skipped.
				SkipCheckAccountTakeover();
				return;
			}

			// 連携処理を無効にする
			if (Main.Registry.Settings.disableAccountLink) {
				// 新規ゲームスタートとして進める
				OnAccountTakeoverButtonNewGame();
				// With linking disabled, the name entry dialog opens directly. Step(false) moves
				// to WaitDialogInput without moving the bar.
				Step(false);

				return;
			}

			// 引継ぎ確認ダイアログを表示
			AccountTakeoverConfirmDialog.SetActive(true);

			// The flow now waits in WaitDialogInput. The buttons, ReceivedNameEntry or the link
			// result decide what happens next.
			Step(false);
		}

		/// <summary>
		/// 引継ぎ確認ダイアログ入力待ち.
		/// </summary>
		private void WaitDialogInput() {
			//  進行は入力側でおこなうのでここは空
		}

		/// <summary>
		/// アカウント連携結果コールバック.
		/// </summary>
		private void ReceivedDoAccountLink(string uuid, int index, NetworkCommonMessage msg) {
			// On success, the new UUID and the network layer's password become the saved account,
			// and every registration flag is set and saved. Closing the success dialog restarts
			// from Login through StartState, so the rest of the flow runs as the linked account.
			if (msg == NetworkCommonMessage.success) {
				Main.LoadManager.HiddenLoadingIndicator();
				Main.SaveManager.Account.UUID = uuid;
				Main.SaveManager.Account.Password = Main.NetworkManager.Param.Password;
				Main.SaveManager.Account.IsRegisteredUUID = true;
				Main.SaveManager.Account.IsRegisteredPlayerObjectId = true;
				Main.SaveManager.Account.IsCompleted = true;
				Main.SaveManager.Account.Save();
				Main.SaveManager.RestBonus.Clear();
				// The info dialog is looked up by object name each time it is needed, as in every
				// dialog call in this class.
				GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open("アカウント連携\n\nアカウント連携に成功しました。", InfomationMenu.ButtonType.ok, AccountLinkSuccessDialogCallBack);
			} else if (index == 0) {
				// When the callback reports index 0, the link is tried again with index 1, a fresh
				// UUID and the code read from the input once more.
				Main.NetworkManager.DoAccountLink(Game.System.UUID.Generate(), AccountCodeInputFieldText.text, 1, ReceivedDoAccountLink);
			} else if (index == -1) {
				// Index -1 reports a connection problem and -2 an unusable code. Any other failing
				// index gets the wrong-or-expired message. Each case hides the indicator, and
				// closing the dialog reopens the code input.
				Main.LoadManager.HiddenLoadingIndicator();
				GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open("接続エラー\n\nサーバーに接続できません。\nインターネットの接続を確認して、再度お試しください。", InfomationMenu.ButtonType.ok, AccountLinkErrorDialogCallBack);
			} else if (index == -2) {
				Main.LoadManager.HiddenLoadingIndicator();
				GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open("アカウント連携\n\nアカウント連携に失敗しました。\nこの連携コードは使用できません。\n再発行して下さい。", InfomationMenu.ButtonType.ok, AccountLinkErrorDialogCallBack);
			} else {
				Main.LoadManager.HiddenLoadingIndicator();
				GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open("アカウント連携\n\nアカウント連携に失敗しました。\n連携コードの入力が間違っているか、\n期限が切れている可能性があります。", InfomationMenu.ButtonType.ok, AccountLinkErrorDialogCallBack);
			}
		}

		/// <summary>
		/// アカウント連携結果ダイアログコールバック.
		/// </summary>
		/// <param name="msg">Message.</param>
		private void AccountLinkSuccessDialogCallBack(InfomationMenu.Message msg) {
			// Restarting at Login makes the flow log in again with the UUID just saved.
			StartState();
		}

		/// <summary>
		/// アカウント連携結果ダイアログコールバック.
		/// 失敗.
		/// </summary>
		/// <param name="msg">Message.</param>
		private void AccountLinkErrorDialogCallBack(InfomationMenu.Message msg) {
			// 入力ダイアログを再度開く
			AccountTakeoverCodeDialog.SetActive(true);
		}

		/// <summary>
		/// アプリのバージョンアップダイアログボタン.
		/// </summary>
		public void OnAppVerDialogButton() {
			// アプリ配信ページへ
			Game.System.Browser.OpenURL("https://update.app.example");
		}

		/// <summary>
		/// アプリのVerチェック.
		/// </summary>
		private void CheckAppVer()
		{
			CheckAppState	state	= (CheckAppState)subState;
			switch (state)
			{
				case CheckAppState.CheckVersion:
					CheckAppVersion();
					break;

				case CheckAppState.WaitUpdate:
					WaitUpdateAppVer();
					break;
					
				default:
					break;
			}
		}

		/// <summary>
		/// アプリのバージョンチェック.
		/// </summary>
		private void CheckAppVersion() {
			// アプリVerと配信Verが違ったらダイアログを表示
			bool diffAppVer = true;
			string onlineAppVer = string.Empty;

			// 端末依存処理
			onlineAppVer = server.androidVersion;
			
			// diffAppVer is a local that stays true, so the skip happens exactly when the server's
			// androidVersion equals the running app version.
			if (!diffAppVer || (onlineAppVer == AppVersion.GetVersion()) ) {
				SkipCheckApp();
			} else {
				// On a mismatch, the update dialog opens and the phase moves to WaitUpdate. Its
				// handler is empty, and nothing in this class steps out of it, so loading stops
				// here.
				AppVerDialog.SetActive(true);
				Step(true);
			}
		}

		/// <summary>
		/// アップデート待ち.
		/// </summary>
		private void WaitUpdateAppVer() {
		}

		/// <summary>
		/// ログインボーナスの確認.
		/// </summary>
		private void CheckBonus()
		{
			CheckBonusState	state	= (CheckBonusState)subState;
			switch (state)
			{
				case CheckBonusState.Init:
					InitBonusState();
					break;
				case CheckBonusState.GetBonusSchedule:
					GetBonusSchedule();
					break;
				case CheckBonusState.WaitGetBonusSchedule:
					WaitGetBonusSchedule();
					break;
				case CheckBonusState.GetBonusSheet:
					GetBonusSheet();
					break;
				case CheckBonusState.WaitGetBonusSheet:
					WaitGetBonusSheet();
					break;
				case CheckBonusState.GetBonusList:
					GetBonusList();
					break;
				case CheckBonusState.WaitGetBonusList:
					WaitGetBonusList();
					break;
				case CheckBonusState.CollateBonus:
					CollateBonus();
					break;
				case CheckBonusState.GetBonus:
					GetBonus();
					break;
				case CheckBonusState.WaitGetBonus:
					WaitGetBonus();
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// ログインボーナス開始.
		/// </summary>
		private void InitBonusState()
		{
			// Clears data from an earlier pass, because ResetState can bring the flow back through
			// this phase.
			bonusScheduleList	= null;
			bonusSheetList		= null;
			bonusList			= null;
			// getBonusList starts out empty rather than null; GetBonus treats an empty list as
			// nothing to claim.
			getBonusList		= new List<LoginBonusSheetDatastore>();
			bonusGetCounter		= 0;
			isSkipBonus			= false;
			Step();
		}

		/// <summary>
		/// ログインボーナススケージュールを取得.
		/// </summary>
		private void GetBonusSchedule()
		{
			// The schedule callback stores the list and calls Step, which moves from
			// WaitGetBonusSchedule to GetBonusSheet.
			Main.NetworkManager.GetLoginBonusSchedule(ReceivedGetLoginBonusSchedule);
			Step();
		}

		/// <summary>
		/// ログインボーナススケージュールを取得結果を受け取るまで待つ.
		/// </summary>
		private void WaitGetBonusSchedule()
		{
		}

		/// <summary>
		/// ログインボーナスシートを取得.
		/// </summary>
		private void GetBonusSheet()
		{
			// Every later CheckBonus step checks isSkipBonus first and, if it is set, only steps.
			// An empty schedule or sheet list therefore still walks the remaining sub-states, one
			// per update.
			if (isSkipBonus)
			{
				Step();
				return;
			}

			// Sheets for all schedules are requested in one call by collecting the schedules'
			// objectIds.
			List<string> scheduleIdList	= new List<string>();
			for (int i = 0; i < bonusScheduleList.Count; i++)
			{
				scheduleIdList.Add(bonusScheduleList[i].objectId);
			}

			Main.NetworkManager.GetLoginBonusSheet(scheduleIdList, ReceivedGetLoginBonusSheet);
			Step();
		}

		/// <summary>
		/// ログインボーナスシートを取得結果を受け取るまで待つ.
		/// </summary>
		private void WaitGetBonusSheet()
		{
			// If the flag is set, this handler moves on; otherwise ReceivedGetLoginBonusSheet
			// steps when the response arrives.
			if (isSkipBonus)
			{
				Step();
			}
		}

		/// <summary>
		/// ログインボーナスを取得.
		/// </summary>
		private void GetBonusList()
		{
			if (isSkipBonus)
			{
				Step();
				return;
			}

			Main.NetworkManager.GetLoginBonusList(ReceivedGetLoginBonusList);
			Step();
		}

		/// <summary>
		/// ログインボーナスを取得結果を受け取るまで待つ.
		/// </summary>
		private void WaitGetBonusList()
		{
			if (isSkipBonus)
			{
				Step();
			}
		}

		/// <summary>
		/// ログインボーナスを照合.
		/// </summary>
		private void CollateBonus()
		{
			if (isSkipBonus)
			{
				Step();
				return;
			}

			// At most one sheet is picked per schedule. Schedules for which FindBonus returns null
			// add nothing.
			for (int i = 0; i < bonusScheduleList.Count; i++)
			{
				LoginBonusSheetDatastore bonus	= FindBonus(bonusScheduleList[i].objectId);

				if(bonus != null)
				{
					getBonusList.Add(bonus);
				}
			}

			// The picked sheets are also stored in SyncData, even when the list is empty.
			Main.SaveManager.SyncData.LoginBonusList	= getBonusList;

			Step();
		}

		/// <summary>
		/// ボーナスを探す.
		/// </summary>
		/// <returns>The bonus.</returns>
		/// <param name="scheduleId">Schedule identifier.</param>
		private LoginBonusSheetDatastore FindBonus(string scheduleId)
		{
			// 対象外のボーナスを削除
			List<LoginBonusSheetDatastore> sheetList	= new List<LoginBonusSheetDatastore>();
			
			// Only this schedule's sheets are considered.
			for (int i = 0; i < bonusSheetList.Count; i++)
			{
				if (bonusSheetList[i].bonusScheduleId == scheduleId)
				{
					sheetList.Add(bonusSheetList[i]);	
				}
			}

			// Sorted by day, so the lowest unclaimed day is found first. List.Sort is not stable,
			// so sheets with the same day keep no fixed order.
			sheetList.Sort(CompareByBonusSheetAscendingOrder);

			for (int i = 0; i < sheetList.Count; i++)
			{
				bool				isCheck	= false;

				// A sheet counts as claimed when some bonusList record names it in bonusSheetId.
				for (int j = 0; j < bonusList.Count; j++)
				{
					if (sheetList[i].objectId == bonusList[j].bonusSheetId)
					{
						// Server time, not device time, decides what today is. The check compares
						// year, month and day only.
						DateTime current = ServerTime.Instance.GetNow();
						if (current.Year == bonusList[j].createDate.Year)
						{
							if (current.Month == bonusList[j].createDate.Month)
							{
								if (current.Day == bonusList[j].createDate.Day)
								{
									// A claimed sheet whose record was created today ends the
									// search with null. Nothing is given twice on one day for this
									// schedule, even when later days are unclaimed.
									return null;
								}
							}
						}

						isCheck	= true;
						break;
					}
				}

				// The first sheet in day order without a record is the next one to give. Example:
				// for days 1, 2 and 3 with only day 1 claimed on an earlier date, day 2 is
				// returned; if day 1 was claimed today, null is returned.
				if (!isCheck)
				{
					return sheetList[i];
				}
			}

			// Every sheet is already claimed, or the schedule has no sheets, so there is nothing
			// to give.
			return null;
		}

		/// <summary>
		/// ログインボーナスを日付の昇順に並べる
		/// 昇順：件数の小さい物が先
		/// 降順：件数の大きい物が先
		/// </summary>
		/// <param name="a">比較用データ1</param>
		/// <param name="b">比較用データ2</param>
		private int CompareByBonusSheetAscendingOrder(LoginBonusSheetDatastore a, LoginBonusSheetDatastore b)
		{
			// 小さい物が先に来る
			if (a.day > b.day)
			{
				// Ascending by day: a positive result places a after b.
				return 1;
			}

			// 大きい物が先に来る
			if (a.day < b.day)
			{
				return -1;
			}

			// 変わらない
			return 0;
		}

		/// <summary>
		/// ログインボーナスを取得.
		/// </summary>
		private void GetBonus()
		{
			if (isSkipBonus)
			{
				Step();
				return;
			}

			// An empty list means there is nothing to claim. Setting isSkipBonus lets WaitGetBonus
			// step on the next update.
			if(getBonusList != null && getBonusList.Count == 0)
			{
				isSkipBonus	= true;
				Step();
				return;
			}

			for (int i = 0; i < getBonusList.Count; i++)
			{
				// One request per picked sheet, all sent at once. ReceivedGetBonus counts the
				// replies.
				Main.NetworkManager.GetLoginBonus(getBonusList[i].bonusScheduleId, getBonusList[i].objectId, ReceivedGetBonus);
			}

			Step();
		}

		/// <summary>
		/// 取得結果を受け取るまで待つ.
		/// </summary>
		private void WaitGetBonus()
		{
			// Without the skip flag, this waits for ReceivedGetBonus to step after the last
			// success.
			if (isSkipBonus)
			{
				Step();
			}
		}

		/// <summary>
		/// ログインボーナススケージュールを取得コールバック.
		/// </summary>
		/// <param name="list">List.</param>
		/// <param name="msg">Message.</param>
		private void ReceivedGetLoginBonusSchedule(List<LoginBonusScheduleDatastore> list, DatastoreMessage msg)
		{
			if (msg == DatastoreMessage.success)
			{
				bonusScheduleList	= list;
				// The schedule is kept in this object for the sheet request and FindBonus, and it
				// is also copied into SyncData.
				Main.SaveManager.SyncData.LoginBonusScheduleList	= list;
				if(list != null)
				{
					// An empty schedule list leaves nothing to check, so the rest of the phase
					// only steps.
					if(list.Count == 0)
					{
						isSkipBonus	= true;
					}
				}

				Step();
			}
			else
			{
				// A failure here, or in the other bonus callbacks, opens an error dialog. Closing
				// it restarts from the maintenance check, and the flow comes back through
				// InitBonusState.
				GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open ("接続エラー\n\nサーバーに接続できません。\nインターネットの接続を確認して、再度お試しください。", InfomationMenu.ButtonType.ok, CommonDialogClosedCallBack);
			}
		}

		/// <summary>
		/// ログインボーナスシートを取得コールバック.
		/// </summary>
		/// <param name="list">List.</param>
		/// <param name="msg">Message.</param>
		private void ReceivedGetLoginBonusSheet(List<LoginBonusSheetDatastore> list, DatastoreMessage msg)
		{
			if (msg == DatastoreMessage.success)
			{
				bonusSheetList	= list;
				Main.SaveManager.SyncData.LoginBonusSheetList	= list;
				if(list != null)
				{
					if(list.Count == 0)
					{
						// An empty sheet list also makes the rest of the phase only step.
						isSkipBonus	= true;
					}
				}
				
				Step();
			}
			else
			{
				GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open ("接続エラー\n\nサーバーに接続できません。\nインターネットの接続を確認して、再度お試しください。", InfomationMenu.ButtonType.ok, CommonDialogClosedCallBack);
			}
		}

		/// <summary>
		/// ログインボーナスを取得コールバック.
		/// </summary>
		/// <param name="list">List.</param>
		/// <param name="msg">Message.</param>
		private void ReceivedGetLoginBonusList(List<LoginBonusDatastore> list, DatastoreMessage msg)
		{
			if (msg == DatastoreMessage.success)
			{
				// Stored as the list of claimed records that FindBonus searches by bonusSheetId.
				bonusList			= list;
				Step();
			}
			else
			{
				GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open ("接続エラー\n\nサーバーに接続できません。\nインターネットの接続を確認して、再度お試しください。", InfomationMenu.ButtonType.ok, CommonDialogClosedCallBack);
			}
		}

		/// <summary>
		/// ログインボーナスを受け取るコールバック.
		/// </summary>
		/// <param name="msg">Message.</param>
		private void ReceivedGetBonus(DatastoreMessage msg)
		{
			if(msg == DatastoreMessage.success)
			{
				// Only successes are counted, and the phase steps when the count reaches the
				// number of requests. Example: with two sheets, the first success makes the count
				// 1 and waits, and the second makes it 2 and steps. A failure opens the error
				// dialog instead.
				bonusGetCounter++;
				if(getBonusList.Count <= bonusGetCounter)
				{
					Step();
				}
			}
			else
			{
				GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open("接続エラー\n\nサーバーに接続できません。\nインターネットの接続を確認して、再度お試しください。", InfomationMenu.ButtonType.ok, CommonDialogClosedCallBack);
			}
		}

		/// <summary>
		/// メンテナンスダイアログボタン.
		/// </summary>
		public void OnMaintenanceDialogButton() {
			// 通信が行える場合はお知らせを開く
			if (Game.System.NetworkCheker.CheckNetworkReachability()) {
				// When the network is reachable, a fixed page opens in the additive web portal
				// scene; otherwise a notice dialog with no callback is shown.
				LoadWebPortalScene("https://info.app.example/news");
				return;
			}

			// 通信が行えない場合はwebを開かないでダイアログを表示
			GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open ("ネットワークに接続して下さい。", InfomationMenu.ButtonType.ok, null);
		}

		/// <summary>
		/// メンテナンスチェック.
		/// </summary>
		private void CheckMaintenance()
		{
			CheckMaintenanceState	state	= (CheckMaintenanceState)subState;
			switch (state)
			{
				case CheckMaintenanceState.GetServerInfo:
					GetServerInfo();
					break;
				case CheckMaintenanceState.WaitGetServerInfo:
					WaitGetServerInfo();
					break;
				case CheckMaintenanceState.CheckMaintenanceInfo:
					CheckMaintenanceInfo();
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// サーバ情報を取得.
		/// </summary>
		private void GetServerInfo()
		{
			// The server info fetched here is stored by ReceivedGetServerInfo in the server field.
			// CheckRulesVersion, OnRulesDialogButtonOK and CheckAppVersion read that field later.
			Main.NetworkManager.GetServerInfo(ReceivedGetServerInfo);
			Step();
		}

		/// <summary>
		/// サーバ情報結果を受け取るまで待つ.
		/// </summary>
		private void WaitGetServerInfo()
		{
		}

		/// <summary>
		/// メンテナンス中かどうかのチェック.
		/// </summary>
		private void CheckMaintenanceInfo() {
			// メンテナンス中ならダイアログを表示
			if (server.maintenance) {
				// There is no Step during maintenance. This runs on every update and keeps the
				// dialog active, which holds the flow in this sub-state.
				MaintenanceDialog.SetActive(true);
			} else {
				Step();
			}
		}

		/// <summary>
		/// サーバ情報の受け取り結果コールバック.
		/// </summary>
		/// <param name="server">Server.</param>
		/// <param name="msg">Message.</param>
		private void ReceivedGetServerInfo(ServerDatastore server, DatastoreMessage msg)
		{
			if (server != null && msg == DatastoreMessage.success)
			{
				// Kept for the terms check, the terms OK button and the app version check.
				this.server = server;

				// アカウント引継ぎできないバージョンリストをチェック
				if (this.server.disableAccountLinkVer != null) {
					// If the running app version appears in the server's list, account linking is
					// turned off. CheckAccount then goes straight to name entry unless the account
					// is already complete. This class only ever sets the flag to true and never
					// clears it.
					foreach(var ver in this.server.disableAccountLinkVer) {
						if (Game.System.AppVersion.GetVersion() == ver) {
							Main.Registry.Settings.disableAccountLink = true;
							break;
						}
					}
				}

				Step();
			}
			else
			{
				// Also reached when the call reports success but returns no server data. Closing
				// the dialog restarts the maintenance check.
				GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open("接続エラー\n\nサーバーに接続できません。\nインターネットの接続を確認して、再度お試しください。", InfomationMenu.ButtonType.ok, CommonDialogClosedCallBack);
			}
		}
		#endregion

		#region Penalty

		/// <summary>
		/// ペナルティの確認.
		/// </summary>
		private void CheckPenalty()
		{
			CheckPenaltyState state	= (CheckPenaltyState)subState;
			switch (state)
			{
				case CheckPenaltyState.CheckPenalties:
					CheckPenalties();
					break;
				case CheckPenaltyState.SavePenaltyData:
					SavePenaltyData();
					break;
				case CheckPenaltyState.WaitSavePenaltyData:
					WaitSavePenaltyData();
					break;

				default:
					break;
			}
		}

		/// <summary>
		/// ペナルティの内容を確認する.
		/// </summary>
		private void CheckPenalties()
		{
			// ペナルティの内容をチェック
			bool isPenlty = false;
			// While SyncData still marks a scenario as playing, one penalty point is recorded and
			// the mark is cleared.
			if (Main.SaveManager.SyncData.ScenarioPlaying)
			{
				isPenlty = true;
				Flag penalty_01 = Main.FlagManager.GetFlag("point_penaltycount_01");
				Flag penalty_02 = Main.FlagManager.GetFlag("point_penaltycount_02");
				// A negative value in the first counter sends the increment to the second counter
				// instead. Example: with point_penaltycount_01 at -1, point_penaltycount_02 rises
				// by one; with it at 2, point_penaltycount_01 becomes 3.
				if(penalty_01.GetIntValue() < 0)
				{
					Main.FlagManager.UpdateFlag("point_penaltycount_02", penalty_02.GetIntValue() + 1 );
				}
				else
				{
					Main.FlagManager.UpdateFlag("point_penaltycount_01", penalty_01.GetIntValue() + 1 );
				}
				// Cleared before saving. Once the save succeeds, the next load finds no mark and
				// skips the penalty.
				Main.SaveManager.SyncData.ScenarioPlaying	= false;
			}
			// ペナルティの内容を保存する
			if (isPenlty)
			{
				Step();
			}
			else
			{
				SkipCheckPenalty();
			}
		}

		/// <summary>
		/// ペナルティの内容を保存.
		/// </summary>
		private void SavePenaltyData()
		{
			// Saves player data asynchronously. The callback steps past WaitSavePenaltyData.
			Main.NetworkManager.SaveAsyncPlayerSave(ReceivedSavePenaltyData);
			Step();
		}

		/// <summary>
		/// ペナルティの内容を保存が完了するまで待つ.
		/// </summary>
		private void WaitSavePenaltyData()
		{
		}

		/// <summary>
		/// ペナルティ情報の保存コールバック.
		/// </summary>
		/// <param name="msg">Message.</param>
		void ReceivedSavePenaltyData(NetworkCommonMessage msg) {
			if (msg == NetworkCommonMessage.success) {
				Step();
			}
			else {
				GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open("接続エラー\n\nサーバーに接続できません。\nインターネットの接続を確認して、再度お試しください。", InfomationMenu.ButtonType.ok, PenaltySaveErrorDialogClosedCallBack);
			}
		}

		/// <summary>
		/// ペナルティ情報の保存エラーダイアログのコールバック.
		/// </summary>
		/// <param name="msg">Message.</param>
		void PenaltySaveErrorDialogClosedCallBack(InfomationMenu.Message msg) {
			// Closing the error dialog retries the save with the same callback. The state stays in
			// WaitSavePenaltyData until a save succeeds.
			Main.NetworkManager.SaveAsyncPlayerSave(ReceivedSavePenaltyData);
		}
		#endregion

		#region Present

		/// <summary>
		/// プレゼントの確認.
		/// </summary>
		private void CheckPresent()
		{
			CheckPresentState	state	= (CheckPresentState)subState;
			switch (state)
			{
				case CheckPresentState.GetPresentSchedule:
					GetPresentSchedule();
					break;
				case CheckPresentState.WaitGetPresentSchedule:
					WaitGetPresentSchedule();
					break;
				case CheckPresentState.GetPresentList:
					GetPresentList();
					break;
				case CheckPresentState.WaitGetPresentList:
					WaitGetPresentList();
					break;
				case CheckPresentState.CollatePresent:
					CollatePresent();
					break;
				case CheckPresentState.WaitAddPresent:
					WaitAddPresent();
					break;

				default:
					break;
			}
		}

		/// <summary>
		/// プレゼント予定を取得.
		/// </summary>
		private void GetPresentSchedule()
		{
			Main.NetworkManager.GetPresentSchedule(ReceivedGetPresentSchedule);
			Step();
		}

		/// <summary>
		/// プレゼント予定の取得結果を受け取るまで待つ.
		/// </summary>
		private void WaitGetPresentSchedule()
		{
		}

		/// <summary>
		/// プレゼントリストを取得.
		/// </summary>
		private void GetPresentList()
		{
			Main.NetworkManager.GetPresentList(ReceivedGetPresentList, false);
			Step();
		}

		/// <summary>
		/// プレゼントリストの取得結果を受け取るまで待つ.
		/// </summary>
		private void WaitGetPresentList()
		{
		}

		/// <summary>
		/// プレゼントを照合.
		/// </summary>
		private void CollatePresent()
		{
			// Reset on each pass, so WaitAddPresent never waits on a value from an earlier run.
			isAddPresent	= false;

			// 予定が無ければ何もしない
			if (presentScheduleList == null || presentScheduleList.Count == 0)
			{
				// With no schedule, or further down with no present list, there is nothing to add,
				// and WaitAddPresent steps at once.
				Step();
				return;
			}

			if (presentList == null)
			{
				Step();
				return;
			}

			// まだ受け取っていない予定があるか確認
			for (int i = 0; i < presentScheduleList.Count; i++)
			{
				bool	isFound		= false;
				string	scheduleId	= presentScheduleList[i].objectId;

				// A schedule counts as delivered when any present carries its objectId as
				// ScheduleId.
				for (int j = 0; j < presentList.Count; j++)
				{
					if (scheduleId == presentList[j].ScheduleId)
					{
						isFound	= true;
						break;
					}
				}

				if (!isFound)
				{
					// One undelivered schedule is enough: the search stops, and a single
					// AddSchedulePresent call follows rather than one per schedule. Example: with
					// schedules A and B and presents only for A, the flag is set at B.
					isAddPresent	= true;
					break;
				}
			}

			if (isAddPresent)
			{
				// The callback's Step moves from WaitAddPresent to the end of the phase.
				Main.NetworkManager.AddSchedulePresent(ReceivedAddSchedulePresent);
			}

			Step();
		}

		/// <summary>
		/// プレゼント追加が完了するまで待つ.
		/// </summary>
		private void WaitAddPresent()
		{
			// Steps only when no add was requested; otherwise ReceivedAddSchedulePresent makes the
			// Step.
			if (!isAddPresent)
			{
				Step();
			}
		}

		/// <summary>
		/// プレゼント予定の取得コールバック.
		/// </summary>
		/// <param name="list">List.</param>
		/// <param name="msg">Message.</param>
		private void ReceivedGetPresentSchedule(List<PresentScheduleDatastore> list, DatastoreMessage msg)
		{
			if (msg == DatastoreMessage.success)
			{
				// Only CommunicationError opens the dialog. Any other non-success result leaves
				// the phase in WaitGetPresentSchedule.
				presentScheduleList	= list;
				Step();
			}
			else if (msg == DatastoreMessage.CommunicationError)
			{
				GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open ("接続エラー\n\nサーバーに接続できません。\nインターネットの接続を確認して、再度お試しください。", InfomationMenu.ButtonType.ok, CommonDialogClosedCallBack);
			}
		}

		/// <summary>
		/// プレゼントリストの取得コールバック.
		/// </summary>
		/// <param name="list">List.</param>
		/// <param name="msg">Message.</param>
		private void ReceivedGetPresentList(List<PresentInfo> list, PresentBoxMessage msg)
		{
			if (msg == PresentBoxMessage.success)
			{
				presentList	= list;
				Step();
			}
			else
			{
				GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open ("接続エラー\n\nサーバーに接続できません。\nインターネットの接続を確認して、再度お試しください。", InfomationMenu.ButtonType.ok, CommonDialogClosedCallBack);
			}
		}

		/// <summary>
		/// 予定プレゼントの追加コールバック.
		/// </summary>
		/// <param name="msg">Message.</param>
		private void ReceivedAddSchedulePresent(DatastoreMessage msg)
		{
			if (msg == DatastoreMessage.success)
			{
				Step();
			}
			else
			{
				GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open ("接続エラー\n\nサーバーに接続できません。\nインターネットの接続を確認して、再度お試しください。", InfomationMenu.ButtonType.ok, CommonDialogClosedCallBack);
			}
		}
		#endregion

		#region Prologue

		/// <summary>
		/// プロローグの確認.
		/// </summary>
		private void CheckPrologue()
		{
			CheckPrologueState	state	= (CheckPrologueState)subState;
			switch (state)
			{
				case CheckPrologueState.LoadPrologue:
					LoadPrologue();
					break;
				case CheckPrologueState.WaitPrologue:
					WaitPrologue();
					break;
				case CheckPrologueState.SavePrologue:
					SavePrologue();
					break;
				case CheckPrologueState.WaitSavePrologue:
					WaitSavePrologue();
					break;

				default:
					break;
			}
		}

		/// <summary>
		/// プロローグ確認.
		/// </summary>
		private void LoadPrologue() {
			// プロローグ再生済みならスキップ
			if (Main.SaveManager.SyncData.Prologue) {
				SkipCheckPrologue();
				return;
			}

			// フェードアウト開始
			Main.FadeManager.FadeOut(0.1f);
			
			// ローディング表示
			Main.LoadManager.ShowLoadingIndicator(LoadManager.IndicatorType.Big, LoadManager.IndicatorPosition.Center);
			
			// プロローグシーン読み込み
			ScenarioSceneArg arg = new ScenarioSceneArg( "prologue_01_01", 1, 1 );
			// The scenario scene loads additively after a 0.1 second fade-out. When this object is
			// enabled again, OnEnable steps past WaitPrologue.
			Main.SceneControl.loadScene( "Scenario", LoadSceneMode.Additive, arg, false );

			Step();
		}

		/// <summary>
		/// プロローグ結果を受け取るまで待つ.
		/// </summary>
		private void WaitPrologue()
		{
		}

		/// <summary>
		/// プロローグ情報の保存.
		/// </summary>
		private void SavePrologue()
		{
			// The seen flag is set before the save, so a retried save after an error sends the
			// same data again.
			Main.SaveManager.SyncData.Prologue = true;
			Main.NetworkManager.SaveAsyncPlayerSave(ReceivedSave);
			Step();
		}

		/// <summary>
		/// プロローグ情報の保存が完了するまで待つ.
		/// </summary>
		private void WaitSavePrologue()
		{
		}

		/// <summary>
		/// プロローグ情報の保存コールバック.
		/// </summary>
		/// <param name="msg">Message.</param>
		void ReceivedSave(NetworkCommonMessage msg) {
			if (msg == NetworkCommonMessage.success) {
				Step();
			}
			else {
				GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open("接続エラー\n\nサーバーに接続できません。\nインターネットの接続を確認して、再度お試しください。", InfomationMenu.ButtonType.ok, SaveErrorDialogClosedCallBack);
			}
		}

		/// <summary>
		/// プロローグ情報の保存エラーダイアログのコールバック.
		/// </summary>
		/// <param name="msg">Message.</param>
		void SaveErrorDialogClosedCallBack(InfomationMenu.Message msg) {
			// Retries until a save succeeds; the flow stays in WaitSavePrologue meanwhile.
			Main.NetworkManager.SaveAsyncPlayerSave(ReceivedSave);
		}
		#endregion

		#region Rules

		/// <summary>
		/// ルールダイアログボタンOK.
		/// </summary>
		public void OnRulesDialogButtonOK() {
			// 利用規約のVerを保存して確認ダイアログを閉じる
			Main.SaveManager.Account.EulaVersion = server.eulaVersion;
			// Saving the server's terms version lets CheckRulesVersion skip the dialog next time,
			// as long as the server version is unchanged. The Step below moves past ConsentRules
			// and ends the phase.
			Main.SaveManager.Account.Save();
			RulesDialog.SetActive(false);
			Step();
		}

		/// <summary>
		/// ルールダイアログボタン確認.
		/// </summary>
		public void OnRulesDialogButtonCheck() {
			if (Game.System.NetworkCheker.CheckNetworkReachability()) {
				// Same pattern as the maintenance dialog: the web portal scene when the network is
				// reachable, otherwise a notice dialog.
				LoadWebPortalScene("https://www.app.example/info/terms/");
				return;
			}

			// 通信が行えない場合はwebを開かないでダイアログを表示
			GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open ("ネットワークに接続して下さい。", InfomationMenu.ButtonType.ok, null);
		}

		/// <summary>
		/// 利用規約確認.
		/// </summary>
		private void CheckRules()
		{
			CheckRulesState	state	= (CheckRulesState)subState;
			switch (state)
			{
				case CheckRulesState.CheckVersion:
					CheckRulesVersion();
					break;

				case CheckRulesState.ConsentRules:
					ConsentRules();
					break;

				default:
					break;
			}
		}

		/// <summary>
		/// 利用規約確認.
		/// </summary>
		private void CheckRulesVersion() {
			// Compares the server's terms version with the one last saved on this device.
			// OnReceivedGetPlayer clears the saved version for a new player.
			if (server.eulaVersion == Main.SaveManager.Account.EulaVersion) {
				SkipCheckRules();
				return;
			}

			RulesDialog.SetActive(true);
			// ConsentRules does nothing, so the flow waits here until OnRulesDialogButtonOK steps.
			Step();
		}

		/// <summary>
		/// 利用規約を読んだかどうか.
		/// </summary>
		private void ConsentRules() {
			// ここはなし
		}
		#endregion

		#region Achievement

		/// <summary>
		/// アチーブメント読み込み.
		/// </summary>
		private void LoadAchievement()
		{
			LoadAchievementState	state	= (LoadAchievementState)subState;
			switch (state)
			{
				case LoadAchievementState.RequestAchievement:
					RequestAchievement();
					break;

				case LoadAchievementState.WaitReceivedAchievement:
					WaitReceivedAchievement();
					break;

				default:
					break;
			}
		}

		/// <summary>
		/// アチーブメントリクエスト.
		/// </summary>
		private void RequestAchievement() {
			Main.NetworkManager.GetAchievementLevel(ReceivedAchievementLevel);
			Step();
		}

		/// <summary>
		/// アチーブメント受け取るまで待つ.
		/// </summary>
		private void WaitReceivedAchievement() {
			// 結果を受け取るまで待つ
		}

		/// <summary>
		///  アチーブメント取得コールバック.
		/// </summary>
		/// <param name="achievementList">Archievement list.</param>
		/// <param name="msg">Message.</param>
		private void ReceivedAchievementLevel(List<AchievementDatastore> achievementList, DatastoreMessage msg)
		{
			if (msg == DatastoreMessage.success) {
				// A null list counts as no entries. Each returned level overwrites the local level
				// for its achv_id.
				if(achievementList != null)
				{
					for(int i = 0; i < achievementList.Count; i++)
					{
						// アチーブメント取得した情報で上書き
						Main.QuestManager.OverwriteAchievementLevel(achievementList[i].achv_id,
						                                            achievementList[i].level);
					}
				}
				// Only CommunicationError opens the dialog. Other failures leave the phase in
				// WaitReceivedAchievement.
				Step();
			}else if (msg == DatastoreMessage.CommunicationError) {
				GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open ("接続エラー\n\nサーバーに接続できません。\nインターネットの接続を確認して、再度お試しください。", InfomationMenu.ButtonType.ok, CommonDialogClosedCallBack);
			}
		}
		#endregion

		#region Deck

		/// <summary>
		/// デッキ読み込み.
		/// </summary>
		private void LoadDeck()
		{
			LoadDeckState	state	= (LoadDeckState)subState;
			switch (state)
			{
				case LoadDeckState.RequestDeck:
					RequestDeck();
					break;

				case LoadDeckState.WaitReceivedForDeck:
					WaitReceivedForDeck();
					break;

				case LoadDeckState.CreateDeck:
					CreateDeck();
					break;

				default:
					break;
			}
		}

		/// <summary>
		/// デッキリクエスト.
		/// </summary>
		private void RequestDeck() {
			Main.NetworkManager.GetUnitList(ReceivedUnitList);
			Step();
		}

		/// <summary>
		/// デッキ読み込みまで待つ.
		/// </summary>
		private void WaitReceivedForDeck() {
			// ここでAPIの取得待ち
			// ReceivedUnitList で処理
		}

		/// <summary>
		/// デッキ生成.
		/// </summary>
		private void CreateDeck() {
			// The deck is rebuilt from scratch as five alliances from the server's slotData. Row i
			// holds the leader's ID at index 0 and six member IDs at indexes 1 to 6, so each of
			// the first five rows needs at least seven entries.
			Main.Registry.Deck.Data.Initialize();
			for (int i = 0; i < 5; ++i)
			{
				// The local unitData hides the field of the same name; this.unitData is the server
				// record stored by ReceivedUnitList.
				UnitData unitData = Main.Registry.UnitData.GetUnitData(this.unitData.slotData[i][0]);
				// An ID with no loaded unit leaves that slot as Initialize set it.
				if (unitData != null)
				{
					Main.Registry.Deck.Data.Alliance[i].LeaderID = unitData.UID;
				}

				for (int j = 0; j < 6; ++j) {
					unitData = Main.Registry.UnitData.GetUnitData(this.unitData.slotData[i][j + 1]);
					if (unitData != null)
					{
						Main.Registry.Deck.Data.Alliance[i].MemberID[j] = unitData.UID;
					}
				}
			}
			// Called only after both the units from LoadUnit and the deck have been filled.
			Main.Registry.LateInitialize();
			Step();
		}

		/// <summary>
		/// ユニット情報受け取りコールバック.
		/// </summary>
		/// <param name="unitData">Unit data.</param>
		/// <param name="msg">Message.</param>
		private void ReceivedUnitList(UnitDatastore unitData, DatastoreMessage msg) 
		{
			if (msg == DatastoreMessage.success) {
				this.unitData = unitData;
				// The record's server object is also kept in the network parameters.
				Main.NetworkManager.Param.UnitObject = unitData.ncmbObject;

				Step();
			}  else if (msg == DatastoreMessage.CommunicationError) {
				GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open ("接続エラー\n\nサーバーに接続できません。\nインターネットの接続を確認して、再度お試しください。", InfomationMenu.ButtonType.ok, CommonDialogClosedCallBack);
			}
		}
		#endregion

		#region Unit
		/// <summary>
		/// キャラクター読み込み.
		/// </summary>
		private void LoadUnit()
		{
			LoadUnitState	state	= (LoadUnitState)subState;
			switch (state)
			{
				case LoadUnitState.RequestCharacterList:
					RequestCharacterList();
					break;

				case LoadUnitState.WaitReceivedForCharacterList:
					WaitReceivedForCharacterList();
					break;

				case LoadUnitState.RequestArtifactList:
					RequestArtifactList();
					break;

				case LoadUnitState.WaitReceivedForArtifactList:
					WaitReceivedForArtifactList();
					break;

				case LoadUnitState.CreateUnitList:
					CreateUnitList();
					break;

				case LoadUnitState.CheckGameID:
					CheckGameID();
					break;

				case LoadUnitState.WaitGetGameId:
					WaitGetGameId();
					break;

				default:
					break;
			}
		}

		/// <summary>
		/// キャラクターリストリクエスト.
		/// </summary>
		private void RequestCharacterList() 
		{
			Main.NetworkManager.GetCharacterList(ReceivedCharacterList);
			Step();
		}

		/// <summary>
		/// キャラクターリストをリトライしてリクエスト.
		/// </summary>
		private void RetryRequestCharacterList()
		{
			// Invoke calls this method by name, so renaming it stops the retries. It sends the
			// request without stepping, because the state is already WaitReceivedForCharacterList.
			Main.NetworkManager.GetCharacterList(ReceivedCharacterList);
		}

		/// <summary>
		/// キャラクターリスト受け取るまで待つ.
		/// </summary>
		private void WaitReceivedForCharacterList() 
		{
			// ここでAPIの取得を待つ
			// ReceivedCharacterList で進める
		}

		/// <summary>
		/// アーティファクトリストリクエスト.
		/// </summary>
		private void RequestArtifactList() 
		{
			Main.NetworkManager.GetArtifactList(ReceivedArtifactList);
			Step();
		}

		/// <summary>
		/// アーティファクトリスト受け取るまで待つ.
		/// </summary>
		private void WaitReceivedForArtifactList() 
		{
			// ここでAPIの取得を待つ
			// ReceivedArtifactList で進める
		}


		/// <summary>
		/// ユニットリスト生成.
		/// </summary>
		private void CreateUnitList() 
		{
			Main.Registry.UnitData.InitializeWork();

			// Uses the lists stored by ReceivedCharacterList and ReceivedArtifactList.
			foreach (CharacterDatastore charData in characterDataList) {
				
				// アーティファクト情報を取得
				ArtifactDatastore artData = GetArtifactData(charData.artifactId);

				// アーティファクト情報のIDが無効な値なら次へ
				// 主に管理画面でエラーがあった場合は、アーティファクトの登録内容が欠けておりデータベースに登録されない
				if (artData == null) {
					continue;
				}

				// Each unit gets a fresh UID from the registry and combines the character's fields
				// with those of its artifact.
				UnitData unitData = new UnitData(
					charData.objectId,
					Main.Registry.UnitData.GenerateUID(),
					charData.char_id,
					charData.evolution,         
					charData.prestige,
					charData.exp,
					charData.level,
					charData.artifactId,
					artData.atf_skill_id,       
					artData.exp,
					artData.level,
					artData.atf_skill1_coef,    
					artData.atf_skill2_coef,
					charData.lockFlag,
					charData.activeSkill,
					charData.passiveSkill01,
					charData.passiveSkill02);

				Main.Registry.UnitData.AddUnitData(unitData);
			}

			Step();
		}

		/// <summary>
		/// GameIDをチェック.
		/// </summary>
		private void CheckGameID()
		{
			// The game ID is normally filled in from inquiryKey by OnReceivedGetPlayer during
			// login. It is fetched again only when it is still empty.
			if (string.IsNullOrEmpty(Main.Registry.UserInfo.GameID))
			{
				Main.NetworkManager.GetPlayer(OnReceivedGetGameID);
			}
			// Steps even while the request is running; WaitGetGameId polls until the ID appears.
			Step();
		}

		/// <summary>
		/// GameIDを受け取るまで待つ.
		/// </summary>
		private void WaitGetGameId()
		{
			// Polled on every update, so whichever path sets GameID ends the wait.
			if (!string.IsNullOrEmpty(Main.Registry.UserInfo.GameID))
			{
				Step();
			}
		}
		#endregion

		#region Utility
		/// <summary>
		/// アーティファクト情報を取得.
		/// </summary>
		/// <returns>アーティファクト情報</returns>
		/// <param name="objectId">オブジェクトID.</param>
		private ArtifactDatastore GetArtifactData(string objectId) {
			// Linear search by objectId that returns the first match, or null when nothing
			// matches.
			foreach (ArtifactDatastore artData in artifactDataList) {
				if (artData.objectId == objectId) {
					return artData;
				}
			}
			return null;
		}


		/// <summary>
		/// キャラクター受け取りコールバック.
		/// </summary>
		/// <param name="unitData">Unit data.</param>
		/// <param name="msg">Message.</param>
		private void ReceivedCharacterList(List<CharacterDatastore> characterDataList, DatastoreMessage msg) {
			if (msg == DatastoreMessage.success) {

				// キャラクター情報が無かったらチュートリアル用に生成する
				if (characterDataList.Count == 0 && !(isCreateTutorialCharacter)) {
					// On the first empty result, the server is asked to create the tutorial
					// character, and its callback fetches the list again.
					Main.NetworkManager.CreateTutorialCharacter(ReceivedCreateTutorialCharacter);
				} else if (characterDataList.Count == 0) {
					// キャラ情報オブジェクトの作成処理は行われたが、情報は作られていない場合、キャラクターリストリクエストに失敗していたら処理が止まってしまう。
					// なので、リトライを3回行い、それでも失敗したらダイアログを表示してリセットする
					if ((++characterListRetryCounter) <= 3) {
						// The delay grows with the counter: 1, 2 and 3 seconds for the three
						// retries. A fourth empty result opens the dialog, and ResetState then
						// zeroes the counter.
						Invoke("RetryRequestCharacterList", (1 * characterListRetryCounter));
					} else {
						GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open ("接続エラー\n\nサーバーに接続できません。\nインターネットの接続を確認して、再度お試しください。", InfomationMenu.ButtonType.ok, CommonDialogClosedCallBack);
					}
				}
				else {
					// Stored for CreateUnitList; stepping moves on to RequestArtifactList.
					this.characterDataList = characterDataList;
					Step();
				}
			}  else if (msg == DatastoreMessage.CommunicationError) {
				GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open ("接続エラー\n\nサーバーに接続できません。\nインターネットの接続を確認して、再度お試しください。", InfomationMenu.ButtonType.ok, CommonDialogClosedCallBack);
			}
		}

		/// <summary>
		/// アーティファクト情報受け取りコールバック.
		/// </summary>
		/// <param name="unitData">Unit data.</param>
		/// <param name="msg">Message.</param>
		private void ReceivedArtifactList(List<ArtifactDatastore> artifactDataList, DatastoreMessage msg) {
			if (msg == DatastoreMessage.success) {
				this.artifactDataList = artifactDataList;
				Step();
			} else if (msg == DatastoreMessage.CommunicationError) {
				GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open ("接続エラー\n\nサーバーに接続できません。\nインターネットの接続を確認して、再度お試しください。", InfomationMenu.ButtonType.ok, CommonDialogClosedCallBack);
			}
		}

		/// <summary>
		/// キャラクター情報作成コールバック.
		/// </summary>
		/// <param name="msg">Message.</param>
		private void ReceivedCreateTutorialCharacter(DatastoreMessage msg)
		{
			// ここでは作成したかどうかのチェックと、作成したキャラクターのオブジェクトの取得のみを行う
			if (msg == DatastoreMessage.success) {
                // Set before the refetch, so an empty list afterwards goes to the retry branch
                // instead of creating the character again.
                isCreateTutorialCharacter = true;
				Main.NetworkManager.GetCharacterList(ReceivedCharacterList);
			}
			else if (msg == DatastoreMessage.CommunicationError) {
				GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open("接続エラー\n\nサーバーに接続できません。\nインターネットの接続を確認して、再度お試しください。", InfomationMenu.ButtonType.ok, CommonDialogClosedCallBack);
			}
		}

		/// <summary>
		/// ユニークIDを受け取りコールバック.
		/// </summary>
		/// <param name="playerData">Player data.</param>
		/// <param name="msg">Message.</param>
		void OnReceivedGetGameID(PlayerDatastore playerData, PlayerSaveDatastore playerSaveData, DatastoreMessage msg)
		{
			if (msg == DatastoreMessage.success) {
				// WaitGetGameId sees the new value on its next poll, so no Step is needed here.
				Main.Registry.UserInfo.GameID				= playerData.inquiryKey;
			} else {
				GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open("接続エラー\n\nサーバーに接続できません。\nインターネットの接続を確認して、再度お試しください。", InfomationMenu.ButtonType.ok, GetGameIDErrorDialogClosedCallBack);
			}
		}

		/// <summary>
		/// エラーダイアログのコールバック.
		/// </summary>
		/// <param name="msg">Message.</param>
		void GetGameIDErrorDialogClosedCallBack(InfomationMenu.Message msg) {
			// Closing the error dialog fetches the player again, until the ID arrives.
			Main.NetworkManager.GetPlayer(OnReceivedGetGameID);
		}
		#endregion
		
		#region Login
		/// <summary>
		/// ログイン.
		/// </summary>
		private void Login()
		{
			LoginState	state	= (LoginState)subState;
			switch (state)
			{
				case LoginState.CheckUserInfo:
					CheckUserInfo();
					break;
				case LoginState.RequestLogin:
					RequestLogin();
					break;
				case LoginState.WaitLogin:
					WaitLogin();
					break;
				case LoginState.WriteUserPlat:
					WriteUserPlat();
					break;
				case LoginState.WaitWriteUserPlat:
					WaitWriteUserPlat();
					break;
				case LoginState.GetPlayer:
					GetPlayer();
					break;
				case LoginState.WaitGetPlayer:
					WaitGetPlayer();
					break;
				case LoginState.WritePlayerPlat:
					WritePlayerPlat();
					break;
				case LoginState.WaitWritePlayerPlat:
					WaitWritePlayerPlat();
					break;

				default:
					// Unreachable
					break;
			}
		}

		/// <summary>
		/// ユーザー情報チェック.
		/// </summary>
		private void CheckUserInfo()
		{
			// ユーザーID確認.
			string userName		= Main.NetworkManager.Param.UserName;
			// On the first launch with no user name, a new UUID becomes both the login name and
			// the saved account UUID, and another new UUID its password. Both are saved before
			// signup is attempted.
			if (string.IsNullOrEmpty(userName))
			{
				// 新規ログイン.
				userName	= UUID.Generate();
				Main.NetworkManager.Param.UserName	= userName;
				Main.NetworkManager.Param.Password	= UUID.Generate();
				Main.SaveManager.Account.UUID = userName;
				Main.SaveManager.Account.Password = Main.NetworkManager.Param.Password;
				Main.SaveManager.Account.Save();
			}

			Step();
		}

		/// <summary>
		/// ログインリクエスト.
		/// </summary>
		private void RequestLogin()
		{
			// Signs up when this device's UUID is not registered and logs in otherwise. Step moves
			// to WaitLogin, whose handler is empty, and the result callback steps on from there.
			if (Main.SaveManager.Account.IsRegisteredUUID == false)
			{
				// サインアップ.
				Main.NetworkManager.Signup(OnReceivedSignup);
			}
			else
			{
				// ログイン.
				Main.NetworkManager.Login(OnReceivedLogin);
			}
			Step();
		}

		/// <summary>
		/// ログインまで待ち受け.
		/// </summary>
		private void WaitLogin()
		{
		}

		/// <summary>
		/// ユーザー情報書き込み.
		/// </summary>
		private void WriteUserPlat()
		{
			// 基本情報警報を書き込む
			Main.NetworkManager.WriteUserPlat(ReceivedWriteUserPlat);
			Step();
		}

		/// <summary>
		/// ユーザー情報書き込みコールバック.
		/// </summary>
		/// <param name="msg">Message.</param>
		void ReceivedWriteUserPlat(NetworkCommonMessage msg) {
			if (msg == NetworkCommonMessage.success) {
				Step();
			} else {
				// A failed write restarts from the first login step.
				GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open("ログインエラー\n\nログインに失敗しました。", InfomationMenu.ButtonType.ok, LoginErrorDialogClosedCallBack);
			}
		}

		/// <summary>
		/// ユーザー情報書き込み完了待ち.
		/// </summary>
		private void WaitWriteUserPlat() {
		}

		/// <summary>
		/// プレイヤー情報取得開始.
		/// </summary>
		private void GetPlayer()
		{
			// OnReceivedGetPlayer steps past WaitGetPlayer only after any create and link calls it
			// starts have finished.
			Main.NetworkManager.GetPlayer(OnReceivedGetPlayer);
			Step();
		}

		/// <summary>
		/// プレイヤー情報取得まで待ち受け.
		/// </summary>
		private void WaitGetPlayer()
		{
		}

		/// <summary>
		/// プレイヤー情報書き込みリクエスト.
		/// </summary>
		private void WritePlayerPlat()
		{
			// 基本情報警報を書き込む
			Main.NetworkManager.WritePlayerPlat(ReceivedWritePlayerPlat);
			Step();
		}

		/// <summary>
		/// プレイヤー情報書き込みコールバック.
		/// </summary>
		/// <param name="msg">Message.</param>
		void ReceivedWritePlayerPlat(NetworkCommonMessage msg) {
			if (msg == NetworkCommonMessage.success) {
				// This Step reaches LoginState.Max and hands over to the maintenance check.
				Step();
			} else {
				GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open("ログインエラー\n\nログインに失敗しました。", InfomationMenu.ButtonType.ok, LoginErrorDialogClosedCallBack);
			}
		}

		/// <summary>
		/// プレイヤー情報書き込み完了待ち.
		/// </summary>
		private void WaitWritePlayerPlat() {
		}

		/// <summary>
		/// サインアップ結果コールバック.
		/// </summary>
		/// <param name="msg">Message.</param>
		private void OnReceivedSignup(string objectId, NetworkCommonMessage msg)
		{
			if (msg == NetworkCommonMessage.success)
			{
				// The registration is saved at once, so RequestLogin on a later launch logs in
				// instead of signing up.
				Main.SaveManager.Account.IsRegisteredUUID = true;
				Main.SaveManager.Account.Save();
				Main.NetworkManager.Param.UserObjectId		= objectId;
				Step();
				DebugGUI.Log("サインアップに成功", 5f);
			}
			else
			{
				// サインアップに失敗したらログインを試す
				Main.NetworkManager.Login(OnReceivedLogin);
				DebugGUI.Log("サインアップに失敗", 5f);
			}
		}

		/// <summary>
		/// ログイン結果コールバック.
		/// </summary>
		/// <param name="user">User data.</param>
		/// <param name="msg">Message.</param>
		private void OnReceivedLogin(UserDatastore user, NetworkCommonMessage msg)
		{
			if (user != null && msg == NetworkCommonMessage.success)
			{
				// A login that succeeds after a failed signup also marks the UUID as registered.
				if (Main.SaveManager.Account.IsRegisteredUUID == false)
				{
					Main.SaveManager.Account.IsRegisteredUUID = true;
					Main.SaveManager.Account.Save();
				}
				Main.NetworkManager.Param.UserObjectId		= user.objectId;
				Step();
				DebugGUI.Log("ログインに成功", 5f);
			}
			else
			{
				// ログインに3回連続に失敗したらダイアログを表示
				if (3 <= loginRetryCounter) {
					// loginRetryCounter counts retries, not attempts. Failures one to three each
					// send another login and raise the counter to 1, 2 and 3. The fourth failure
					// opens the dialog, whose close calls StartState and zeroes the counter.
					GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open("ログインエラー\n\nログインに失敗しました。", InfomationMenu.ButtonType.ok, LoginErrorDialogClosedCallBack);
				}
				// 失敗したらリトライを行って三回目でダイアログを表示
				else {
					Main.NetworkManager.Login(OnReceivedLogin);
					++loginRetryCounter;
				}
			}
		}

		/// <summary>
		/// プレイヤー情報取得コールバック.
		/// </summary>
		/// <param name="playerData">Player data.</param>
		/// <param name="playerSaveData">Player save data.</param>
		/// <param name="msg">Message.</param>
		private void OnReceivedGetPlayer(PlayerDatastore playerData, PlayerSaveDatastore playerSaveData, DatastoreMessage msg)
		{
			// Success with no player record means a new player. The account's completion and
			// player-link flags and its saved terms version are cleared first, so CheckAccount no
			// longer skips and the old consent is dropped.
			if (playerData == null && msg == DatastoreMessage.success)
			{
				// プレイヤー情報登録
				// 初回のログイン処理を行わない
				Main.SaveManager.Account.IsCompleted = false;
				Main.SaveManager.Account.IsRegisteredPlayerObjectId = false;
				Main.SaveManager.Account.EulaVersion = string.Empty;
				Main.SaveManager.Account.Save();

				// The blank player starts with empty strings, zero values and DateTime.MinValue.
				// OnReceivedCreatePlayer continues the chain.
				Main.NetworkManager.CreatePlayer(new PlayerDatastore(string.Empty, string.Empty, 0, 0, DateTime.MinValue, string.Empty), OnReceivedCreatePlayer);
			}
			else if (playerData != null && playerSaveData != null && msg == DatastoreMessage.success)
			{
				// プレイヤー情報取得成功
				Main.Registry.UserInfo.Diamond				= playerData.diamond;
				Main.Registry.UserInfo.FreeDiamond			= playerData.freeDiamond;
				Main.Registry.UserInfo.BirthDay				= playerData.age;
				Main.Registry.UserInfo.GameID				= playerData.inquiryKey;
				Main.NetworkManager.Param.PlayerObjectId	= playerData.objectId;
				Main.NetworkManager.Param.PlayerSaveObject	= playerSaveData.ncmbObject;
				// SyncData is filled from the player save here. Later phases read it, such as
				// Prologue in LoadPrologue and StepLoadUnit and ScenarioPlaying in CheckPenalties.
				Main.SaveManager.SyncData.Load(playerSaveData);


				// ユーザーに紐付いているPlayerSaveが消えてるようなケースがあるので、
				// 持ち歩いているオブジェクトIDを参照してユーザーとPlayerデータを紐づける
				// ユーザー側のPlayerSaveObjectIdが合ってたらスキップする
				if (Main.SaveManager.Account.IsRegisteredPlayerObjectId == false) {
					// The link callback makes the Step once the link is saved. The else branch
					// steps directly when the link was already recorded.
					Main.NetworkManager.SavePlayerObjectIdToUser(OnReceivedSavePlayerObjectIdToUser);
				} else {
					Step();
				}
			}
			else
			{
				// プレイヤー情報取得失敗
				GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open("ログインエラー\n\nログインに失敗しました。", InfomationMenu.ButtonType.ok, LoginErrorDialogClosedCallBack);
			}
		}

		/// <summary>
		/// プレイヤー情報登録コールバック.
		/// </summary>
		/// <param name="playerObjectId">Player object identifier.</param>
		/// <param name="msg">Message.</param>
		private void OnReceivedCreatePlayer(string playerObjectId, PlayerSaveDatastore playerSaveData, DatastoreMessage msg)
		{
			if(msg == DatastoreMessage.success)
			{
				// Same setup as for an existing player. The new player's object ID is then always
				// linked to the user, and OnReceivedSavePlayerObjectIdToUser makes the Step.
				Main.NetworkManager.Param.PlayerObjectId	= playerObjectId;
				Main.NetworkManager.Param.PlayerSaveObject	= playerSaveData.ncmbObject;
				Main.SaveManager.SyncData.Load(playerSaveData);
				

				// 作成後、データとデータを紐付けて情報を取る
				Main.NetworkManager.SavePlayerObjectIdToUser(OnReceivedSavePlayerObjectIdToUser);
				
				
			}
			else
			{
				GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open("ログインエラー\n\nログインに失敗しました。", InfomationMenu.ButtonType.ok, LoginErrorDialogClosedCallBack);
			}
		}

		/// <summary>
		/// プレイヤー情報登録コールバック.
		/// </summary>
		/// <param name="msg">Message.</param>
		private void OnReceivedSavePlayerObjectIdToUser(DatastoreMessage msg)
		{
			if(msg == DatastoreMessage.success)
			{
				// Recorded on the device, so later logins with an existing player skip the link
				// call.
				Main.SaveManager.Account.IsRegisteredPlayerObjectId				= true;
				Main.SaveManager.Account.Save();
				Step();
			}
			else
			{
				GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open("ログインエラー\n\nログインに失敗しました。", InfomationMenu.ButtonType.ok, LoginErrorDialogClosedCallBack);
			}
		}

		/// <summary>
		/// プレイヤーネーム登録ボタンキャンセル.
		/// </summary>
		public void OnNameEntryButtonCancel() {
			// 連携処理を無効にする
			if (Main.Registry.Settings.disableAccountLink) {
				// With linking disabled there is no takeover dialog to go back to, so cancel only
				// clears the typed name.
				NameEntryInputField.text = string.Empty;
			} else {
				// ダイアログを閉じて引継ぎ確認へ
				NameEntryDialog.SetActive(false);
				AccountTakeoverConfirmDialog.SetActive(true);
			}
		}

		/// <summary>
		/// プレイヤーネーム登録ボタンOK.
		/// </summary>
		public void OnNameEntryButtonOK() {
			// プレイヤー名
			string playerName = NameEntryInputField.text;
			// 入れたら問題のある文字列はエラー処理用の文字列に変換してからエラー確認を行う
			if (Regex.IsMatch(playerName, @"\W")) {
				// \W matches every character that is not a letter, digit or underscore
				// (Unicode-aware in .NET). All such characters are removed and the result is
				// written back to the field. Example: "Ab c!" becomes "Abc".
				playerName = Regex.Replace(playerName, @"\W", string.Empty);
				NameEntryInputField.text = playerName;
			}

			// ダイアログを閉じる
			NameEntryDialog.SetActive(false);

			// エラーだったら入力されなかった時と文字列に問題があった際にエラーダイアログを表示する
			// エラー確認後は、プレイヤー名登録ダイアログへ戻る
			if (string.IsNullOrEmpty(playerName)) {
				// 未入力
				GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open("\n\n\n\n名前を入力してください。", InfomationMenu.ButtonType.ok, NameEntryErrorDialogCallBack, TextAnchor.MiddleCenter);
			} else if (Main.MasterDataManager.CheckNGWordMasterTable(playerName)) {
				// NGワードエラー
				GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open("\n\n\n使用できない文字列が含まれています。\n別のプレイヤーネームを入力して下さい。", InfomationMenu.ButtonType.ok, NameEntryErrorDialogCallBack, TextAnchor.MiddleCenter);
			} else {
				// 確認ダイアログ
				GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open("\n\n\nこの名前ではじめますか？\n\n" + playerName, InfomationMenu.ButtonType.ok_cancel, NameEntryConfirmDialogCallBack, TextAnchor.MiddleCenter);
			}
		}
		
		/// <summary>
		/// プレイヤーネーム確認ダイアログのコールバック.
		/// </summary>
		/// <param name="msg">Message.</param>
		private void NameEntryConfirmDialogCallBack(InfomationMenu.Message msg) {
			// OK sends the field's text, which already holds the cleaned name written back in
			// OnNameEntryButtonOK. Cancel reopens the entry dialog.
			if (msg == InfomationMenu.Message.OK) {
				Main.LoadManager.ShowLoadingIndicator(LoadManager.IndicatorType.Big, LoadManager.IndicatorPosition.Center);
				Main.NetworkManager.SavePlayerName(NameEntryInputField.text, ReceivedNameEntry);
			} else {
				// Noボタンを押した時はダイアログを開いて元の入力に戻る
				NameEntryDialog.SetActive(true);
			}
		}

		/// <summary>
		/// プレイヤーネーム入力不備コールバック.
		/// </summary>
		private void NameEntryErrorDialogCallBack() {
			// 呼び出した時はその前にダイアログを閉じているので、再度開く
			NameEntryDialog.SetActive(true);
		}

		/// <summary>
		/// プレイヤーネーム受け取りコールバック.
		/// </summary>
		/// <param name="msg">Message.</param>
		private void ReceivedNameEntry(NetworkCommonMessage msg) {
			// The indicator is hidden in both outcomes.
			Main.LoadManager.HiddenLoadingIndicator();
			if (msg == NetworkCommonMessage.success) {
				// NGワードマスターデータを破棄
				Main.MasterDataManager.DestroyNGWordMasterTable();

				NameEntryDialog.SetActive(false);

				// 新規でスタートの登録完了
				Main.SaveManager.Account.IsCompleted = true;
				// IsCompleted makes CheckAccount skip this phase on later loads. RestBonus is
				// cleared the same way after an account link.
				Main.SaveManager.Account.Save();
				Main.SaveManager.RestBonus.Clear();

				// プレイヤー名登録完了時は引き継ぎ確認をスキップ
				SkipCheckAccountTakeover();
			} else {
				// A failed save reopens the entry dialog with the name still in the field.
				GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open ("接続エラー\n\nサーバーに接続できません。\nインターネットの接続を確認して、再度お試しください。", InfomationMenu.ButtonType.ok, NameEntryErrorDialogCallBack);
			}
		}

		/// <summary>
		/// プレイヤーネーム登録通信エラーコールバック.
		/// </summary>
		/// <param name="msg">Message.</param>
		private void NameEntryErrorDialogCallBack(InfomationMenu.Message msg) {
			NameEntryDialog.SetActive(true);
		}
		#endregion
	}
}
