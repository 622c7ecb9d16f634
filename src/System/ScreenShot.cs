/*
 * Saves Screenshot.png whenever the S key goes down in a frame.
 */
using UnityEngine;

namespace Game.System {
	public class ScreenShot : MonoBehaviour {
		
		void Update () {
			if (Input.GetKeyDown (KeyCode.S)) {
				// スクリーンショットを撮る
				UnityEngine.Application.CaptureScreenshot("Screenshot.png");
			}
		}

	}
}
