/*
 * Holds the party nodes of the top formation menu and passes their leader and member taps on to
 * the formation controller. Awake binds each node to its list index as its party slot number. Taps
 * reach the controller through delegates set later by Initialize.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Game.Application;
using Game.System.Utility;
using Game.System;

namespace Game.Application
{
	public class UnitFormationTopMenuController : MonoBehaviour
	{
		[SerializeField]
		List<PartyNode>			PartyNodeList = new List<PartyNode>();
		
		private Action<int>		onSelectedLeader;

		private Action<int,int>	onSelectedMember;

		private void Awake()
		{
			for(int i = 0 ; i < this.PartyNodeList.Count ; i ++)
			{
				// Nodes are bound to these private forwarders rather than to the delegates, which
				// may not be set yet when Awake runs.
				this.PartyNodeList[i].Initialize(i, this.OnSelectedLeader, this.OnSelectedMember);
			}
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public void Initialize(Action<int> onSelectedLeader, Action<int, int> onSelectedMember)
		{
			this.onSelectedLeader = onSelectedLeader;
			this.onSelectedMember = onSelectedMember;
		}

		/// <summary>
		/// すべてのメニューをリセットする
		/// </summary>
		public void ResetAll()
		{
			for(int i = 0 ; i < this.PartyNodeList.Count ; i ++)
			{
				this.Reset(i);
			}
		}

		/// <summary>
		/// 指定された番号の部隊メニューをリセットする
		/// </summary>
		public void Reset(int slotNo)
		{
			// Slot numbers at or above the list count are ignored.
			if(slotNo < this.PartyNodeList.Count)
			{
				this.PartyNodeList[slotNo].Reset();
			}
		}

		/// <summary>
		/// リーダーがタッチされた時のコールバック
		/// </summary>
		private void OnSelectedLeader(int partySlotNo)
		{
			if (this.onSelectedLeader != null)
			{
				this.onSelectedLeader(partySlotNo);
			}
		}

		/// <summary>
		/// 部隊メンバーがタッチされた時のコールバック
		/// </summary>
		private void OnSelectedMember(int partySlotNo, int unitSlotNo)
		{
			if (this.onSelectedMember != null)
			{
				this.onSelectedMember(partySlotNo, unitSlotNo);
			}
		}
	}
}
