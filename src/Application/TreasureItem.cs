/*
 * Sets a reveal item's character and amulet icons from the unit registry and offsets it from its
 * prefab position by its emission order.
 */
using UnityEngine;
using Game.Application.Utility;

namespace Game.Application
{
	/// <summary>
	/// 宝箱から飛び出すアイテム：手に入れたキャラクターとそのアミュレットのアイコン
	/// </summary>
	public class TreasureItem : MonoBehaviour
	{
		public SpriteRenderer charaIcon;
		public SpriteRenderer artifactIcon;

		/// <summary>
		/// 出た順（emissionIndex）に宝箱の上へ5つずつ並べる
		/// </summary>
		public void Initialize(int charaUID, int artifactUID, int emissionIndex)
		{
			charaIcon.sprite = Main.LoadManager.Load<Sprite>(PathGenerator.GetUnitIconImagePath(Main.Registry.UnitData.GetUnitData(charaUID)));
			artifactIcon.sprite = Main.LoadManager.Load<Sprite>(PathGenerator.GetArtifactImagePath(Main.Registry.UnitData.GetUnitData(artifactUID).ArtifactID));
			// Each row holds five items centered on the chest. Index 0 sits at x -1.0, and index 7
			// goes to (0, 0.5) on the second row.
			transform.localPosition += new Vector3((emissionIndex % 5 - 2) * 0.5f, emissionIndex / 5 * 0.5f, 0f);
		}
	}
}
