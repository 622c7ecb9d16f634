/*
 * Argument object that carries the background file name that GooglePlayGamesScene reads to choose
 * its sprite.
 */
using Game.System;
using Game.Application;

namespace Game.Application
{
	/// <summary>
    /// GooglePlayGamesシーンの引数
	/// </summary>
	public class GooglePlayGamesSceneArg : SceneControlArg
	{
		public GooglePlayGamesSceneArg(string bgFileName)
		{
			BgFileName = bgFileName;
		}

		// 背景ファイル名
		public string BgFileName { get; set; }
	}
}
