/*
 * Reports a support slot being unlocked, locked or attacking. When no slot is given, both
 * constructors set SlotNo to -1 rather than 0, which keeps "no slot" distinct from slot 0.
 */
using System;

namespace Game.Application.Event
{
	public class SupportStatusArgs : EventArgs
	{
		
		public enum EventKind {
			None,
			Unlock,
			Lock,
			Attack
		}

		public SupportStatusArgs()
		{
			this.Event = EventKind.None;
			this.SlotNo = -1;
		}

		public SupportStatusArgs(EventKind eventKind, int slotNo = -1)
		{
			this.Event = eventKind;
			this.SlotNo = slotNo;
		}

		public EventKind Event { get; private set; }
		public int SlotNo { get; private set; }
	}//class
}//namespace
