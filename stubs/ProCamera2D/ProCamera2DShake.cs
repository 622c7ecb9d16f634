// Stand-in of the ProCamera2D shake extension for running the game outside Unity: nothing moves, a
// shake prints the preset's name.
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
	public class ProCamera2DShake : MonoBehaviour
	{
		private static ProCamera2DShake instance;

		/// <summary>
		/// The one in the scene, or one added to the main camera on first use.
		/// </summary>
		public static ProCamera2DShake Instance
		{
			get
			{
				if (instance == null)
				{
					instance = FindObjectOfType(typeof(ProCamera2DShake)) as ProCamera2DShake;
				}
				if (instance == null)
				{
					instance = Camera.main.gameObject.AddComponent<ProCamera2DShake>();
				}
				return instance;
			}
		}

		public void ShakeUsingPreset(string presetName)
		{
			Debug.Log("[camera] shake " + presetName);
		}
	}
}
