/*
 * Scene argument that carries the background file name QuestScene loads its background image from.
 */
using Game.Application.InAppPurchase;

using Game.Network;
using Game.Network.VO;
using Game.System;

namespace Game.Application
{
	public class QuestSceneArg : SceneControlArg
	{
		public QuestSceneArg(string bgFileName) {
			this.BgFileName = bgFileName;
		}

		public string BgFileName {
			get;
			set;
		}

	}
}
