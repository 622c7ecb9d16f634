namespace Game.Application
{
	/// <summary>
	/// メインシナリオ一話：状態はその時の進行から読む
	/// An episode can be played once it is open and the one before it has been read.
	/// </summary>
	public class MainScenario
	{
		private ScenarioMaster master;

		public MainScenario(ScenarioMaster master)
		{
			this.master = master;
		}

		public int Chapter
		{
			get { return master.scenario_chapter; }
		}

		public int Episode
		{
			get { return master.scenario_episode; }
		}

		public string Label
		{
			get { return master.scenario_label; }
		}

		public string Title
		{
			get { return Main.TextManager.GetText(master.scenario_title_id); }
		}

		/// <summary>
		/// 解放される日
		/// </summary>
		public int OpenStage
		{
			get { return master.scenario_open_day; }
		}

		public bool IsOpened
		{
			get { return Main.ScenarioManager.GetDayOfDestiny() >= OpenStage; }
		}

		public bool CanPlay
		{
			get { return IsOpened && (Episode == 1 || Main.ScenarioManager.IsPlayed(Chapter, Episode - 1)); }
		}

		public bool isPlayed
		{
			get { return Main.ScenarioManager.IsPlayed(Chapter, Episode); }
		}
	}
}
