/*
 * Fills a character detail page from one UnitData. The three book images are loaded by character
 * id, and the name is looked up through the character's text id. The status panel receives the
 * whole unit, and each scenario entry is set up in array order.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Application.Utility;

namespace Game.Application
{
	/// <summary>
	/// キャラクター詳細の中身：ブックの表紙、名前、ステータス、キャラクターシナリオ
	/// </summary>
	public class ContentsPage : MonoBehaviour
	{
		public Image BookCover;
		public Image BookObi;
		public Image BookTitle;
		public Text NameText;
		public UnitNodeDetail Status;

		/// <summary>
		/// The character's scenarios in order (ContentScenario has titles for four).
		/// </summary>
		public ContentScenario[] Scenarios;

		public void Initialize(UnitData unitData)
		{
			int charaId = unitData.ID;
			BookCover.sprite = Main.LoadManager.Load<Sprite>(PathGenerator.GetBookCoverImagePath(charaId));
			BookObi.sprite = Main.LoadManager.Load<Sprite>(PathGenerator.GetBookObiImagePath(charaId));
			BookTitle.sprite = Main.LoadManager.Load<Sprite>(PathGenerator.GetBookTitleImagePath(charaId));
			NameText.text = Main.TextManager.GetText(Main.MasterDataManager.GetCharacterMasterData(charaId).char_text_id);
			Status.Initialize(unitData);
			for (int i = 0; i < Scenarios.Length; i++)
			{
				// Each entry gets its array position, counted from 0, as its index, together with
				// the unit's evolution count.
				Scenarios[i].Initialize(charaId, i, unitData.EvolutionNum);
			}
		}
	}
}
