/*
 * Shows one present as title, reason and deadline lines, and hands that present to the scene's
 * callback when its button is pressed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Application
{
	/// <summary>
	/// プレゼントボックスの1件（prefab Prefabs/UI/PresentBox/PresentBoxNode）と、その受け取りボタン
	/// </summary>
	public class PresentBoxNode : MonoBehaviour
	{
		[SerializeField]
		private Text MessageText;

		private PresentInfo info;
		private Action<PresentInfo> onReceive;

		public void Initialize(PresentInfo info, Action<PresentInfo> onReceive)
		{
			this.info = info;
			this.onReceive = onReceive;
			// The deadline shows year, month and day only; the time of day is dropped.
			this.MessageText.text = info.Title + "\n" + info.Reason + "\n受取期限：" + info.LimitDate.ToString("yyyy/MM/dd");
		}

		public void OnReceiveButton()
		{
			this.onReceive(this.info);
		}
	}
}
