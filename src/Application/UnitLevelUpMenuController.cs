/*
 * Drives the unit level-up screen as a state machine: pick a target on the top menu, confirm, pick
 * units to consume, send the request, play the build-up effect, then show the result. The four
 * sub-menus are wired to this controller's callbacks in Initialize, and Reset must follow so the
 * top list gets built. `state`, `targetUnit` and `consumeUnitList` are shared by every step. Each
 * step sets `state` first, and the callbacks and the back button only act in the state they
 * expect. `Update` polls only while waiting on the server and while the effect plays.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Game.Application.Utility;
using Game.System;

namespace Game.Application
{
	public class UnitLevelUpMenuController : MonoBehaviour
	{
		[SerializeField]
		private UnitLevelUpTopMenuController TopMenu;
		[SerializeField]
		private UnitLevelUpConfirmMenuController ConfirmMenu;
		[SerializeField]
		private UnitLevelUpSelectMenuController SelectMenu;
		[SerializeField]
		private UnitLevelUpResultMenuController ResultMenu;
		[SerializeField]
		private GameObject BG;
		[SerializeField]
		private GameObject Footer;
		[SerializeField]
		private GameObject Header;
		[SerializeField]
		private Text HeaderText;
		[SerializeField]
		private GameObject FactoryPrefab;
		[SerializeField]
		private GameObject VeilMask;

		/// <summary>
		/// Sub-menu callbacks check this before acting, so stale or repeated events from a hidden
		/// menu are ignored.
		/// </summary>
		private State state;
		private UnitData targetUnit;
		/// <summary>
		/// Null until units are picked on the select menu; cleared again on returning to the top
		/// menu or after a result.
		/// </summary>
		private List<UnitData> consumeUnitList;
		/// <summary>
		/// Set only while the Direction state runs; holds the spawned build-up effect instance.
		/// </summary>
		private GameObject factory;
		private int resultExp;
		private int resultLevel;
		/// <summary>
		/// Becomes true once the top menu's list is built; the scene waits on this before fading
		/// in.
		/// </summary>
		private bool isReadyTopMenu;

		private enum State
		{
			Top,
			Confirm,
			Select,
			WaitLevelUp,
			Direction,
			Result,
		}

		private void Awake()
		{
			state = State.Top;
			isReadyTopMenu = false;
		}

		private void Update()
		{
			switch(state)
			{
			case State.WaitLevelUp:
				UpdateWaitLevelUp();
				break;
			case State.Direction:
				UpdateDirection();
				break;
			}
		}

		public void Initialize()
		{
			TopMenu.Initialize(OnSelectedLevelUpUnit, OnCreatedTopMenuList);
			ConfirmMenu.Initialize(this, OnMoveSelectUnit, OnSelected);
			SelectMenu.Initialize(OnSelectedUnitToConsume, OnCreatedSelectMenuList);
			ResultMenu.Initialize(OnReturnResult);
		}

		public void Reset()
		{
			SetupTopMenu();
		}

		public bool IsReady()
		{
			return isReadyTopMenu;
		}

		/// <summary>
		/// The back button does nothing in WaitLevelUp and Direction, so the request and effect
		/// cannot be left part-way.
		/// </summary>
		public void OnBackButton()
		{
			if(state == State.Top)
			{
				Main.FadeManager.FadeOut(0.1f);
				Main.SceneControl.loadScene("Unit", LoadSceneMode.Additive, isUnloadBeforeScene:true);
			}
			else if(state == State.Confirm)
			{
				GoBackTopMenu();
			}
			else if(state == State.Select)
			{
				GoBackConfirmMenu();
			}
			else if(state == State.Result)
			{
				GoBackTopMenu();
			}
		}

		public void OnBattleButton()
		{
			GoBackBattle();
		}

		/// <summary>
		/// Needs `targetUnit` to be set. Returns true once the boost is at or above the unit's
		/// limit, e.g. boost 10 with limit 10.
		/// </summary>
		public bool IsLimitDamageBoost()
		{
			int powerupLimit = StatusCalculator.CalcUnitDamageBoostLimit (targetUnit);
			if (targetUnit.DamageBoost >= powerupLimit) {
				return true;
			}
			return false;
		}
			
		private void GoBackBattle()
		{
			Main.FadeManager.FadeOut(0.1f);
			Main.SceneControl.loadScene("Stage", LoadSceneMode.Additive, new StageSceneArg(StageSceneArg.TransitionType.Battle), isUnloadBeforeScene:true);
		}

		private void UpdateWaitLevelUp()
		{
		}

		/// <summary>
		/// Polled each frame; once the effect reports finished, it is destroyed and the result menu
		/// opens. BG, footer and header were hidden in SetupDirection and come back in
		/// MoveOnResultMenu.
		/// </summary>
		private void UpdateDirection()
		{
			if(factory.GetComponent<CharacterFactory>().IsFinished())
			{
				Destroy(factory.gameObject);
				factory = null;
				Main.FadeManager.FadeIn(0.1f);
				MoveOnResultMenu();
			}
		}

		/// <summary>
		/// Fills the confirm preview from the current target and consume list. Gauges are fractions
		/// of the current boost step. Example: step start total 100, step size 50, UnitExp 120,
		/// gain 40 gives pre 0.4 and next 1.2; the next value is not clamped. The added boost is
		/// floored at 0. The cap figure is the exp left until the boost limit.
		/// </summary>
		private void UpdateConfirmMenuExp()
		{
			float exp = StatusCalculator.CalcUnitPowerupExp(targetUnit, consumeUnitList);
			ConfirmMenu.SetExpText(exp.ToString("0"));
			int r = StatusCalculator.CalcUnitDamageBoostAddExp (targetUnit, exp, true);
			int addBoost = r - targetUnit.DamageBoost;
			addBoost = Mathf.Max (addBoost, 0);

			float nextLevelExp = StatusCalculator.CalcUnitPowerupNextExp(targetUnit.Rarity, targetUnit.DamageBoost);
			float unitNextLevelExp = StatusCalculator.CalcUnitPowerupTotalExp(targetUnit.Rarity, targetUnit.DamageBoost);
			float preExpGauge = (targetUnit.UnitExp - unitNextLevelExp) / nextLevelExp;
			float nextExpGauge = (targetUnit.UnitExp - unitNextLevelExp + exp) / nextLevelExp;
			ConfirmMenu.SetExpGauge("+" + addBoost.ToString(), preExpGauge, nextExpGauge);

			float capExp = StatusCalculator.CalcUnitPowerupTotalExp(
				targetUnit.Rarity,
				StatusCalculator.CalcUnitDamageBoostLimit(targetUnit));

			ConfirmMenu.SetCapExpInfo(capExp - targetUnit.UnitExp, exp);
		}

		private void SetupTopMenu()
		{
            state = State.Top;
			TopMenu.Setup();
		}

		/// <summary>
		/// Sets WaitLevelUp and shows the veil before the network call, so input and the back
		/// button are shut off until ReceivedPowerupCharacter runs.
		/// </summary>
		private void RequestLevelUp()
		{
			state = State.WaitLevelUp;

			VeilMask.SetActive(true);

			Main.LoadManager.ShowLoadingIndicator (LoadManager.IndicatorType.Big); 

			List<string> objectIDList = new List<string>();
			foreach (var unit in consumeUnitList)
			{
				objectIDList.Add(unit.ObjectID);
			}
			Main.NetworkManager.PowerupCharacter(targetUnit.ObjectID, objectIDList, ReceivedPowerupCharacter);
		}

		/// <summary>
		/// Passes the consumed units' IDs to the effect, with `targetUnit` as the main card. The
		/// menu chrome is hidden until the effect ends.
		/// </summary>
		private void SetupDirection()
		{
			state = State.Direction;

			List<int> combineCharaId = new List<int>();
			foreach (var unit in consumeUnitList)
			{
				combineCharaId.Add(unit.ID);
			}

			CharacterFactory.InitData data = default(CharacterFactory.InitData);
			data.type = CharacterFactory.FactoryType.buildup_chara;
			data.mainCardId = targetUnit.ID;
			data.startNum = targetUnit.EvolutionNum;
			data.combineCharaId = combineCharaId;

			factory = Instantiate(FactoryPrefab) as GameObject;
			factory.GetComponent<CharacterFactory>().Initialize(data);

			ConfirmMenu.gameObject.SetActive(false);

			BG.SetActive(false);
			Footer.SetActive(false);
			Header.SetActive(false);
		}

		private void MoveOnConfirrmMenu()
		{
			state = State.Confirm;

			ConfirmMenu.Setup(targetUnit, consumeUnitList);
			TopMenu.gameObject.SetActive(false);
			ConfirmMenu.gameObject.SetActive(true);
			SelectMenu.gameObject.SetActive(false);
			ResultMenu.gameObject.SetActive(false);

			UpdateHeaderText();
		}

		/// <summary>
		/// Input is blocked and the loading indicator shown until OnCreatedSelectMenuList runs.
		/// Setup returns true when its list is already built for this target, so that callback is
		/// called here directly; otherwise the select menu's list build calls it.
		/// </summary>
		private void MoveOnSelectMenu()
		{
			Main.LoadManager.ShowLoadingIndicator (LoadManager.IndicatorType.Big); 
			Main.SetTouchEventUI(false);
			state = State.Select;

			if(SelectMenu.Setup(targetUnit))
			{
				OnCreatedSelectMenuList();
			}
		}

		private void MoveOnResultMenu()
		{
			state = State.Result;

			ResultMenu.Setup(targetUnit, resultExp, resultLevel);
			TopMenu.gameObject.SetActive(false);
			ConfirmMenu.gameObject.SetActive(false);
			SelectMenu.gameObject.SetActive(false);
			ResultMenu.gameObject.SetActive(true);

			BG.SetActive(true);
			Footer.SetActive(true);
			Header.SetActive(true);

			UpdateHeaderText();
		}

		/// <summary>
		/// ReserveReset makes the select list rebuild for the next target.
		/// </summary>
		private void GoBackTopMenu()
		{
			state = State.Top;
			consumeUnitList = null;
			TopMenu.gameObject.SetActive(true);
			SelectMenu.ReserveReset();
			ConfirmMenu.gameObject.SetActive(false);
			SelectMenu.gameObject.SetActive(false);
			ResultMenu.gameObject.SetActive(false);

			UpdateHeaderText();
		}

		private void GoBackConfirmMenu()
		{
			state = State.Confirm;
			TopMenu.gameObject.SetActive(false);
			ConfirmMenu.gameObject.SetActive(true);
			SelectMenu.gameObject.SetActive(false);
			ResultMenu.gameObject.SetActive(false);

			UpdateHeaderText();
		}

		private void UpdateHeaderText()
		{
			switch(state)
			{
				case State.Top:
					HeaderText.text = "強化するキャラクターを選択して下さい。";
					break;
				case State.Confirm:
					HeaderText.text = "消費するキャラクターを選択して下さい。";
					break;
				case State.Select:
					HeaderText.text = "消費するキャラクターを選択して下さい。";
					break;
				case State.Result:
					HeaderText.text = string.Empty;
					break;
			}
		}

		private void OnCreatedTopMenuList()
		{
			isReadyTopMenu = true;

			UpdateHeaderText();
			TopMenu.gameObject.SetActive(true);
			ConfirmMenu.gameObject.SetActive(false);
			SelectMenu.gameObject.SetActive(false);
			ResultMenu.gameObject.SetActive(false);
		}

		private void OnCreatedSelectMenuList()
		{
			Main.LoadManager.HiddenLoadingIndicator ();
			Main.SetTouchEventUI(true);
			TopMenu.gameObject.SetActive(false);
			ConfirmMenu.gameObject.SetActive(false);
			SelectMenu.gameObject.SetActive(true);
			ResultMenu.gameObject.SetActive(false);

			UpdateHeaderText();
		}

		private void OnSelectedLevelUpUnit(UnitData unitData)
		{
			targetUnit = unitData;
			if(state == State.Top)
			{
				UpdateConfirmMenuExp();
				MoveOnConfirrmMenu();
			}
		}

		private void OnSelectedUnitToConsume(List<UnitData> unitDataList)
		{
			if(state == State.Select)
			{
				consumeUnitList = unitDataList;
				UpdateConfirmMenuExp();
				MoveOnConfirrmMenu();
			}
		}

		private void OnMoveSelectUnit()
		{
			if(state == State.Confirm)
			{
				MoveOnSelectMenu();
			}
		}

		/// <summary>
		/// Confirming with an empty or null consume list shows a dialog and leaves the state
		/// unchanged; cancelling returns to the top menu.
		/// </summary>
		private void OnSelected(bool result)
		{
            if(result)
            {
                if(consumeUnitList == null || consumeUnitList.Count==0)
                {
                    GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open(
                                    "一つ以上消費するキャラクターを選択して下さい。",
                                    InfomationMenu.ButtonType.ok,
                                    null,
                                    TextAnchor.MiddleLeft);
                }
                else
                {
                    RequestLevelUp();
                }
            }
            else
            {
                GoBackTopMenu();
            }
		}

		/// <summary>
		/// Consumed units are gone after a level-up, so the list is cleared and the select menu is
		/// forced to rebuild. The same target is shown again in the confirm menu.
		/// </summary>
		private void OnReturnResult()
		{
			consumeUnitList = null;
			SelectMenu.ReserveReset();
			UpdateConfirmMenuExp();
			MoveOnConfirrmMenu();
		}

		/// <summary>
		/// On failure the state stays WaitLevelUp behind the dialog until it is closed. On success
		/// each consumed unit is removed from the top list and the unit registry, and the target's
		/// node is redrawn before the effect starts.
		/// </summary>
		private void ReceivedPowerupCharacter(int exp, int level, NetworkPowerupCharacterMessage msg)
		{
			VeilMask.SetActive(false);
			Main.LoadManager.HiddenLoadingIndicator();

			if (msg != NetworkPowerupCharacterMessage.Error_Non)
			{
				GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open(
					"接続エラー\n\nサーバーに接続できません。\nインターネットの接続を確認して、再度お試しください。",
					InfomationMenu.ButtonType.ok,
					DialogClosedCallBack,
					TextAnchor.MiddleLeft
					);
				return;
			}

			Main.Registry.Deck.Data.UpdatePowerup();
			resultExp = exp;
			resultLevel = level;

			foreach(var unit in consumeUnitList)
			{
				TopMenu.DeleteUnitList(unit.UID);
				Main.Registry.UnitData.DeleteUnitData(unit);
			}
			TopMenu.UpdateDispUnitList(targetUnit.UID);

			SetupDirection();
		}

		/// <summary>
		/// Reopens the confirm step after a failed request so the user can retry or go back.
		/// </summary>
		private void DialogClosedCallBack(InfomationMenu.Message msg)
		{
			state = State.Confirm;
		}
	}
}
