/*
 * A debug button that makes the FairyManager create a fairy.
 */
using UnityEngine;

namespace Game.Application.Debug
{
	public class DebugMenuContentFairy : MonoBehaviour 
	{
		public void OnPush()
		{
			Push();
		}

		private void Push()
		{
			GameObject.Find("FairyManager").GetComponent<FairyManager>().CreateFairy();
		}
	}
}
