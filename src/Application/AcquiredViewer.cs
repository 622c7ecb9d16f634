/*
 * Shows the characters just obtained from a draw as icons and reports through isFineshed once the
 * player has closed it, so a caller can wait for the close.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Application
{
	/// <summary>
	/// ガチャで入手したキャラの一覧：閉じるまで開いたまま、GachaPortal が isFineshed を見て待つ
	/// </summary>
	public class AcquiredViewer : MonoBehaviour
	{
		// CharaICON を並べる親
		public GameObject contents;

		bool _isFinished;

		public void StartAcquiredViewer(List<int> charIds)
		{
			// Earlier icons are destroyed first; Object.Destroy takes effect at the end of the
			// frame, so they are still children while the new ones are added.
			foreach (Transform child in contents.transform)
			{
				Object.Destroy(child.gameObject);
			}
			foreach (int charId in charIds)
			{
				GameObject child = Instantiate((GameObject)Resources.Load("Prefabs/UI/Gacha/CharaICON"));
				child.transform.SetParent(contents.transform, false);
				child.GetComponent<CharaICON>().Initialize(charId);
			}

			// The flag is cleared before the panel is shown, so a caller polling isFineshed waits
			// until onClickClose.
			_isFinished = false;
			gameObject.SetActive(true);
		}

		// 閉じるボタン
		public void onClickClose()
		{
			gameObject.SetActive(false);
			_isFinished = true;
		}

		public bool isFineshed()
		{
			return _isFinished;
		}
	}
}
