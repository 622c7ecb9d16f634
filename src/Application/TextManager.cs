/*
 * Builds two lookups from the text master in Awake, index 0 Japanese and index 1 English, and
 * GetText picks one by the language setting.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game.Application
{
	public class TextManager : MonoBehaviour
	{
		private Dictionary<string, string>[] textDictionarys;

		// Use this for initialization
		void Awake()
		{
			textDictionarys = new Dictionary<string, string>[2];
			textDictionarys[0] = new Dictionary<string, string>();// JPN
			textDictionarys[1] = new Dictionary<string, string>();	// ENG
			foreach (TextMaster item in Main.MasterDataManager.GetTextMasterTable().Get())
			{
				// A repeated text_id overwrites the earlier row.
				textDictionarys[0][item.text_id] = item.jpn_text_content;	// JPN
				textDictionarys[1][item.text_id] = item.eng_text_content;	// ENG
			}
		}

		public string GetText(string textId, bool isUseLineTag = false) 
		{
			// The Language enum value indexes the array directly, so it must be 0 or 1.
			int language = (int)Main.Registry.Settings.Language;
			if (this.textDictionarys[language].ContainsKey(textId))
			{
				if (isUseLineTag)
				{
					// "@" marks a line break, for example "A@B" becomes "A\nB".
					return this.textDictionarys[language][textId].Replace("@", "\n");
				}
				else
				{
					return this.textDictionarys[language][textId];
				}
			}
			else
			{
				// Unknown ids yield an empty string, not an error.
				return string.Empty;
			}
		}
	}
}
