/*
 * Keeps a clock that, once SetServerTime is called, advances the given time in whole seconds using
 * unscaled frame time. Until then GetNow returns the local DateTime.Now.
 */
using System;
using UnityEngine;

namespace Game.System {
	public class ServerTime : SingletonMonoBehaviour<ServerTime> {

		private DateTime globalTime;
		private bool isGetGrobalTime = false;
		private float time;

		public void SetServerTime(DateTime serverTime) {
			this.globalTime = serverTime;
			isGetGrobalTime = true;
		}

		public DateTime GetNow() {
			if (isGetGrobalTime) {
				return globalTime;
			} else {
				return DateTime.Now;
			}
		}
		
		void Update() {
			if (isGetGrobalTime) {
				time += Time.unscaledDeltaTime;
				// Sub-second leftovers carry over to later frames; for example, time 2.3 adds 2
				// seconds and keeps 0.3.
				if (time >= 1.0f) {
					if (time < 2.0f) {
						globalTime = globalTime.AddSeconds(1);
						time -= 1;
					} else {
						int addSecond = Mathf.FloorToInt(time);
						globalTime = globalTime.AddSeconds(addSecond);
						time -= addSecond;
					}
				}
			}
		}
	}

}
