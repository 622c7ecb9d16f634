using UnityEngine;
using StandIn;
using Utage;
using Game.System;
using Game.Application;

namespace Play
{
	public static partial class SceneTable
	{
		/// <summary>
		/// "Scenario"（Utage でシナリオを再生する ScenarioScene）と、シーン切り替えの間に挟む空の "ReleasingMemory"
		/// </summary>
		static partial void RegisterScenario()
		{
			Engine.RegisterScene("Scenario", () =>
			{
				var root = new GameObject("Scene_Root");
				var engine = Child(root, "AdvEngine").AddComponent<AdvEngine>();
				var starter = Child(root, "AdvEngineStarter").AddComponent<AdvEngineStarter>();
				root.AddComponent<ScenarioScene>()
					.Set("AdvEngine", engine)
					.Set("AdvStarter", starter);
				InfoMenuCanvas(root);
			});
			Engine.RegisterScene("ReleasingMemory", () =>
			{
				new GameObject("ReleasingMemory").AddComponent<ReleasingMemory>();
			});
		}
	}
}
