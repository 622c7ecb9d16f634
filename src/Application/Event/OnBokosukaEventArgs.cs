/*
 * Carries one step of the Bokosuka flow, named by EventKind, along with two general float values
 * and a BigInteger damage that all default to zero when omitted. What value, value2 and fixDamage
 * mean depends on the kind, and because they are public fields, handlers can change them.
 */
using System;
using UnityEngine;

namespace Game.Application.Event
{
    public class OnBokosukaEventArgs : EventArgs
    {

        public enum EventKind
        {
            Requested,
            Start,
			StandbyTimer,
			TapAlert,
			Attack,
			Tap,
			Result,
			CalcTap,		//タップダメージをサーバーに計算してもらう
			CalcDamage,		//ダメージをサーバーに計算してもらう
			BattleStandby,
			Battle,
			Finish
        }

        public OnBokosukaEventArgs(EventKind eventKind, float value = 0, float value2 = 0, global::System.Numerics.BigInteger fixDamage = default)
        {
            Event = eventKind;
			this.value = value;
			this.value2 = value2;
			this.fixDamage = fixDamage;
        }

        public EventKind Event { get; private set; }
		public float value;
		public float value2;
		public global::System.Numerics.BigInteger fixDamage;

    }
}
