/*
 * Resizes the attached RawImage every frame so its width equals the screen width in pixels,
 * keeping the texture's aspect ratio.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.Application {
	/// <summary>
	/// RawImageをCanvasのスケールに合わせて伸ばす
	/// </summary>
	public class RawImageStretcher : MonoBehaviour {

		void Start() {
			StretchScreen();
		}

		void Update() {
			StretchScreen();
		}

		/// <summary>
		/// 画面幅に合わせて 拡大・縮小 する
		/// </summary>
		void StretchScreen() {
			var texture = GetComponent<RawImage>().texture;
			// Example: a 720x1280 texture on a 1080-pixel-wide screen gives scale 1.5 and a size
			// of 1080x1920.
			float scale = (float)Screen.width / (float)texture.width;

			GetComponent<RectTransform>().sizeDelta = new Vector2(texture.width, texture.height) * scale;
		}

	}

}
