/*
 * Starts the level-up menu and waits, frame by frame, until its top list reports ready. Then it
 * fades the scene in, hides the loading indicator and stops checking.
 */
using UnityEngine;

namespace Game.Application
{
	public class UnitLevelUpScene : MonoBehaviour
	{
		[SerializeField]
		private UnitLevelUpMenuController Menu;

		private State state;

		private enum State
		{
			Standby,
			Update,
		}

		private void Start()
		{
			state = State.Standby;
			Menu.Initialize();
			Menu.Reset();
		}

		private void Update()
		{
			switch(state)
			{
			case State.Standby:
				UpdateStandbyState();
				break;
			case State.Update:
				break;
			}
		}

		private void UpdateStandbyState()
		{
			if(Menu.IsReady())
			{
				Main.FadeManager.FadeIn(0.1f);
				Main.LoadManager.HiddenLoadingIndicator();
				state = State.Update;
			}
		}
				
	}
}
