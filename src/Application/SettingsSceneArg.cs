/*
 * Passes the background file name for the settings scene to show.
 */
using Game.System;

namespace Game.Application
{
    public class SettingsSceneArg : SceneControlArg
    {
        public SettingsSceneArg(string bgFileName)
        {
            this.BgFileName = bgFileName;
        }

        public string BgFileName { get; set; }
    }
}
