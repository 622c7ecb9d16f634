/*
 * Runs the confirmation panel for strengthening a unit: it shows the target, ten material slots,
 * experience text and gauges, and chooses which warnings appear. OK checks in order the strengthen
 * limit, material rarity, then overflowing experience. The rarity dialog's OK leads on to the
 * experience dialog when needed, and only a final OK calls onSelected with true. Cancel reports
 * false at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Game.System;
using Game.System.Utility;
using Game.Application;

namespace Game.Application
{
	public class UnitLevelUpConfirmMenuController : MonoBehaviour
	{
		private const int UNIT_INFO_SLOT_MAX = 10;

		[SerializeField]
		private UnitNodeDetail TargetUnit = null;

		[SerializeField]
		private List<UnitNodeContentUnitInfo> consumeUnitInfo = new List<UnitNodeContentUnitInfo>(UNIT_INFO_SLOT_MAX);
		private List<Button> consumeUnitInfoButton = new List<Button>(UNIT_INFO_SLOT_MAX);

		[SerializeField]
		private Text ExpText = null;
		[SerializeField]
		private Text AddBoostText = null;
		[SerializeField]
		private Image ExpGauge = null;
		[SerializeField]
		private Image AddExpGauge = null;

		public UnitLevelUpMenuController lvUpMenuCtrl = null;
		private bool isOverExp = false;
		private float capExp = 0f;
		private float addExp = 0f;

		private Action onMoveSelectUnit;

		private Action<bool> onSelected;

		/// <summary>
		/// 初期化
		/// </summary>
		public void Initialize(UnitLevelUpMenuController lvUpMenuCtrl, Action onMoveSelectUnit, Action<bool> onSelected)
		{
			this.lvUpMenuCtrl = lvUpMenuCtrl;
			this.onMoveSelectUnit = onMoveSelectUnit;
			this.onSelected = onSelected;
		}

		/// <summary>
		/// セットアップ
		/// </summary>
		public void Setup(UnitData targetUnit, List<UnitData> consumeUnitList = null)
		{
			this.TargetUnit.Initialize(targetUnit);

			// All ten slots are rewritten on each call, so the serialized list needs at least ten
			// entries; with three materials, slots 3 to 9 get null.
			for(int i = 0; i < UNIT_INFO_SLOT_MAX; i++)
			{
				if (null != consumeUnitList && i < consumeUnitList.Count)
					this.consumeUnitInfo[i].Initialize(consumeUnitList[i]);
				else
					this.consumeUnitInfo[i].Initialize(null);
			}
		}

		/// <summary>
		/// 表示する経験値の値を設定する
		/// </summary>
		/// <param name="exp">経験値の値</param>
		public void SetExpText(string exp)
		{
			this.ExpText.text = exp;
		}

		/// <summary>
		/// 増幅倍率と経験値ゲージ情報を設定する
		/// </summary>
		/// <param name="addBoostText">増幅倍率値(x4等)表示テキスト</param>
		/// <param name="expGauge">現在の経験値</param>
		/// <param name="addExpGauge">加算経験値</param>
		public void SetExpGauge(string addBoostText, float expGauge, float addExpGauge)
		{
			this.AddBoostText.text = addBoostText;
			this.ExpGauge.fillAmount = expGauge;
			this.AddExpGauge.fillAmount = addExpGauge;
		}

		public void SetCapExpInfo(float capExp, float addExp)
		{
			// capExp 120 with addExp 150 sets isOverExp, and the dialog later shows both values
			// truncated to whole numbers.
			this.isOverExp = capExp < addExp;
			this.capExp = capExp;
			this.addExp = addExp;
		}

		/// <summary>
		/// 合成ボタンを押したときの動作
		/// </summary>
		public void OnPushButtonOK()
		{
			if (this.onSelected != null)
			{
				// lvUpMenuCtrl must have been set by Initialize. At the limit only the info dialog
				// opens and nothing is reported.
				if (lvUpMenuCtrl.IsLimitDamageBoost())
				{
					const string info = "キャラクター強化\n\n強化の上限に達しています。";
					GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open(info, InfomationMenu.ButtonType.ok, null, TextAnchor.MiddleLeft);
					return;
				}

				if (this.CheckRarity() == true)
				{
					this.OpenRarityDialog();
				}
				else if (this.isOverExp == true)
				{
					this.OpenOverExpDialog();
				}
				else
				{
					this.onSelected(true);
				}
			}
		}

		/// <summary>
		/// キャンセルボタンを押したときの動作
		/// </summary>
		public void OnPushButtonCancel()
		{
			if (this.onSelected != null)
			{
				this.onSelected(false);
			}
		}

		/// <summary>
		/// ユニットリストへの移動ボタンを押したときの動作
		/// </summary>
		public void OnPushUnitSelectButton()
		{
			if (this.onMoveSelectUnit != null)
			{
				this.onMoveSelectUnit();
			}
		}

		/// <summary>
		/// 素材キャラアイコンリストにある素材キャラを長押しさせる
		/// </summary>
		/// <param name="slotNo">長押しさせる、リスト内のインデックス</param>
		public void OnLongPressUnitIcon(int slotNo)
		{
			// Long press does nothing on an empty slot.
			if (null != this.consumeUnitInfo[slotNo].GetUnitData())
			{
				GameObject.Find("CharacterDetailInfo").GetComponent<CharacterDetailInfomation>().startCharacterDetailInfomation(this.consumeUnitInfo[slotNo].GetUnitData());
			}
		}

		/// <summary>
		/// レアリティをチェックする
		/// </summary>
		private bool CheckRarity()
		{
			// Every slot is checked, and a single material or artifact of rarity R or above is
			// enough to show the warning.
			foreach(UnitNodeContentUnitInfo unit in consumeUnitInfo)
			{
				if (Common.RarityType.R <= unit.GetUnitRarity() ||
						Common.RarityType.R <= unit.GetArtifactRarity())
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// レアリティダイアログを開く
		/// </summary>
		private void OpenRarityDialog()
		{
			const string info = "\n\nレア以上のキャラクターまたはアミュレットが強化素材に選択されています。\n\n強化素材に選択したものは無くなりますが、強化しますか？";
			GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open(info, InfomationMenu.ButtonType.ok_cancel, this.ConfirmRarityDialogCallBack, TextAnchor.MiddleCenter);
		}

		/// <summary>
		/// オーバーExpダイアログを開く
		/// </summary>
		private void OpenOverExpDialog()
		{
			string info = string.Format("強化上限に達するよりも多くの経験値を獲得します。\n\n   上限まで：{0}\n獲得経験値：{1}\n\n上限以上の経験値は破棄されますが強化しますか？", (int)this.capExp, (int)this.addExp);
			GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open(info, InfomationMenu.ButtonType.ok_cancel, this.ConfirmOverExpDialogCallBack, TextAnchor.MiddleLeft);
		}

		/// <summary>
		/// レアリティチェック時に表示するダイアログのコールバック
		/// </summary>
		/// <param name="msg"></param>
		private void ConfirmRarityDialogCallBack(InfomationMenu.Message msg)
		{
			if (InfomationMenu.Message.OK == msg)
			{
				// Accepting the rarity warning still leads to the overflow warning when isOverExp
				// is set, so both dialogs must be accepted.
				if (this.isOverExp == false)
				{
					this.onSelected(true);
				}
				else
				{
					this.OpenOverExpDialog();
				}
			}
		}

		/// <summary>
		/// オーバーExp時に表示するダイアログのコールバック
		/// </summary>
		/// <param name="msg"></param>
		private void ConfirmOverExpDialogCallBack(InfomationMenu.Message msg)
		{
			// Any answer other than OK reports nothing to onSelected.
			if (InfomationMenu.Message.OK == msg)
			{
				this.onSelected(true);
			}
		}
	}
}
