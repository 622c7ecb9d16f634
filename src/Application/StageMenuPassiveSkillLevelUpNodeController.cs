/*
 * Drives one passive-skill level-up node in the stage menu, bound by Initialize to a party slot
 * and a skill index (0 or 1). Initialize caches the leader's unit data, the skill master row, the
 * skill-manager handle and the gold costs for 1, 10 and 100 more levels, then fills every text and
 * icon. The current level is never stored here: every refresh reads it back from the battle status
 * registry through GetPassiveSkillLevel. A purchase adds levels in the battle status, pushes the
 * new level to the skill manager and unit data, spends gold, then UpdateLevelCommon recomputes
 * costs and texts and sends a level-up event. Each frame, Update recolours the buttons by
 * affordability and counts down the timer that keeps the extra buttons shown, using the StageScene
 * that Start looks up.
 */
using Game.System.Accessor;
using Game.System.Utility;
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;
using Game.Application.Utility;

namespace Game.Application
{
	/// <summary>
	/// ステージメニューのパッシブスキルレベル強化ノードコントローラ
	/// </summary>
	public class StageMenuPassiveSkillLevelUpNodeController : MonoBehaviour
	{
		/// <summary>ノードではなくORの小ボタンを使ったときの表示時間(毎フレーム減算)</summary>
		private const float ADD_BUTTON_DISP_TIME = 2f;

		[SerializeField] private Text SkillNameText;
		[SerializeField] private Text LevelNumText;
		/// <summary>
		/// Cost labels for the single, 10-level and 100-level purchases, filled from nextGold,
		/// nextGold10 and nextGold100.
		/// </summary>
		[SerializeField] private Text NextGoldNumText;
		[SerializeField] private Text NextGoldNum10Text;
		[SerializeField] private Text NextGoldNum100Text;
		[SerializeField] private TextScrollController DiscText;
		[SerializeField] private Text ButtonText;
		[SerializeField] private Text NextStatusText;
		[SerializeField] private Image UnitIconImage;
		[SerializeField] private Image SkillIconImage;
		[SerializeField] private Image LevelUpButtonImage;
		[SerializeField] private Image LevelUpButton10Image;
		[SerializeField] private Image LevelUpButton100Image;
		[SerializeField] private Image CoverImage;
		/// <summary>
		/// Put on CoverImage while the level is 0; any higher level switches it back to
		/// Image.defaultGraphicMaterial.
		/// </summary>
		[SerializeField] private Material LockMaterial;
		/// <summary>
		/// Shown by a long press and hidden by UpdateDispAddButton once addButtonDispTimer drops
		/// below zero, or when the node is disabled.
		/// </summary>
		[SerializeField] private GameObject AddButtionContent;
		/// <summary>
		/// Badge shown only while the level is 0 and the single-level cost is affordable.
		/// </summary>
		[SerializeField] private GameObject NewContent;

		/// <summary>
		/// Party slot index, used to address battle status, the deck alliance entry and the stage
		/// character for this node.
		/// </summary>
		private int slotNo;
		private int skillNo;

		private StageScene stageScene;
		private UnitData unitDataCache;
		private PassiveSkillMaster passiveSkillMasterCache;
		/// <summary>
		/// Cost caches, valid only until the level changes; CalcNextGoldCache must run after every
		/// level change or buttons and labels show stale prices.
		/// </summary>
		private BigInteger nextGold;
		private BigInteger nextGold10;
		private BigInteger nextGold100;
		/// <summary>
		/// Seconds left before the extra buttons hide; isEnableAddButton records whether they are
		/// currently shown, so SetDispOnAddButton runs only on show/hide transitions.
		/// </summary>
		private float addButtonDispTimer;
		private bool isEnableAddButton;
		/// <summary>
		/// Set on press-down and cleared by a long press, so releasing after a long press opens the
		/// extra buttons without also buying a level.
		/// </summary>
		private bool isEnableLevelUpButton;

		/// <summary>
		/// Skill-manager handle for this slot and skill; -1 until Initialize fetches it.
		/// </summary>
		private int handle;


		//==============================================================================
		// Unityコールバック

		//------------------------------------------------------------------------------
		/// <summary>
		/// 無効時のコールバックメソッド
		/// </summary>
		private void OnDisable()
		{
			// The timer and isEnableAddButton are not touched here; Update re-shows the badge next
			// frame if level 0 and enough gold still hold.
			SetDispOnAddButton(false);
			NewContent.SetActive(false);
		}

		//------------------------------------------------------------------------------
		/// <summary>
		/// 最初のフレーム更新前に１度だけ呼ばれる
		/// </summary>
		private void Awake()
		{
			// エディターで変数設定をしていない部分の初期化
			this.handle = -1;
			this.addButtonDispTimer = 0f;
			this.isEnableAddButton = false;
		}

		//------------------------------------------------------------------------------
		/// <summary>
		/// 最初のアップデート直前に呼ばれる
		/// </summary>
		private void Start()
		{
			// The root must have a direct child named Scene carrying StageScene, because every
			// gold check in this class goes through it.
			Transform rootT = this.transform.GetRootTransform();
			this.stageScene = rootT.Find( "Scene" ).GetComponent<StageScene>();

			// Paints button colours and the cover once before the first Update.
			UpdateLevelUpButtonImageColor();
			UpdateCoverImageColor();
		}

		//------------------------------------------------------------------------------
		/// <summary>
		/// 毎フレーム呼び出されるメソッド
		/// </summary>
		private void Update()
		{
			UpdateLevelUpButtonImageColor();
			UpdateDispAddButton();
		}

		//==============================================================================
		// 関数

		//------------------------------------------------------------------------------
		/// <summary>
		/// ノードの初期化
		/// </summary>
		/// <param name="partyData">パーティデータ</param>
		/// <param name="skillNo">スキルNo(0or1)</param>
		public void Initialize( PartyData partyData, int skillNo )
		{
			this.slotNo = partyData.SlotNo;
			this.skillNo = skillNo;
			// The leader's unit data must be cached first, because GetPassiveSkillId reads its
			// PassiveSkillIDs.
			this.unitDataCache = Main.Registry.UnitData.GetUnitData( partyData.LeaderID );
			this.passiveSkillMasterCache = Main.MasterDataManager.GetPassiveSkillMaster( GetPassiveSkillId() );

			this.handle = Main.SkillManager.GetPassiveSkillHandle( this.slotNo, this.skillNo );

			// Costs are computed before UpdateNextGoldNumText, which only formats the cached
			// values.
			CalcNextGoldCache();
			UpdateSkillNameText();
			UpdateLevelNumText();
			UpdateNextGoldNumText();
			UpdateDiscText();
			UpdateUnitIconImage();
			UpdateSkillIconImage();
			UpdateNextStatusText();

			// The badge is only hidden here; showing it for level 0 is left to
			// UpdateLevelUpButtonImageColor.
			if (GetPassiveSkillLevel() > 0) {
				this.NewContent.SetActive( false );
			}
		}
		

		//------------------------------------------------------------------------------
		/// <summary>
		/// 転生
		/// </summary>
		public void Prestige()
		{
			// Prestige can arrive before Start has run, so the scene is looked up here as well.
			if( this.stageScene == null )
			{
				Transform rootT = this.transform.GetRootTransform();
				this.stageScene = rootT.Find( "Scene" ).GetComponent<StageScene>();
			}
			//レベルを0にする

			//バトルステータスを更新
			Main.SkillManager.UpdatePassiveSkillLevel( this.handle, 0 );

			//ユニットデータを更新
			this.unitDataCache.UpdatePassiveSkillLevel( skillNo, 0 );

			// These refreshes read the level from battle status, not from the values just written
			// to the skill manager and unit data.
			UpdateLevelUpButtonImageColor();
			UpdateCoverImageColor();

			CalcNextGoldCache();
			UpdateSkillNameText();
			UpdateLevelNumText();
			UpdateNextGoldNumText();
			UpdateDiscText();
			UpdateUnitIconImage();
			UpdateSkillIconImage();
			UpdateNextStatusText();

			if (GetPassiveSkillLevel() > 0) {
				this.NewContent.SetActive( false );
			}
		}

		//------------------------------------------------------------------------------
		/// <summary>
		/// レベルアップボタン長押し時の処理
		/// </summary>
		public void OnLongPressLevelUpButton()
		{
			// The content appears at once; on the next frame UpdateDispAddButton sees a positive
			// timer and marks it shown.
			this.AddButtionContent.SetActive( true );

			this.addButtonDispTimer = ADD_BUTTON_DISP_TIME;

			// Cancels the press begun in OnLevelUpButtonDown, so the following click does not buy.
			this.isEnableLevelUpButton = false;
		}

		//------------------------------------------------------------------------------
		/// <summary>
		/// レベルアップボタン押下開始時の処理
		/// </summary>
		public void OnLevelUpButtonDown()
		{
			// Arms the single-level purchase; a long press clears it again before release.
			this.isEnableLevelUpButton = true;
		}

		//------------------------------------------------------------------------------
		/// <summary>
		/// レベルアップボタン押下時の処理
		/// </summary>
		public void OnPushLevelUpButton()
		{
			// Needs both the armed press and enough gold; for example with nextGold 500 and 499
			// gold, nothing changes.
			if( this.isEnableLevelUpButton && this.stageScene.GoldManager.HaveGold( this.nextGold ) )
			{
				// Level is captured before the add so the event can carry both old and new values.
				int prevLevel = GetPassiveSkillLevel();
				//バトルステータスを更新
				Main.Registry.BattleStatus.Status.AddPassiveSkillLevel( this.slotNo, this.skillNo, 1 );
				// The new level is read back from battle status rather than computed as prevLevel
				// + 1.
				int currentLevel = GetPassiveSkillLevel();
				Main.SkillManager.UpdatePassiveSkillLevel( this.handle, currentLevel );

				//ユニットデータを更新
				this.unitDataCache.UpdatePassiveSkillLevel( skillNo, currentLevel );

				//ゴールドを使用
				this.stageScene.GoldManager.UseGold( this.nextGold );

				UpdateLevelCommon(prevLevel);

				Main.AudioManager.PlaySe( "SE_MENU_LEVELUP_0001" );
				playVoiceLevelUp();
			}
		}

		//------------------------------------------------------------------------------
		/// <summary>
		/// レベルアップボタン押下時の処理
		/// </summary>
		public void OnPushLevelUp10Button()
		{
			// Only gold is checked here, not the press flag; the timer is reset below whether or
			// not the purchase went through, so each tap keeps the extra buttons up for another 2
			// seconds.
			if (this.stageScene.GoldManager.HaveGold( this.nextGold10 ))
			{
				int prevLevel = GetPassiveSkillLevel();
				//バトルステータスを更新
				Main.Registry.BattleStatus.Status.AddPassiveSkillLevel( this.slotNo, this.skillNo, 10 );
				int currentLevel = GetPassiveSkillLevel();
				Main.SkillManager.UpdatePassiveSkillLevel( this.handle, currentLevel );

				//ユニットデータを更新
				this.unitDataCache.UpdatePassiveSkillLevel( skillNo, currentLevel );

				//ゴールドを使用
				this.stageScene.GoldManager.UseGold( this.nextGold10 );

				UpdateLevelCommon(prevLevel);

				Main.AudioManager.PlaySe( "SE_MENU_LEVELUP_0001" );
				playVoiceLevelUp();
			}

			//ボタンを表示する時間リセット
			this.addButtonDispTimer = ADD_BUTTON_DISP_TIME;
		}

		//------------------------------------------------------------------------------
		/// <summary>
		/// レベルアップボタン押下時の処理
		/// </summary>
		public void OnPushLevelUp100Button()
		{
			// Same flow as the 10-level handler, spending the summed cost of 100 consecutive
			// levels.
			if (this.stageScene.GoldManager.HaveGold( this.nextGold100 ))
			{
				int prevLevel = GetPassiveSkillLevel();
				//バトルステータスを更新
				Main.Registry.BattleStatus.Status.AddPassiveSkillLevel( this.slotNo, this.skillNo, 100 );
				int currentLevel = GetPassiveSkillLevel();
				Main.SkillManager.UpdatePassiveSkillLevel( this.handle, currentLevel );

				//ユニットデータを更新
				this.unitDataCache.UpdatePassiveSkillLevel( skillNo, currentLevel );

				//ゴールドを使用
				this.stageScene.GoldManager.UseGold( this.nextGold100 );

				UpdateLevelCommon(prevLevel);

				Main.AudioManager.PlaySe( "SE_MENU_LEVELUP_0001" );
				playVoiceLevelUp();
			}

			//ボタンを表示する時間リセット
			this.addButtonDispTimer = ADD_BUTTON_DISP_TIME;
		}

		//------------------------------------------------------------------------------
		/// <summary>
		/// レベルアップ後の共通処理
		/// </summary>
		private void UpdateLevelCommon(int prevLevel)
		{
			// Costs are recalculated first so the labels show the new prices; button colours are
			// left to the next Update.
			CalcNextGoldCache();
			UpdateNextGoldNumText();
			UpdateLevelNumText();
			UpdateNextStatusText();
			UpdateDiscText();
			UpdateCoverImageColor();

			// The event carries the previous and current level plus slot and skill index, so
			// listeners can tell how many levels were gained.
			var eventArgs = new Game.Application.Event.OnLevelUpEventArgs();
			eventArgs.SetPassiveSkillPrameter( prevLevel, GetPassiveSkillLevel(), this.slotNo, this.skillNo );
			Main.EventManager.SendLevelUpEvent( this, eventArgs );
		}

		//------------------------------------------------------------------------------
		/// <summary>
		/// スキル名のテキストを更新する
		/// </summary>
		private void UpdateSkillNameText()
		{
			// Skill name comes from the text table through the master row's text id.
			SkillNameText.text = Main.TextManager.GetText( this.passiveSkillMasterCache.psv_skill_text_id, false );
		}

		//------------------------------------------------------------------------------
		/// <summary>
		/// レベル数のテキストを更新する
		/// </summary>
		private void UpdateLevelNumText()
		{
			LevelNumText.text = GetPassiveSkillLevel().ToString();
		}

		//------------------------------------------------------------------------------
		/// <summary>
		/// 次レベルになるのに必要なゴールドをキャッシュする
		/// </summary>
		private void CalcNextGoldCache()
		{
			int passiveSkillLevel = GetPassiveSkillLevel();
			// The cost to go from level L to L+1 is the calculator's value at L; the 10-level
			// price sums levels L..L+9 and the 100-level price L..L+99, e.g. at level 3 nextGold10
			// = C(3)+…+C(12).
			this.nextGold = BattleCalculator.CalcPassiveSkillNextLevelGold( GetPassiveSkillId(), passiveSkillLevel );
			this.nextGold10 = 0;
			for (var i = 0; i < 10; ++i) {
				this.nextGold10 += Game.Application.Utility.BattleCalculator.CalcPassiveSkillNextLevelGold(GetPassiveSkillId(), passiveSkillLevel+i);
			}
			this.nextGold100 = 0;
			for (var i = 0; i < 100; ++i) {
				this.nextGold100 += Game.Application.Utility.BattleCalculator.CalcPassiveSkillNextLevelGold(GetPassiveSkillId(), passiveSkillLevel+i);
			}
		}

		//------------------------------------------------------------------------------
		/// <summary>
		/// 次のレベルアップに必要なゴールドのテキストを更新する
		/// </summary>
		private void UpdateNextGoldNumText()
		{
			// Each BigInteger is turned into its decimal string before
			// ConvertToShrinkNumerationJPN formats it.
			NextGoldNumText.text = this.nextGold.ToString().ConvertToShrinkNumerationJPN();
			NextGoldNum10Text.text = this.nextGold10.ToString().ConvertToShrinkNumerationJPN();
			NextGoldNum100Text.text = this.nextGold100.ToString().ConvertToShrinkNumerationJPN();
		}

		//------------------------------------------------------------------------------
		/// <summary>
		/// 説明文のテキストを更新する
		/// </summary>
		private void UpdateDiscText()
		{
			int passiveSkillLevel = GetPassiveSkillLevel();
			float effectValue;
			// At level 0 the description shows the skill's InitialValue; from level 1 on it shows
			// the current EffectValue.
			if( passiveSkillLevel != 0 ) {
				effectValue = Main.SkillManager.GetPassiveSkillData( this.handle ).EffectValue;
			} else {
				effectValue = Main.SkillManager.GetPassiveSkillData( this.handle ).InitialValue;
			}

			string discText = Main.TextManager.GetText( this.passiveSkillMasterCache.psv_skill_result_id, false );
			// The "%S" placeholder gets the value with at most two decimals, e.g. 1.234 becomes
			// "1.23" and 2.0 becomes "2".
			discText = discText.Replace( "%S", effectValue.ToString( "0.##" ) );

			DiscText.SetText( discText );
		}

		//------------------------------------------------------------------------------
		/// <summary>
		/// レベルアップ後のステータス増加値の更新
		/// </summary>
		private void UpdateNextStatusText()
		{
			// 0レベルの場合は次のレベルは表示しない
			int passiveSkillLevel = GetPassiveSkillLevel();
			// At level 0 the button reads as unlock and no next-level gain is shown.
			if( passiveSkillLevel == 0 )
			{
				//アンロックするのでレベル1にすすめる
				ButtonText.text = "アンロック";
				NextStatusText.text = string.Empty;
			}
			else
			{
				//現在のレベル倍率と次のレベルの倍率を計算して比較
				//引き上がりのパーセンテージを作り、表示する

				ButtonText.text = "レベルアップ";
				//現在の倍率
				var passiveSkillData = Main.SkillManager.GetPassiveSkillData( handle );
				// The gain is the difference between consecutive levels, e.g. CalcEffectValue(4) =
				// 1.2 and (5) = 1.5 display as "+0.3".
				float nowRatio = passiveSkillData.CalcEffectValue( passiveSkillLevel );
				float nextRatio = passiveSkillData.CalcEffectValue( passiveSkillLevel + 1 );
				float buff = nextRatio - nowRatio;

				NextStatusText.text = "+" + buff.ToString( "0.##" );
			}
		}

		//------------------------------------------------------------------------------
		/// <summary>
		/// ユニットアイコンのイメージを更新する
		/// </summary>
		private void UpdateUnitIconImage()
		{
			string path = GetUnitIconImagePath();
			// The unit icon path depends only on the cached unit's ID.
			UnitIconImage.sprite = Main.LoadManager.Load<Sprite>( path );
		}

		//------------------------------------------------------------------------------
		/// <summary>
		/// スキルアイコンのイメージを更新する
		/// </summary>
		private void UpdateSkillIconImage()
		{
			string path = GetSkillIconImagePath( this.skillNo );
			SkillIconImage.sprite = Main.LoadManager.Load<Sprite>( path );
		}

		//------------------------------------------------------------------------------
		/// <summary>
		/// レベルアップボタンのイメージの色を更新する
		/// </summary>
		private void UpdateLevelUpButtonImageColor()
		{
			// プレステージで0に戻ったら表示させる
			if (GetPassiveSkillLevel() > 0) {
				// A skill above level 0 never shows the badge.
				this.NewContent.SetActive( false );
			}

			// Each button turns white when its cached cost is affordable and gray otherwise; the
			// badge needs level 0 and an affordable single-level cost, and goes off as soon as
			// gold falls short.
			if (this.stageScene.GoldManager.HaveGold( this.nextGold )) {
				this.LevelUpButtonImage.color = Color.white;
				if (GetPassiveSkillLevel() == 0) {
					this.NewContent.SetActive( true );
				}
			}
			else {
				this.LevelUpButtonImage.color = Color.gray;
				this.NewContent.SetActive( false );
			}
			if (this.stageScene.GoldManager.HaveGold( this.nextGold10 )) {
				this.LevelUpButton10Image.color = Color.white;
			}
			else {
				this.LevelUpButton10Image.color = Color.gray;
			}
			if (this.stageScene.GoldManager.HaveGold( this.nextGold100 )) {
				this.LevelUpButton100Image.color = Color.white;
			}
			else {
				this.LevelUpButton100Image.color = Color.gray;
			}
		}

		//------------------------------------------------------------------------------
		/// <summary>
		/// ボタン表示の更新
		/// </summary>
		private void UpdateDispAddButton()
		{
			// A positive timer with the content not yet marked shown turns it on once.
			if( 0f < this.addButtonDispTimer && this.isEnableAddButton == false )
			{
				this.isEnableAddButton = true;
				this.SetDispOnAddButton( true );
			}

			if( this.isEnableAddButton == true )
			{
				// Counts down by frame time, so with ADD_BUTTON_DISP_TIME at 2 the content hides
				// about 2 seconds after the last reset.
				this.addButtonDispTimer -= Time.deltaTime;
				if( this.addButtonDispTimer < 0f )
				{
					this.isEnableAddButton = false;
					this.SetDispOnAddButton( false );
				}
			}
			
		}

		//------------------------------------------------------------------------------
		/// <summary>
		/// リーダーカバーの色を更新
		/// </summary>
		private void UpdateCoverImageColor()
		{
			int passiveSkillLevel = GetPassiveSkillLevel();

			// Level 0 counts as locked, so the cover takes LockMaterial until the first level is
			// bought.
			if( passiveSkillLevel == 0 )
			{
				this.CoverImage.material = this.LockMaterial;
			}
			else
			{
				this.CoverImage.material = Image.defaultGraphicMaterial;
			}
		}

		//------------------------------------------------------------------------------
		/// <summary>
		/// パッシブスキルのレベルを取得
		/// </summary>
		private int GetPassiveSkillLevel()
		{
			// Battle status is the one source of the level; every other member reads it through
			// here.
			return Main.Registry.BattleStatus.Status.GetPassiveSkillLevel( this.slotNo, this.skillNo );
		}

		//------------------------------------------------------------------------------
		/// <summary>
		/// パッシブスキルのIDを取得
		/// </summary>
		private int GetPassiveSkillId()
		{
			//パッシブスキルのIDを作る
			int skillId = 0;
			// Any skillNo other than 0 or 1 yields id 0.
			switch (this.skillNo)
			{
				case 0:
					skillId = unitDataCache.PassiveSkillIDs[0];
					break;
				case 1:
					skillId = unitDataCache.PassiveSkillIDs[1];
					break;
			}
			return skillId;
		}

		//------------------------------------------------------------------------------
		/// <summary>
		/// ユニットのアイコンイメージへのパスを取得
		/// </summary>
		private string GetUnitIconImagePath()
		{
			// The ID is zero-padded to four digits, e.g. 7 becomes "ICON_CH_GROW_0007"; longer IDs
			// stay unpadded.
			string path = "Sprite/Stage/Icons/Grow_S/" + "ICON_CH_GROW_" + unitDataCache.ID.ToString("0000");

			return path;
		}

		//------------------------------------------------------------------------------
		/// <summary>
		/// スキルのアイコンイメージへのパスを取得
		/// </summary>
		private string GetSkillIconImagePath( int skillNo )
		{
			// The path depends only on the master row's icon name.
			string path = "Sprite/Stage/Icons/SkillPassive/" + this.passiveSkillMasterCache.psv_skill_icon;

			return path;
		}

		//------------------------------------------------------------------------------
		/// <summary>
		/// レベルアップボタンの表示、非表示
		/// </summary>
		private void SetDispOnAddButton( bool isDisp )
		{
			// Only toggles visibility; the timer and flag are managed by UpdateDispAddButton.
			this.AddButtionContent.SetActive( isDisp );
		}

		//------------------------------------------------------------------------------
		/// <summary>
		/// パーティの先頭ユニットのレベルアップボイスを再生する
		/// </summary>
		private void playVoiceLevelUp()
		{
			// パーティの先頭ユニットのIDを取得
			var unitId = Main.Registry.UnitData.GetUnitData(
				Main.Registry.Deck.Data.Alliance[ slotNo ].LeaderID
				).ID;

			// しゃべるボイス名を取得
			string voiceName = Game.Application.Utility.VoiceSelector.getVoiceName(
				Game.Application.Utility.VoiceSelector.VoiceSelectType.levelup,
				unitId
				);

			// ボイスを再生
			Main.AudioManager.PlayVoice( voiceName, 0 );

			// The voice unit comes from the deck's alliance entry for slotNo, not from
			// unitDataCache; the effect then runs on that slot's character through the StageScene.
			this.stageScene.StageMainCharacterController.GetCharacterScript( this.slotNo ).KAKUSEIEffect();
		}
	}
}
