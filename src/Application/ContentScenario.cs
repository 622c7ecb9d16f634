/*
 * Shows one row in a character's scenario list. Initialize titles it with a numeral prefix by
 * index and locks it when the index exceeds the evolution count. A click fades out, shows the
 * loading indicator, loads the Scenario scene additively, and sets isPlayScenario. The next
 * OnEnable then fades back in and clears the flag.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Game.Application;
using Game.Component;

namespace Game.Application{
	public class ContentScenario : MonoBehaviour {
		public GameObject Button;

		public Text[] texts;
		public bool isPlayScenario;

		/// <summary>
		/// There are only four formats, so scenarioIndex must be 0 to 3.
		/// </summary>
		private string[] scenarioTitle = new string[]{"Ⅰ.{0}", "Ⅱ.{0}", "Ⅲ.{0}", "Ⅳ.{0}"};

		public void onClick(){
			isPlayScenario = true;
			// Master data numbers scenarios from 1, hence index + 1.
			string scenarioName = Main.MasterDataManager.GetScenarioMasterTable().GetCharacterScenarioName(this._charaId, this._scenarioIndex + 1);
			Main.FadeManager.FadeOut (0.1f);
			Main.LoadManager.ShowLoadingIndicator(Game.System.LoadManager.IndicatorType.Big, Game.System.LoadManager.IndicatorPosition.Center);
	
			ScenarioSceneArg arg = new ScenarioSceneArg (scenarioName, 0, 0);
			Main.SceneControl.loadScene ("Scenario", LoadSceneMode.Additive, arg);
		}

		private void OnEnable()
		{
			// The fade-in happens only for the row that started the scenario.
			if (this.isPlayScenario)
			{
				this.isPlayScenario = false;
				Main.FadeManager.FadeIn(0.1f);
			}
		}

		private int _charaId;
		private int _scenarioIndex;

		public void Initialize(int charaId, int scenarioIndex, int evolutionNum)
		{
			this._charaId = charaId;
			this._scenarioIndex = scenarioIndex;
			// For index 2 and evolutionNum 1 the row is locked and shows 1 more evolution needed;
			// index 1 with evolutionNum 1 is open.
			if (scenarioIndex > evolutionNum)
			{
				this.texts[0].text = string.Format(this.scenarioTitle[scenarioIndex], "???");
				this.texts[1].text = string.Format("進化{0}回でシナリオ開放", scenarioIndex - evolutionNum);
				this.Button.SetActive(false);
			}
			else
			{
				string title = Main.MasterDataManager.GetScenarioMasterTable().GetCharacterScenarioTitle(charaId, scenarioIndex + 1);
				this.texts[0].text = string.Format(this.scenarioTitle[scenarioIndex], title);
				this.texts[1].text = string.Empty;
				this.Button.SetActive(true);
			}
		}
	}
}
