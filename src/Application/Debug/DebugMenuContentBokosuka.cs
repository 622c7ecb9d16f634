/*
 * A debug button that activates the stage scene's BokosukaButton.
 */
using UnityEngine;

namespace Game.Application.Debug
{
	public class DebugMenuContentBokosuka : MonoBehaviour 
	{
		public void OnPush()
		{
			Push();
		}

		private void Push()
		{
			GameObject.Find("Scene").GetComponent<StageScene>().BokosukaButton.SetActive(true);
		}
	}
}
