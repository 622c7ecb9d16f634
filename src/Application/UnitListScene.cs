/*
 * Sets up the unit list menu and fades in, hiding the loading indicator, only after the list build
 * reports completion.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Game.System.Utility;

namespace Game.Application
{
	public class UnitListScene : MonoBehaviour
	{
		[SerializeField]
		private UnitListMenuController Menu;

		private void Start()
		{
			Menu.Initialize();
			Menu.Reset(OnResetCompleted);
		}

		private void OnResetCompleted()
		{
			Main.FadeManager.FadeIn(0.1f);
			Main.LoadManager.HiddenLoadingIndicator();
		}
	}
}
