/*
 * Runs the battle stage as a per-frame state machine: SceneUpdate calls one Update method for the
 * current `state`, and the event handlers registered in Start and OnEnable only change `state` or
 * flags that later frames act on. Normal play goes from Init through News and LoginBonus to
 * Battle. An enemy despawn then leads to NextWave or NextStage, and an area change passes through
 * ShowChangeBg before the next enemy spawns. The bonus round ("Bokosuka") is requested by event,
 * started from UpdateBattle, counts taps, has BokosukaSimulator work out the kills, shows them
 * group by group, then adopts the simulated area. Element orbs fill support-unlock progress, and
 * the CheckRestBonus coroutine turns time away into gold by simulating offline fighting.
 */
using System;
using System.Numerics;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;
using Quaternion = UnityEngine.Quaternion;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Com.LuisPedroFonseca.ProCamera2D;
using Game.System;
using Game.Application.Common;
using Game.Application.Utility;
using Game.Application.Event;
using Game.Application.Database;
using Game.Application.Stage;

namespace Game.Application
{
	/// <summary>
	/// ステージシーン.
	/// </summary>
	public class StageScene : SceneBase
	{
		/// <summary>
		/// バトルState.
		/// </summary>
		public enum State : int
		{
			/// <summary>
			/// Handlers compare `state` as an int against ranges, with BokosukaStart through
			/// BokosukaFinish being 8 to 15, so inserting or reordering members shifts what those
			/// checks cover.
			/// </summary>
			Init,
			/// <summary>
			/// Entered from OpenNews when the news page is loaded. UpdateNews does nothing, and
			/// OnEnable is what moves News on to LoginBonus when the scene comes back.
			/// </summary>
			News,
			/// <summary>
			/// Lasts one frame: UpdateLoginBonus opens the login bonus if there is one and switches
			/// to Battle.
			/// </summary>
			LoginBonus,

			Battle, // バトル中
			NextWave, // 次のウェーブに遷移する
			NextStage, // 次のステージに遷移する
			ShowChangeBg, // ストーリー背景変更中
			Prestige, // プレステージ中
			BokosukaStart,  // ボーナスステージ開始演出
			BokosukaAttackStandby,	// ボーナスステージ攻撃準備中
			BokosukaAttack, // ボーナスステージ攻撃中
			BokosukaResult, // ボーナスステージ終了、結果待ち
			BokosukaBattleStandby, // ボーナスステージ状態からバトルに戻るので準備中
			BokosukaExplosion, // 破壊拡声演出中
			BokosukaAfterCare, //ボーナスステージ終了後処理
			BokosukaFinish, // ボーナスステージ終了
		}

		/// <summary>
		/// タッチ操作コントローラ.
		/// </summary>
		[SerializeField]
		private StageTouchController TouchController;

		/// <summary>
		/// メニュー.
		/// </summary>
		[SerializeField]
		private StageMenuController MenuController;

		/// <summary>
		/// メインキャラクタ.
		/// </summary>
		[SerializeField]
		private StageMainCharacterController MainCharacterController;

		/// <summary>
		/// サブキャラクタ.
		/// </summary>
		[SerializeField]
		private StageSubCharacterController SubCharacterController;

		/// <summary>
		/// 敵.
		/// </summary>
		[SerializeField]
		private StageEnemyController EnemyController;

		/// <summary>
		/// DPS計測.
		/// </summary>
		[SerializeField]
		private DpsCounter DpsCounter;

		/// <summary>
		/// イベントマネージャ.
		/// </summary>
		[SerializeField]
		private StageEventManager eventManager;

		/// <summary>
		/// ゴールドマネージャ.
		/// </summary>
		[SerializeField]
		private StageGoldManager goldManager;

		/// <summary>
		/// アイテムマネージャ.
		/// </summary>
		[SerializeField]
		private StageElementOrbManager elementOrbManager;

		/// <summary>
		/// アイテムインベントリ.
		/// </summary>
		[SerializeField]
		private StageInventory inventory;

		[SerializeField]
		private GameObject Bokosuka;

		/// <summary>
		/// ボコスカボタン.
		/// </summary>
		[SerializeField]
		private GameObject bokosukaButton;

		/// <summary>
		/// ボコスカ発表会表示アニメーション.
		/// </summary>
		[SerializeField]
		private Animator[] bokosukaShowAnime;

		/// <summary>
		/// サポート情報.
		/// </summary>
		[SerializeField]
		private SupportInfoController SupportInfoController;

		/// <summary>
		/// Ends the cut-in of an active skill's slot when that skill's End event arrives.
		/// </summary>
		[SerializeField]
		private CutinManager cutinManager;

		[SerializeField]
		private SkillEffectManager skillEffectManager;

		/// <summary>
		/// Plays the menu icons' leave animation when the bonus round starts and the arrive
		/// animation when it finishes.
		/// </summary>
		[SerializeField]
		private Animator menuCanvasAnimator;

		/// <summary>
		/// Overlay shown at the start of the bonus round and hidden again one second later through
		/// Invoke.
		/// </summary>
		[SerializeField]
		private GameObject bokosukaOffTouchScreen;

		/// <summary>
		/// Hidden when pressed and shown again when a main scenario opens.
		/// </summary>
		[SerializeField]
		private GameObject ScenarioButton;

		/// <summary>
		/// 休憩ボーナスボタン
		/// </summary>
		[SerializeField]
		private RestBonusButton restBonusButton;

		/// <summary>
		/// ランキングボタン
		/// </summary>
		[SerializeField]
		private RankingButtonManager rankingButton;


		/// <summary>
		/// One entry per reveal step of the bonus-round results, holding enemy names. Index-aligned
		/// with bokosuka_showGold and bokosuka_killNum, and filled by setupBokosukaShowData.
		/// </summary>
		[SerializeField]
		private List<BokosukaShowList> bokosuka_showEnemyName;		

		/// <summary>
		/// Summed gold of each reveal group, index-aligned with bokosuka_showEnemyName.
		/// </summary>
		[SerializeField]
		private List<BigInteger> bokosuka_showGold;

		/// <summary>
		/// Destroy count added per reveal group; result.killNum is split evenly and the last group
		/// also takes the remainder.
		/// </summary>
		[SerializeField]
		private List<BigInteger> bokosuka_killNum;


		/// <summary>
		/// Coins spawned per reveal group: 20 when fewer than 50 enemies were destroyed, 30
		/// otherwise.
		/// </summary>
		public uint BokosukaGoldNum;

		/// <summary>
		/// Next reveal group to show. It is reset to 0 in setupBokosukaShowData and advanced by one
		/// per reveal.
		/// </summary>
		public int BokosukaShowIndex = 0;

		/// <summary>
		/// Opened when the reveal starts, fed each group's kill count, and closed when every group
		/// has been shown.
		/// </summary>
		public BokosukaDestroyCounter _BokosukaDestroyCounter;
		
		
		/// <summary>
		/// Current step of the state machine. Read every frame by SceneUpdate and written by update
		/// methods and event handlers alike.
		/// </summary>
		public StageScene.State state;
		/// <summary>
		/// Set at the end of Start. OnEnable runs before Start on first activation, so this flag
		/// keeps OnEnable's rebuild from running until the initial setup has happened.
		/// </summary>
		private bool isStarted = false;
		/// <summary>
		/// True after a boss is escaped or failed. In this mode the last wave spawns normal enemies
		/// instead of the boss, a despawn always leads to NextWave, and the bonus button stays
		/// hidden.
		/// </summary>
		private bool isWaveLoopMode = false;

		/// <summary>
		/// Set when a boss battle is started by another sender, so the next UpdateNextWave
		/// re-creates the boss with ReCreateBossEnemy instead of creating it fresh. Cleared after
		/// every NextWave.
		/// </summary>
		private bool isRematchBoss = false;

		/// <summary>
		/// ボスバトル開始からの経過時間.
		/// </summary>
		private float bossTimer;

		/// <summary>
		/// Read-only view of the wave-loop flag for other components.
		/// </summary>
		public bool IsWaveLoopMode {
			get { return isWaveLoopMode; }
		}

		/// <summary>
		/// Created in Start. At the end of a bonus round it is replaced wholesale by the
		/// simulator's area.
		/// </summary>
		private StageArea area;


		/// <summary>
		/// Reveal timer for the bonus results. `distance` is the number of seconds between reveals,
		/// and setupBokosukaShowData sets the timer to `distance` so the first group appears on the
		/// next frame.
		/// </summary>
		private float bokosukaShowTime = 1;
		private float distance = 1;

		/// <summary>
		/// ボコスカ開始からの経過時間を計測.
		/// </summary>
		private float bokosukaTimer;

		/// <summary>
		/// ボコスカの持続時間.
		/// </summary>
		private float bokosukaTime;

		/// <summary>
		/// ボコスカの心拍SE再生待ち時間.
		/// </summary>
		public float bokosukaSeTimer;

		/// <summary>
		/// ボコスカ中タップ回数.
		/// </summary>
		private int bokosukaTap;

		/// <summary>
		/// Bonus-round damage multiplier. It starts at boko_ini_damage_ratio, grows every
		/// boko_ratioup_tap_num taps and on bonus rolls, and UpdateBokosukaResult applies it to two
		/// decimal places.
		/// </summary>
		private float bokosukaTapMul;

		/// <summary>
		/// ボコスカ開始時、演出用カウンター.
		/// </summary>
		private float bokosukaBackGroundTimer;

		/// <summary>
		/// ボコスカ開始時のダメージ値.
		/// </summary>
		private BigInteger bokosukaDamage;
		/// <summary>
		/// 敵を全滅させたダメージボーナス.
		/// </summary>
		private BigInteger bokosukaRemainingDamage = 0;

		/// <summary>
		/// ボコスカ終了時の新しいArea.
		/// </summary>
		private StageArea bokosukaNewArea = null;

		/// <summary>
		/// スキル効果フラグ 06:
		/// </summary>
		private bool isActiveSkill06 = false;

		/// <summary>
		/// スキル効果フラグ 09:.
		/// </summary>
		private bool isActiveSkill09 = false;

		/// <summary>
		/// Skill06用タイマ.
		/// </summary>
		private float skill06Time = 0;
		/// <summary>
		/// Accumulates frame time. Each time it passes skill06Time, one span is subtracted and one
		/// tap's damage is dealt.
		/// </summary>
		private float skill06Timer = 0;
		/// <summary>
		/// 更新頻度.
		/// </summary>
		private float skill06EffectValue = 0;

		/// <summary>
		/// Skill09効果値.
		/// </summary>
		private float skill09EffectValue = 0;

		/// <summary>
		/// スキル計算のときの属性取得に利用.
		/// </summary>
		public AttributeType attackAttribute = AttributeType.None;

		/// <summary>
		/// Scene instance of the enemy SpawnPool prefab. It is rebuilt by CreateEnemyPool whenever
		/// the area changes.
		/// </summary>
		private GameObject EnemyPool = null;

		/// <summary>
		/// Set by a Requested bonus event. UpdateBattle consumes it only while the current enemy
		/// has HP left.
		/// </summary>
		private bool isRequestedBokosuka = false;

		/// <summary>
		/// Grows every frame and is reset when a tap voice plays, limiting tap voices to one per
		/// half second.
		/// </summary>
		private float VoicePlayWaitTime;

		/// <summary>
		/// While true, SceneUpdate stops the SKILL_06 timer. Only a StopActiveSkillTimer event sets
		/// it.
		/// </summary>
		public bool isStopSkillTimer = false;
		/// <summary>
		/// Also pauses the SKILL_06 timer and blocks support-attack damage. UpdatePrestige clears
		/// it.
		/// </summary>
		public bool isStopSkillTimerForPrestige = false;
		
		/// <summary>
		/// ゴールドマネージャ.
		/// </summary>
		public StageGoldManager GoldManager {
			// Gold manager assigned in the inspector; other components reach it through this
			// scene.
			get { return goldManager; }
		}

		/// <summary>
		/// 進行ステージ情報.
		/// </summary>
		public StageArea Area {
			get { return area; }
		}

		/// <summary>
		/// ステージ内の持ち物.
		/// </summary>
		public StageInventory Inventory {
			get { return inventory; }
		}

		/// <summary>
		/// ボコスカ中タップ回数.
		/// </summary>
		public int BokosukaTap {
			get { return this.bokosukaTap; }
		}

		/// <summary>
		/// JudgeBokosuka shows this button; InitSupport, ResetSupport and UpdatePrestige hide it.
		/// </summary>
		public GameObject BokosukaButton {
			get { return this.bokosukaButton; }
		}

		/// <summary>
		/// 次に解禁するサポートキャラ取得.
		/// </summary>
		public SupportSlot NextUnlockSupportSlot { get; private set; }

		/// <summary>
		/// サポート解禁最大数.
		/// </summary>
		public int SupportMax { get; private set; }

		/// <summary>
		/// 解禁済みのサポート数.
		/// </summary>
		public int UnlockSupportNum { get; private set; }

		/// <summary>
		/// サポート解禁必要属性値.
		/// </summary>
		public float ElementForUnlock { get; private set; }

		/// <summary>
		/// メインキャラクターコントローラの取得.
		/// </summary>
		public StageMainCharacterController StageMainCharacterController {
			get { return this.MainCharacterController; }
		}


		/// <summary>
		/// イベント：有効化.
		/// </summary>
		void OnEnable()
		{
			// On the first enable Start does the setup instead. On later enables the characters
			// are rebuilt after clearing the unit cache, battle start is resent, and the attack
			// handler removed in OnDisable is added back.
			if (isStarted) {
				MainCharacterController.DestroyCharacters();
				SubCharacterController.DestroyCharacters();

				Main.Registry.Cache.ClearUnitObjectCache();
				MainCharacterController.CreateCharacters();
				SubCharacterController.CreateCharacters();

				Main.EventManager.SendStartBattle(gameObject, EventArgs.Empty);
				Main.FadeManager.FadeIn(0.1f);

				Main.EventManager.OnAttackInputEvent += HandleAttackInput;

				Main.SkillManager.ActiveSkill.OnEnable();

				var arg = (StageSceneArg)(Main.SceneControl.arg);
				// When the scene is re-entered with a Battle transition, any open main or option
				// menu is closed.
				if(arg != null && arg.Type == StageSceneArg.TransitionType.Battle) {
					this.CloseMainMenu();
				}
			}

			// A scene that was left while the news page was up resumes with the login bonus.
			if(this.state == State.News) {
				this.state = State.LoginBonus;
			}
			// The rest bonus is re-evaluated on every enable.
			StartCoroutine(CheckRestBonus());
		}

		/// <summary>
		/// Removes only the attack-input handler; the handlers added in Start stay registered.
		/// </summary>
		void OnDisable()
		{
			if(Main.EventManager != null) {
				Main.EventManager.OnAttackInputEvent -= HandleAttackInput;

				Main.SkillManager.ActiveSkill.OnDisable();
			}
		}



		/// <summary>
		/// Resets the battle, skill and bonus flags before Start runs.
		/// </summary>
		void Awake()
		{
			this.state = State.Init;
			this.isWaveLoopMode = false;
			this.isRematchBoss = false;

			this.attackAttribute = AttributeType.None;
			this.isActiveSkill06 = false;
			this.isActiveSkill09 = false;
			this.skill06Time = 0;
			this.skill06Timer = 0;
			this.skill06EffectValue = 0;
			this.skill09EffectValue = 0;
			this.isRequestedBokosuka = false;
			this.VoicePlayWaitTime = 0;
			this.bokosukaRemainingDamage = 0;
		}


		/// <summary>
		/// Registers the event handlers, then builds the area, enemy pool, characters, support
		/// progress and first enemy. The area must exist before CreateEnemyPool and the enemy
		/// spawn, because both read Area.AreaData.
		/// </summary>
		void Start()
		{
			Main.EventManager.OnAttackInputEvent += HandleAttackInput;
			Main.EventManager.OnUpdateSupportStatus += HandleUpdateSupportStatus;
			Main.EventManager.OnBokosukaEvent += HandleBokosukaEvent;
			Main.EventManager.OnStartBossBattle += HandleStartBossBattle;
			Main.EventManager.OnEscapeBossBattle += HandleEscapeBossBattle;
			Main.EventManager.OnFailedBossBattle += HandleFailedBossBattle;
			Main.EventManager.OnActiveSkillEvent += HandleActiveSkillEvent;
			Main.EventManager.OnBonusSkillEvent += HandleBonusSkillEvent;
			Main.EventManager.OnUpdateEnemyStatus += HandleUpdateEnemyStatus;
			Main.EventManager.OnOpenMainScenario += HandleOpenMainScenario;
			Main.EventManager.OnUpdateStage += HandleUpdateStage;
			Main.EventManager.OnUpdateArea += HandleUpdateArea;
			Main.EventManager.OnUpdateDeck += HandleUpdateDeck;
			Main.EventManager.OnStopSkillTimer += HandleStopSkillTimer;


			area = new StageArea();

			CreateEnemyPool();

			Main.Registry.Cache.ClearUnitObjectCache();
			MainCharacterController.CreateCharacters();
			SubCharacterController.CreateCharacters();

            // Collected element orbs feed support-unlock progress through GetElementCallBack.
            elementOrbManager.OnAddElement = GetElementCallBack;

			InitSupport();

			// Resuming on a last wave spawns the boss at once: an area boss on the area's last
			// stage, a stage boss otherwise.
			if (this.Area.IsLastWave()) {
				if (this.Area.IsLastStage()) {
					EnemyController.CreateEnemy(EnemyType.AreaBoss, this.Area);
				}
				else {
					EnemyController.CreateEnemy(EnemyType.StageBoss, this.Area);
				}

				// Sent with this scene as sender, so HandleStartBossBattle only resets the boss
				// timer and shows the alert rather than forcing a rematch.
				Main.EventManager.SendStartBossBattle(this, EventArgs.Empty);
			}
			else {
				EnemyController.CreateEnemy(EnemyType.Normal, this.Area);
			}
			
			GameObject.Find("Scene").GetComponent<BgChangeControler>().Initialize(this.Area.AreaData.BgFileName);

			Main.FadeManager.FadeIn(0.5f);
			Main.EventManager.SendStartBattle(gameObject, EventArgs.Empty);

			Game.Application.Event.StageArgs stageArg = new Game.Application.Event.StageArgs(this.Area.StageNum);
			// Triggers HandleUpdateStage, which may push the stage number to the ranking.
			Main.EventManager.SendUpdateStage(this, stageArg);

			Main.AudioManager.PlayBgm("BGM_Battle01");
			this.isStarted = true;

			Main.SaveManager.IsQuitSaveEnable = true;
	
			// A prestige flag still set in the saved play info is finished here: flags and
			// scenario are reset, and the flag is cleared and saved.
			if (Main.SaveManager.PlayInfo.IsPrestige) {
				Main.FlagManager.ResetPrestige();
				Main.ScenarioManager.ResetPrestige();
				Main.SaveManager.PlayInfo.IsPrestige = false;
				Main.SaveManager.PlayInfo.Save();
			}
			
		}
		

		/// <summary>
		/// Resuming from pause (status false) re-runs the rest bonus check.
		/// </summary>
		void OnApplicationPause(bool status)
		{
			if(status == false) {
				StartCoroutine(CheckRestBonus());
			}
		}


		/// <summary>
		/// 現在のエリアIDを取得する.
		/// </summary>
		public int GetAreaId()
		{
			return this.Area.AreaData.AreaId;
		}

		/// <summary>
		/// 現在のステージ数を取得する.
		/// </summary>
		public int GetStageNum()
		{
			return this.Area.StageNum;
		}

		/// <summary>
		/// 現在のウェーブ数を取得する.
		/// </summary>
		public int GetWaveNum()
		{
			return this.Area.WaveNum;
		}

		/// <summary>
		/// 現在の敵のHP最大値を取得する.
		/// </summary>
		public BigInteger GetEnemyHpMax()
		{
			return EnemyController.GetEnemyHpMax();
		}

		/// <summary>
		/// 現在の敵のHP値を取得する.
		/// </summary>
		public BigInteger GetEnemyHp()
		{
			return EnemyController.GetEnemyHp();
		} 

		public string GetEnemyName(){
			return EnemyController.GetEnemyName();
		}

		public UnityEngine.Vector2 getHitEffectPos(int area){
			return EnemyController.getHitEffectPos(area);
		}


		/// <summary>
		/// 現在のメインキャラクタのDPS値を取得する.
		/// </summary>
		public BigInteger GetMainCharacterDPS()
		{
			return DpsCounter.DPS;
		}

		/// <summary>
		/// SubCharacterを指定して有効化する.
		/// </summary>
		public void SetActiveCharacter(int slotNo)
		{
			SubCharacterController.SetActiveCharacter(slotNo);
		}


		/// <summary>
		/// シナリオボタンの有効化を設定する
		/// </summary>
		public void SetActiveScenarioButton(bool isActive)
		{
			ScenarioButton.SetActive(isActive);
		}

		/// <summary>
		/// プレステージを適用する.
		/// </summary>
		public void ApplyPrestige()
		{
			// Ignored during Init or while a prestige is already running. The 3-second white
			// fade-out gives UpdatePrestige its wait, and the vailNum increment here is undone
			// there.
			if(state != State.Init && state != State.Prestige) {
				Main.SetTouchEventUI(false);
				this.state = State.Prestige;
				Main.FadeManager.FadeOut(3, Color.white);
			
				var tm = GameObject.Find("TouchManager").GetComponent<TouchManager>();
				if (tm) {
					tm.vailNum += 1;
				}
				
				//スポーンプール内のオブジェクトを削除
    			PathologicalGames.PoolManager.Pools["Items"].DespawnAll();

				//復活ボイス
				var voiceName = VoiceSelector.getVoiceName(VoiceSelector.VoiceSelectType.revive);
				Main.AudioManager.PlayVoice(voiceName);
			}
		}

		/// <summary>
		/// Hides the button and opens the scenario list as an additive scene over this one.
		/// </summary>
		public void OnPushScenarioButton()
		{
			
			ScenarioButton.SetActive(false);

			
			Main.FadeManager.FadeOut(0.1f);
			ScenarioListSceneArg arg = new ScenarioListSceneArg(Area.AreaData.BgFileName);

			Main.SceneControl.loadScene("ScenarioList", UnityEngine.SceneManagement.LoadSceneMode.Additive, arg, false);	
			Main.AudioManager.PlaySe("SE_MENU_OPEN_0001");
		}
		
		/// <summary>
		/// Opens the quest scene additively, passing the current background file name.
		/// </summary>
		public void OnPushQuestButtok()
		{
			Main.FadeManager.FadeOut(0.1f);
			QuestSceneArg arg = new QuestSceneArg(Area.AreaData.BgFileName);
			Main.SceneControl.loadScene("Quest", UnityEngine.SceneManagement.LoadSceneMode.Additive, arg, false);
			Main.AudioManager.PlaySe("SE_MENU_OPEN_0001");
		
		}


		/// <summary>
		/// スキル値からダメージを与える.
		/// </summary>
		/// <param name="damage">Damage.</param>
		public void Skill01Test(BigInteger damage)
		{
			// Deals the given damage only while in Battle and records it for DPS.
			if(state == State.Battle) {
				EnemyController.AddDamage(damage, false, true, true, true);
				DpsCounter.NotifyDamage(damage);
			}
		}

		/// <summary>
		/// ボコスカボタン. 
		/// </summary>
		public void OnPushBokosukaButton()
		{
			// Only works from Battle. It loads the time limit and starting multiplier from master
			// data, clears tap and timer counters, and moves to BokosukaStart, whose update opens
			// the background hole.
			if(state == State.Battle) {
				this.bokosukaTimer = 0;
				
				this.bokosukaTime = Main.MasterDataManager.GetBokosukaCommonParameter().boko_timelimit;
				this.bokosukaTap = 0;
				this.bokosukaBackGroundTimer = 0;
				this.bokosukaTapMul = Main.MasterDataManager.GetBokosukaCommonParameter().boko_ini_damage_ratio;
				state = State.BokosukaStart;

				this.startOffTouchScreen();
				// The touch-blocking overlay is removed after one second by name through Invoke.
				this.Invoke("endOffTouchScreen", 1);

				this.menuCanvasAnimator.speed = 1;
				this.menuCanvasAnimator.Play("MenuIcons@LEAVE", 0, 0f);

				// Element orbs lying on the field are reset when the round begins.
				elementOrbManager.ResetElementOrb();
			
				for (int i = 0, j = this.bokosukaShowAnime.Length; i < j; i++){
					this.bokosukaShowAnime[i].Play("test_Gear@Loop", 0, 0f);
				}
			
				Main.AudioManager.StopBgm(0.75f, 0);
				// Fairies leave and are paused for the round; UpdateBokosukaFinish unpauses them.
				GameObject.Find("FairyManager").GetComponent<FairyManager>().LeaveFairy();
				GameObject.Find("FairyManager").GetComponent<FairyManager>().setPause(true);

				this.bokosukaSeTimer = 0;
			}
		}

		/// <summary>
		/// Skips skipNum stages, banking each skipped stage's gold. isBossStage latches true once
		/// any skipped stage was an area's last stage, and then a background change is requested
		/// instead of spawning a normal enemy.
		/// </summary>
		public void DebugSkipStage(int skipNum)
		{
			EnemyController.DestroyEnemy();
			this.isWaveLoopMode = false;
			this.isRematchBoss = false;
			bool isBossStage = false;

			for (int i = 0; i < skipNum; i++) {
				StageData stageData = this.Area.AreaData.StageData[this.Area.LocalStageNum];
				// Gold per skipped stage is boss gold plus normal-enemy gold for every wave. For
				// example, BossGold 100, ZakoGold 10 and 5 waves give 150.
				BigInteger getGold = stageData.BossGold + stageData.ZakoGold * this.Area.AreaData.WaveNum;
				GoldManager.AddGold(getGold);

				if (!isBossStage) {
					isBossStage = this.Area.IsLastStage();
				}	

				this.Area.AddStage(1);
			}

			// Sent before the jump so listeners treat it as a won boss battle.
			Main.EventManager.SendSuccessfulBossBattle(this, EventArgs.Empty);


			if (isBossStage) {
				GameObject.Find("Scene").GetComponent<BgChangeControler>().requestChangeStage(this.Area.AreaData.AreaName, this.Area.AreaData.BgFileName, Main.ScenarioManager.GetDayOfDestiny());
				playVoiceAreaClear();
				state = StageScene.State.ShowChangeBg;

			} else {
				EnemyController.CreateEnemy(EnemyType.Normal, this.Area);
				state = StageScene.State.Battle;
			}

       
		}

		/// <summary>
		/// Puts the area back to its start and requests a background change. ShowChangeBg then
		/// spawns the first enemy through UpdateNextWave(false) once the background animation ends.
		/// </summary>
		public void ResetStage()
		{
			state = StageScene.State.ShowChangeBg;
			isWaveLoopMode = false;
			isRematchBoss = false;

			Main.EventManager.SendSuccessfulBossBattle(this, EventArgs.Empty);

			this.Area.Reset();
			GameObject.Find("Scene").GetComponent<BgChangeControler>().requestChangeStage(this.Area.AreaData.AreaName, this.Area.AreaData.BgFileName, Main.ScenarioManager.GetDayOfDestiny());
			
			var sibox = GameObject.Find("stageInfoBox").GetComponent<StageInfomationController>();
			// Clears the stage info box's _first flag after the reset.
			sibox._first = false;
			
		}

		/// <summary>
		/// 休憩ボーナス受け取りボタンが押されたとき
		/// </summary>
		public void OnPushRestBonusButton()
		{
			// The icon size gives the coin count: Small 1, Middle 2, Big 3. The banked gold is
			// divided among the coins and the remainder dropped, so 1000 over 3 coins gives 333
			// each. The bank is then cleared and the icon hidden.
			Main.AudioManager.PlaySe("SE_MENU_BONUS_0001");
			uint num = 0;
			switch (restBonusButton.NowIconState) {
				case RestBonusButton.State.Small:	{ num = 1; } break;
				case RestBonusButton.State.Middle:	{ num = 2; } break;
				case RestBonusButton.State.Big:		{ num = 3; } break;
			}

			var restBonusData = Main.SaveManager.RestBonus;
			BigInteger goldTotal = BigInteger.Parse(restBonusData.TotalGetGold);
			goldTotal /= num;
			GameObject.Find("Scene").GetComponent<StageGoldManager>().CreateGolds(new Vector2(0, 0), num, goldTotal);
			Main.SaveManager.RestBonus.Clear();
			restBonusButton.SetState(RestBonusButton.State.None);
		}

		/// <summary>
		/// 毎フレーム.
		/// </summary>
		protected override void SceneUpdate()
		{
			// Grows every frame; PlayVoiceTapAttack reads it to space out tap voices.
			this.VoicePlayWaitTime += Time.deltaTime;
			Main.SkillManager.ManualUpdate();
			// SKILL_06 ticks every frame unless one of the two stop flags is set.
			if(!this.isStopSkillTimer && !this.isStopSkillTimerForPrestige) {
				UpdateSkill06();
			}
            
			// BokosukaAttackStandby has no case here; the state leaves it only when the Attack
			// bonus event reaches HandleBokosukaEvent.
			switch(state) {
			case State.Init:
				UpdateInit();
				break;
            case State.News:
                UpdateNews();
                break;
			case State.LoginBonus:
				UpdateLoginBonus();
				break;
			case State.Battle:
				UpdateBattle();
				break;
			case State.NextWave:
				UpdateNextWave(true);
				break;
			case State.NextStage:
				UpdateNextStage();
				break;
			case State.ShowChangeBg:
				updateShowChangeBg();
				break;
            case State.Prestige:
                UpdatePrestige();
				break;
			case State.BokosukaStart:
				UpdateBokosukaStart();
				break;
			case State.BokosukaAttack:
				UpdateBokosukaAttack();
				break;
			case State.BokosukaResult:
				UpdateBokosukaResult();
				break;
			case State.BokosukaBattleStandby:
				UpdateBokosukaBattleStandby();
				break;
			case State.BokosukaExplosion:
				UpdateBokosukaExplosion();
				break;
			case State.BokosukaAfterCare:
				UpdateBokosukaAfterCare();
				break;
			case State.BokosukaFinish:
				UpdateBokosukaFinish();
				break;
			}
		}


		/// <summary>
		/// スキル06有効更新.
		/// </summary>
		private void UpdateSkill06()
		{
			// Subtracts one span per frame, so at most one hit lands per frame. The timer keeps
			// running outside Battle, but damage is dealt only in Battle.
			if(!isActiveSkill06) {
				return;
			}

			this.skill06Timer += Time.deltaTime;
			float spanTime = this.skill06Time;
			if(spanTime <= this.skill06Timer) {
				this.skill06Timer -= spanTime;
				if(state == State.Battle) {
					EnemyController.AddDamage(Main.Registry.BattleStatus.AnalyzeData.GetTapDamage(AttributeType.None), false, false, true, true);
					DpsCounter.NotifyDamage(Main.Registry.BattleStatus.AnalyzeData.GetTapDamage(AttributeType.None));
				}
			}
		}

		/// <summary>
		/// Init更新.
		/// </summary>
		private void UpdateInit()
		{

			// Waits for the opening fade to finish before deciding whether to show news.
			if(!Main.FadeManager.IsFadeing()) {
				OpenNews();
			}
		}

        private void UpdateNews() {
		
		}
		
		private void UpdateLoginBonus()
		{
			// The login bonus opens only when the synced list has entries; Battle follows either
			// way.
			if(Main.SaveManager.SyncData.LoginBonusList != null && Main.SaveManager.SyncData.LoginBonusList.Count > 0) {
				GameObject.Find("LoginBonus").GetComponent<LoginBonusController>().Init();
			}
			this.state = State.Battle;
		}

		/// <summary>
		/// Battle更新.
		/// </summary>
		private void UpdateBattle()
		{
			// A bonus request waits while the enemy's HP is 0, for example between a kill and the
			// next spawn.
			if(this.isRequestedBokosuka && EnemyController.GetEnemyHp() != 0) {
				this.isRequestedBokosuka = false;
				// The Start event is sent before OnPushBokosukaButton, which moves the state to
				// BokosukaStart.
				OnBokosukaEventArgs args = new OnBokosukaEventArgs(OnBokosukaEventArgs.EventKind.Start, 0, 0);
				Main.EventManager.SendBokosukaEvent(this, args);
				OnPushBokosukaButton();
				var voiceName = VoiceSelector.getVoiceName(VoiceSelector.VoiceSelectType.bocosuka);
				Main.AudioManager.PlayVoice(voiceName);
			}

			// A boss not beaten within the StageCommon time limit fails the boss battle.
			if(EnemyController.Type != EnemyType.Normal && EnemyController.GetEnemyHp() != 0) {
				// bossTimer is reset in HandleStartBossBattle. The failure handler switches to
				// NextWave, so the failure is sent once per boss.
				this.bossTimer += Time.deltaTime;
				if(Main.MasterDataManager.GetStageCommonParameter().boss_timelimit <= this.bossTimer) {
					Main.EventManager.SendFailedBossBattle(this, EventArgs.Empty);
				}
			}

		}

		/// <summary>
		/// Next Wave更新.
		/// </summary>
		/// <param name="isAddWave">wave数を加算する</param>
		private void UpdateNextWave(bool isAddWave = true)
		{
			// Called with false after a background change or a bonus round, when the area is
			// already at the wave to spawn.
			if(isAddWave) {
				this.Area.AddWave();
			}

			// The boss spawns only on the last wave outside wave-loop mode: an area boss on the
			// last stage, a stage boss otherwise.
			if(this.Area.IsLastWave() && isWaveLoopMode == false) {
				if(this.Area.IsLastStage()) {
					if(this.isRematchBoss) {
						EnemyController.ReCreateBossEnemy(EnemyType.AreaBoss);
					}
					else {
						EnemyController.CreateEnemy(EnemyType.AreaBoss, this.Area);
					}
				}
				else {
					if(this.isRematchBoss) {
						EnemyController.ReCreateBossEnemy(EnemyType.StageBoss);
					}
					else {
						EnemyController.CreateEnemy(EnemyType.StageBoss, this.Area);
					}
				}

				// Sent with this scene as sender, so the handler does not treat it as a new
				// rematch.
				Main.EventManager.SendStartBossBattle(this, EventArgs.Empty);
			}
			else {
				EnemyController.CreateEnemy(EnemyType.Normal, this.Area);
			}

			this.isRematchBoss = false;
			this.state = State.Battle;

			// Damage left over from the bonus round is dealt to the enemy just spawned, then
			// cleared so it applies once.
			if(0 < this.bokosukaRemainingDamage) {
				this.EnemyController.AddDamage(this.bokosukaRemainingDamage, false, false, false, false);
				this.bokosukaRemainingDamage = 0;
			}
		}

		/// <summary>
		/// Next Stage更新.
		/// </summary>
		private void UpdateNextStage()
		{
			// Read before AddStage, which changes what IsLastStage reports. A background change is
			// requested only when the finished stage ended its area.
			bool isCurrentLastStage = this.Area.IsLastStage();

			this.Area.AddStage(1);

			if(isCurrentLastStage) {
				GameObject.Find("Scene").GetComponent<BgChangeControler>().requestChangeStage(this.Area.AreaData.AreaName, this.Area.AreaData.BgFileName, Main.ScenarioManager.GetDayOfDestiny());
				this.playVoiceAreaClear();
			}

			this.state = StageScene.State.ShowChangeBg;
		}

		/// <summary>
		/// ストーリー背景変更中
		/// </summary>
		private void updateShowChangeBg()
		{
			// Holds here until the background controller reports its change done, then spawns the
			// enemy without adding a wave.
			bool isFinishBgAnim = GameObject.Find("Scene").GetComponent<BgChangeControler>().IsEndChangeBg();
			if(isFinishBgAnim) {
				this.UpdateNextWave(false);
			}
		}

        private void UpdatePrestige()
        {
            // Runs once the prestige fade-out ends. It resets battle status, unit data, gold, sub
            // characters, support progress, flags and scenario, then fades in, saves locally and
            // through the network, re-enables touch and restarts the area via ResetStage.
            if(!Main.FadeManager.IsFadeing())
            {
                var tm = GameObject.Find("TouchManager").GetComponent<TouchManager>();
                if (tm) {
                    tm.vailNum -= 1;
                }

                Main.Registry.BattleStatus.Status.Prestige();
                Main.Registry.UnitData.Prestige();
                goldManager.ResetGold();
    
                SubCharacterController.ResetAll();
                this.ResetSupport( );
                this.BokosukaButton.SetActive(false);

                Main.FlagManager.ResetPrestige();
                Main.ScenarioManager.ResetPrestige();

                Main.FadeManager.FadeIn(0.1f, Color.white);
                Main.EventManager.SendPrestige(this, EventArgs.Empty);
                // Called after the Prestige event is sent; Status.Prestige was already called
                // above.
                Main.Registry.BattleStatus.Prestige();
				
                Main.SaveManager.IsQuitSaveEnable = true;

                Main.SaveManager.PlayInfo.IsPrestige = false;
                Main.SaveManager.PlayInfo.Save();

                Main.NetworkManager.SaveAsyncPlayerSave();

                Main.SetTouchEventUI(true);

                this.TouchController.SetTouchEnable(true);

                this.isStopSkillTimerForPrestige = false;

                this.ResetStage();
            }
        }

		/// <summary>
		/// ボコスカを開始した時の演出終了
		/// </summary>
		private void UpdateBokosukaStart()
		{
			// スポーン演出が終わったら
			this.bokosukaBackGroundTimer += (bokosukaBackGroundTimer < 0.2f) ? (Time.deltaTime / 2) : (Time.deltaTime * 4);
			// The hole grows at half speed until 0.2 and at four times speed after, capped at 1.5.
			// At 60 fps that is about 24 frames to reach 0.2 and 20 more to reach 1.5.
			this.bokosukaBackGroundTimer = Mathf.Min(1.5f, this.bokosukaBackGroundTimer);
            GameObject.Find("btl_bg").GetComponent<SpriteRenderer>().material.SetFloat("_HoleSize", this.bokosukaBackGroundTimer);

			// The state is set before TapAlert is sent because the handler spawns the alert only
			// in BokosukaAttackStandby. The Attack event is what moves on to BokosukaAttack.
			if(1.5f <= this.bokosukaBackGroundTimer) {
				OnBokosukaEventArgs e = new OnBokosukaEventArgs(OnBokosukaEventArgs.EventKind.StandbyTimer, this.bokosukaTime, 0);
				Main.EventManager.SendBokosukaEvent(this, e);
				state = StageScene.State.BokosukaAttackStandby;
				// 攻撃の合図と開始
				Main.EventManager.SendBokosukaEvent(this, new OnBokosukaEventArgs(OnBokosukaEventArgs.EventKind.TapAlert));
				Main.EventManager.SendBokosukaEvent(this, new OnBokosukaEventArgs(OnBokosukaEventArgs.EventKind.Attack));
			}
		}

		/// <summary>
		/// ボコスカ演出を終えて、ボコスカ開始が認証された時の更新処理
		/// </summary>
		private void UpdateBokosukaAttack()
		{
			// Runs until the limit loaded in OnPushBokosukaButton, then sends Result and moves to
			// BokosukaResult.
			this.bokosukaTimer += Time.deltaTime;

			// 終了
			if(bokosukaTime <= bokosukaTimer) {
				OnBokosukaEventArgs e = new OnBokosukaEventArgs(OnBokosukaEventArgs.EventKind.Result, 0, 0);
				Main.EventManager.SendBokosukaEvent(this, e);
				state = StageScene.State.BokosukaResult;
			}

			this.LoopPlaySEBokosukaHeartbeat();
		}

		/// <summary>
		/// ボコスカの結果を待っている
		/// </summary>
		private void UpdateBokosukaResult()
		{
			// 結果：タップ数×タップダメージ×上がった倍率
			BigInteger damage = Main.Registry.BattleStatus.AnalyzeData.GetTapDamage(this.attackAttribute) * this.bokosukaTap * (long)(this.bokosukaTapMul * 100f) / 100;
			// The multiplier is truncated to two decimals. Tap damage 500, 40 taps and multiplier
			// 1.257 give 500*40*125/100 = 25000. The handler stores this as bokosukaDamage and
			// leaves this state.
			Main.EventManager.SendBokosukaEvent(this, new OnBokosukaEventArgs(OnBokosukaEventArgs.EventKind.BattleStandby, 0, 0, damage));
		}

		/// <summary>
		/// ボコスカから通常バトル状態に戻る前の演出
		/// </summary>
		private void UpdateBokosukaBattleStandby()
		{
			// The background hole shrinks back at normal speed. When it closes, the kill
			// simulation runs and the reveal begins.
			this.bokosukaBackGroundTimer -= Time.deltaTime;
			this.bokosukaBackGroundTimer = Mathf.Max(0, this.bokosukaBackGroundTimer);
            GameObject.Find("btl_bg").GetComponent<SpriteRenderer>().material.SetFloat("_HoleSize", this.bokosukaBackGroundTimer);

			if(this.bokosukaBackGroundTimer <= 0) {
				this.setupBokosukaShowData();
				//サウンド系
				Main.AudioManager.PlayBgm("BGM_Battle01");
				state = StageScene.State.BokosukaExplosion;
			}
		}

		/// <summary>
		/// ボコスカの破壊した記録を仮想ステージで計算して表示して行く
		/// </summary>
		private void UpdateBokosukaExplosion()
		{
			// Every `distance` seconds one group is revealed: coins, an explosion, its kill count,
			// and up to ten enemy figures.
			UnityEngine.Debug.Log("update bokosuka exp!");
			bokosukaShowTime += Time.deltaTime;
			if (bokosukaShowTime > distance) {
				bokosukaShowTime -= distance;
				if (this.BokosukaShowIndex < this.bokosuka_showEnemyName.Count) {
					//ゴールドの設定
					uint goldNum = this.BokosukaGoldNum;
					BigInteger goldBonus = 1;
					// When a group's gold is below the coin count, one coin of 1 per gold is
					// spawned; otherwise each coin carries gold / coin count, dropping the
					// remainder (for example 1005 gold over 20 coins gives 50 each).
					if(this.bokosuka_showGold[BokosukaShowIndex] < this.BokosukaGoldNum) {
						goldNum = (uint)this.bokosuka_showGold[BokosukaShowIndex];
					} else {
						goldBonus = (this.bokosuka_showGold[BokosukaShowIndex] / BokosukaGoldNum);
					}
					Vector2 startPosition = Vector2.zero;
					startPosition.y += 1.25f;
					goldManager.CreateGolds(startPosition, goldNum, goldBonus);

					Vector3 particlePos = Vector3.zero;
					// Each reveal spawns a pooled explosion particle at the origin at 0.7 scale.
					Transform effect = PathologicalGames.PoolManager.Pools["Particles"].Spawn("2D_AirExplode_01", particlePos, Quaternion.identity);
					effect.localScale = new Vector3(0.7f, 0.7f, 0.7f);
					Main.AudioManager.PlaySe("SFX_Explode_13");
					this._BokosukaDestroyCounter.addDestroyNum(bokosuka_killNum[this.BokosukaShowIndex]);
					List<string> dispEnemyList = new List<string>();
					for(int i = 0, n = bokosuka_showEnemyName[this.BokosukaShowIndex].List.Count; i < n; i++) {
						// Only the first ten names of a group are spawned as figures.
						if(i >= 10) {
							break;
						}
						dispEnemyList.Add(bokosuka_showEnemyName[this.BokosukaShowIndex].List[i]);
					}
					for(int i = 0; i < dispEnemyList.Count; i++) {
						Vector3 pos = Vector3.zero;
						float zakoScale = this.area.AreaData.StageData[this.area.LocalStageNum].ZakoScale;
						Vector3 localScale = new Vector3(zakoScale, zakoScale, zakoScale);
						// Names missing from the Bokosuka pool fall back to a fixed prefab. Every
						// figure is drawn at three times the current stage's normal-enemy scale.
						if(PathologicalGames.PoolManager.Pools["Bokosuka"].prefabs.ContainsKey(dispEnemyList[i])){
				 			Transform enemy = PathologicalGames.PoolManager.Pools["Bokosuka"].Spawn(dispEnemyList[i], pos, Quaternion.identity);
							enemy.localScale = localScale*3;
						}else{
							Transform enemy = PathologicalGames.PoolManager.Pools["Bokosuka"].Spawn("EN_0010", pos, Quaternion.identity);
							enemy.localScale = localScale*3;
						}
					}
					this.BokosukaShowIndex += 1;
				} else {
					// Reached once every group has been shown, or on the first tick when the
					// simulation destroyed nothing.
					UnityEngine.Debug.Log ("bokosuka end ");
					this._BokosukaDestroyCounter.endDestroyWindow();
					state = StageScene.State.BokosukaAfterCare;
				}
			}
		}

		/// <summary>
		/// ボコスカ終了時の後処理
		/// </summary>
		private void UpdateBokosukaAfterCare()
		{
			UnityEngine.Debug.Log ("State.BokosukaAfterCare");
	        // Sends Finish to listeners and advances at once; this state lasts a single frame.
	        OnBokosukaEventArgs e = new OnBokosukaEventArgs(OnBokosukaEventArgs.EventKind.Finish, 0, 0);
	        Main.EventManager.SendBokosukaEvent(this, e);
	        
	        state = StageScene.State.BokosukaFinish;
		}

		/// <summary>
		/// ボコスカ状態終了更新
		/// </summary>
		private void UpdateBokosukaFinish()
		{
			UnityEngine.Debug.Log ("State.BokosukaFinish");
	        // The round uses up the supports: all sub characters are reset, the unlock count
	        // returns to 0 and a new next slot is drawn.
	        this.SubCharacterController.ResetAll();

			this.UnlockSupportNum = 0;
			this.NextUnlockSupportSlot = this.GetNextUnlockSupportUnit();
			this.ResetupSupportInfo();

	        GameObject.Find("FairyManager").GetComponent<FairyManager>().setPause(false);
	        this.menuCanvasAnimator.Play("MenuIcons@ARRIVE", 0, 0f);

			// The simulated area replaces the current one. A different area number means the area
			// changed, so the enemy pool is rebuilt and the background changes.
			int currentAreaNum = this.area.AreaNum;
			this.area = this.bokosukaNewArea;
			// エリア変更！
			if(currentAreaNum != this.area.AreaNum) {
				this.CreateEnemyPool();
				GameObject.Find("Scene").GetComponent<BgChangeControler>().requestChangeStage(this.Area.AreaData.AreaName, this.Area.AreaData.BgFileName, Main.ScenarioManager.GetDayOfDestiny());
				this.playVoiceAreaClear();
				state = StageScene.State.ShowChangeBg;
			} else {
				// When enemies were destroyed the current enemy is gone, so a new one spawns.
				// Otherwise the same enemy stays, and a boss gets the restart event and alert
				// again.
				if(this.bokosuka_showEnemyName.Count != 0) {
					this.UpdateNextWave(false);
				} else {
					if(this.Area.IsLastWave() && isWaveLoopMode == false) {
						Main.EventManager.SendRestartBossBattle(this, EventArgs.Empty);

						// ボス出現！
						this.DispBossAlert();
					}

					if(0 < this.bokosukaRemainingDamage) {
						this.EnemyController.AddDamage(this.bokosukaRemainingDamage, false, false, false, false);
						this.bokosukaRemainingDamage = 0;
					}
				}
				state = StageScene.State.Battle;
			}
			
			// Ends the skill-timer stop that was sent with the bonus request, and touch UI is
			// turned back on.
			var args = new StopSkillTimerArgs(StopSkillTimerArgs.EventKind.End);
			Main.EventManager.SendStopSkillTimer(this, args);
			
			Main.SetTouchEventUI(true);
		}

		/// <summary>
		/// 表示するシミュレーション結果を設定する
		/// </summary>
		private void setupBokosukaShowData()
		{
			// Simulates the stored bonus damage against the current enemy's HP and the area. The
			// result gives leftover damage, the area to continue in, and per-kill names and gold.
			BokosukaSimulator sim = new BokosukaSimulator(this.Area, this.bokosukaDamage, this.EnemyController.GetEnemyHp(), this.isWaveLoopMode);
			BokosukaResult result = sim.Simulation();
			this.bokosukaRemainingDamage = result.damage;
			this.bokosukaNewArea = result.newArea;

			this.bokosuka_showEnemyName.Clear();
			this.BokosukaShowIndex = 0;
			this._BokosukaDestroyCounter.startDestroyWindow();
			// Set to the interval so the first group is shown on the next frame.
			bokosukaShowTime = distance;
			UnityEngine.Debug.Log("bokosuka start :count:" + result.enemyName.Count);
			int bosType = 0;

			// When nothing was destroyed no groups are made, and the current enemy is kept.
			if(result.enemyName.Count != 0) {
				EnemyController.DestroyEnemy();
				this.bokosuka_showGold = new List<BigInteger>();
				if(result.enemyName.Count < 50) {
					this.BokosukaGoldNum = 20;
					// Groups enemies ten per reveal step; for example 23 enemies give (23 + 9) / 10
					// = 3 groups of 10, 10 and 3, each with the summed gold of its members.
					if(result.enemyName.Count != 0) {
						
						// Rounded up, so a count that is a multiple of ten leaves no empty last
						// group.
						int loopDivNum = (result.enemyName.Count + 9) / 10;
						for(int i = 0; i < loopDivNum; i++) {
							bokosuka_showEnemyName.Add(new BokosukaShowList(new List<string>()));
							bokosuka_showGold.Add(0);
						}
					
				
						// bosType is the group index: it advances after every ten names, consuming
						// the result's lists from the front.
						int index = 0;
						while(result.enemyName.Count != 0) {
							if(index >= 10) {
								index = 0;
								bosType++;
							}
							string name = result.enemyName[0];
							this.bokosuka_showEnemyName[bosType].List.Add(name);
							this.bokosuka_showGold[bosType] = this.bokosuka_showGold[bosType] + result.gold[0];
							// The simulator's enemy and gold lists are consumed here, kill by kill, so
							// the result cannot be reread after this loop.
							result.enemyName.RemoveAt(0);
							result.gold.RemoveAt(0);
							index++;
						}
					}	
				} else {
					// With 50 or more kills there are always five groups of Count/5. The remainder
					// joins the last group because bosType is held at 4, so 53 kills give 10, 10,
					// 10, 10 and 13.
					this.BokosukaGoldNum = 30;
					int defaultLoopNum = result.enemyName.Count / 5;
					int modNum = result.enemyName.Count % 5;
					for(int i = 0; i < 5; i++) {  
						bokosuka_showEnemyName.Add(new BokosukaShowList(new List<string>()));
						bokosuka_showGold.Add(0);
					}
				
					
					int index = 0;
					while(result.enemyName.Count != 0) {
						if(index >= defaultLoopNum) {
							index = 0;
							bosType++;
							if(modNum != 0) {
								if(bosType >= 4) {
									bosType = 4;
								}
								
							}
						}
						string name = result.enemyName[0];
						this.bokosuka_showEnemyName[bosType].List.Add(name);
						this.bokosuka_showGold[bosType] = this.bokosuka_showGold[bosType] + result.gold[0];
						result.enemyName.RemoveAt(0);
						result.gold.RemoveAt(0);
						index++;
					}
					
				}
		
			}
			
			// Kill counts are split across groups and the last group takes the remainder: 23 kills
			// over 3 groups give 7, 7 and 9. With no groups the list stays empty.
			bokosuka_killNum = new List<BigInteger>();
		    for(int i = 0; i < this.bokosuka_showEnemyName.Count; i++) {
				if(i+1 == this.bokosuka_showEnemyName.Count) {
					bokosuka_killNum.Add((result.killNum / this.bokosuka_showEnemyName.Count) + (result.killNum % this.bokosuka_showEnemyName.Count));
				} else {
					bokosuka_killNum.Add(result.killNum / this.bokosuka_showEnemyName.Count);
				}
		    }
		}

		/// <summary>
		/// Once every support is unlocked (with at least one support), progress is shown full and
		/// the bonus button appears unless wave-loop mode is on. Otherwise the button is left as it
		/// is.
		/// </summary>
		private void JudgeBokosuka()
		{
	        if(0 < this.SupportMax && this.UnlockSupportNum == this.SupportMax) {
				this.SupportInfoController.setProgress(1);
			
				if(this.isWaveLoopMode) {
					this.BokosukaButton.SetActive(false);
				} else {
					this.BokosukaButton.SetActive(true);
				}

				
				
			}
		}
		

		/// <summary>
		/// 攻撃入力イベントハンドラ.
		/// </summary>
		private void HandleAttackInput(object sender, EventArgs e)
		{	
	    // SKILL_09 turns each tap, in any state, into one coin worth a percentage of the enemy's
	    // gold, at least 1. Gold 250 at value 20 gives 50.
	    if(this.isActiveSkill09) {
	        BigInteger getGold = EnemyController.GetGold();
	        if(0 < getGold) {
	             int scale = 100;
	             int value = (int)this.skill09EffectValue;
				 getGold = (getGold * value) / scale;
				 getGold = MathEx.Max(getGold, 1);
				 goldManager.CreateGolds(Vector2.zero, 1, getGold);
            }
		}
		//ボコスカ関係中はアクティブスキル禁止。
		if((8 <= (int)state && (int)state <= 9) || (11 <= (int)state && (int)state <= 15)) {
		    // States 8–9 and 11–15 are BokosukaStart, BokosukaAttackStandby and BokosukaResult
		    // through BokosukaFinish. BokosukaAttack (10) is left out so its taps reach the
		    // counting branch below.
		    return;
		}
			
	    MainCharacterController.PlayAttackAnimation();

		if(state == State.Battle) {
			List<PartyData> alliance = Main.Registry.Deck.Data.Alliance;
			// The hit effect draws from the current alliance members.
			base.GetComponent<HitEffectController>().SetLottery(alliance);

			bool isCritical = false;
		
			// The base rate times 100 is a percentage, SKILL_07 adds percent, and the last times
			// 100 scales it to 10000. A base of 0.05 plus 2 gives 700, a 7% chance.
			float criticalRate = Main.MasterDataManager.GetTroopsCommonParameter().crt_prob_base * 100f;
			criticalRate += Main.Registry.BattleStatus.SkillData.GetEffectValue(SkillType.SKILL_07);
			criticalRate *= 100;
			
			if(UnityEngine.Random.Range(0, 10000) < criticalRate) {
				isCritical = true;
			}
			BigInteger damage = 0;
			// Bosses use the boss-specific tap damage, with a critical variant for each case.
			if(EnemyController.Type == EnemyType.AreaBoss || EnemyController.Type == EnemyType.StageBoss) {
				if(isCritical) {
					damage = Main.Registry.BattleStatus.AnalyzeData.GetCriticalTapDamageToBoss(this.attackAttribute);
				} else {
					damage = Main.Registry.BattleStatus.AnalyzeData.GetTapDamageToBoss(this.attackAttribute);
				}
			} else {
				if(isCritical) {
					damage = Main.Registry.BattleStatus.AnalyzeData.GetCriticalTapDamage(this.attackAttribute);
				} else {
					damage = Main.Registry.BattleStatus.AnalyzeData.GetTapDamage(this.attackAttribute);
				}
			}
			if(isCritical) {
				ProCamera2DShake.Instance.ShakeUsingPreset("CriticalDamage");
			}
			
			EnemyController.AddDamage(damage, isCritical, true, true, true);
			DpsCounter.NotifyDamage(damage);
			PlayVoiceTapAttack();
			
			
		} else if(state == State.BokosukaAttack) {
			// ボコスカ中のタップ処理
			this.bokosukaTap++;
		
			// 一定タップ回数で倍率up
			int upTapNum = Main.MasterDataManager.GetBokosukaCommonParameter().boko_ratioup_tap_num;
			// Every upTapNum-th tap raises the multiplier; with 10, that is taps 10, 20, 30 and so
			// on.
			if(this.bokosukaTap % upTapNum == 0) {
				this.bokosukaTapMul += BattleCalculator.BoostBokosukaDamageUpRatioBySkill(Main.MasterDataManager.GetBokosukaCommonParameter().boko_damage_up_ratio, Main.Registry.BattleStatus.SkillData);
			}
		
			// ボーナス判定
			float baseProbability = Main.MasterDataManager.GetBokosukaCommonParameter().boko_tapbonus_prob;
			float prob = BattleCalculator.BoostBokosukaBonusProbabilityBySkill(baseProbability, Main.Registry.BattleStatus.SkillData);
			// Probability scaled to 10000. The integer Range(1, 10000) yields 1 to 9999, so a
			// probability of 0.05 succeeds on 500 of those values.
			int rate = Mathf.FloorToInt(prob * 10000);
			if(UnityEngine.Random.Range(1, 10000) <= rate) {
				float value = Main.MasterDataManager.GetBokosukaCommonParameter().boko_tapbonus_damage_up_ratio;
				float skillValue = BattleCalculator.BoostBokosukaDamageUpRatioBySkill(Main.MasterDataManager.GetBokosukaCommonParameter().boko_damage_up_ratio, Main.Registry.BattleStatus.SkillData);
				// A tap bonus adds the bonus ratio times the skill-boosted step ratio.
				this.bokosukaTapMul += (value * skillValue);
			}

			// Tap情報を送る
			OnBokosukaEventArgs e2 = new OnBokosukaEventArgs(OnBokosukaEventArgs.EventKind.Tap, this.bokosukaTap, this.bokosukaTapMul);
			// Listeners receive the running tap count and multiplier after every counted tap.
			Main.EventManager.SendBokosukaEvent(this, e2);
			PlayVoiceTapAttack();
		}
	}

		/// <summary>
		/// サポートステータスイベントハンドラ.
		/// </summary>
		private void HandleUpdateSupportStatus(object sender, SupportStatusArgs e)
		{	
			// Support attacks deal damage only in Battle and not while the prestige pause flag is
			// set.
			if(e.Event == SupportStatusArgs.EventKind.Attack && state == State.Battle) {
				if(this.isStopSkillTimerForPrestige == false) {
					EnemyController.AddDamage(Main.Registry.BattleStatus.AnalyzeData.GetSupportDamage(this.attackAttribute), false, false, false, true);
					DpsCounter.NotifyDamage(Main.Registry.BattleStatus.AnalyzeData.GetSupportDamage(this.attackAttribute));
				}
			}
		}

		/// <summary>
		/// 敵ステータスイベントハンドラ.
		/// </summary>
		private void HandleUpdateEnemyStatus(object sender, EnemyStatusArgs e)
		{
			// The spawned enemy's attribute becomes the attribute used for later damage lookups.
			if(e.Event == EnemyStatusArgs.EventKind.Spawned) {
				this.attackAttribute = e.Attribute;
			} else if(e.Event == EnemyStatusArgs.EventKind.Despawned) {
				// A despawn on the last wave outside wave-loop mode advances the stage; any other
				// despawn spawns the next wave.
				if(this.Area.IsLastWave() && isWaveLoopMode == false) {
					state = State.NextStage;
				} else {
					state = State.NextWave;
				}
			}
		}

		/// <summary>
		/// メインシナリオ解放イベントハンドラ.
		/// </summary>
		private void HandleOpenMainScenario(object sender, ScenarioOpenArgs e)
		{
			ScenarioButton.SetActive(true);
		}

		/// <summary>
		/// エリアアップデートイベントハンドラ
		/// </summary>
		private void HandleUpdateArea(object sender, EventArgs e)
		{
			// Rebuilds the enemy pool for the newly set area.
			this.CreateEnemyPool();
		}

		/// <summary>
		/// デッキ更新ハンドラ.
		/// </summary>
		private void HandleUpdateDeck(object sender, DeckArgs e)
		{
			// A confirmed deck change restarts support-unlock progress from zero.
			if(e.Event == DeckArgs.EventKind.FixUpdate) {
				this.ResetSupport();
			}
		}

		/// <summary>
		/// ボコスカイベントハンドラ.
		/// </summary>
		private void HandleBokosukaEvent(object sender, OnBokosukaEventArgs e)
		{
			// Requested: the button's request, which UpdateBattle turns into the Start of the round
			// (Start itself sets nothing, so the round runs once)
			if(e.Event == OnBokosukaEventArgs.EventKind.Requested) {
				// Touch UI is disabled and a skill-timer stop is broadcast until the round
				// finishes.
				Main.SetTouchEventUI(false);
				this.isRequestedBokosuka = true;	
				var arg = new StopSkillTimerArgs(StopSkillTimerArgs.EventKind.Stop);
				Main.EventManager.SendStopSkillTimer(this, arg);
				// TapAlert
			} else if(e.Event == OnBokosukaEventArgs.EventKind.TapAlert) {
				// Standby
				if(state == State.BokosukaAttackStandby) {
					// 演出
					Vector2 pos = Camera.main.WorldToScreenPoint(new Vector2(0, 2));
					// The tap alert is placed at the screen position of world point (0, 2).
					PathologicalGames.PoolManager.Pools["TelopCanvasPool"].Spawn("BokosukaTapAlert", pos, Quaternion.identity);
				}
				// Attack
			} else if(e.Event == OnBokosukaEventArgs.EventKind.Attack) {
				// Begins tap counting; UpdateBokosukaAttack runs the timer from here on.
				state = State.BokosukaAttack;
				// BattleStandby
			} else if(e.Event == OnBokosukaEventArgs.EventKind.BattleStandby) {
				// Stores the fixed damage computed in UpdateBokosukaResult and leaves that state,
				// so the damage is sent once.
				this.bokosukaDamage = e.fixDamage;
				state = State.BokosukaBattleStandby;
			}
		}

		/// <summary>
		/// 編成更新ボタンイベントハンドラ.
		/// </summary>
		private void HandleSettingButton(object sender, OnButtonEventArgs e)
		{
			// On press the characters are destroyed; on release they are rebuilt the same way
			// OnEnable does it.
			if(e.IsOn) {
				MainCharacterController.DestroyCharacters();
				SubCharacterController.DestroyCharacters();
			} else {
				Main.EventManager.SendStartBattle(this.gameObject, EventArgs.Empty);

				Main.Registry.Cache.ClearUnitObjectCache();
				MainCharacterController.CreateCharacters();
				SubCharacterController.CreateCharacters();
			}
		}

		/// <summary>
		/// ボスバトル開始イベントハンドラ.
		/// </summary>
		private void HandleStartBossBattle(object sender, EventArgs e)
		{
			// Ignored from BokosukaStart through BokosukaAfterCare (8 to 14).
			if(8 <= (int)state && (int)state < 15) {
				return;
			}

			// A boss start from another sender drops the current enemy and leaves wave-loop mode.
			// It goes through NextWave with the rematch flag set, so UpdateNextWave re-creates the
			// boss when the area is on its last wave.
			if(sender.Equals(this) == false) {
				EnemyController.DestroyEnemy();
				this.isWaveLoopMode = false;
				this.isRematchBoss = true;
				this.state = State.NextWave;
				this.JudgeBokosuka();
			}

			// Every accepted boss start restarts the time limit checked in UpdateBattle and shows
			// the alert.
			this.bossTimer = 0;
			this.DispBossAlert();
		}

		private void HandleUpdateStage(object sender, Game.Application.Event.StageArgs e){
			// The new stage is pushed to the ranking only while entered and before the ranking's
			// end time by server time.
			DateTime nowDt = SingletonMonoBehaviour<ServerTime>.Instance.GetNow();
			if(Main.RankingManager.IsEntry && nowDt <= Main.RankingManager.EndDateTime) {
				Main.RankingManager.UpdateRanking(e.newStage,UpdateRankingCallback);
			}
			
		}

		/// <summary>
		/// ボスアラートを生成する
		/// </summary>
		private void DispBossAlert()
		{
			// The boss alert is placed at the screen position of world point (0, 0) and plays its
			// alarm sound effect.
			Vector2 pos = Camera.main.WorldToScreenPoint(new Vector2(0, 0));
			PathologicalGames.PoolManager.Pools["TelopCanvasPool"].Spawn("BossAlert", pos, Quaternion.identity);
			Main.AudioManager.PlaySe("SE_BTL_BOSSARAM_0001");
		}

		/// <summary>
		/// ボスエスケープイベントハンドラ.
		/// </summary>
		private void HandleEscapeBossBattle(object sender, EventArgs e)
		{
			// Ignored in every bonus-round state, 8 to 15.
			if(8 <= (int)state && (int)state <= 15) {
				return;
			}

			// Escaping drops the boss and enters wave-loop mode, so later waves stay normal until
			// a boss battle is started again.
			EnemyController.DestroyEnemy();
			isWaveLoopMode = true;
			state = State.NextWave;
			this.JudgeBokosuka();
		}

		/// <summary>
		/// ボスバトル失敗イベントハンドラ.
		/// </summary>
		private void HandleFailedBossBattle(object sender, EventArgs e)
		{
			// Same transition as an escape, without the bonus-state guard.
			EnemyController.DestroyEnemy();
			isWaveLoopMode = true;
			state = State.NextWave;
			this.JudgeBokosuka();
		}

		/// <summary>
		/// アクティブスキル発動イベントハンドラ.
		/// </summary>
		private void HandleActiveSkillEvent(object sender, OnActiveSkillEventArgs e)
		{
			// On Start, SKILL_06 hits every 1/EffectValue seconds (4 gives 0.25 s) and SKILL_09
			// stores its gold percentage. On End both flags are cleared.
			ActiveSkillData skillData = Main.SkillManager.GetActiveSkillData(e.SkillSlotNo);

			// 開始
			if(e.Event == Event.OnActiveSkillEventArgs.EventKind.Start) {
				if(skillData.Type == SkillType.SKILL_06) {
					this.isActiveSkill06 = true;
					this.skill06EffectValue = skillData.EffectValue;
					this.skill06Timer = 0;
					this.skill06Time = (1.0f / skill06EffectValue);
				}
				if(skillData.Type == SkillType.SKILL_09) {
					this.isActiveSkill09 = true;
					this.skill09EffectValue = skillData.EffectValue;
				}
				// 終了
			} else if(e.Event == Game.Application.Event.OnActiveSkillEventArgs.EventKind.End) {
				// The cut-in is ended only when the unit id still resolves to unit data.
				UnitData data = Main.Registry.UnitData.GetUnitData(e.UnitUID);
				if(data != null) {
					this.cutinManager.EndCutin(e.SkillSlotNo);
				}

				if(skillData.Type == SkillType.SKILL_06) {
					this.isActiveSkill06 = false;
				}
				if(skillData.Type == SkillType.SKILL_09) {
					this.isActiveSkill09 = false;
				}
			}
		}

		/// <summary>
		/// ボーナススキル発動イベントハンドラ.
		/// </summary>
		private void HandleBonusSkillEvent(object sender, BonusSkillArgs e)
		{
			// Same SKILL_06 and SKILL_09 handling as active skills, without any cut-in.
			var skillData = Main.SkillManager.GetBonusSkillData(e.SkillSlotNo);

			if(e.Event == BonusSkillArgs.EventKind.Start) {
				if(skillData.Type == SkillType.SKILL_06) {
					this.isActiveSkill06 = true;
					this.skill06EffectValue = skillData.EffectValue;
					this.skill06Timer = 0;
					this.skill06Time = (1.0f / skill06EffectValue);
				}
				if(skillData.Type == SkillType.SKILL_09) {
					this.isActiveSkill09 = true;
					this.skill09EffectValue = skillData.EffectValue;
				}
			} else if(e.Event == Game.Application.Event.BonusSkillArgs.EventKind.End) {
				if(skillData.Type == SkillType.SKILL_06) {
					this.isActiveSkill06 = false;
				}
				if(skillData.Type == SkillType.SKILL_09) {
					this.isActiveSkill09 = false;
				}
			}
		}
		
		/// <summary>
		/// サポート解禁初期化.
		/// </summary>
		public void InitSupport()
		{
	        // Hides the bonus button, then loads support progress from saved status; JudgeBokosuka
	        // at the end may show the button again.
	        this.BokosukaButton.SetActive(false);

	        // Required element scales with 30 over the party size: 5 members give 6, so a base
	        // need of 100 becomes 600.
	        float partyRatio = 30f / Main.Registry.Deck.Data.MemberNum;
	        this.NextUnlockSupportSlot = this.GetNextUnlockSupportUnit();
	        this.ElementForUnlock = Main.MasterDataManager.GetBokosukaCommonParameter().element_support_need * partyRatio;
	        this.UnlockSupportNum = Main.Registry.BattleStatus.Status.GetUnlockSupportNum();

			this.SetupSupportInfo();
			// Progress resumes from the stored Element value. ResetSupport instead sets it to
			// zero.
			this.SupportInfoController.setProgress(Main.Registry.BattleStatus.Status.Element / this.ElementForUnlock);
	        this.JudgeBokosuka();
		}

		/// <summary>
		/// サポート解禁初期化リセット.
		/// </summary>
		private void ResetSupport()
		{
			// Unlike InitSupport, this zeroes the stored Element and unlock count and does not
			// re-check the bonus button.
			this.BokosukaButton.SetActive(false);

			float partyRatio = 30f / Main.Registry.Deck.Data.MemberNum;
			this.NextUnlockSupportSlot = this.GetNextUnlockSupportUnit();
			Main.Registry.BattleStatus.Status.Element = 0;
			this.ElementForUnlock = Main.MasterDataManager.GetBokosukaCommonParameter().element_support_need * partyRatio;
			this.UnlockSupportNum = 0;

			this.SetupSupportInfo();
		}

		/// <summary>
		/// SupportInfoControllerにデータを反映
		/// </summary>
		private void SetupSupportInfo()
		{
			// サポート解禁最大数を設定
	        this.SupportMax = Main.Registry.BattleStatus.Status.GetSupportNum();
			// SupportMax is refreshed from status here; ResetupSupportInfo keeps the current
			// value.
			this.SupportInfoController.setLockMax(this.SupportMax);

			// 解禁済みサポート数
			this.SupportInfoController.setUnlockNum(this.UnlockSupportNum);
		
			// 解禁までの報削度
			this.SupportInfoController.setProgress(0);
		
			// 次解禁サポート属性
			if(this.NextUnlockSupportSlot != null) {
				CharacterMasterData charaData = Main.MasterDataManager.GetCharacterMasterData(this.NextUnlockSupportSlot.UnitID);
				this.SupportInfoController.setElements(charaData.char_attr);
				this.SupportInfoController.setFace(this.NextUnlockSupportSlot.UnitID);
			} else {
				this.SupportInfoController.setElements(AttributeType.None);
				this.SupportInfoController.setFace(0);
			}	
		}
		
		/// <summary>
		/// Same display update as SetupSupportInfo without re-reading SupportMax.
		/// </summary>
		private void ResetupSupportInfo()
		{			
			// 解禁済みサポート数
			this.SupportInfoController.setUnlockNum(this.UnlockSupportNum);
		
			// 解禁までの報削度
			this.SupportInfoController.setProgress(0);
		
			// 次解禁サポート属性
			if(this.NextUnlockSupportSlot != null) {
				CharacterMasterData charaData = Main.MasterDataManager.GetCharacterMasterData(this.NextUnlockSupportSlot.UnitID);
				this.SupportInfoController.setElements(charaData.char_attr);
				this.SupportInfoController.setFace(this.NextUnlockSupportSlot.UnitID);
			} else {
				this.SupportInfoController.setElements(AttributeType.None);
				this.SupportInfoController.setFace(0);
			}	
		}
		
		
		
		/// <summary>
		/// 次に解禁するサポートキャラ取得.
		/// </summary>
		private SupportSlot GetNextUnlockSupportUnit()
		{
			// Picks at random among slots that have a unit and are still locked. It returns null
			// when none remain, which stops orb progress in GetElementCallBack.
			List<SupportSlot> list = new List<SupportSlot>();
	        foreach(SupportSlot data in Main.Registry.BattleStatus.Status.SupportSlot) {
				if(data.UnitID != 0 && data.IsLock == true) {
					list.Add(data);
				}
			}

			if(list.Count == 0) {
				return null;
			}

	        int index = UnityEngine.Random.Range(0, list.Count);
			return list[index];
		}

		/// <summary>
		/// 属性回収コールバックイベント.
		/// </summary>
		private void GetElementCallBack(AttributeType type, float value)
		{
			// Orbs count only while a slot is waiting to unlock.
			if(this.NextUnlockSupportSlot == null) {
				return;
			}

	        CharacterMasterData charaData = Main.MasterDataManager.GetCharacterMasterData(this.NextUnlockSupportSlot.UnitID);
	        // An orb matching the next unit's attribute counts element_samebonus_num times, then
	        // is boosted by skills; a value of 1 with a bonus of 3 gives 3 before the boost.
	        if(charaData.char_attr == type) {
				BokosukaCommonParameter param = Main.MasterDataManager.GetBokosukaCommonParameter();
	            Main.Registry.BattleStatus.Status.Element += BattleCalculator.BoostGainElementBySkill(value * param.element_samebonus_num, Main.Registry.BattleStatus.SkillData);
	        } else {
	            Main.Registry.BattleStatus.Status.Element += value;
	        }
			this.SupportInfoController.setProgress(Main.Registry.BattleStatus.Status.Element / this.ElementForUnlock);

			// 属性が規定数たまった
			if(ElementForUnlock <= Main.Registry.BattleStatus.Status.Element) {
	            // The unlock event carries the old slot before the next one is drawn. Element
	            // resets to 0, so any excess over the threshold is dropped, and JudgeBokosuka may
	            // reveal the bonus button.
	            SupportStatusArgs e = new SupportStatusArgs(SupportStatusArgs.EventKind.Unlock, this.NextUnlockSupportSlot.SlotNo);
	            Main.EventManager.SendUpdateSupportStatus(this, e);
	            
	            this.NextUnlockSupportSlot = this.GetNextUnlockSupportUnit();
	            Main.Registry.BattleStatus.Status.Element = 0;                
	            this.UnlockSupportNum += 1;
				this.ResetupSupportInfo();
				this.JudgeBokosuka();
			}
		}

		private void startOffTouchScreen()
		{
			// Blocks touches while active.
			this.bokosukaOffTouchScreen.SetActive(true);
		
		}

		private void endOffTouchScreen()
		{
			this.bokosukaOffTouchScreen.SetActive(false);
		
		}

		/// <summary>
		/// Fades out and opens the web portal scene additively over the stage.
		/// </summary>
		private void LoadWebPortalScene(string url, bool isLoadWaitEnable = true)
		{
			Main.FadeManager.FadeOut(0.1f);
			WebViewPortalSceneArg arg = new WebViewPortalSceneArg(url, isLoadWaitEnable);
			Main.SceneControl.loadScene("WebViewPortal", UnityEngine.SceneManagement.LoadSceneMode.Additive, arg, false);
		}
		
		private void OpenNews()
		{
			// News opens at most once per calendar day of server time compared with the saved
			// date, and only with network. The date is saved before the page loads.
			DateTime now = SingletonMonoBehaviour<ServerTime>.Instance.GetNow();

			DateTime old = Main.SaveManager.PlayInfo.LastNewsDate;
			bool isDifferentDay =  !(now.Year == old.Year && now.Month == old.Month && now.Day == old.Day);
			if(isDifferentDay && NetworkCheker.CheckNetworkReachability()) {
				// 最終日時を更新
				Main.SaveManager.PlayInfo.LastNewsDate = now;
				Main.SaveManager.PlayInfo.Save();

				LoadWebPortalScene("https://news.example/news");
				state = State.News;
			} else {
				state = State.LoginBonus;
			}
		}

		/// <summary>
		/// ボコスカ中に何回か心拍のSEを流す
		/// </summary>
		private void LoopPlaySEBokosukaHeartbeat()
		{
			// The heartbeat interval shrinks as time runs out: (remaining/total)^1.15, clamped to
			// 0.2–1 s. With 5 of 10 seconds left it is about 0.45 s.
			this.bokosukaSeTimer -= UnityEngine.Time.deltaTime;
			if(this.bokosukaSeTimer <= 0) {
				float remainTimer = this.bokosukaTime - this.bokosukaTimer;
				Main.AudioManager.PlaySe("SE_BTL_BOKOSUKA_0002");
				float timer = UnityEngine.Mathf.Pow(remainTimer/this.bokosukaTime, 1.15f);
				this.bokosukaSeTimer = Mathf.Clamp(timer, 0.2f, 1);
			}
		}

		/// <summary>
		/// 敵のプールを再生成する
		/// </summary>
		private void CreateEnemyPool()
		{
			// The old pool is detached, unregistered from PoolManager and destroyed before a new
			// one is built, with memory released afterwards.
			if(this.EnemyPool != null) {
				var enemyPool = this.EnemyPool.GetComponent<PathologicalGames.SpawnPool>();
				this.EnemyPool.transform.SetParent(null);
				PathologicalGames.PoolManager.Pools.Remove(enemyPool);

				GameObject.Destroy(this.EnemyPool.gameObject);

				enemyPool = null;
				this.EnemyPool = null;

				Main.SceneControl.ReleaseMemoryGCclear();
			}
		
			List<string> zakoFileNameList = new List<string>();
			var preload = (GameObject)Main.LoadManager.Load("Prefabs/EnemyPool");
			
			this.EnemyPool = (GameObject)UnityEngine.Object.Instantiate(preload);
			this.EnemyPool.transform.SetParent(GameObject.Find("Scene_Root").transform);
			
			// One prefab pool is made per distinct file name across the normal, boss and bonus
			// enemies of every stage in the area. The name list keeps shared prefabs from being
			// registered twice.
			foreach(StageData stageData in this.Area.AreaData.StageData) {
				foreach(EnemyData zakoData in stageData.Zako) {
					if(zakoFileNameList.Contains(zakoData.FileName) == false) {
						this.CreateEnemyPoolSub(zakoData.FileName);
						zakoFileNameList.Add(zakoData.FileName);
					}	
				}
				if(zakoFileNameList.Contains(stageData.Boss.FileName) == false) {
					this.CreateEnemyPoolSub(stageData.Boss.FileName);
					zakoFileNameList.Add(stageData.Boss.FileName);
				}
				if(zakoFileNameList.Contains(stageData.Bonus.FileName) == false) {
					this.CreateEnemyPoolSub(stageData.Bonus.FileName);
					zakoFileNameList.Add(stageData.Bonus.FileName);
				}
			}

			zakoFileNameList = null;
			Main.SceneControl.ReleaseMemoryGCclear();
		}

		/// <summary>
		/// 敵のプール作成
		/// </summary>
		private void CreateEnemyPoolSub(string fileName)
		{
			// Each enemy prefab gets one preloaded instance and a limit of one. With limitFIFO,
			// spawning past the limit reuses the oldest instance.
			GameObject enemy_object = (GameObject)Resources.Load("Prefabs/Enemy/" + fileName);
			PathologicalGames.PrefabPool enemypoolInfo = new PathologicalGames.PrefabPool(enemy_object.transform);
			enemypoolInfo.preloadAmount = 1;
			enemypoolInfo.preloadTime = false;
			enemypoolInfo.limitInstances = true;
			enemypoolInfo.limitAmount = 1;
			enemypoolInfo.limitFIFO = true;
			enemypoolInfo.cullDespawned = false;
			enemypoolInfo._logMessages = false;
			this.EnemyPool.GetComponent<PathologicalGames.SpawnPool>().CreatePrefabPool(enemypoolInfo);
		}

		/// <summary>
		/// ステージタップ時のキャラの攻撃ボイス
		/// </summary>
		private void PlayVoiceTapAttack()
		{
			// Plays a tap voice only if more than half a second has passed since the last one.
			if(this.VoicePlayWaitTime > 0.5f) {
				this.VoicePlayWaitTime = 0;
				string voiceName = VoiceSelector.getVoiceName(VoiceSelector.VoiceSelectType.attack1);
				Main.AudioManager.PlayVoice(voiceName);
			}
		}

		/// <summary>
		/// エリアクリア時のボイス
		/// </summary>
		private void playVoiceAreaClear()
		{
			var voiceName = VoiceSelector.getVoiceName(VoiceSelector.VoiceSelectType.areaclear1);
			Main.AudioManager.PlayVoice(voiceName);
		}

		/// <summary>
		/// メインメニューが開いていれば、閉じる
		/// </summary>
		private void CloseMainMenu()
		{
			// The option menu is checked first, and at most one menu is closed.
			var optionMenu = GameObject.Find("OptionMenu");
			if(optionMenu != null) {
				optionMenu.GetComponent<OptionMenuController>().OnBattleButton();
				return; 
			}
			
			var topMenu = GameObject.Find("TopMenu");
			if(topMenu != null) {
				topMenu.GetComponent<MainMenuController>().OnBattleButton();
				return;
			}
			
		}

		/// <summary>
		/// 休憩時間と獲得ゴールドを更新した後、ボーナスボタンの状態を更新する
		/// </summary>
		private IEnumerator CheckRestBonus()
		{
			// Waits until the area and registry exist and server time has moved past the captured
			// value, then measures rest time from LastSleepTime.
			DateTime nowDateTime = SingletonMonoBehaviour<ServerTime>.Instance.GetNow();
			while(this.Area == null || null == Main.Registry ||  nowDateTime == SingletonMonoBehaviour<ServerTime>.Instance.GetNow()) { 
				yield return null;
			}
			nowDateTime = SingletonMonoBehaviour<ServerTime>.Instance.GetNow();

			var restBonusData = Main.SaveManager.RestBonus;
			var stageCommon   = Main.MasterDataManager.GetStageCommonParameter();
			var troopsCommon  = Main.MasterDataManager.GetTroopsCommonParameter();

			// Negative whenever LastSleepTime is still DateTime.MaxValue, so such a check falls
			// below the minimum and adds no gold.
			TimeSpan       restTime     = nowDateTime - restBonusData.LastSleepTime;
			BigInteger     alreadyGetGold = BigInteger.Parse(restBonusData.TotalGetGold);

		
			// Below svgold_time_min no gold is added. The icon reflects the stored total, and size
			// thresholds are percentages of svgold_time_max: a max of 600 and a small share of 30
			// give 180 minutes.
			if(restTime.TotalMinutes < stageCommon.svgold_time_min) {	// ボーナスボタンが出るまでの時間に達していなかったら
				if(alreadyGetGold == 0) {
					restBonusButton.SetState(RestBonusButton.State.None);
				} else {												// ボーナスが獲得できている場合
					if(restBonusData.TotalRestTime < stageCommon.svgold_time_max*stageCommon.svgold_icon_s_time/100.0f) {
						restBonusButton.SetState(RestBonusButton.State.Small);
					} else if(restBonusData.TotalRestTime < stageCommon.svgold_time_max*stageCommon.svgold_icon_m_time/100.0f) {
						restBonusButton.SetState(RestBonusButton.State.Middle);
					} else {
						restBonusButton.SetState(RestBonusButton.State.Big);
					}
				}
				// 最終休憩日時をリセット
				if(restBonusData.LastSleepTime != DateTime.MaxValue) {
					// Marks the rest as consumed so the same period is never counted twice.
					restBonusData.LastSleepTime = DateTime.MaxValue;
					restBonusData.Save();
				}
				yield break;
			}

			// ここから休憩時間に伸びた分の獲得ゴールドの計算
			double currentRestMinutes = 0;
			// Only minutes beyond the minimum count, added to the time already credited.
			double restTotalMinutes = restBonusData.TotalRestTime + restTime.TotalMinutes - stageCommon.svgold_time_min;
			// Total credited rest is capped at the maximum; for example a max of 600 with 500
			// already stored allows only 100 more minutes, and 600 is stored.
			if(restTotalMinutes > stageCommon.svgold_time_max) {
				currentRestMinutes = stageCommon.svgold_time_max - restBonusData.TotalRestTime;
				restTotalMinutes = stageCommon.svgold_time_max;
			} else {
				currentRestMinutes = restTime.TotalMinutes - stageCommon.svgold_time_min;
			}
			// 最終休憩日時をリセット
			restBonusData.LastSleepTime = DateTime.MaxValue;

			// Fixed-point scale that lets fractional factors be applied to BigInteger damage.
			const int SCALE = 100000;

			// 基本金額 = (型板ゴールド定数1 + 型板ゴールド定数2 * 現在ステージ数)
			double getGoldMultiply = stageCommon.emy_gold1 + stageCommon.emy_gold2*Area.StageNum;

			// 計測開始
			int    gotOrb = 0;
			// State of the simulated offline fight, whose enemy is replaced after each kill.
			BigInteger    zakoHp = 0;
			EnemyData virtualEnemy = null;
			BigInteger    virtualDamage = 0;
			float tempDec = troopsCommon.auto_atk_decr_off * (float)SCALE;
			// The reduction factor scaled to an integer: 0.25 becomes 25000, so
			// damage*25000/100000 keeps a quarter.
			BigInteger bigIntDec = (BigInteger)((long)tempDec);
			int    currentSupportNum = this.UnlockSupportNum;
			double lastAppearedTime = 0;
			double totalSupportAttackNum = 0;
			float  anps = 0;
			// Attacks per second of the unlocked supports: intervals of 2 and 4 seconds give 0.5 +
			// 0.25 = 0.75.
			foreach(SupportSlot supportData in Main.Registry.BattleStatus.Status.SupportSlot) {
				if(supportData.UnitID != 0 && supportData.IsLock == false) {
					CharacterMasterData charaData = Main.MasterDataManager.GetCharacterMasterData(supportData.UnitID);
					anps += 1.0f / charaData.char_atk_intvl;
				}
			}

			double simTime = 0;
			// Steps through the credited rest in auto_atk_time_off increments, hitting a virtual
			// enemy each step.
			while(simTime < 60.0 * currentRestMinutes) {

				// サポートが全部解禁されていたら飛ばす
				if(this.UnlockSupportNum == this.SupportMax) {
					// UnlockSupportNum can rise inside the loop, as checked below, and simulation
					// stops once every support is unlocked.
					break;
				}

				// 敵がいなかったら出現させる
				if(virtualEnemy == null) {
					// A new virtual enemy takes the current stage's normal-enemy HP and the
					// reduced tap damage for its attribute.
					virtualEnemy = Area.GetEnemyRandom(true);
					zakoHp = Area.AreaData.StageData[Area.LocalStageNum].ZakoHP;
					virtualDamage = Main.Registry.BattleStatus.AnalyzeData.GetTapDamage(virtualEnemy.Attribution) * bigIntDec / SCALE;
				}

				// 敵がいるのでダメージを想定
				if(zakoHp < virtualDamage) {
					// 敵を倒したと判定できたら属性収集
					virtualEnemy = null;

					// The drop probability is a percentage that may exceed 100. Each 100
					// guarantees one orb and the rest is a final roll, so 250 gives two orbs plus
					// a 50% chance of a third.
					float dropProbability = BattleCalculator.CalcDropElementProbability(null);
					while(0.0f < dropProbability) {
						float random = UnityEngine.Random.Range(0f, 100f);
						if(random <= dropProbability) {
							AttributeType type = BattleCalculator.CalcDropElementType();
							this.elementOrbManager.AddElementOrb(type, 1);
							gotOrb++;
						}
						dropProbability -= 100f;
					}

					// When an unlock happened, attacks so far are banked at the old rate, and the
					// rate is recomputed from the now-unlocked slots.
					if(currentSupportNum != this.UnlockSupportNum) {
						totalSupportAttackNum += (simTime - lastAppearedTime) * anps;
						anps = 0;
						
						foreach(SupportSlot supportData in Main.Registry.BattleStatus.Status.SupportSlot) {
							if(supportData.UnitID != 0 && supportData.IsLock == false) {
								CharacterMasterData charaData = Main.MasterDataManager.GetCharacterMasterData(supportData.UnitID);
								anps += 1.0f / charaData.char_atk_intvl;
							}
						}
						
						currentSupportNum = this.UnlockSupportNum;
						lastAppearedTime = simTime;
					}
					
				} else {
					// 倒せない場合はHPを減らす
					zakoHp -= virtualDamage;
				}

				// タイムプラス
				simTime += troopsCommon.auto_atk_time_off;
			}

			// Banks the attacks from the last rate change to the end of the credited time.
			totalSupportAttackNum += (60.0 * currentRestMinutes - lastAppearedTime) * anps;
			
			// 金額の計算
			getGoldMultiply *= (totalSupportAttackNum * SCALE / 5.0);
			// Gold is one fifth of support damage per simulated attack times the base multiplier.
			// A base of 2, 100 attacks and damage 50 give 50*2*100/5 = 2000.
			BigInteger currentGetGold = Main.Registry.BattleStatus.AnalyzeData.GetSupportDamage(this.attackAttribute) * (BigInteger)((long)getGoldMultiply) / SCALE;
			alreadyGetGold += currentGetGold;
			// Stored as a decimal string and parsed back with BigInteger.Parse.
			restBonusData.TotalGetGold = alreadyGetGold.ToString();

			if(alreadyGetGold == 0) {												// 最終獲得ゴールドが０だったら
				restBonusButton.SetState(RestBonusButton.State.None);
				// This branch only runs when no gold is banked, so currentGetGold is 0 and the
				// rest time is saved only if orbs were collected.
				if(currentGetGold > 0 || gotOrb > 0) {									// 何かを獲得できていたら 休憩時間を確定して保存する
					restBonusData.TotalRestTime = restTotalMinutes;
				}
			} else {																// ボーナスが獲得できている場合
				// With gold banked, the capped total time is saved and picks the icon size.
				restBonusData.TotalRestTime = restTotalMinutes;
				if(restTotalMinutes < stageCommon.svgold_time_max*stageCommon.svgold_icon_s_time/100.0f) {
					restBonusButton.SetState(RestBonusButton.State.Small);
				} else if(restTotalMinutes < stageCommon.svgold_time_max*stageCommon.svgold_icon_m_time/100.0f) {
					restBonusButton.SetState(RestBonusButton.State.Middle);
				} else {
					restBonusButton.SetState(RestBonusButton.State.Big);
				}
			}
			// Saves the cleared LastSleepTime together with any updated totals.
			restBonusData.Save();
		}


		/// <summary>
		/// ランキング更新のコールバック.
		/// </summary>
		private void UpdateRankingCallback(byte[] result, string errMsg)
		{
			// On error, a retry dialog is offered while the ranking is still open; a retry resends
			// the current stage number.
			DateTime nowDt = SingletonMonoBehaviour<ServerTime>.Instance.GetNow();
			if(errMsg != null) {
				if(nowDt <= Main.RankingManager.EndDateTime) {
					GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open("接続エラー\n\n" + "サーバーに接続できません。\nリトライしますか？", InfomationMenu.ButtonType.ok_cancel, 
					delegate(InfomationMenu.Message msg) {
						if(msg == InfomationMenu.Message.Ok) {
							Main.RankingManager.UpdateRanking(this.area.StageNum,UpdateRankingCallback);
						}
					}, TextAnchor.MiddleLeft);
				}
				return;
			}
	
					
			string temp = global::System.Text.Encoding.UTF8.GetString(result);
			JsonRankingUpdate updateResult = JsonUtility.FromJson<JsonRankingUpdate>(temp);
			// The entry picked out by the response is remembered by its two values before sorting
			// moves it.
			int currentArea = updateResult.rw[updateResult.of].s;
			string currentDt = updateResult.rw[updateResult.of].d;

			// The comparator puts larger values of the first field first and breaks ties by
			// parsing the second field, earlier first.
			Array.Sort(updateResult.rw,
				delegate(JsonRankingRanker a, JsonRankingRanker b) {
					int scoreSub = b.s - a.s;
					return scoreSub == 0 ? /*日付が古い方が上*/DateTime.Parse(a.d).CompareTo(DateTime.Parse(b.d)) : scoreSub;
			});

			
			// The rank is the first position matching both remembered values, or 1 if none
			// matches.
			int rank = 1;
			for(int i = 0; i < updateResult.rw.Length; i++) {
					if(currentArea == updateResult.rw[i].s
					&& currentDt == updateResult.rw[i].d) {
					rank = i + 1;
				break;// 自分の順位が見つかった
			}
			}


			// ランキングの更新
			this.rankingButton.UpdateRank(rank);
		}

		/// <summary>
		/// Only StopActiveSkillTimer sets the flag. Every other kind clears it, including the Stop
		/// and End sent around the bonus round.
		/// </summary>
		private void HandleStopSkillTimer(object sender,Game.Application.Event.StopSkillTimerArgs e)
		{
			if(e.Event == StopSkillTimerArgs.EventKind.StopActiveSkillTimer) {
				isStopSkillTimer = true;
			} else {
				isStopSkillTimer = false;
			}
		}
    }
}
