/*
 * Keeps a list of timed text lines, ages them every frame, and draws them stacked down from the
 * top of a 720x1280 virtual screen. Expired lines are pruned on every Disp call, whether or not
 * the log is visible, so the list does not grow while it is hidden.
 */
using UnityEngine;

namespace Game.System
{
	public class DebugScreenLog : MonoBehaviour
	{
		private global::System.Collections.Generic.List<DebugScreenLogInfo> logList; 

		void Awake () 
		{
			// Created in Awake rather than Start so that Log works right after AddComponent, which
			// runs Awake immediately.
			logList = new global::System.Collections.Generic.List<DebugScreenLogInfo>();
		}
		
		void Update () 
		{
			foreach(DebugScreenLogInfo data in logList)
			{
				data.Update();
			}
		}

		/// <summary>
		/// With the default duration of 0, a line is removed by the first Disp after any time has
		/// passed.
		/// </summary>
		public void Log(string text, float duration = 0)
		{
			DebugScreenLogInfo info = new DebugScreenLogInfo(text, duration, new Color(0.0f, 0.66f, 1.0f));
			logList.Add(info);
		}

		public void Disp(bool isDisp)
		{
			if(true == isDisp)
			{
				GUIUtility.ScaleAroundPivot(new Vector2(Screen.width / 720f, Screen.height / 1280f), Vector2.zero);

				for(int i = 0; i < logList.Count; ++i)
				{
					GUIStyle guiStyle           = new GUIStyle();
					guiStyle.fontSize           = 35;
					guiStyle.normal.textColor   = logList[i].TextColor;
					
					// Draw Text
					float offsetY = i * 38;
					// Rows are 38 units apart starting at y 80, so the third line (i = 2) is drawn
					// at y 156.
					GUI.Label(new Rect(10f , 80f + offsetY, 720f, 35f), logList[i].Text, guiStyle);
				}
				
				GUI.matrix = Matrix4x4.identity;	
			}


			this.RemoveLog();
		}

		private void RemoveLog()
		{
			// 消却待ちの奴を消す。スクロールするのでこの形にしておく
			for(int i = logList.Count - 1; 0 <= i; --i)
			{
				if(logList[i].IsDisplayEnd())
				{
					logList.RemoveAt(i);
				}
			}
		}
	}
}
