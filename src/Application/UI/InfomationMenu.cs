/*
 * A shared dialog. Open stores the callback, resets the click flags, sets the text, alignment and
 * cancel visibility, shows the dialog and logs the message on one line. Each button sets a flag
 * that callers can poll, then closes and passes OK or CANCEL to the stored callback. The input-cut
 * veil is shown and hidden apart from the dialog.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Application.UI
{
	/// <summary>
	/// "InfoMenuCanvas" の共通ダイアログ：メッセージと OK（とキャンセル）ボタン、タッチを遮るベール
	/// </summary>
	public class InfomationMenu : MonoBehaviour
	{
		public enum ButtonType
		{
			ok,
			ok_cancel,
		}

		/// <summary>
		/// 閉じたボタン（Ok と ok は OK の別名）
		/// </summary>
		public enum Message
		{
			OK,
			CANCEL,
			CLOSE,
			Ok = OK,
			ok = OK,
		}

		[SerializeField]
		private GameObject Dialog;

		[SerializeField]
		private Text MessageText;

		[SerializeField]
		private GameObject CancelButton;

		[SerializeField]
		private GameObject InputCutVeil;

		private Action<Message> callback;
		private bool isClickOK;
		private bool isClickCancel;

		private void Awake()
		{
			Dialog.SetActive(false);
			InputCutVeil.SetActive(false);
		}

		public void Open(string message, ButtonType buttonType, Action<Message> callback = null, TextAnchor anchor = TextAnchor.MiddleCenter)
		{
			this.callback = callback;
			isClickOK = false;
			isClickCancel = false;
			MessageText.text = message;
			MessageText.alignment = anchor;
			CancelButton.SetActive(buttonType == ButtonType.ok_cancel);
			Dialog.SetActive(true);
			// Newlines become spaces and blank lines are dropped, so "A\n\nB" logs as "[dialog] A
			// B".
			UnityEngine.Debug.Log("[dialog] " + string.Join(" ", message.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries)));
		}

		public void OnOkButton()
		{
			isClickOK = true;
			Close(Message.OK);
		}

		public void OnCancelButton()
		{
			isClickCancel = true;
			Close(Message.CANCEL);
		}

		// コールバックの中で次のダイアログを開けるよう、閉じてから呼ぶ
		private void Close(Message msg)
		{
			Action<Message> closed = callback;
			callback = null;
			Dialog.SetActive(false);
			if (closed != null)
			{
				closed(msg);
			}
		}

		public bool isClick_OK()
		{
			return isClickOK;
		}

		public bool isClick_CANCEL()
		{
			return isClickCancel;
		}

		public void OpenInputCutVeil()
		{
			InputCutVeil.SetActive(true);
		}

		public void CloseInputCutVeil()
		{
			InputCutVeil.SetActive(false);
		}
	}
}

namespace Game.Application
{
	/// <summary>
	/// Game.Application の中から名前空間なしで呼ばれる名前（シーンにはこちらを置く）
	/// </summary>
	public class InfomationMenu : UI.InfomationMenu
	{
	}
}
