using UnityEngine;

namespace Game.Application {
	/// <summary>
	/// カメラサイズに合わせて伸ばす
	/// </summary>
	public class BgStretcher : MonoBehaviour {

		/// <summary>
		/// Added to the visible world height so the image overshoots the screen edge; e.g.
		/// orthographicSize 5 gives 10.5 units.
		/// </summary>
		private float margin = 0.5f;

		void Start() {
			StretchScreen();
		}

		/// <summary>
		/// 画面をカメラサイズに合わせて 拡大・縮小 する
		/// </summary>
		void StretchScreen() {
			// Requires a SpriteRenderer here and an orthographic main camera.
			var sprite = GetComponent<SpriteRenderer>();

			// カメラサイズから画面縦幅を求める
			var worldScreenHeight = Camera.main.orthographicSize * 2 + margin;

			// 画像サイズから縦幅
			var imgHeight = sprite.sprite.bounds.size.y;

			// 拡大率 = 画面の縦幅 / 画像の縦幅
			var scale = worldScreenHeight / imgHeight;

			// 拡大率を代入
			transform.localScale = new Vector3(scale, scale);

			// 中央に表示させる
			var pos = Camera.main.transform.position; pos.z = 0;
			// z is 0 so the background is not moved to the camera's own depth.
			transform.position = pos;
		}

	}


}
