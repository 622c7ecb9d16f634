using System;
using UnityEngine;
using Game.System;

namespace Game.Application
{
	/// <summary>
	/// バトル画面のタッチを攻撃入力にする
	/// A touch start from MultiTouchDevice inside battleArea (fractions of the screen, origin at the
	/// bottom left) raises the attack input event, unless turned off or under a touch veil.
	/// </summary>
	public class StageTouchController : MonoBehaviour
	{
		[SerializeField]
		private Rect battleArea = new Rect(0f, 0.3f, 1f, 0.55f);

		[SerializeField]
		private TouchManager touchManager;

		private bool isTouchEnable = true;
		private MultiTouchDevice touchDevice;

		void Start()
		{
			touchDevice = SingletonMonoBehaviour<MultiTouchDevice>.Instance;
			touchDevice.TouchStart += HandleTouchStart;
		}

		void OnDestroy()
		{
			if (touchDevice != null)
			{
				touchDevice.TouchStart -= HandleTouchStart;
			}
		}

		public void SetTouchEnable(bool isEnable)
		{
			isTouchEnable = isEnable;
		}

		private void HandleTouchStart(object sender, CustomInputEventArgs e)
		{
			if (!isTouchEnable || !gameObject.activeInHierarchy || 0 < touchManager.vailNum)
			{
				return;
			}
			float x = e.Input.ScreenPosition.x / Screen.width - battleArea.x;
			float y = e.Input.ScreenPosition.y / Screen.height - battleArea.y;
			if (0f <= x && x <= battleArea.width && 0f <= y && y <= battleArea.height)
			{
				Main.EventManager.SendAttackInputEvent(this, EventArgs.Empty);
			}
		}
	}

	/// <summary>
	/// タッチを遮る幕の数（"TouchManager"）
	/// </summary>
	public class TouchManager : MonoBehaviour
	{
		public int vailNum;
	}
}
