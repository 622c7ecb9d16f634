/*
 * Draws the frame of the scenario list menu. On each enable it shows either the game-over text or
 * the scrollbar, then writes the current chapter's title. It also toggles the veil overlay when
 * asked.
 */
using UnityEngine;
using UnityEngine.UI;

using Game.Application;
using Game.System;

namespace Game.Application
{
	public class ScenarioListMenuController : MonoBehaviour {
		[SerializeField]
		private GameObject VeilMask;

		[SerializeField]
		private Text TitleText;

		[SerializeField]
		private GameObject GameOverText;

		[SerializeField]
		private GameObject Scrollbar;

		
		private void OnEnable() {
			UpdateDraw();

			TitleText.text = GetTitleText();
			TitleText.enabled = false;
			// Setting enabled to false and then true runs the Text's disable and enable handling
			// again, right after its text has changed.
			TitleText.enabled = true;
		}


		public void SetVeilMask(bool isEnable) {
			this.VeilMask.SetActive(isEnable);
		}


		/// <summary>
		/// タイトルテキストを受け取る
		/// </summary>
		public string GetTitleText() {
			string numStr;

			int chapter = Main.ScenarioManager.CurrentChapter;

			switch (chapter) {
			case 1:
				numStr = "一";
				break;
			case 2:
				numStr = "二";
				break;
			case 3:
				numStr = "三";
				break;
			case 4:
				numStr = "四";
				break;
			case 5:
				numStr = "五";
				break;
			case 6:
				numStr = "六";
				break;
			case 7:
				numStr = "七";
				break;
			case 8:
				numStr = "八";
				break;
			case 9:
				numStr = "九";
				break;
			case 10:
				numStr = "十";
				break;
			// Any chapter outside 1 to 10, including 0, falls back to the first chapter's numeral.
			default:
				numStr = "一";
				break;
			}

			// For example, chapter 3 gives "第三章".
			return "第" + numStr + "章";
		}


		public void UpdateDraw() {
			if (Main.FlagManager.IsGameOver()) {
				GameOverText.SetActive(true);
				Scrollbar.SetActive(false);
			} else {
				GameOverText.SetActive(false);
				Scrollbar.SetActive(true);
			}
		}
	}
}
