/*
 * Reports which network step happened: connecting, creating a room or joining a room. The kind is
 * fixed at construction.
 */
using System;

namespace Game.Application.Event
{
	public class OnNetworkEventArgs : EventArgs
	{
		public enum EventKind
		{
			Connect,
			CreateRoom,
			JoinRoom,
		}
		
		public OnNetworkEventArgs (EventKind eventKind)
		{
			this.Event = eventKind;
		}
		
		public EventKind Event { get; private set; }
	}//class
}//namespace
