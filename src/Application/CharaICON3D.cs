/*
 * Puts the given character's icon sprite on a SpriteRenderer, loading it by id through the shared
 * LoadManager.
 */
using UnityEngine;
using Game.Application.Utility;

namespace Game.Application
{
	/// <summary>
	/// ガチャ結果のキャラクターアイコン（3D表示用）
	/// </summary>
	public class CharaICON3D : MonoBehaviour
	{
		public SpriteRenderer icon;

		public void Initialize(int charaId)
		{
			icon.sprite = Main.LoadManager.Load<Sprite>(PathGenerator.GetUnitIconImagePath(charaId));
		}
	}
}
