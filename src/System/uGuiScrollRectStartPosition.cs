/*
 * Sets the sibling ScrollRect's vertical position to StartPosition once, on the first Update,
 * where 1 is the top and 0 the bottom; later changes to StartPosition have no effect.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Game.System
{
	public class uGuiScrollRectStartPosition : MonoBehaviour {
		bool isInitialized;
		[SerializeField] public float StartPosition = 1;
		void Awake()
		{
			isInitialized = false;
		}

		// Use this for initialization
		void Update ()
		{
			if(isInitialized == false)
			{
				isInitialized = true;
				ScrollRect sr = GetComponent<ScrollRect>();
				sr.verticalNormalizedPosition = StartPosition;
			}
		}
	}
}
