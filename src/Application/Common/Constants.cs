/*
 * Collects the game's fixed values in one static class. These cover formation and skill slot
 * limits, stage spawn limits, resource folder roots, dialog texts, scenario flag labels, web page
 * addresses, save file names and per-platform version strings. Every member is a const, so its
 * value is fixed at build time. No member is computed from another, even where the numbers happen
 * to agree.
 */
using System;
using UnityEngine;

namespace Game.Application.Common
{
	/// <summary>
	/// Without an access modifier this top-level static class is internal, so only code in the same
	/// assembly can read these values, and it can never be instantiated.
	/// </summary>
	static class Constants
	{
		//<タグ>----------------------------------------------------

		public const int EMPTY_UNIT_UID         = 0; //ユニットがいなかった時のUID
		/// <summary>
		/// Both empty markers are 0, so a real unit whose UID or master data ID were 0 could not be
		/// told apart from an empty slot.
		/// </summary>
		public const int EMPTY_UNIT_ID          = 0; //ユニットがいなかった時のマスターデータID

        //<編成用>--------------------------------------------------

        public const int ALLIANCE_MAX = 1;              // アライアンス数
        /// <summary>
        /// With ALLIANCE_MAX at 1 this gives 5 parties in all, and the note requires the count to
        /// stay at 1 or more because battle uses it.
        /// </summary>
        public const int PARTY_MAX = 5;                 // パーティー数(戦闘時に使用されるので最小は 1 以上)

        public const int PARTY_LEADER_MAX = 1;          // パーティー一つあたりのリーダー数
        public const int PARTY_MEMBER_MAX = 6;          // パーティー一つあたりのメンバー数

        /// <summary>
        /// 5 main placements plus 30 sub placements make 35, the same number as CHARACTER_MAX
        /// below, though neither value refers to the other.
        /// </summary>
        public const int MAIN_CHARACTER_MAX = 5;        // メイン配置最大数 (5体)
		/// <summary>
		/// SUB_CHARACTER_MAX equals SUB_CHARACTER_L_MAX plus SUB_CHARACTER_R_MAX (15 + 15 = 30), so
		/// the three values need to change together.
		/// </summary>
		public const int SUB_CHARACTER_MAX = 30;        // サブ配置の最大数 (30体)
		public const int SUB_CHARACTER_L_MAX = 15;      // サブ配置(左)の最大数 (15体)
		public const int SUB_CHARACTER_R_MAX = 15;      // サブ配置(右)の最大数 (15体)

        public const int ACTIVE_SKILL_SLOT_MAX  = 1;    // アクティブスキルスロット用装備数
		public const int PASSIVE_SKILL_SLOT_MAX = 2;    // パッシブスキルスロット用装備数

		public const int BATTLE_ACTIVE_SKILL_MAX  = 5;  // 戦闘用アクティブスキルの最大数
		/// <summary>
		/// The battle limits equal MAIN_CHARACTER_MAX times the slot counts above (5 × 1 = 5, 5 × 2
		/// = 10). They are written as plain numbers, though, and do not follow if those values
		/// change.
		/// </summary>
		public const int BATTLE_PASSIVE_SKILL_MAX = 10; // 戦闘用パッシブスキルの最大数

        //-----------------------------------------------------------

        public const int CHARACTER_MAX = 35;            // 所持キャラクター数MAX
		public const int PASSIVE_SKILL_MAX = 8;         // パッシブはスロット最大数

		/// <summary>
		/// The value 3 matches the three elements Fire, Water and Earth. AttributeType.Max is 4
		/// because None takes 0, so the two are not interchangeable.
		/// </summary>
		public const int ATTRIBUTE_TYPE_MAX = 3;        // 属性の最大数
		public const int EVOLUTION_NUM_MAX = 3;         // 進化上限回数
		//</編成用>-------------------------------------------------

		//<ファイルパス>---------------------------------------------

		public const string CHARACTER_FILE_PATH_ROOT = "Prefabs/Character/";
		/// <summary>
		/// Every folder root here ends with a slash and carries no extension, so a file name can be
		/// appended to it directly.
		/// </summary>
		public const string ENEMY_FILE_PATH_ROOT = "Prefabs/Enemy/";

		public const string BG_IMAGE_FILE_PATH_ROOT			= "Sprite/Stage/bg/";				//背景
		public const string BG_BANNER_IMAGE_FILE_PATH_ROOT	= "Sprite/Stage/bg/Banner/";		//背景バナー
		/// <summary>
		/// The Banner and Sheet roots are subfolders of BG_IMAGE_FILE_PATH_ROOT, so a file name
		/// shared between them still resolves to different files.
		/// </summary>
		public const string RETRO_BG_IMAGE_FILE_PATH_ROOT	= "Sprite/Stage/bg/Sheet/";			//レトロ背景

		public const string ICON_FILE_PATH_ROOT				= "Sprite/Stage/Icons/";			//汎用アイコン
		public const string STAGE_INFO_ICON_FILE_PATH_ROOT	= "Sprite/Stage/Icons/Stage/";		//ステージ情報画面アイコン
		public const string ACTIVE_SKILL_ICON_FILE_PATH_ROOT	= "Sprite/Stage/Icons/SkillActive/";	//アクティブ用スキルアイコン
		/// <summary>
		/// The cut-in root sits under Telop, not Icons, unlike the skill icon roots around it.
		/// </summary>
		public const string ACTIVE_SKILL_CUTIN_FILE_PATH_ROOT	= "Sprite/Stage/Telop/SkillCutIn/";		//アクティブ用スキルカットイン
		public const string PASSIVE_SKILL_ICON_FILE_PATH_ROOT	= "Sprite/Stage/Icons/SkillPassive/";	//パッシブ用スキルアイコン
		#region resource prefab路径
		/// <summary>
		/// 妖精预制体的路径
		/// </summary>
		public const string FAIRY_PREFAB_FILE = "Prefabs/Object/Fairy";
		/// <summary>
		/// 妖精的广告菜单路径，将要切换到的界面
		/// </summary>
		public const string FAIRY_AD_MENU_FILE = "Prefabs/UI/FairyAdMenu/FairyAdMenu";
		/// <summary>
		/// 舞台金币预制体的路径
		/// </summary>
		public const string STAGE_COIN_PREFAB_FILE = "Prefabs/Object/StageCoin";
		/// <summary>
		/// 场景根对象的名称
		/// </summary>
		public const string STAGE_SCENE_ROOT_OBJECT_NAME = "Scene";
		#endregion

		#region skill时用到
		/// <summary>
		/// SKILL_01 and SKILL_02 take the consecutive values 0 and 1, so they can serve as
		/// zero-based indexes.
		/// </summary>
		public const int SKILL_01 = 0;
		public const int SKILL_02 = 1;
		#endregion
		//<ステージ>-------------------------------------------------

		public const int ZAKO_ENTRY_MAX = 10;			// ステージ雑魚敵の最大出現数
		public const int AREA_BOSS_ENTRY_MAX = 3;		// エリアボスの登録数

		public const int ZAKO_EMPTY_ID = 0;				// 雑魚敵が存在しない時の値
		public const int BOSS_EMPTY_ID = 0;				// ボスが出ない時の値
		/// <summary>
		/// 0 marks "no enemy" for both small enemies and bosses, while BONUS_ENEMY_ID uses 2 as its
		/// own marker.
		/// </summary>
		public const int BONUS_ENEMY_ID = 2;            // ボーナス画面に出る時の値

		//</ステージ>------------------------------------------------

		public const float RESET_SKILL_COOL_TIME = 0.75f;               // リセット時のスキルクールタイム

		public const float MENU_FADE_TIME = 0.1f;                       // オプションメニューのフェード時間

		public const float SCENARIO_FADE_IN_TIME = 1.0f; // シナリオのBGMフェードイン時間

		public const int PRESENT_BOX_LIST_MAX = 100;	// プレゼントリスト最大数

		/// <summary>
		/// This limit of 200 is separate from CHARACTER_MAX (35) above, and the two are not tied to
		/// each other.
		/// </summary>
		public const int CHARACTER_POSSESSION_LIMIT = 200; // キャラクターの所持数上限

		public const string BATTLE_BGM = "BGM_Battle01";
		public const int LOGO_SE_MAX = 33; //テスト
		/// <summary>
		/// The logo and loading sound roots sit under LocalData, apart from the Sprite and Prefabs
		/// roots.
		/// </summary>
		public const string LOGO_SE_PATH_ROOT = "LocalData/Audio/SE/Logo/";

		public const string LOADING_SE_PATH_ROOT = "LocalData/Audio/SE/Loading/";

		public const string UNIT_ICON_S_PATH_ROOT               = "Sprite/Stage/Icons/Grow_S/";
		public const string UNIT_ICON_L_PATH_ROOT               = "Sprite/Stage/Icons/Grow_L/";
		/// <summary>
		/// The blank, unowned, frame, leader and factory message roots all point at the same
		/// _DesignAct/ folder. Their assets are therefore told apart only by the file names
		/// appended to it.
		/// </summary>
		public const string UNIT_BLANK_ICON_PATH_ROOT           = "_DesignAct/"; //空のアイコン
        public const string UNIT_NONE_ICON_PATH_ROOT            = "_DesignAct/"; //未取得状態のアイコン
        public const string UNIT_ICON_S_TYPE_MATERIAL_PATH_ROOT = "Sprite/Stage/Icons/Powerup/";
		public const string UNIT_ICON_S_TYPE_EVOLUTION_PATH_ROOT = "Sprite/Stage/Icons/Evolution/";
		
		public const string UNIT_FRAME_PATH_ROOT                = "_DesignAct/";
        public const string LEADER_UNIT_ICON_PATH_ROOT          = "_DesignAct/";
        public const string LEADER_UNIT_FRAME_PATH_ROOT         = "_DesignAct/";
        public const string ARTIFACT_ICON_PATH_ROOT				= "Sprite/Stage/Icons/Artifact/";
        public const string CARD_PATH_ROOT						= "Sprite/Stage/Cards/";
		public const string CHARA_FACTORY_MESSAGE_PATH_ROOT     = "_DesignAct/";

		public const string CHARA_DETAIL_INFO_PATH_ROOT			= "_DesignAct/CharacterDetailImfomation/";
		

		//ダイアログ
		public const string MAINTENANCE_DIAROG = "現在メンテナンス中です。\n詳細はお知らせをご確認下さい。";
		/// <summary>
		/// Titled dialog texts put the title on the first line and a blank line before the body.
		/// The untitled ones, such as the name entry prompts, begin with several line breaks
		/// instead.
		/// </summary>
		public const string LOGIN_ERROR_DIAROG = "ログインエラー\n\nログインに失敗しました。";
		public const string DATASTORE_ERROR_DIAROG = "接続エラー\n\nサーバーに接続できません。\nインターネットの接続を確認して、再度お試しください。";
		public const string DATASTORE_ERROR_CONFIRM_DIALOG = "接続エラー\n\nサーバーに接続できません。\nリトライしますか？";
		public const string NAME_ENTRY_CONFIRM_DIALOG = "\n\n\nこの名前ではじめますか？\n\n";
		public const string NAME_ENTRY_EMPTY_ERROR_DIALOG = "\n\n\n\n名前を入力してください。";
		public const string NAME_ENTRY_NGWORD_ERROR_DIALOG = "\n\n\n使用できない文字列が含まれています。\n別のプレイヤーネームを入力して下さい。";
		public const string ACCOUNT_LINK_SUCCESS_DIAROG = "アカウント連携\n\nアカウント連携に成功しました。";
		public const string ACCOUNT_LINK_ERROR_DIAROG = "アカウント連携\n\nアカウント連携に失敗しました。\n連携コードの入力が間違っているか、\n期限が切れている可能性があります。";
		public const string ACCOUNT_LINK_ERROR_DIAROG_02 = "アカウント連携\n\nアカウント連携に失敗しました。\nこの連携コードは使用できません。\n再発行して下さい。";								//連携コード発行上限エラー
		public const string ACCOUNT_LINK_CODE_MAX_DIAROG = "連携コード\n\n一日のコード発行上限に達しました。\n明日以降に再度お試しください。";
		public const string ADS_LIMITT_ERROR_DIAROG = "動画\n\n本日の再生回数上限に達しました。\n明日以降に再度お試しください。";				//広告視聴回数上限
		public const string NOT_ENOUGHT_DIAMONDS_ERROR_DIAROG = "ダイヤ\n\nダイヤが不足しています。";										//ダイヤ不足
		public const string CONFIRM_RARITY_DIAROG = "\n\nレア以上のキャラクターまたはアミュレットが強化素材に選択されています。\n\n強化素材に選択したものは無くなりますが、強化しますか？";	//レア以上強化素材ダイアログ
		/// <summary>
		/// The text carries the format placeholders {0} and {1}. Its own labels show that they are
		/// filled in order: first the experience left until the cap, then the experience gained.
		/// For example, 120 and 300 would show as 120 and 300 on the last two value lines.
		/// </summary>
		public const string CONFIRM_OVER_EXP_DIAROG = "強化上限に達するよりも多くの経験値を獲得します。\n\n   上限まで：{0}\n獲得経験値：{1}\n\n上限以上の経験値は破棄されますが強化しますか？";	//強化上限値以上の経験値
		public const string UNIT_FORMATION_ERROR_DIAROG = "編成\n\nスロットNo1に登録されているメインキャラクターは外す事が出来ません。";			//編成：通常0番は外せない
        public const string LIMIT_UNIT_LEVEL_ERROR_DIAROG = "キャラクター強化\n\n強化の上限に達しています。";                                            //キャラクター強化：上限に達している
		public const string LIMIT_UNIT_EVOLUTION_ERROR_DIAROG = "キャラクター進化\n\n進化の上限に達しています。"; 												//キャラクター進化：上限に達している
		public const string LIMIT_ARTIFACT_LEVEL_ERROR_DIAROG = "アミュレット強化\n\n強化の上限に達しています。";                                            //アミュレット強化：上限に達している
        /// <summary>
        /// The ten-minute window is written into the text itself and is not taken from any constant
        /// here.
        /// </summary>
        public const string RANKING_ENTRY_CONFIRM_DIALOG = "\n\n\nランキング戦の開催期間終了まで\n10分を切っています。\n本当に参加しますか？";
        public const string RANKING_ENTRY_END_DIALOG = "\n\n\nランキング戦の開催期間が終了したため、\nエントリーできませんでした。";  

		//シナリオフラグ
		public const string SCENARIO_PROLOGUE_LABEL = "prologue_01_01";
		public const string SCENARIO_GAME_OVER_FLAG = "flag_gameover01";
		public const string SCENARIO_TIME_BACK_OPEN = "flag_timebackopen";
		//ペナルティシナリオ
		public const string SCENARIO_PENALTY_01 = "point_penaltycount_01";
		public const string SCENARIO_PENALTY_02 = "point_penaltycount_02";
        //新たな物語フラグ
        public const string SCENARIO_NEW_GAME_FLAG = "flag_newgameplus";

        //パスワード
        public const int ACCOUNT_LINK_CODE_MAX = 2;

        //URL
		public const string URL_INFOMATION =					"https://info.app-site.example/news";															//お知らせ
        /// <summary>
        /// The news and FAQ pages share one host and the remaining pages share another, all over
        /// https.
        /// </summary>
        public const string URL_RULES =							"https://app-site.example/info/terms/";															//利用規約
        public const string URL_PRIVACY_POLICY =				"https://app-site.example/info/privacy/";														//プライバシーポリシー
        public const string URL_FAQ =							"https://info.app-site.example/support";															//よくある質問
        public const string URL_CREDIT =						"https://app-site.example/info/credit/";														//権利表記
        public const string URL_APP_VER_STORE_REDIRECT =		"https://verup.app-site.example";	//アプリバージョン更新用URL(夏将来用)
		public const string URL_SPECIFIED_COMMERCIAL_TRANSACTION_LAW = "https://app-site.example/info/tradelaw/";													//特定商取引法に基づく表記

		//<ファイル名>-----------------------------------------------

		public const string PLAYER_INFO_FILE = "playerInfo.es";								//プレイヤー情報ファイル
        /// <summary>
        /// The player, battle, stats and account files use the .es extension, while the account
        /// link, play and rest bonus files use .txt.
        /// </summary>
        public const string BATTLE_INFO_FILE = "battleInfo.es";                             //戦闘情報ファイル
        public const string STATS_INFO_FILE = "statsInfo.es";                               //プレイフラグ管理情報ファイル

		public const string ACCOUNT_FILE = "account.es";									//アカウント
		public const string ACCOUNT_LINK_INFO_FILE = "accountLinkInfo.txt";							//アカウント情報管理
		public const string PLAY_INFO_FILE = "playInfo.txt";								//シナリオ情報管理
		public const string REST_BONUS_FILE = "restBonus.txt";								//放置ボーナス情報管理

		/// <summary>
		/// All four platform version strings hold the same value, and each must be edited on its
		/// own because none refers to another.
		/// </summary>
		public const string IOS_VERSION = "1.0.0";
		public const string ANDROID_VERSION = "1.0.0";
		public const string EDITOR_VERSION = "1.0.0";
		public const string OTHER_PLAT_VERSION = "1.0.0";
	}
}
