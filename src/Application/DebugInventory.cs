/*
 * Rewrites a debug text every frame with the inventory counts for the fire, water and earth
 * elements of the assigned stage scene.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Application.Common;

namespace Game.Application
{
	public class DebugInventory : MonoBehaviour
	{
		[SerializeField]
		private StageScene StageScene;
		[SerializeField]
		private UnityEngine.UI.Text text;

		// Use this for initialization
		void Start()
		{}
		
		// Update is called once per frame
		void Update()
		{
			// The text is rebuilt every frame, so the counts stay current without any event.
			text.text = "Element F(" + this.StageScene.Inventory.GetElement(AttributeType.Fire) + ")\n"
							+ "Element W(" + this.StageScene.Inventory.GetElement(AttributeType.Water) + ")\n"
							+ "Element E(" + this.StageScene.Inventory.GetElement(AttributeType.Earth) + ")\n"
							;
		}
	}
}
