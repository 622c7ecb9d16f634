/*
 * A debug toggle that turns the FPS display in DebugGUI on or off to match its state.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Application.Common;
using Game.System;

namespace Game.Application.Debug
{
	public class DebugMenuContentFPS : MonoBehaviour
	{
		private Toggle toggle;
		// Use this for initialization

		void Start() 
		{
			toggle = this.GetComponent<Toggle>();
		}

		public void OnClick()
		{
			if (toggle != null)
			{
				if (toggle.isOn)
				{
					On();
				}
				else
				{
					Off();
				}
			}
		}

		private void On()
		{
			DebugGUI.DispFPS(true);
		}

		private void Off()
		{
			DebugGUI.DispFPS(false);
		}
	}
}
