/*
 * Marks the start or end of a passive skill. Unlike the active-skill arguments, it carries no slot
 * or unit, only the kind. An empty instance starts at None and is switched by SetStartParameter or
 * SetEndParameter.
 */
using System;

namespace Game.Application.Event
{
	public class OnPassiveSkillEventArgs : EventArgs
	{
		public enum EventKind {
			None,
			Start,
			End
		}
		
		public OnPassiveSkillEventArgs ()
		{
			this.Event = EventKind.None;
		}
		
		public OnPassiveSkillEventArgs(EventKind eventKind)
		{
			this.Event = eventKind;
		}
		
		public EventKind Event { get; private set; }
		
		public void SetStartParameter()
		{
			this.Event = EventKind.Start;
		}
		public void SetEndParameter()
		{
			this.Event = EventKind.End;
		}
	}//class
}//namespace
