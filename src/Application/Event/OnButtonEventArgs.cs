/*
 * Carries a single on/off state, fixed when the instance is built.
 */
using System;
using UnityEngine;

namespace Game.Application.Event
{
    public class OnButtonEventArgs : EventArgs
    {
        public OnButtonEventArgs(bool isOn) { IsOn = isOn; }
        public bool IsOn { get; private set; }
    }
}
