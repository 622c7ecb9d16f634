/*
 * Carries the OpenName string given to the constructor; outside code cannot change it afterwards.
 */
using System;

namespace Game.Application.Event
{
	public class ScenarioOpenArgs : EventArgs
	{
		public ScenarioOpenArgs (string openName)
		{
			OpenName = openName;
		}

		public string OpenName { get; private set; }
	}//class
}//namespace
