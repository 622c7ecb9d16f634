using Game.System;

namespace Game.Application
{
	/// <summary>
	/// Scene argument that carries the background file name for PresentBoxScene.
	/// </summary>
	public class PresentBoxSceneArg : SceneControlArg
	{
		public PresentBoxSceneArg(string bgFileName)
		{
			this.BgFileName = bgFileName;
		}

		public string BgFileName { get; set; }
	}
}
