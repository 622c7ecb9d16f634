using UnityEngine;
using UnityEngine.UI;
using StandIn;
using Game.System;
using Game.Application;

namespace Play
{
	public static partial class SceneTable
	{
		/// <summary>
		/// "Initialize"：常駐する Main（各マネージャー）と EventSystem、ロゴ
		/// </summary>
		static void RegisterInitialize()
		{
			Engine.RegisterScene("Initialize", () =>
			{
				var eventSystem = new GameObject("EventSystem");
				Object.DontDestroyOnLoad(eventSystem);
				var audioModifier = new GameObject("AudioModifier");
				audioModifier.AddComponent<AudioModifier>();
				Object.DontDestroyOnLoad(audioModifier);

				var main = new GameObject("Main");
				main.AddComponent<SceneControl>();
				main.AddComponent<FadeManager>();
				main.AddComponent<AudioManager>();
				main.AddComponent<LoadManager>();
				main.AddComponent<EventManager>();
				main.AddComponent<TextManager>();
				main.AddComponent<RankingManager>();
				Object.DontDestroyOnLoad(main);
				// 常駐のデバッグ表示：項目は Awake が作るので、シーンの項目埋めより先に常駐させる
				var debugGUI = new GameObject("DebugGUI");
				Object.DontDestroyOnLoad(debugGUI);
				debugGUI.AddComponent<DebugGUI>();

				var root = new GameObject("Scene_Root");
				root.AddComponent<InitializeScene>();
				var logo = Child(root, "LogoCanvas");
				logo.AddComponent<LogoController>()
					.Set("LogoSprites", new[] { BlankSprite("logo_company"), BlankSprite("logo_title") })
					.Set("LogoSE", new[] { "LogoSeRandom", string.Empty });
			});
		}
	}
}
