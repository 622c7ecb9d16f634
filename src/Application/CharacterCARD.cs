/*
 * Loads the card sprite for the character id and shows only the first starLevel star objects, so 0
 * hides all stars.
 */
using UnityEngine;
using UnityEngine.UI;

using Game.Application.Utility;

namespace Game.Application{
	public class CharacterCARD : MonoBehaviour {

		public Image icon;
		public GameObject[] stars;

		public void setCard(int charaId, int starLevel){
			icon.sprite = Main.LoadManager.Load<Sprite>(PathGenerator.GetCardImagePath(charaId));
			for (int i = 0, iMax = this.stars.Length; i < iMax; i++)
			{
				this.stars[i].SetActive(i < starLevel);
			}
		}
	}
}
