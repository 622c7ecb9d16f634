/*
 * Tells handlers whether a prestige chest was obtained or opened. The kind is set once, in the
 * constructor.
 */
using System;

namespace Game.Application.Event
{
	public class PrestigeChestArgs : EventArgs
	{
		public enum EventKind {
			Get,
			Open,
		}
		
		public PrestigeChestArgs (EventKind eventKind)
		{
			this.Event = eventKind;
		}
		public EventKind Event { get; private set; }
	}//class
}//namespace
