/*
 * Measures frames per second and FixedUpdate calls per second over roughly one-second windows, and
 * draws both numbers as a small label when Disp is called during an OnGUI pass. Update and
 * FixedUpdate add to the counters. Each time the timer reaches one second, the counts are copied
 * into the displayed values and then zeroed.
 */
using UnityEngine;

namespace Game.System
{
	public class DebugFPS : MonoBehaviour
	{
		private int         fps;
		private int         fpsCounter;
		private int         fixedFps;
		private int         fixedFpsCounter;
		
		private float       oneSecondTimer;
		private Texture2D   bgTexture;
		
		void Start () 
		{
			fps             = 0;
			fpsCounter      = 0;
			fixedFps        = 0;
			fixedFpsCounter = 0;
			oneSecondTimer  = 0;
			
			// A 16x16 solid black texture used as the label background.
			bgTexture       =  new Texture2D(16, 16);
			
			for(int x = 0; x < bgTexture.width; ++x)
			{
				for(int y = 0; y < bgTexture.height; ++y)
				{
					bgTexture.SetPixel(x, y, Color.black);
				}
			}
			bgTexture.Apply();
		}
		
		void Update () 
		{
			// On the frame that publishes the counts, the counters are reset and that frame is not
			// counted.
			if(1.0f <= oneSecondTimer)
			{
				fps             = fpsCounter;
				fixedFps        = fixedFpsCounter;
				fpsCounter      = 0;
				fixedFpsCounter = 0;
				oneSecondTimer  = 0;
			}
			else
			{
				++fpsCounter;
				oneSecondTimer += Time.deltaTime;
			}
		}
		
		void FixedUpdate()
		{
			++fixedFpsCounter;
		}
		
		public void Disp(bool isDisp)
		{
			if(false == isDisp)
			{
				return ;
			}
			
			// Draws in a 720x1280 virtual space. On a 1080x1920 screen both scale factors are 1.5.
			GUIUtility.ScaleAroundPivot(new Vector2(Screen.width / 720f, Screen.height / 1280f), Vector2.zero);
			
			GUIStyle guiStyle           = new GUIStyle();
			guiStyle.normal.background  = bgTexture;
			guiStyle.fontSize           = 20;
			
			// Draw Text
			GUI.Label(new Rect(10f , 10f, 160f, 50f), " FPS : " + fps + "\n FixedUpdate : " + fixedFps, guiStyle);
						
			// Restores the unscaled GUI matrix so that later OnGUI drawing is not affected.
			GUI.matrix = Matrix4x4.identity;	 
		}
	}
}
