/*
 * Shows a 0-based page index as a 1-based number, so page 0 displays 1.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.Application
{
	/// <summary>
	/// ページ番号の表示（1から数える）
	/// </summary>
	public class pageCounter : MonoBehaviour
	{
		public Text CounterText;

		public void updatePageCounter(int page)
		{
			CounterText.text = (page + 1).ToString();
		}
	}
}
