/*
 * Does the same as the UI card on a SpriteRenderer and adds helpers that set every star's
 * SpriteRenderer enabled flag or colour.
 */
using UnityEngine;
using Game.Application.Utility;

namespace Game.Application{
	public class CharacterCARD3D : MonoBehaviour {

		public SpriteRenderer card;
		public GameObject[] stars;

		public void setCard(int charaId, int starLevel){
			card.sprite = Main.LoadManager.Load<Sprite>(PathGenerator.GetCardImagePath(charaId));
			for (int i = 0, iMax = this.stars.Length; i < iMax; i++)
			{
				this.stars[i].SetActive(i < starLevel);
			}
		}

		/// <summary>
		/// Acts on the renderer even when the star object is inactive; every star object must carry
		/// a SpriteRenderer.
		/// </summary>
		public void SetStartsSpriteRendererEnable(bool flag)
		{
			for (int i = 0, iMax = this.stars.Length; i < iMax; i++)
			{
				this.stars[i].GetComponent<SpriteRenderer>().enabled = flag;
			}
		}

		public void SetStartsSpriteRendererColor(Color color)
		{
			for (int i = 0, iMax = this.stars.Length; i < iMax; i++)
			{
				this.stars[i].GetComponent<SpriteRenderer>().color = color;
			}
		}
	}
}
