/*
 * Lets the user pick up to ten units to consume for the current target, numbering each pick with a
 * badge in order. The unit list is built once per target and kept until ReserveReset clears it.
 * The OK button passes back the picks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Game.Application.Common;

namespace Game.Application
{
	public class UnitLevelUpSelectMenuController : MonoBehaviour
	{
		private const int SELECT_MAX = 10;

		[SerializeField]
		private UnitNodeListScrollViewController ScrollViewController;

		private UnitData targetUnit;
		private List<UnitNode> unitNodeList;
		private List<UnitData> unitDataList;
		private Action<List<UnitData>> onSelected;
		private Action onCreatedList;

		public void Initialize
		(
			Action<List<UnitData>> onSelected,
			Action onCreatedList
		)
		{
			this.onSelected = onSelected;
			this.onCreatedList = onCreatedList;
			targetUnit = null;
			ScrollViewController.Initialize(UnitNode.DispMode.Normal, OnSelected);
		}

		public void ReserveReset()
		{
			targetUnit = null;
		}

		/// <summary>
		/// Returns true when the list already belongs to this target, keeping earlier picks; the
		/// caller then shows the menu itself. Otherwise it clears the picks and starts an async
		/// build that leaves out the target and three material/artifact types. It returns false,
		/// and `onCreatedList` fires when the build ends. A first call after Initialize or
		/// ReserveReset always rebuilds.
		/// </summary>
		public bool Setup(UnitData targetUnit)
		{
			if(this.targetUnit != null && this.targetUnit.UID == targetUnit.UID)
			{
				return true;
			}

			this.targetUnit = targetUnit;
			unitNodeList = new List<UnitNode>();
			unitDataList = new List<UnitData>();

			List<UnitData> excludeUnitDataList = new List<UnitData>();
			excludeUnitDataList.Add(targetUnit);

			List<CharacterType> characterTypeFilter = new List<CharacterType>();
			characterTypeFilter.Add(CharacterType.Artifact);
			characterTypeFilter.Add(CharacterType.ArtifactMaterial);
			characterTypeFilter.Add(CharacterType.EvolutionMaterial);

			ScrollViewController.ClearUnitList();
			ScrollViewController.StartUnitListCoroutine(excludeUnitDataList, characterTypeFilter, true ,onCreatedList);
			return false;
		}


		/// <summary>
		/// Passes the live list, not a copy, so later picks for the same target change what the
		/// parent holds.
		/// </summary>
		public void OnPushOkButton()
		{
			if(onSelected != null)
			{
				onSelected(unitDataList);
			}
		}

		private void OnSelected(UnitNode unitNode, UnitData unitData)
		{
			if(unitNode != null && unitData != null)
			{
				UpdateSelectedUnitList(unitNode, unitData);
			}
		}

		/// <summary>
		/// Locked units and alliance members cannot be picked. Tapping a picked node removes it and
		/// renumbers the rest; e.g. picks A1, B2, C3 minus B become A1, C2. The loop breaks right
		/// after removal, before the enumerator would move on. A new pick is refused once ten are
		/// held.
		/// </summary>
		private void UpdateSelectedUnitList(UnitNode unitNode, UnitData unitData)
		{
			//ロックされていたら選択出来ないようにする
			if(unitData.IsLock)
			{
				return;
			}

			//アライアンスメンバーなら選択出来ないようにする
			if(Main.Registry.Deck.Data.IsAllianceMenber(unitData.UID))
			{
				return;
			}

			bool isReselected = false;
			foreach(var node in unitNodeList)
			{
				if(node == unitNode)
				{
					unitNode.RemoveBadge();
					unitNodeList.Remove(unitNode);
					unitDataList.Remove(unitData);
					isReselected = true;
					break;
				}
			}

			if(isReselected)
			{
				for(int i=0; i<unitNodeList.Count; i++)
				{
					string c = (i + 1).ToString();
					unitNodeList[i].GiveBadge(c);
				}
				return;
			}

			if(unitNodeList.Count == SELECT_MAX)
			{
				return;
			}

			string rankString = (unitNodeList.Count+1).ToString();
			unitNode.GiveBadge(rankString);
			unitNodeList.Add(unitNode);
			unitDataList.Add(unitData);
		}
	}
}
