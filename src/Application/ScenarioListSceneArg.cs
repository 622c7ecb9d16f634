/*
 * Scene argument that carries the background file name ScenarioListScene loads when the argument
 * is present.
 */
using Game.Application.InAppPurchase;

using Game.Network;
using Game.Network.VO;
using Game.System;

namespace Game.Application
{
	public class ScenarioListSceneArg : SceneControlArg
	{
		public ScenarioListSceneArg(string bgFileName) {
			this.BgFileName = bgFileName;
		}

		public string BgFileName {
			get;
			set;
		}

	}
}
