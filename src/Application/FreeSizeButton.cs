/*
 * Keeps a button's frame, body and label widths and the body colour in step with its public
 * fields. It reapplies them every frame, so changes made through SetButtonText or directly to the
 * fields show at once.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.Application
{
	public class FreeSizeButton : MonoBehaviour
	{
		[SerializeField]
		private GameObject frame;

		[SerializeField]
		private GameObject button;

		[SerializeField]
		private GameObject text;

		public float button_width;

		public Color[] button_colors;

		public uint button_color_index;

		// Use this for initialization
		void Start ()
		{
		}

		// Update is called once per frame
		void Update ()
		{
			updateButtonSize();
		}

		void updateButtonSize ()
		{
			Vector2 frameSizeDelta = frame.GetComponent<RectTransform>().sizeDelta;
			frameSizeDelta.x = button_width;
			frame.GetComponent<RectTransform>().sizeDelta = frameSizeDelta;

			Vector2 buttonSizeDelta = button.GetComponent<RectTransform>().sizeDelta;
			buttonSizeDelta.x = button_width;
			button.GetComponent<RectTransform>().sizeDelta = buttonSizeDelta;

			// button_color_index must be below button_colors.Length or indexing throws.
			button.GetComponent<Image>().color = button_colors[button_color_index];

			Vector2 textSizeDelta = text.GetComponent<RectTransform>().sizeDelta;
			// The label is 80 units narrower than the button; for example, width 300 gives a
			// 220-wide label.
			textSizeDelta.x = button_width - 80f;
			text.GetComponent<RectTransform>().sizeDelta = textSizeDelta;	
		}

		public void SetButtonText ( string st, float width, uint color_index )
		{
			text.GetComponent<Text>().text = st;
			button_width = width;
			button_color_index = color_index;
			// Applied immediately instead of waiting for the next Update.
			updateButtonSize();
		}
	}
}
