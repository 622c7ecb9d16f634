/*
 * Pairs a scenario event kind with whether the scenario is a main or a character one. End is the
 * only kind defined, so every instance reports an ending.
 */
using System;

namespace Game.Application.Event
{
	public class ScenarioArgs : EventArgs
	{
		public enum ScenarioType
		{
			Main,
			Character
		}
		
		public enum EventKind
		{
			End,
		}
		
		public ScenarioArgs (EventKind eventkind, ScenarioType type)
		{
			this.Event = eventkind;
			this.Type = type;
		}
		
		public EventKind Event { get; private set; }
		public ScenarioType Type { get; private set; }
	}//class
}//namespace
