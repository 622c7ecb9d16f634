/*
 * Carries the new stage number, which only the constructor sets.
 */
using System;

namespace Game.Application.Event
{
	public class StageArgs : EventArgs
	{
		public StageArgs (int newStage)
		{
			this.newStage = newStage;
		}
		
		public int newStage { get; private set; }
	}//class
}//namespace
