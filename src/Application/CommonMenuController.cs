/*
 * Shows or hides one assigned menu object, and AllClose hides the menu of every controller it
 * finds, this one included.
 */
using UnityEngine;

namespace Game.Application
{
	/// <summary>
	/// メニューの開閉：このコンポーネントのキャンバスが Menu（メニュー本体）を出し入れする
	/// </summary>
	public class CommonMenuController : MonoBehaviour
	{
		[SerializeField]
		private GameObject Menu;

		public void Open()
		{
			this.Menu.SetActive( true );
		}

		public void Close()
		{
			this.Menu.SetActive( false );
		}

		/// <summary>
		/// 開いているメニューを全部閉じる
		/// </summary>
		public void AllClose()
		{
			// FindObjectsOfType skips controllers on inactive objects, so their menus are left as
			// they are.
			foreach( var menu in FindObjectsOfType<CommonMenuController>() ) {
				menu.Close();
			}
		}
	}
}
