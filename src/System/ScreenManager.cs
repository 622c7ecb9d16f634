/*
 * Keeps the screen from sleeping and produces screen captures. CaptureScreen renders every camera
 * into a temporary render texture and copies the pixels into a new screen-sized texture, which
 * replaces the earlier capture returned by GetCaptureTexture. GetScreenRect gives the world-space
 * rectangle seen by the main camera.
 */
using UnityEngine;

namespace Game.System {
	public class ScreenManager : MonoBehaviour {
		
		Texture2D captureTexture;
		
		void Start () {
			this.captureTexture = null;

			// スリープ時間を無効化
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
		}
		
		/// <summary>
		/// Corners are projected 10 units in front of the main camera; for an orthographic camera
		/// that depth leaves x and y unchanged.
		/// </summary>
		public Rect GetScreenRect() {
			// (左下,右上)の座標を取得
			var leftBotom = Camera.main.ViewportToWorldPoint(new Vector3(0f, 0f, 10f));
			var rightTop = Camera.main.ViewportToWorldPoint(new Vector3(1f, 1f, 10f));
			
			Rect rect = new Rect(leftBotom.x, leftBotom.y, (rightTop - leftBotom).x,(rightTop - leftBotom).y);
			return rect;
		} 
		
		public void CaptureScreen()
		{
			var captureTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
			
			var tempRenderTexture = new RenderTexture(captureTexture.width, captureTexture.height, 24);
			
			var allCamerasCount = Camera.allCamerasCount;
			// Cameras render in Camera.allCameras order into the same target, so later ones draw
			// over earlier ones. Each camera's own target texture is restored after it renders.
			for (int i = 0; i < allCamerasCount; i++)
			{
				var cam = Camera.allCameras[i];
				
				var tempTargetTexture = cam.targetTexture;
				cam.targetTexture = tempRenderTexture;
				cam.Render();
				cam.targetTexture = tempTargetTexture;
			}
			
			RenderTexture.active = tempRenderTexture;
			// ReadPixels copies from RenderTexture.active, which is why the temporary texture is
			// made active first.
			captureTexture.ReadPixels(new Rect(0, 0, captureTexture.width, captureTexture.height), 0, 0);
			captureTexture.Apply();
			// The temporary texture is no longer needed once read, and the previous capture is replaced.
			RenderTexture.active = null;
			Destroy(tempRenderTexture);
			Destroy(this.captureTexture);
			this.captureTexture = captureTexture;
		}

		/// <summary>
		/// Returns null until CaptureScreen has run once.
		/// </summary>
		public Texture2D GetCaptureTexture()
		{
			return this.captureTexture;
		}
	}
}
