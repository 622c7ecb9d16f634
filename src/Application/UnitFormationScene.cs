/*
 * Starts the formation scene: applies the scroll start position from the scene argument,
 * initializes and resets the menu, then fades in.
 */
using UnityEngine;
using Game.Application;
using Game.System;

namespace Game.Application
{
	public class UnitFormationScene : MonoBehaviour
	{
		[SerializeField]
		private UnitFormationMenuController	Menu = null;

		[SerializeField]
		private uGuiScrollRectStartPosition	RectStartPosition = null;

		private void Start()
		{
			var	arg = (UnitFormationSceneArg)Main.SceneControl.arg;

			RectStartPosition.StartPosition = arg.StartPosition;
			Menu.Initialize();
			Menu.Reset();
			Main.FadeManager.FadeIn(0.1f, Color.clear);
			Main.LoadManager.HiddenLoadingIndicator();
		}
	}

	public class UnitFormationSceneArg : SceneControlArg
	{
		public UnitFormationSceneArg(int slotNo)
		{
			// Slot 0 gives 1.0 and slot 2 gives 0.3; slot 3 gives -0.05, which is clamped to 0.
			var	pos = 1.0f - (float)slotNo * 0.35f;

			StartPosition = Mathf.Max(0f, pos);
		}

		public float StartPosition{ get; set; }
	}
}
