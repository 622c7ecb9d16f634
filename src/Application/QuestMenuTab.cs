/*
 * Shows one tab as either selected, with its active button and content visible, or unselected,
 * with only its inactive button visible.
 */
using UnityEngine;

namespace Game.Application
{
	public class QuestMenuTab : MonoBehaviour {
		[SerializeField]
		private GameObject InactiveButton;

		[SerializeField]
		private GameObject ActiveButton;

		[SerializeField]
		private GameObject Content;

		private bool isActive;

		public void SetActiveTab(bool isActive) {
			this.isActive = isActive;

			UpdateActive();
		}

		private void UpdateActive() {
			if (isActive) {
				ActiveButton.SetActive(true);
				InactiveButton.SetActive(false);
				// Activating Content also runs OnEnable on its rows, which redraws any initialized
				// quest nodes.
				Content.SetActive(true);
			} else {
				ActiveButton.SetActive(false);
				InactiveButton.SetActive(true);
				Content.SetActive(false);
			}
		}
	}
}
