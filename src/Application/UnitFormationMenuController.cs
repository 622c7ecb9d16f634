/*
 * Drives the formation menu as a small state machine. The top menu reports a tapped leader or
 * member slot and the controller records the target slot and unit. The select menu builds a
 * candidate list and reports the chosen unit, and the confirm menu's answer writes the swap into
 * the deck. Panels and header text follow the state. When anything changed, leaving by the back or
 * battle button saves the unit list and the skill levels of the leaders captured in Awake, and it
 * loads the next scene only after every save response succeeds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Game.Application;
using Game.Application.Event;
using Game.Application.Common;
using Game.System;

namespace Game.Application
{
	public class UnitFormationMenuController : MonoBehaviour
	{
		[SerializeField]
		private UnitFormationTopMenuController TopMenu = null;

		[SerializeField]
		private UnitFormationSelectMenuController SelectMenu = null;

		[SerializeField]
		private UnitFormationConfirmMenuController ConfirmMenu = null;

		[SerializeField]
		private Text HeaderText = null;

		[SerializeField]
		private GameObject	VeilMask = null;

		/// <summary>
		/// 編成メニューの状態
		/// </summary>
		private State state;

		/// <summary>
		/// State to return to when a save fails; it is set just before entering WaitSave.
		/// </summary>
		private State prevState;

		/// <summary>
		/// 入れ替え対象
		/// </summary>
		private Target target;

		/// <summary>
		/// Chooses the scene loaded after a successful save: Unit from the back button, Battle from
		/// the battle button.
		/// </summary>
		private BackType backType;

		private enum Target
		{
			None = 0,
			Leader = 1,
			Member = 2,
		}

		private enum BackType
		{
			None = 0,
			Unit = 1,
			Battle = 2
		}

		/// <summary>
		/// WaitSave lasts while the unit list and skill levels are being sent; OnBackButton has no
		/// branch for it, so back presses are ignored until the save ends.
		/// </summary>
		private enum State
		{
			Top = 0,
			Select = 1,
			Confirm = 2,
			WaitSave = 3
		}

		/// <summary>
		/// 入れ替え対象部隊枠のスロット番号
		/// </summary>
		private int targetPartySlotNo;

		/// <summary>
		/// 入れ替え対象ユニットのスロット番号
		/// </summary>
		private int targetUnitSlotNo;

		/// <summary>
		/// 入れ替え対象ユニット
		/// </summary>
		private UnitData	targetUnit;

		/// <summary>
		/// 入れ替え後のユニット
		/// </summary>
		private UnitData	joinUnit;

		/// <summary>
		/// メニューを退出する前のリーダー
		/// </summary>
		private List<UnitData> beforeLeaders;
		/// <summary>
		/// True when any leader captured in Awake has no ObjectID. Leaving the menu then skips all
		/// saving, because skill levels are sent by ObjectID.
		/// </summary>
		private bool isEmptyBeforeLeader;

		/// <summary>
		/// 入れ替えが行われたかどうかのフラグ
		/// </summary>
		private bool haveChanged;
		/// <summary>
		/// Counts skill-level responses; the menu finishes when the count reaches
		/// beforeLeaders.Count.
		/// </summary>
		private int skillSaveCount;
		/// <summary>
		/// Set by any CommunicationError response and kept until the last response arrives.
		/// </summary>
		private bool skillSaveFailed;

		private void Awake()
		{
			this.state = State.Top;
			this.prevState = State.Top;
			this.target = Target.None;
			this.backType = BackType.None;
			this.targetPartySlotNo = 0;
			this.targetUnitSlotNo = 0;
			this.haveChanged = false;

			this.beforeLeaders = new List<UnitData>();
			this.isEmptyBeforeLeader = false;
			this.skillSaveCount = 0;
			this.skillSaveFailed = false;

			// Leaders are captured as the deck stands on entry, before any swap, so the later
			// skill saves target these units. Slots whose LeaderID has no unit data are left out.
			for(int i = 0 ; i < Main.Registry.Deck.Data.Alliance.Count ; i ++)
			{
				int uid = Main.Registry.Deck.Data.Alliance[i].LeaderID;
				UnitData unitData = Main.Registry.UnitData.GetUnitData(uid);

				if(unitData != null)
				{
					this.beforeLeaders.Add(unitData);
				}
			}
			foreach(UnitData unitData in this.beforeLeaders)
			{
				if(string.IsNullOrEmpty(unitData.ObjectID) == true)
				{
					// スキルレベルをサーバーに送る時に使用するのでnullだとまずい
					this.isEmptyBeforeLeader = true;
				}
			}
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public void Initialize()
		{
			// Each submenu calls back into this controller only through the delegates set here, so
			// this must run before any touch reaches them.
			this.TopMenu.Initialize
				( this.OnSelectedLeader
				, this.OnSelectedMember
				);

			this.SelectMenu.Initialize
				( this.OnSelectedJoinUnit
				, this.OnCreatedSelectList
				);

			this.ConfirmMenu.Initialize
				( this.OnSelected
				);
		}

		/// <summary>
		/// 部隊編成メニューをリセットする
		/// </summary>
		public void Reset()
		{
			this.SetupTopMenu();
		}

		/// <summary>
		/// 戻るボタン
		/// </summary>
		public void OnBackButton()
		{
			if( this.state == State.Top )
			{
				// Leaving with changes first saves the unit list. The scene switch happens in the
				// save callbacks, and only if every save succeeds.
				if(this.haveChanged == true && this.isEmptyBeforeLeader == false)
				{
					this.backType = BackType.Unit;
					this.skillSaveCount = 0;
					this.skillSaveFailed = false;
					this.prevState = this.state;
					this.state = State.WaitSave;
					this.VeilMask.SetActive(true);
					Main.LoadManager.ShowLoadingIndicator(LoadManager.IndicatorType.Big, LoadManager.IndicatorPosition.Center);
					Main.NetworkManager.SaveUnitList(this.ReceivedSaveUnitList);
				}
				else
				{
					this.GoBackUnitMenu();
				}
			}
			else if( this.state == State.Select )
			{
				this.GoBackTopMenu();
			}
			else if ( this.state == State.Confirm )
			{
				this.GoBackSelectMenu();
			}
		}

		/// <summary>
		/// クエストへボタン
		/// </summary>
		public void OnBattleButton()
		{
			// Same save flow as leaving from the top, but with BackType.Battle and from any state,
			// so prevState may be Select or Confirm.
			if(this.haveChanged == true && this.isEmptyBeforeLeader == false)
			{
				this.backType = BackType.Battle;
				this.skillSaveCount = 0;
				this.skillSaveFailed = false;
				this.prevState = this.state;
				this.state = State.WaitSave;
				this.VeilMask.SetActive(true);
				Main.LoadManager.ShowLoadingIndicator(LoadManager.IndicatorType.Big, LoadManager.IndicatorPosition.Center);
				Main.NetworkManager.SaveUnitList(this.ReceivedSaveUnitList);
			}
			else
			{
				this.GoBackBattle();
			}
		}

		/// <summary>
		/// トップメニューを設定する
		/// </summary>
		private void SetupTopMenu()
		{
			this.state = State.Top;
			this.TopMenu		.ResetAll();

			this.UpdateHeaderText();

			this.TopMenu		.gameObject.SetActive(true);
			this.SelectMenu		.gameObject.SetActive(false);
			this.ConfirmMenu	.gameObject.SetActive(false);
		}

		/// <summary>
		/// キャラクター選択メニューへ移動する
		/// </summary>
		private void MoveOnSelectMenu()
		{
			// Panels are not switched here. Touch stays off and the indicator stays up until the
			// list is built, when OnCreatedSelectList swaps the panels and restores touch.
			Main.LoadManager.ShowLoadingIndicator(LoadManager.IndicatorType.Big, LoadManager.IndicatorPosition.Center);
			Main.SetTouchEventUI(false);
			this.state = State.Select;

			if (this.target == Target.Leader)
			{
				this.SelectMenu.SetupForLeaderChangeMode(this.targetUnit);
			}
			else
			{
				this.SelectMenu.SetupForMemberChangeMode(this.targetUnit);
			}
		}

		/// <summary>
		/// 確認メニューへ移動する
		/// </summary>
		private void MoveOnConfirrmMenu()
		{
			this.state = State.Confirm;

			if (this.target == Target.Leader)
			{
				this.ConfirmMenu.SetupForLeaderChangeMode(this.targetUnit, this.joinUnit);
			}
			else
			{
				this.ConfirmMenu.SetupForMemberChangeMode(this.targetUnit, this.joinUnit);
			}

			this.TopMenu		.gameObject.SetActive(false);
			this.SelectMenu		.gameObject.SetActive(false);
			this.ConfirmMenu	.gameObject.SetActive(true);

			this.UpdateHeaderText();
		}

		/// <summary>
		/// トップメニューへ戻る
		/// </summary>
		private void GoBackTopMenu()
		{
			this.state = State.Top;

			this.TopMenu		.gameObject.SetActive(true);
			this.SelectMenu		.gameObject.SetActive(false);
			this.ConfirmMenu	.gameObject.SetActive(false);

			this.UpdateHeaderText();
		}

		/// <summary>
		/// ユニットの選択肢メニューへ戻る
		/// </summary>
		private void GoBackSelectMenu()
		{
			this.state = State.Select;

			this.TopMenu		.gameObject.SetActive(false);
			this.SelectMenu		.gameObject.SetActive(true);
			this.ConfirmMenu	.gameObject.SetActive(false);

			this.UpdateHeaderText();
		}

		/// <summary>
		/// ユニットメニューに戻る
		/// </summary>
		private void GoBackUnitMenu()
		{
			Main.FadeManager.FadeOut(0.1f, Color.clear);
			Main.SceneControl.loadScene("Unit", UnityEngine.SceneManagement.LoadSceneMode.Additive, null, true);
		}

		/// <summary>
		/// クエストメニューに戻る
		/// </summary>
		/// 無理やり引数を入れてるので汚い処理になってる
		private void GoBackBattle()
		{
			Main.FadeManager.FadeOut(0.1f, Color.clear);
			Main.SceneControl.loadScene("Stage", UnityEngine.SceneManagement.LoadSceneMode.Additive, new StageSceneArg(StageSceneArg.TransitionType.Battle), true);
		}

		/// <summary>
		/// ヘッダーのテキストを更新する
		/// </summary>
		private void UpdateHeaderText()
		{
			// WaitSave has no case, so the header keeps its previous text during a save.
			switch(this.state)
			{
				case State.Top:
				this.HeaderText.text = "編成したいキャラクターを選択して下さい。";
				break;

				case State.Select:
				this.HeaderText.text = "入れ替えるキャラクターを選択して下さい。";
				break;

				case State.Confirm:
				this.HeaderText.text = "このキャラクターを入れ替えますか？";
				break;
			}
		}

		/// <summary>
		/// リーダーが選択された時のコールバック
		/// </summary>
		/// <remarks>
		/// 移動先が選択出来るリストが表示される
		/// </remarks>
		private void OnSelectedLeader(int partySlotNo)
		{
			if (this.state == State.Top)
			{
				// GetUnitData may return null for an empty slot. A null targetUnit then marks an
				// empty frame in both JudgeJoinUnit methods.
				int uid = Main.Registry.Deck.Data.Alliance[partySlotNo].LeaderID;	

				this.target = Target.Leader;
				this.targetPartySlotNo = partySlotNo;
				// -1 marks that no member slot is involved; UpdateDeckData reads targetUnitSlotNo
				// only for Target.Member.
				this.targetUnitSlotNo = -1;

				this.targetUnit = Main.Registry.UnitData.GetUnitData(uid);

				this.MoveOnSelectMenu();
			}
		}

		/// <summary>
		/// メンバーが選択された時のコールバック
		/// </summary>
		/// <remarks>
		/// 移動先が選択出来るリストが表示される
		/// </remarks>
		private void OnSelectedMember(int partySlotNo, int unitSlotNo)
		{
			if (this.state == State.Top)
			{
				int uid = Main.Registry.Deck.Data.Alliance[partySlotNo].MemberID[unitSlotNo];	

				this.target = Target.Member;
				this.targetPartySlotNo = partySlotNo;
				this.targetUnitSlotNo = unitSlotNo;

				this.targetUnit = Main.Registry.UnitData.GetUnitData(uid);

				this.MoveOnSelectMenu();
			}
		}

		/// <summary>
		/// 入れ替え対象のユニットを選択した時のコールバック
		/// </summary>
		private void OnSelectedJoinUnit(UnitData unitData)
		{
			if (this.state == State.Select)
			{
				this.joinUnit = unitData;
				this.MoveOnConfirrmMenu();
			}
		}

		/// <summary>
		/// ユニットリストの作成が完了したのコールバック
		/// </summary>
		private void OnCreatedSelectList()
		{
			this.TopMenu		.gameObject.SetActive(false);
			this.SelectMenu		.gameObject.SetActive(true);
			this.ConfirmMenu	.gameObject.SetActive(false);

			this.UpdateHeaderText();
			
			Main.LoadManager.HiddenLoadingIndicator();
			Main.SetTouchEventUI(true);
		}

		/// <summary>
		/// 入れ替えを確定するかどうかを選択された時のコールバック
		/// </summary>
		/// <param name="result">true なら入れ替える false なら入れ替えない</param>
		private void OnSelected(bool result)
		{
			if (result == true)
			{
				// スロットNo1に登録されているリーダーユニットを外そうとしたとき
				if (this.target == Target.Leader && this.targetPartySlotNo == 0 && this.JudgeJoinUnitUID() == 0)
				{
					const string info = "編成\n\nスロットNo1に登録されているメインキャラクターは外す事が出来ません。";
					GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open(info, InfomationMenu.ButtonType.ok, null, TextAnchor.MiddleLeft);

					return;
				}

				// haveChanged is set here and never cleared, so any confirmed swap makes leaving
				// the menu save to the server.
				this.haveChanged = true;
				this.UpdateDeckData();
				this.SetupTopMenu();
			}
			else
			{
				this.GoBackSelectMenu();	
			}
		}

		/// <summary>
		/// デッキデータを更新する
		/// </summary>
		private void UpdateDeckData()
		{
			// Example: target UID 30 with join UID 45 gives 45, replacing the unit; target UID 30
			// with join UID 30 gives 0, which is passed to ChangeLeader or ChangeMember for that
			// slot.
			int joinUid = this.JudgeJoinUnitUID();

			if (this.target == Target.Leader)
			{
				Main.Registry.Deck.ChangeLeader(this.targetPartySlotNo, joinUid);
			}
			else
			{
				Main.Registry.Deck.ChangeMember(this.targetPartySlotNo, this.targetUnitSlotNo, joinUid);
			}
		}

		/// <summary>
		/// 新規で入れるキャラのUIDを判定する
		/// </summary>
		/// <remarks>
		/// 枠が空いていた時はUIDがないので0を返す
		/// </remarks>
		private int JudgeJoinUnitUID()
		{
			if (this.targetUnit == null)
			{
				return this.joinUnit.UID;
			}

			if (this.targetUnit.UID == this.joinUnit.UID)
			{
				return 0;
			}


			return this.joinUnit.UID;
		}

		/// <summary>
		/// ユニットリスト保存時のコールバック
		/// </summary>
		/// <param name="msg"></param>
		private void ReceivedSaveUnitList(NetworkCommonMessage msg)
		{
			if(msg == NetworkCommonMessage.Success)
			{
				// Only reached when isEmptyBeforeLeader is false, so every captured leader has an
				// ObjectID and sends one skill-level request here. The responses are counted in
				// ReceivedSaveSkillLevel.
				foreach(UnitData unitData in this.beforeLeaders)
				{
					if(string.IsNullOrEmpty(unitData.ObjectID) == false)
					{
						Main.NetworkManager.SaveSkillLevelCharacter(unitData.ObjectID, unitData.ActiveSkillLevel, unitData.PassiveSkillLevels[0], unitData.PassiveSkillLevels[1], this.ReceivedSaveSkillLevel);
					}
				}
				// The deck update event goes out as soon as the unit list save succeeds, without
				// waiting for the skill-level responses.
				Main.EventManager.SendUpdateDeck(this, new DeckArgs(DeckArgs.EventKind.FixUpdate));
				// With no captured leaders no response will arrive, so one success is fed in
				// directly: skillSaveCount becomes 1, which is at least 0, and navigation runs.
				if(this.beforeLeaders.Count == 0)
				{
					this.ReceivedSaveSkillLevel(NetworkCommonMessage.Success);
				}
			}
			else
			{
				this.VeilMask.SetActive(false);
				Main.LoadManager.HiddenLoadingIndicator();
				const string info = "接続エラー\n\nサーバーに接続できません。\nインターネットの接続を確認して、再度お試しください。";
				GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open(info, InfomationMenu.ButtonType.ok, null, TextAnchor.MiddleLeft);

				// Restoring prevState lets the buttons act again; haveChanged stays true, so the
				// next attempt saves again.
				this.state = this.prevState;
			}
		}

		/// <summary>
		/// スキルレベル保存時のコールバック
		/// </summary>
		/// <param name="msg"></param>
		private void ReceivedSaveSkillLevel(NetworkCommonMessage msg)
		{
			// Every response is counted whatever its result. With three leaders, success, error,
			// success gives count 3 with skillSaveFailed true, so the error dialog shows and no
			// scene loads.
			this.skillSaveCount ++;
			if(msg == NetworkCommonMessage.CommunicationError)
			{
				this.skillSaveFailed = true;
			}
			if(this.skillSaveCount >= this.beforeLeaders.Count)
			{
				this.VeilMask.SetActive(false);
				Main.LoadManager.HiddenLoadingIndicator();
				if(this.skillSaveFailed)
				{
					const string info = "接続エラー\n\nサーバーに接続できません。\nインターネットの接続を確認して、再度お試しください。";
					GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open(info, InfomationMenu.ButtonType.ok, null, TextAnchor.MiddleLeft);

					this.state = this.prevState;
				}
				else
				{
					if(this.backType == BackType.Unit)
					{
						this.GoBackUnitMenu();
					}
					else
					{
						this.GoBackBattle();
					}
				}
			}
		}
	}
}
