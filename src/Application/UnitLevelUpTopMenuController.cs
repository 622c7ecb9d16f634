/*
 * Builds the list of playable units that can be levelled up and passes a tapped unit on, unless it
 * is already at its boost limit. Setup discards the old nodes and rebuilds them in a coroutine.
 * The nodes are sorted by rarity, highest first, and `onCreatedList` fires when done. The parent
 * then calls DeleteUnitList and UpdateDispUnitList after a level-up to keep the list in step with
 * the registry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Game.Application.Common;
using Game.Application.Utility;
using Game.DataStore.Stores;
using Game.System.Utility;

namespace Game.Application
{
	public class UnitLevelUpTopMenuController : UnitSelectMenuBase
	{
		[SerializeField]
		private GameObject ScrollViewContent;
		[SerializeField]
		private GameObject ContentBase;

		private Action<UnitData> onSelected;
		private Action onCreatedList;

		public void Initialize
		(
			Action<UnitData> onSelected,
			Action onCreatedList
		)
		{
			this.onSelected = onSelected;
			this.onCreatedList = onCreatedList;
		}

		public void Setup()
		{
			ClearUnitList();
			GlobalCoroutine.Go(CreateUnitList(UnitNode.DispMode.Normal));
		}

		public void UpdateDispUnitList(int uid)
		{
			foreach(var obj in unitNodeList)
			{
				if(uid == obj.GetComponent<UnitNode>().GetUnitData().UID)
				{
					obj.GetComponent<UnitNode>().UpdateDisp();
				}
			}
		}

		/// <summary>
		/// Removes at most one node per call and breaks right after Remove, so the enumerator is
		/// never advanced after the list changes.
		/// </summary>
		public void DeleteUnitList(int uid)
		{
			foreach(var obj in unitNodeList)
			{
				if(uid == obj.GetComponent<UnitNode>().GetUnitData().UID)
				{
					obj.transform.SetParent(null);
					unitNodeList.Remove(obj);
					Destroy(obj.gameObject);
					break;
				}
			}
		}

		/// <summary>
		/// Children are detached from the content first, so nothing stays under the layout while
		/// the destroys finish later in the frame.
		/// </summary>
		private void ClearUnitList()
		{
            if(unitNodeList != null)
            {
		        ScrollViewContent.transform.DetachChildren();
				foreach(var obj in unitNodeList)
				{
					Destroy(obj.gameObject);
				}
                unitNodeList.Clear();
                unitNodeList = null;
            }
		}

		/// <summary>
		/// Yields one frame after every five nodes to spread the build over frames. Only after all
		/// are made are they sorted and reordered, so `onCreatedList` sees a finished list.
		/// </summary>
		private IEnumerator CreateUnitList(UnitNode.DispMode mode)
		{
			// unitNodeListを新規に作成します
			unitNodeList = new List<GameObject>();

			// ノード生成コルーチンを実行します
			int loopCounter = 0;
			foreach(var unit in Main.Registry.UnitData.UnitList)
			{
			    if (unit.CharacterType != CharacterType.Playable)
			    {
			        continue;
			    }

				//ユニットノードを作成
				GameObject node = Instantiate(ContentBase) as GameObject;
				node.transform.SetParent(ScrollViewContent.transform, false);
				node.GetComponent<UnitNode>().Initialize(
					unit,
                    mode,
					false,
					OnSelected);
				unitNodeList.Add(node);

				// 生成を一時停止します
				loopCounter += 1;
				if (loopCounter >= 5)
				{
					loopCounter = 0;
					// 1 frame 停止
					yield return null;
				}
			}

			// ノードを並び替えます
			unitNodeList.Sort(UnitNodeSortMethod.CompareByRarityDescendingOrder);

			// 要素位置を並び替えます
			SortUnitList();

			// 完了通知
			if(onCreatedList != null)
			{
				onCreatedList();
			}
		}

		/// <summary>
		/// Matches the on-screen order to the sorted list by setting each node's sibling index to
		/// its list position.
		/// </summary>
		private void SortUnitList()
		{
			for(int i=0; i<unitNodeList.Count; i++)
			{
				unitNodeList[i].transform.SetSiblingIndex(i);
			}
		}

		private void OnSelected(UnitNode unitNode, UnitData unitData)
		{
			if(unitData != null && onSelected != null)
			{
				if(!CheckLevelUpLimit(unitData))
				{
					onSelected(unitData);
				}
				else
				{
					OpenLimitDialog();
				}
			}
		}


		/// <summary>
		/// True means the unit can take no more boosts, which opens the limit dialog instead of the
		/// confirm step.
		/// </summary>
		private bool CheckLevelUpLimit(UnitData unitData)
		{
			int powerupLimit = StatusCalculator.CalcUnitDamageBoostLimit (unitData);
			return powerupLimit <= unitData.DamageBoost;
		}

		private void OpenLimitDialog()
		{
            GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open(
                        "キャラクター強化\n\n強化の上限に達しています。",
                        InfomationMenu.ButtonType.ok,
                        null,
                        TextAnchor.MiddleLeft);
		}
	}
}
