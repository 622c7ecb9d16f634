using System;
using UnityEngine;
using UnityEngine.UI;
using StandIn;
using Game.System;
using Game.Application;
using Game.Application.Debug;

namespace Play
{
	public static partial class SceneTable
	{
		/// <summary>
		/// デバッグメニュー：Stage の "DebugCanvas"（開閉、"DebugLog"、スクリーンショット）と
		/// "DebugScrollView"（開くと出る項目のプレハブ）
		/// </summary>
		static partial void RegisterDebug()
		{
			DebugContent("AutoTap01", go => Toggle(go, false).gameObject.AddComponent<DebugMenuContentAutoTap>().Set("Level", DebugMenuContentAutoTap.TapLevel.Level01));
			DebugContent("AutoTap02", go => Toggle(go, false).gameObject.AddComponent<DebugMenuContentAutoTap>().Set("Level", DebugMenuContentAutoTap.TapLevel.Level02));
			DebugContent("Gold", go => Toggle(go, false).gameObject.AddComponent<DebugMenuContentGold>());
			DebugContent("Level", go => go.AddComponent<DebugMenuContentLevel>().Set("AddLevel", 10));
			DebugContent("Stage", go => go.AddComponent<DebugMenuContentStage>().Set("SkipNum", 10));
			// DebugGUI は FPS とメモリを隠し、ログを出して始まる
			DebugContent("FPS", go => Toggle(go, false).gameObject.AddComponent<DebugMenuContentFPS>());
			DebugContent("Memory", go => Toggle(go, false).gameObject.AddComponent<DebugMenuContentMemory>());
			DebugContent("Log", go => Toggle(go, true).gameObject.AddComponent<DebugMenuContentLog>());
			DebugContent("Fairy", go => go.AddComponent<DebugMenuContentFairy>());
			DebugContent("Prestige", go => go.AddComponent<DebugMenuContentPrestige>());
			DebugContent("Support", go => go.AddComponent<DebugMenuContentSupport>());
			DebugContent("Bokosuka", go => go.AddComponent<DebugMenuContentBokosuka>());
			DebugContent("Lorritec", go => go.AddComponent<DebugMenuContentLorritec>());
			StageParts.Add(BuildDebug);
		}

		static readonly string[] DebugContents = { "AutoTap01", "AutoTap02", "Gold", "Level", "Stage", "FPS", "Memory", "Log", "Fairy", "Prestige", "Support", "Bokosuka", "Lorritec" };

		static void BuildDebug(GameObject root)
		{
			GameObject canvas = Child(root, "DebugCanvas");
			canvas.AddComponent<DebugMenuCanvasController>();
			canvas.AddComponent<ScreenShot>();
			Child(canvas, "DebugLog").AddComponent<Text>();
			GameObject inventory = Child(canvas, "DebugInventory");
			inventory.AddComponent<DebugInventory>().Set("StageScene", root.transform.Find("Scene").GetComponent<StageScene>()).Set("text", inventory.AddComponent<Text>());

			GameObject scrollView = Child(canvas, "DebugScrollView");
			scrollView.AddComponent<Animator>();
			scrollView.AddComponent<DebugMenuScrollViewController>().Set("contents", Array.ConvertAll(DebugContents,
				name => ((GameObject)Resources.Load("Prefabs/Debug/" + name)).GetComponent<RectTransform>()));
		}

		/// <summary>
		/// スクロールビューが並べる項目のプレハブ（ボタンなら押す、トグルなら切り替えて OnClick）
		/// </summary>
		static void DebugContent(string name, Action<GameObject> build)
		{
			Engine.RegisterPrefab("Prefabs/Debug/" + name, go =>
			{
				go.AddComponent<RectTransform>();
				build(go);
			});
		}

		static Toggle Toggle(GameObject go, bool isOn)
		{
			Toggle toggle = go.AddComponent<Toggle>();
			toggle.isOn = isOn;
			return toggle;
		}
	}
}
