/*
 * Carries a skill-timer stop signal as an event kind. An instance built empty starts at None.
 */
using System;

namespace Game.Application.Event
{
	public class StopSkillTimerArgs : EventArgs
	{
		public enum EventKind {
			None,
			StopActiveSkillTimer,
			Stop,
			End
		}
		
		public StopSkillTimerArgs ()
		{
			this.Event = EventKind.None;
		}
		
		public StopSkillTimerArgs(EventKind eventKind)
		{
			this.Event = eventKind;
		}
		
		public EventKind Event { get; private set; }
		
		/// <summary>
		/// This method sets StopActiveSkillTimer. No method here sets Stop; only the kind
		/// constructor can supply it.
		/// </summary>
		public void SetStartParameter()
		{
			this.Event = EventKind.StopActiveSkillTimer;
		}
		public void SetEndParameter()
		{
			this.Event = EventKind.End;
		}
	}//class
}//namespace
