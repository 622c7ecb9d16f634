/*
 * Writes the device model and the display's current resolution, as two lines, into the Text
 * component on the same GameObject when it starts.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.System
{
	public class info : MonoBehaviour {

		public Text infomation;
	
		// Use this for initialization
		void Start () 
		{
			string model = SystemInfo.deviceModel;
			int    width, height;
			string resolution;
			
			Resolution withHeight = Screen.currentResolution;
			width                 = withHeight.width;
			height                = Screen.currentResolution.height;
			// For example, a 1080 by 1920 display gives "1080x1920".
			resolution            = width + "x" + height;
			
			// The Text is read through GetComponent, so a Text component must be on this
			// GameObject.
			GetComponent<Text>().text = model + "\n" + resolution;
		}

	}
}
