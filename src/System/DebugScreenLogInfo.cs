/*
 * One on-screen log line with a lifetime. Update adds each frame's time, and IsDisplayEnd reports
 * once that total has passed the duration.
 */
using UnityEngine;

namespace Game.System
{
	public class DebugScreenLogInfo
	{
		public string   Text      {get; set;}
		public Color    TextColor {get; set;}

		private float   Duration  {get; set;}
		private float   LocalTime {get; set;}

		/// <summary>
		/// When textColor is omitted it receives default(Color), with every channel, alpha
		/// included, at zero.
		/// </summary>
		public DebugScreenLogInfo(string text, float duration, [global::System.Runtime.InteropServices.Optional]Color textColor)
		{
			Text      = text;
			TextColor = textColor;
			Duration  = duration;
			LocalTime = 0;
		}

		public void Update()
		{
			LocalTime += Time.deltaTime;
		}

		public bool IsDisplayEnd()
		{
			// The comparison is strict, so an entry with duration 2.0 ends only once its
			// accumulated time exceeds 2.0.
			if(Duration < LocalTime)
			{
				return true;
			}

			return false;
		}
	}
}
