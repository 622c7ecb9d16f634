/*
 * Fills the diamond detail dialog's single text with three lines: the total, then the diamond
 * count, then the free diamond count.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Game.Application
{
	public class DiamondDialogController : MonoBehaviour
	{

		//-------------------------------------------------
		// ゲーム内で使用するダイヤ詳細
		//-------------------------------------------------

		// ---------------------------------------
		// Private SerializeFields
		// ---------------------------------------
		[SerializeField]
		private Text DigitText;


		// ---------------------------------------
		// Public Methods
		// ---------------------------------------
		public void Initialize( int diamond, int freeDiamond )
		{
			this.DigitText.text = ( diamond + freeDiamond ).ToString() + "\n" + diamond.ToString() + "\n" + freeDiamond.ToString();
		}//Initialize()

	}//class DiamondDialogController
}//namespace
