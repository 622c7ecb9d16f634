/*
 * Shows a character's icon inside a frame that matches its rarity. Initialize loads both sprites
 * by character id, and the frame comes from the rarity in master data.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Application.Utility;

namespace Game.Application
{
	/// <summary>
	/// キャラアイコン（UI）：ラインナップと入手一覧に並ぶ、アイコンとレアリティ枠
	/// </summary>
	public class CharaICON : MonoBehaviour
	{
		public Image icon;
		public Image frame;

		public void Initialize(int charId)
		{
			icon.sprite = Main.LoadManager.Load<Sprite>(PathGenerator.GetUnitIconImagePath(charId));
			frame.sprite = Main.LoadManager.Load<Sprite>(PathGenerator.GetUnitFrameImagePath(Main.MasterDataManager.GetCharacterMasterData(charId).char_rarity));
		}
	}
}
