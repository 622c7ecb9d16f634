/*
 * Shows one party of the deck, its leader and member slots, and reports taps back together with
 * this node's party number. Initialize must run before Reset or any button, because both read the
 * stored slot number and callbacks.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Application
{
	/// <summary>
	/// 編成トップメニューの部隊1枠：リーダーとメンバー（空き枠も選べる）
	/// </summary>
	public class PartyNode : MonoBehaviour
	{
		[SerializeField]
		private UnitNodeDetail Leader;

		/// <summary>
		/// One node per member place of the party (Constants.PARTY_MEMBER_MAX).
		/// </summary>
		[SerializeField]
		private List<UnitNode> Members = new List<UnitNode>();

		private int partySlotNo;
		private global::System.Action<int> onSelectedLeader;
		private global::System.Action<int, int> onSelectedMember;

		public void Initialize(int partySlotNo, global::System.Action<int> onSelectedLeader, global::System.Action<int, int> onSelectedMember)
		{
			this.partySlotNo = partySlotNo;
			this.onSelectedLeader = onSelectedLeader;
			this.onSelectedMember = onSelectedMember;
		}

		/// <summary>
		/// 部隊の現在の編成を表示し直す
		/// </summary>
		public void Reset()
		{
			// MemberID is indexed by the same positions as Members, so it must hold at least
			// Members.Count entries.
			PartyData party = Main.Registry.Deck.Data.Alliance[partySlotNo];
			Leader.Initialize(Main.Registry.UnitData.GetUnitData(party.LeaderID));
			for (int i = 0; i < Members.Count; i++)
			{
				Members[i].Initialize(Main.Registry.UnitData.GetUnitData(party.MemberID[i]), UnitNode.DispMode.Support, false, OnSelectedMember);
			}
		}

		/// <summary>
		/// リーダー枠のボタン
		/// </summary>
		public void OnPushLeader()
		{
			onSelectedLeader(partySlotNo);
		}

		private void OnSelectedMember(UnitNode unitNode, UnitData unitData)
		{
			// The member's position is its place in Members, e.g. the third node reports index 2;
			// a node not in the list would report -1.
			onSelectedMember(partySlotNo, Members.IndexOf(unitNode));
		}
	}
}
