/*
 * Shows the confirmation pair for a formation swap: the slot's current unit and the unit that
 * would replace it. A leader slot uses the two detail widgets and a member slot uses the two
 * member nodes, with the other pair hidden. OK and Cancel only forward true or false to the
 * callback set by Initialize.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Game.Application;

namespace Game.Application
{
	public class UnitFormationConfirmMenuController : MonoBehaviour
	{
		[SerializeField]
		private UnitNodeDetail  TargetLeaderUnit = null;

		[SerializeField]
		private UnitNodeDetail  JoinLeaderUnit = null;

		[SerializeField]
		private UnitNode		TargetMemberUnit = null;

		[SerializeField]
		private UnitNode		JoinMemberUnit = null;
		
		private Action<bool> onSelected;

		public void Initialize(Action<bool> onSelected)
		{
			this.onSelected = onSelected;
		}

		/// <summary>
		/// リーダーの入れ替え確認メニューの状態でセットアップする
		/// </summary>
		/// <param name="targetUnit"></param>
		/// <param name="joinUnit"></param>
		public void SetupForLeaderChangeMode(UnitData targetUnit, UnitData joinUnit)
		{
			this.TargetLeaderUnit.Initialize(targetUnit);
			// If the chosen unit is the one already in the slot, JudgeJoinUnit yields null, so the
			// right-hand widget gets null; for example, target UID 12 and join UID 12 show no
			// incoming unit.
			this.JoinLeaderUnit.Initialize(this.JudgeJoinUnit(targetUnit, joinUnit));

			this.TargetLeaderUnit.gameObject.SetActive(true);
			this.JoinLeaderUnit.gameObject.SetActive(true);
			this.TargetMemberUnit.gameObject.SetActive(false);
			this.JoinMemberUnit.gameObject.SetActive(false);
		}

		/// <summary>
		/// メンバーの入れ替え確認メニューの状態でセットアップする
		/// </summary>
		/// <param name="targetUnit"></param>
		/// <param name="joinUnit"></param>
		public void SetupForMemberChangeMode(UnitData targetUnit, UnitData joinUnit)
		{
			this.TargetMemberUnit.Initialize(targetUnit, UnitNode.DispMode.Support, false, null);
			this.JoinMemberUnit.Initialize(this.JudgeJoinUnit(targetUnit, joinUnit), UnitNode.DispMode.Support, false, null);

			this.TargetLeaderUnit.gameObject.SetActive(false);
			this.JoinLeaderUnit.gameObject.SetActive(false);
			this.TargetMemberUnit.gameObject.SetActive(true);
			this.JoinMemberUnit.gameObject.SetActive(true);
		}

		public void OnPushButtonOK()
		{
			if (this.onSelected != null)
			{
				this.onSelected(true);
			}
		}

		public void OnPushButtonCancel()
		{
			if (this.onSelected != null)
			{
				this.onSelected(false);
			}
		}

		/// <summary>
		/// 新規でデッキに追加するキャラクターなのかどうかを判定する
		/// </summary>
		private UnitData JudgeJoinUnit(UnitData targetUnit, UnitData joinUnit)
		{
			// 空いている枠だった場合
			if (targetUnit == null)
			{
				return joinUnit;
			}

			// A non-null target needs a non-null joinUnit here, because its UID is read. Matching
			// UIDs mean the slot's own unit was picked again, which the menu controller's matching
			// check turns into UID 0 for the deck update.
			if (targetUnit.UID == joinUnit.UID)
			{
				return null;
			}

			return joinUnit;
		}
	}
}
