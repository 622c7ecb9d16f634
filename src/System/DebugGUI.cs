/*
 * A single persistent debug overlay that builds an FPS counter, a memory readout and an on-screen
 * log as child objects, and draws all three on every OnGUI pass. The static methods reach the one
 * live instance through the singleton and do nothing when it is absent, so callers need not check
 * whether the overlay exists.
 */
using UnityEngine;

namespace Game.System
{
	public class DebugGUI : SingletonMonoBehaviour<DebugGUI>
	{
		[SerializeField]
		private DebugFPS         debugFPS;
		[SerializeField]
		private DebugMemory      debugMem;
		[SerializeField]
		private DebugScreenLog   debugScreenLog;
		[SerializeField]
		private bool             isAutoDisp;


		private bool             isDispFPS;
		private bool             isDispLog;

		
		
		void Awake()
		{
			// A second copy removes only this component and returns, leaving the first instance in
			// charge.
			if(this != SingletonMonoBehaviour<DebugGUI>.Instance)
			{
				Destroy(this);
				return ;
			}
			
			DontDestroyOnLoad(gameObject);
			
			// These assignments replace whatever was set in the Inspector with freshly created
			// children.
			debugFPS                  = CreateScript<DebugFPS>("DebugFPS");
			debugMem                  = CreateScript<DebugMemory>("DebugMem");
			debugScreenLog            = CreateScript<DebugScreenLog>("DebugScreenLog");


			// The log is shown in both cases. isAutoDisp only decides whether the FPS and memory
			// panels start out visible.
			if(isAutoDisp)
			{
				isDispFPS               = true;
				isDispLog               = true;
				debugMem.SetDisp(true);
			}
			else
			{
				isDispFPS               = false;
				isDispLog               = true; 
				debugMem.SetDisp(false);
			}

		}

		void OnGUI()
		{
			debugFPS.Disp(isDispFPS);
			// Memory visibility is held inside DebugMemory itself, so no flag is passed here.
			debugMem.Disp();
			debugScreenLog.Disp(isDispLog);
		}

		public static void DispFPS(bool isDisp)
		{
			if(null != SingletonMonoBehaviour<DebugGUI>.Instance)
			{
				SingletonMonoBehaviour<DebugGUI>.Instance.isDispFPS = isDisp;
			}
		}

		public static void DispMemory(bool isDisp)
		{
			if(null != SingletonMonoBehaviour<DebugGUI>.Instance)
			{
				SingletonMonoBehaviour<DebugGUI>.Instance.debugMem.SetDisp(isDisp);
			}
		}

		public static void DispLog(bool isDisp)
		{
			if(null != SingletonMonoBehaviour<DebugGUI>.Instance)
			{
				SingletonMonoBehaviour<DebugGUI>.Instance.isDispLog = isDisp;
			}
		}

		public static void Log(string text, float duration = 2.0f)
		{
			if(null != SingletonMonoBehaviour<DebugGUI>.Instance)
			{
				// Log text is dropped silently when either the overlay or its log child is
				// missing.
				if(null != SingletonMonoBehaviour<DebugGUI>.Instance.debugScreenLog)
				{
					SingletonMonoBehaviour<DebugGUI>.Instance.debugScreenLog.Log(text, duration);
				}
			}
		}

		/// <summary>
		/// Each child is parented to this object, so it survives scene loads along with it and is
		/// destroyed together with it.
		/// </summary>
		private T CreateScript<T>(string name)where T : MonoBehaviour
		{
			GameObject attachObj      = new GameObject(name);
			attachObj.transform.position = Vector3.zero;
			attachObj.transform.parent   = transform;
			
			return attachObj.AddComponent<T>();
		}
	}
}
