using System.Collections;
using System.Collections.Generic;
using Game.Application.Common;

namespace Game.Application
{
	/// <summary>
	/// パーティ（リーダー1体とメンバー6体のUID、0は空き）
	/// </summary>
	public class PartyData
	{
		public PartyData(int slotNo)
		{
			SlotNo = slotNo;
			MemberID = new List<int>(new int[Constants.PARTY_MEMBER_MAX]);
		}

		public int SlotNo { get; private set; }
		public int LeaderID { get; set; }
		public List<int> MemberID { get; private set; }
	}

	/// <summary>
	/// 編成（5パーティ）
	/// </summary>
	public class DeckData
	{
		public DeckData()
		{
			Initialize();
		}

		public List<PartyData> Alliance { get; private set; }

		/// <summary>
		/// Number of filled member (support) places.
		/// </summary>
		public int MemberNum
		{
			get
			{
				int num = 0;
				Alliance.ForEach(p => num += p.MemberID.FindAll(uid => uid != Constants.EMPTY_UNIT_UID).Count);
				return num;
			}
		}

		public void Initialize()
		{
			Alliance = new List<PartyData>();
			for (int i = 0; i < Constants.MAIN_CHARACTER_MAX; i++)
			{
				Alliance.Add(new PartyData(i));
			}
		}

		public bool IsAllianceLeader(int uid)
		{
			return uid != Constants.EMPTY_UNIT_UID && Alliance.Exists(p => p.LeaderID == uid);
		}

		/// <summary>
		/// Leaders count as members too.
		/// </summary>
		public bool IsAllianceMenber(int uid)
		{
			int groupNo, deckNo;
			return IsAllianceMenber(uid, out groupNo, out deckNo);
		}

		/// <summary>
		/// groupNo counts parties from 1; deckNo is 0 for the leader and 1 to 6 for the members.
		/// </summary>
		public bool IsAllianceMenber(int uid, out int groupNo, out int deckNo)
		{
			groupNo = 0;
			deckNo = 0;
			if (uid == Constants.EMPTY_UNIT_UID)
			{
				return false;
			}
			foreach (PartyData party in Alliance)
			{
				int index = party.LeaderID == uid ? 0 : party.MemberID.IndexOf(uid) + 1;
				if (index != 0 || party.LeaderID == uid)
				{
					groupNo = party.SlotNo + 1;
					deckNo = index;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The units of all parties, leaders and members.
		/// </summary>
		public List<UnitData> GetAllianceUnits()
		{
			var units = new List<UnitData>();
			foreach (PartyData party in Alliance)
			{
				units.Add(Main.Registry.UnitData.GetUnitData(party.LeaderID));
				party.MemberID.ForEach(uid => units.Add(Main.Registry.UnitData.GetUnitData(uid)));
			}
			units.RemoveAll(x => x == null);
			return units;
		}

		/// <summary>
		/// Damage is worked out from the units whenever it is asked for, so a power-up needs
		/// nothing recomputed here.
		/// </summary>
		public void UpdatePowerup()
		{
		}
	}

	/// <summary>
	/// 編成の変更
	/// A new leader brings its own skill levels to the slot; any change re-locks the supports.
	/// </summary>
	public class RegistryDeck
	{
		public RegistryDeck()
		{
			Data = new DeckData();
		}

		public DeckData Data { get; private set; }

		public void ChangeLeader(int partySlotNo, int uid)
		{
			Data.Alliance[partySlotNo].LeaderID = uid;
			UnitData leader = Main.Registry.UnitData.GetUnitData(uid);
			if (leader != null)
			{
				Main.Registry.BattleStatus.Status.SetSlotSkillLevels(partySlotNo, leader.ActiveSkillLevel, leader.PassiveSkillLevels);
			}
			Changed();
		}

		public void ChangeMember(int partySlotNo, int unitSlotNo, int uid)
		{
			Data.Alliance[partySlotNo].MemberID[unitSlotNo] = uid;
			Changed();
		}

		private void Changed()
		{
			Main.Registry.BattleStatus.Status.SetupSupportSlot(Data, true);
			Main.SkillManager.Setup(false);
			WriteSaveObject();
		}

		/// <summary>
		/// Writes the parties into the server's Unit row as slot0 to slot4, each the leader's and
		/// then the members' object ids, the same form that the loading sequence reads back.
		/// </summary>
		private void WriteSaveObject()
		{
			if (Main.NetworkManager.Param.UnitObject == null)
			{
				return;
			}
			foreach (PartyData party in Data.Alliance)
			{
				var slot = new ArrayList() { ObjectId(party.LeaderID) };
				party.MemberID.ForEach(uid => slot.Add(ObjectId(uid)));
				Main.NetworkManager.Param.UnitObject["slot" + party.SlotNo] = slot;
			}
		}

		private static string ObjectId(int uid)
		{
			UnitData unit = Main.Registry.UnitData.GetUnitData(uid);
			return unit != null ? unit.ObjectID : string.Empty;
		}
	}
}
