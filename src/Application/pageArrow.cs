/*
 * Shows the left arrow from the second page on and the right arrow before the last, counting pages
 * from 0.
 */
using UnityEngine;

namespace Game.Application
{
	/// <summary>
	/// ページ送りの矢印：前後にページがある側だけ表示する
	/// </summary>
	public class pageArrow : MonoBehaviour
	{
		public GameObject LeftArrow;
		public GameObject RightArrow;

		public void updateArrow(int page, int pageMax)
		{
			LeftArrow.SetActive(0 < page);
			RightArrow.SetActive(page < pageMax - 1);
		}
	}
}
