/*
 * Carries the scenario label, chapter and episode into the scenario scene. A chapter and episode
 * both left at 0 mark a character scenario; any other pair marks a main scenario.
 */
using Game.System;

namespace Game.Application
{
    public class ScenarioSceneArg : SceneControlArg
    {
        public ScenarioSceneArg(string label, int chapter = 0, int episode = 0)
        {
            this.Label = label;
            this.Chapter = chapter;
            this.Episode = episode;
            if (chapter == 0 && episode == 0)
            {
                this.IsCharacterScenario = true;
            }
            else
            {
                this.IsCharacterScenario = false;
            }
        }

        public string Label { get; set; }

        public int Chapter { get; set; }

        public int Episode { get; set; }

        public bool IsCharacterScenario { get; set; }
    }
}
