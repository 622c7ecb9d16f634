/*
 * Carries one active-skill notification: an event kind, the skill slot number and the unit UID it
 * concerns. An instance is either built with all three values, or created empty (kind None, both
 * numbers 0) and then filled by a Set method, each of which overwrites all three properties at
 * once.
 */
using System;

namespace Game.Application.Event
{
	public class OnActiveSkillEventArgs : EventArgs
	{
		public enum EventKind {
			None,
			Unlock,
			Cutin,
			Start,
			End
		}
		
		public OnActiveSkillEventArgs ()
		{
			this.Event = EventKind.None;
			this.SkillSlotNo = 0;
			this.UnitUID = 0;
		}
		
		public OnActiveSkillEventArgs(EventKind eventKind, int slotNo, int uid)
		{
			this.Event = eventKind;
			this.SkillSlotNo = slotNo;
			this.UnitUID = uid;
		}
		
		public EventKind Event { get; private set; }
		public int SkillSlotNo { get; private set; }
		public int UnitUID { get; private set; }
		
		public void SetUnlockParameter(int slotNo, int uid)
		{
			this.Event = EventKind.Unlock;
			this.SkillSlotNo = slotNo;
			this.UnitUID= uid;
		}
		
		public void SetStartParameter(int slotNo, int uid)
		{
			// Sets the kind to Cutin, not Start; the Start kind is set only by
			// SetSkillActionStartParameter.
			this.Event = EventKind.Cutin;
			this.SkillSlotNo = slotNo;
			this.UnitUID= uid;
		}
		public void SetSkillActionStartParameter(int slotNo, int uid)
		{
			this.Event = EventKind.Start;
			this.SkillSlotNo = slotNo;
			this.UnitUID= uid;
		}
		
		public void SetEndParameter(int slotNo, int uid)
		{
			this.Event = EventKind.End;
			this.SkillSlotNo = slotNo;
			this.UnitUID= uid;
		}
	}//class
}//namespace
