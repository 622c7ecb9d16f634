/*
 * Holds the small components of the stage screen: the support-unlock panel, the rest-bonus icon
 * switch, the battle background with its area change effect, the area and stage labels, the
 * login-bonus window and the stage menu. Most of them only push values into their serialized UI
 * fields when called. StageInfomationController and StageMenuController find the StageScene
 * through the "Scene" object and read it every frame. StageMenuController also subscribes to the
 * prestige event in Start and unsubscribes in OnDestroy.
 */
using System.Collections.Generic;
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;
using Game.Application.Common;
using Game.Application.Utility;

namespace Game.Application
{
	/// <summary>
	/// サポート解禁の表示：解禁数、属性ゲージ、次に解禁するキャラの顔と属性
	/// </summary>
	public class SupportInfoController : MonoBehaviour
	{
		[SerializeField]
		private Slider progressGauge;

		[SerializeField]
		private Text unlockNumText;

		[SerializeField]
		private Image faceImage;

		[SerializeField]
		private Image elementImage;

		private int lockMax;
		/// <summary>
		/// Both setters rebuild the text, so they can be called in either order; 3 unlocked of 10
		/// shows "3/10".
		/// </summary>
		private int unlockNum;

		public void setLockMax(int max)
		{
			lockMax = max;
			UpdateUnlockNumText();
		}

		public void setUnlockNum(int num)
		{
			unlockNum = num;
			UpdateUnlockNumText();
		}

		public void setProgress(float progress)
		{
			// Out-of-range values are clamped, for example 1.4 becomes 1 and -0.2 becomes 0.
			progressGauge.value = Mathf.Clamp01(progress);
		}

		public void setFace(int charId)
		{
			// The empty unit id clears the face instead of loading an icon.
			faceImage.sprite = charId == Constants.EMPTY_UNIT_ID ? null : Main.LoadManager.Load<Sprite>(PathGenerator.GetUnitIconImagePathForPlayable(charId));
		}

		public void setElements(AttributeType type)
		{
			elementImage.sprite = type == AttributeType.None ? null : Main.LoadManager.Load<Sprite>(PathGenerator.GetAttributionImagePath(type));
		}

		private void UpdateUnlockNumText()
		{
			unlockNumText.text = unlockNum + "/" + lockMax;
		}
	}

	/// <summary>
	/// 休憩ボーナスボタン：貯まったボーナスの大きさのアイコンを出す。なければ隠れる
	/// </summary>
	public class RestBonusButton : MonoBehaviour
	{
		public enum State
		{
			None,
			Small,
			Middle,
			Big,
		}

		[SerializeField]
		private GameObject smallIcon;

		[SerializeField]
		private GameObject middleIcon;

		[SerializeField]
		private GameObject bigIcon;

		/// <summary>
		/// Records the last state passed to SetState, including None while the button is hidden.
		/// </summary>
		public State NowIconState { get; private set; }

		void Awake()
		{
			SetState(State.None);
		}

		public void SetState(State state)
		{
			NowIconState = state;
			smallIcon.SetActive(state == State.Small);
			middleIcon.SetActive(state == State.Middle);
			bigIcon.SetActive(state == State.Big);
			// With None all three icons go inactive and the whole button is hidden too.
			gameObject.SetActive(state != State.None);
		}
	}

	/// <summary>
	/// 戦闘背景（"btl_bg"）とエリア変更の演出
	/// </summary>
	public class BgChangeControler : MonoBehaviour
	{
		/// <summary>
		/// エリア名を出している時間. 半分で背景が替わる
		/// </summary>
		private const float CHANGE_TIME = 2f;

		[SerializeField]
		private Text areaNameText;

		private string nextBgFile;
		private float changeTimer;
		private bool isChanging;

		void Awake()
		{
			areaNameText.gameObject.SetActive(false);
		}

		void Update()
		{
			if (!isChanging)
			{
				return;
			}
			changeTimer += Time.deltaTime;
			// The background swaps once, at half of CHANGE_TIME (1 second), while the area name is
			// still shown. Nulling nextBgFile stops the image from loading again on later frames.
			if (CHANGE_TIME / 2 <= changeTimer && nextBgFile != null)
			{
				SetBg(nextBgFile);
				nextBgFile = null;
			}
			if (CHANGE_TIME <= changeTimer)
			{
				// After 2 seconds the effect ends and IsEndChangeBg starts returning true.
				isChanging = false;
				areaNameText.gameObject.SetActive(false);
			}
		}

		public void Initialize(string bgFile)
		{
			SetBg(bgFile);
		}

		public void requestChangeStage(string areaName, string bgFile, int dayOfDestiny)
		{
			areaNameText.text = areaName;
			areaNameText.gameObject.SetActive(true);
			// A call made during an effect restarts the timer and replaces any background that has
			// not been swapped in yet.
			nextBgFile = bgFile;
			changeTimer = 0;
			isChanging = true;
		}

		/// <summary>
		/// 演出中でなければtrue
		/// </summary>
		public bool IsEndChangeBg()
		{
			return !isChanging;
		}

		private void SetBg(string bgFile)
		{
			GameObject.Find("btl_bg").GetComponent<SpriteRenderer>().sprite = Main.LoadManager.Load<Sprite>(PathGenerator.GetBgImagePath(bgFile));
		}
	}

	/// <summary>
	/// エリアとステージの表示（"stageInfoBox"）
	/// </summary>
	public class StageInfomationController : MonoBehaviour
	{
		public bool _first;

		[SerializeField]
		private Text areaText;

		[SerializeField]
		private Text stageText;

		private StageScene stageScene;

		void Update()
		{
			if (stageScene == null)
			{
				// The scene is looked up once and then kept.
				stageScene = GameObject.Find("Scene").GetComponent<StageScene>();
			}
			StageArea area = stageScene.Area;
			// Until the scene has an area, the labels keep whatever text they had.
			if (area == null)
			{
				return;
			}
			areaText.text = "AREA " + area.AreaNum + " " + area.AreaData.AreaName;
			// Gives text such as "STAGE 12  WAVE 3/10".
			stageText.text = "STAGE " + area.StageNum + "  WAVE " + area.WaveNum + "/" + area.AreaData.WaveNum;
		}
	}

	/// <summary>
	/// 受け取ったログインボーナスの表示（"LoginBonus"）
	/// </summary>
	public class LoginBonusController : MonoBehaviour
	{
		[SerializeField]
		private GameObject window;

		[SerializeField]
		private Text bonusText;

		void Awake()
		{
			window.SetActive(false);
		}

		public void Init()
		{
			var lines = new List<string>();
			foreach (LoginBonusSheetDatastore bonus in Main.SaveManager.SyncData.LoginBonusList)
			{
				// Writes one line per received bonus; an empty list opens a blank window.
				lines.Add(bonus.day + "日目 " + bonus.rewardName + " ×" + bonus.rewardNum);
			}
			bonusText.text = string.Join("\n", lines);
			window.SetActive(true);
		}

		public void OnCloseButton()
		{
			window.SetActive(false);
		}
	}

	/// <summary>
	/// ステージメニュー：パーティのスロット毎に2つのパッシブスキル強化ノードを持つ
	/// passiveSkillNodes[slot * 2 + skillNo]; nodes of empty slots are hidden. The boss button
	/// shows in wave-loop mode.
	/// </summary>
	public class StageMenuController : MonoBehaviour
	{
		[SerializeField]
		private StageMenuPassiveSkillLevelUpNodeController[] passiveSkillNodes;

		[SerializeField]
		private GameObject bossButton;

		private StageScene stageScene;

		void Start()
		{
			List<PartyData> alliance = Main.Registry.Deck.Data.Alliance;
			for (int i = 0; i < passiveSkillNodes.Length; i++)
			{
				// Nodes are laid out slot by slot. With two skills per slot, node 5 is slot 2,
				// skill 1.
				int slot = i / Constants.PASSIVE_SKILL_SLOT_MAX;
				// Nodes for slots beyond the alliance size or without a leader stay hidden and
				// uninitialized.
				bool isLeader = slot < alliance.Count && alliance[slot].LeaderID != Constants.EMPTY_UNIT_UID;
				passiveSkillNodes[i].gameObject.SetActive(isLeader);
				if (isLeader)
				{
					passiveSkillNodes[i].Initialize(alliance[slot], i % Constants.PASSIVE_SKILL_SLOT_MAX);
				}
			}
			Main.EventManager.OnPrestige += HandlePrestige;
			stageScene = GameObject.Find("Scene").GetComponent<StageScene>();
		}

		// ボスに勝てずにウェーブを繰り返している間だけボス再戦ボタンを出す
		void Update()
		{
			bossButton.SetActive(stageScene.IsWaveLoopMode);
		}

		// ボス再戦ボタン：ボスバトルをやり直す
		public void OnPushBossButton()
		{
			Main.EventManager.SendStartBossBattle(this, global::System.EventArgs.Empty);
		}

		void OnDestroy()
		{
			// The manager is checked first because it may already be gone when this object is
			// destroyed.
			if (Main.EventManager != null)
			{
				Main.EventManager.OnPrestige -= HandlePrestige;
			}
		}

		// ガチャ画面へ
		public void OnGachaButton()
		{
			Main.FadeManager.FadeOut(.1f);
			Main.SceneControl.loadScene("Gacha", UnityEngine.SceneManagement.LoadSceneMode.Additive);
		}

		// アクティブスキルボタン（枠0〜4）：解禁済みなら発動する（発動中とクールタイム中は何もしない）
		public void OnPushActiveSkillButton0()
		{
			TriggerActiveSkill(0);
		}

		public void OnPushActiveSkillButton1()
		{
			TriggerActiveSkill(1);
		}

		public void OnPushActiveSkillButton2()
		{
			TriggerActiveSkill(2);
		}

		public void OnPushActiveSkillButton3()
		{
			TriggerActiveSkill(3);
		}

		public void OnPushActiveSkillButton4()
		{
			TriggerActiveSkill(4);
		}

		// アクティブスキル強化ボタン（枠）：同盟レベルが解禁レベル以上でゴールドが足りればレベルを1つ上げる（0から1で解禁）
		public void OnPushActiveSkillLevelUpButton(int slotNo)
		{
			// slotNo must be a valid alliance index. A slot whose leader has no unit data does
			// nothing.
			UnitData leader = Main.Registry.UnitData.GetUnitData(Main.Registry.Deck.Data.Alliance[slotNo].LeaderID);
			if (leader == null)
			{
				return;
			}
			int level = Main.Registry.BattleStatus.Status.GetActiveSkillLevel(slotNo);
			// This is the cost of the current level. With unlock level 5 and skill level 2, it is
			// 100 × 5 × 2² = 2000.
			BigInteger gold = BattleCalculator.CalcActiveSkillNextLevelGold(leader.ActiveSkillIDs[0], level);
			if (Main.Registry.BattleStatus.Status.Alliancelevel < Main.MasterDataManager.GetActiveSkillMaster(leader.ActiveSkillIDs[0]).act_skill_rels_unitlv
				|| !stageScene.GoldManager.HaveGold(gold))
			{
				return;
			}
			// Gold is spent first. The battle status, the unit and the skill manager then all get
			// level + 1, so the three stay in step.
			stageScene.GoldManager.UseGold(gold);
			Main.Registry.BattleStatus.Status.AddActiveSkillLevel(slotNo, 1);
			leader.UpdateActiveSkillLevel(level + 1);
			Main.SkillManager.GetActiveSkillData(slotNo).SetLevel(level + 1);
		}

		private void TriggerActiveSkill(int slotNo)
		{
			// Level 0 means the skill is still locked.
			if (0 < Main.Registry.BattleStatus.Status.GetActiveSkillLevel(slotNo))
			{
				Main.SkillManager.ActiveSkill.TriggerSkill(slotNo);
			}
		}

		private void HandlePrestige(object sender, global::System.EventArgs e)
		{
			foreach (StageMenuPassiveSkillLevelUpNodeController node in passiveSkillNodes)
			{
				// Only visible nodes are reset, because hidden ones were never initialized.
				if (node.gameObject.activeSelf)
				{
					node.Prestige();
				}
			}
		}
	}
}
