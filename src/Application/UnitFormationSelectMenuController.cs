/*
 * Builds the list of units that can be swapped into a formation slot: the current unit at the top,
 * then every playable unit not already in an alliance, created over several frames. When the list
 * is done it calls onCreatedList. A tap on any node, the current one included, passes its UnitData
 * to onSelected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Game.Application;
using Game.Application.Common;
using Game.System.Utility;

namespace Game.Application
{
	public class UnitFormationSelectMenuController : UnitSelectMenuBase
	{
		[SerializeField]
		private	UnitNode		TargetUnitNode = null;

		[SerializeField]
		private GameObject		ScrollViewContent = null;

		[SerializeField]
		private GameObject		ContentBase = null;

		private Action<UnitData> onSelected;
		
		private Action	onCreatedList;

		/// <summary>
		/// 初期化
		/// </summary>
		public void Initialize(Action<UnitData> onSelected, Action onCreatedList)
		{
			this.onSelected = onSelected;
			this.onCreatedList = onCreatedList;
		}

		/// <summary>
		/// リーダーの入れ替え選択肢メニューの状態でセットアップする
		/// </summary>
		/// <param name="targetUnit">入れ替え対象のユニット情報</param>
		/// <remarks>
		/// 入れ替え対象はリーダーではない
		/// </remarks>
		public void SetupForLeaderChangeMode(UnitData targetUnit)
		{
			// The target node shares the tap handler, so picking it sends the slot's current unit,
			// which the formation controller treats as removing it.
			this.TargetUnitNode.Initialize(targetUnit, UnitNode.DispMode.Normal, false, this.OnSelected);

			this.ClearUnitList();
			GlobalCoroutine.Go(this.CreateUnitList(UnitNode.DispMode.Normal));
		}

		/// <summary>
		/// メンバーの入れ替え選択肢メニューの状態でセットアップする
		/// </summary>
		/// <param name="targetUnit">入れ替え対象のユニット情報</param>
		public void SetupForMemberChangeMode(UnitData targetUnit)
		{
			this.TargetUnitNode.Initialize(targetUnit, UnitNode.DispMode.Support, false, this.OnSelected);

			this.ClearUnitList();
			GlobalCoroutine.Go(this.CreateUnitList(UnitNode.DispMode.Support));
		}

		/// <summary>
		/// ユニットリストをクリアする
		/// </summary>
		private void ClearUnitList()
		{
			if (this.unitNodeList != null)
			{
				// Detaching first empties the scroll content at once, since Destroy only takes
				// effect at the end of the frame.
				this.ScrollViewContent.transform.DetachChildren();

				foreach (var node in this.unitNodeList)
				{
					UnityEngine.Object.Destroy(node.gameObject);
				}

				this.unitNodeList.Clear();
				this.unitNodeList = null;
			}
		}

		/// <summary>
		/// ユニットリストを作成する
		/// </summary>
		private IEnumerator CreateUnitList(UnitNode.DispMode mode)
		{
			// This runs as a global coroutine, so a new Setup call before it finishes replaces
			// unitNodeList; the old run then stops at its next frame.
			List<GameObject> list = this.unitNodeList = new List<GameObject>();

			int loopCounter = 0;

			foreach(UnitData unit in Main.Registry.UnitData.UnitList)
			{
				if(Main.Registry.Deck.Data.IsAllianceMenber(unit.UID) == true)
				{
					continue;
				}

				if (unit.CharacterType != CharacterType.Playable)
				{
					continue;
				}

				var node = UnityEngine.Object.Instantiate(this.ContentBase);
				node.transform.SetParent(this.ScrollViewContent.transform, false);
				node.GetComponent<UnitNode>().Initialize(unit, mode, false, this.OnSelected);

				this.unitNodeList.Add(node);

				// Five nodes are created per frame. For 12 eligible units it yields after the 5th
				// and 10th, and the last two are added in the third frame before onCreatedList
				// runs.
				if (5 <= ++loopCounter)
				{
					loopCounter = 0;
					yield return null;
					if (this.unitNodeList != list)
					{
						yield break;
					}
				}
			}

			if (this.onCreatedList != null)
			{
				this.onCreatedList();
			}
		}

		/// <summary>
		/// ユニットが選択されたときのコールバック
		/// </summary>
		private void OnSelected(UnitNode unitNode, UnitData unitData)
		{
			// A node with no unit, such as an empty target slot, sends nothing.
			if (unitData != null && this.onSelected != null)
			{
				this.onSelected(unitData);
			}
		}
	}
}
