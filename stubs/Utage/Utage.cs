// Stand-in of the Utage scenario engine (Madnesslabo) for running the game outside Unity. No text is
// shown: StartGame prints the scenario's label, the scenario then plays for ScenarioLength seconds of
// game time (or ends at once when Config.IsSkip is set) and IsEndScenario turns true. Parameters are a
// dictionary of flags.
using System.Collections.Generic;
using UnityEngine;

namespace Utage
{
	public class AdvConfig
	{
		public bool IsSkip { get; set; }

		public bool IsSkipUnread { get; set; }

		public float MessageWindowTransparency { get; set; }

		public float BgmVolume { get; set; }

		public float SeVolume { get; set; }

		public float VoiceVolume { get; set; }

		public float AmbienceVolume { get; set; }
	}

	public class AdvParamManager
	{
		private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

		public bool TrySetParameter(string name, object value)
		{
			parameters[name] = value;
			return true;
		}

		/// <summary>
		/// The value last set, or null for a name never set.
		/// </summary>
		public object GetParameter(string name)
		{
			object value;
			parameters.TryGetValue(name, out value);
			return value;
		}
	}

	public class AdvEngine : MonoBehaviour
	{
		/// <summary>
		/// How long a scenario plays, in seconds of game time.
		/// </summary>
		private const float ScenarioLength = 3f;

		private readonly AdvConfig config = new AdvConfig();
		private readonly AdvParamManager param = new AdvParamManager();
		private string label;
		private float played;

		public AdvConfig Config
		{
			get { return config; }
		}

		public AdvParamManager Param
		{
			get { return param; }
		}

		public bool IsStarted { get; private set; }

		public bool IsEndScenario { get; private set; }

		public void StartGame(string label)
		{
			this.label = label;
			played = 0f;
			IsStarted = true;
			IsEndScenario = false;
			Debug.Log("[scenario] start " + label);
		}

		private void Update()
		{
			if (!IsStarted || IsEndScenario)
			{
				return;
			}
			played += Time.deltaTime;
			if (config.IsSkip || played >= ScenarioLength)
			{
				IsEndScenario = true;
				Debug.Log("[scenario] end " + label);
			}
		}
	}

	public class AdvEngineStarter : MonoBehaviour
	{
		private List<string> scenarios = new List<string>();

		public void ModifyScenarios(List<string> scenarios)
		{
			this.scenarios = scenarios;
		}

		/// <summary>
		/// Nothing to load: the scenarios are not read.
		/// </summary>
		public void LoadEngine()
		{
		}
	}

	public class AdvMessageWindowManager
	{
	}

	public class AdvMessageWindow
	{
	}
}
