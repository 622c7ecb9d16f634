/*
 * Shows a memory-usage figure on screen, refreshing it from an Android Java plugin every five
 * seconds while the display is switched on. Update polls the value, and Disp only draws it; the
 * owner calls Disp from OnGUI.
 */
using UnityEngine;

namespace Game.System
{
	public class DebugMemory : MonoBehaviour
	{
		private float       memory;
		private float       timer;							// 情報取得の間隔管理
		
		private bool        isDisp;

		private Texture2D   bgTexture;
		
		void Start () 
		{
			memory      = 0.0f;
			timer       = 0.0f;

			
			bgTexture  =  new Texture2D(16, 16);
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
			// While hidden, neither the timer nor the plugin call advances, so the first reading
			// after enabling arrives five seconds later.
			if(false == isDisp)
			{
				return ;
			}
			
			timer += Time.deltaTime;
			
			if(5.0f <= timer)
			{
				timer = 0.0f;
				
				// プラグインを使っての取得
				// 取得した値は、Kバイト単位
				using (AndroidJavaClass cls = new AndroidJavaClass ("com.solvarel.memorychecker.Main")) 
				{
					// The plugin's value divided by 1024 is what the label shows with an MB
					// suffix. The Java class object is created and disposed on every poll.
					memory = cls.CallStatic<long> ("getUsedMemorySize") / 1024.0f;
				}
			}
		}
		
		public void SetDisp(bool isDisp)
		{
			this.isDisp = isDisp;
		}
		
		public void Disp()
		{
			if(false == isDisp)
			{
				return ;
			}
			
			GUIUtility.ScaleAroundPivot(new Vector2(Screen.width / 720f, Screen.height / 1280f), Vector2.zero);
			
			GUIStyle guiStyle           = new GUIStyle();
			guiStyle.normal.background  = bgTexture;
			guiStyle.fontSize           = 20;
			
			// Placed at x 180 so it sits to the right of the FPS label, which spans x 10 to 170 in
			// the same virtual space.
			GUI.Label(new Rect(180f , 10f, 180f, 50f), " MEM : " + memory.ToString("F") + " MB", guiStyle);

			GUI.matrix = Matrix4x4.identity;	  
		}
	}
}
