/*
 * While the attached toggle is on, sends attack input events at a fixed rate, as if the player
 * were tapping.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Game.Application.Common;
using Game.System;

namespace Game.Application.Debug
{
	public class DebugMenuContentAutoTap : MonoBehaviour
	{
		public enum TapLevel
		{
			Level01,
			Level02,
		}

		/// <summary>
		/// The tap periods in seconds: 8 taps per second at Level01 and 16 at Level02.
		/// </summary>
		private const float AUTO_TAP_TIME_LEVEL01 = 1.0f / 8.0f;
		private const float AUTO_TAP_TIME_LEVEL02 = 1.0f / 16.0f;

		[SerializeField]
		private TapLevel Level;

		private Toggle toggle;
		private float timer;

		// Use this for initialization
		void Start() 
		{

			toggle = this.GetComponent<Toggle>();

			timer = 0.0f;
		}

		// Update is called once per frame
		void Update()
		{
			if (toggle != null && toggle.isOn)
			{
				timer += Time.deltaTime;

				if (GetAutoTapTime() <= timer)
				{
					// Subtracting the period keeps the overshoot, but at most one tap goes out per
					// frame, so frame rates below the tap rate give fewer taps.
					timer -= GetAutoTapTime();
					Main.EventManager.SendAttackInputEvent(this, EventArgs.Empty);
				}
			}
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

		private float GetAutoTapTime()
		{
			// Level01 is the fallback for any other value.
			float time = AUTO_TAP_TIME_LEVEL01;
			switch (Level)
			{
				case TapLevel.Level01:time = AUTO_TAP_TIME_LEVEL01;break;
				case TapLevel.Level02:time = AUTO_TAP_TIME_LEVEL02;break;
			}
			return time;
		}

		/// <summary>
		/// All of the work happens in Update, so switching on or off needs no action here.
		/// </summary>
		private void On()
		{
			// nop
		}

		private void Off()
		{
			// nop
		}
	}
}
