/*
 * Writes two strings into the first two Text slots, so texts needs at least two entries.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.Application{
	public class CharacterData : MonoBehaviour {
		public Text[] texts;

		public void setText(string t1, string t2){
			texts [0].text = t1;
			texts [1].text = t2;
		}

	}
}
