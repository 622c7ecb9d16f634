using System;
using System.Collections;
using System.Collections.Generic;
using Game.Application.Common;

namespace Game.Application
{
	/// <summary>
	/// シナリオフラグ
	/// The flags the game and the scenarios share; the game-over flag and the penalty counts go
	/// back to their defaults on prestige.
	/// </summary>
	public class FlagManager
	{
		public FlagManager()
		{
			Flags = new List<Flag>
			{
				new Flag(FlagType.Bool, Constants.SCENARIO_GAME_OVER_FLAG, false, false, true),
				new Flag(FlagType.Bool, Constants.SCENARIO_TIME_BACK_OPEN, false, false, false),
				new Flag(FlagType.Bool, Constants.SCENARIO_NEW_GAME_FLAG, false, false, false),
				new Flag(FlagType.Int, Constants.SCENARIO_PENALTY_01, 0, 0, true),
				new Flag(FlagType.Int, Constants.SCENARIO_PENALTY_02, 0, 0, true),
			};
		}

		public List<Flag> Flags { get; private set; }

		public Flag GetFlag(string name)
		{
			return Flags.Find(x => x.Name == name);
		}

		public void UpdateFlag(string name, int value)
		{
			GetFlag(name).SetIntValue(value);
		}

		public bool IsGameOver()
		{
			return GetFlag(Constants.SCENARIO_GAME_OVER_FLAG).GetIntValue() == 1;
		}

		public void ResetPrestige()
		{
			Flags.ForEach(x => x.ResetPrestige());
		}

		/// <summary>
		/// The flags' values as ints, in the order of Flags (PlayerSave "scenarioFlags").
		/// </summary>
		public object CreateScenarioFlagsSaveWork()
		{
			return new ArrayList(Flags.ConvertAll(x => x.GetIntValue()));
		}

		public void Load(IList values)
		{
			for (int i = 0; i < values.Count; i++)
			{
				Flags[i].SetIntValue(Convert.ToInt32(values[i]));
			}
		}
	}
}
