using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NCMB;

namespace Game.Application
{
	/// <summary>
	/// メインシナリオの進行
	/// Kept in the PlayerSave row as [chapter, episode]: "curScenario" the current chapter and its
	/// last played episode, "readScenario" the furthest episode read (episodes are read in order).
	/// The day of destiny is the area number: an episode opens on its day (scenario_open_day).
	/// </summary>
	public class ScenarioManager
	{
		private NCMBObject Row
		{
			get { return Main.NetworkManager.Param.PlayerSaveObject; }
		}

		public int CurrentChapter
		{
			get { return Get("curScenario", 0); }
		}

		public int GetDayOfDestiny()
		{
			return Main.Registry.BattleStatus.Status.Area;
		}

		public List<MainScenario> GetCurrentMainScenarioList()
		{
			return GetMainScenarioMasters(CurrentChapter).Select(x => new MainScenario(x)).ToList();
		}

		/// <summary>
		/// 再生済みにする（readScenario より先の話なら進める）
		/// </summary>
		public void UpdateMainScenarioPlayStatus(int chapter, int episode, bool isPlayed)
		{
			if (isPlayed && !IsPlayed(chapter, episode))
			{
				Row["readScenario"] = new ArrayList { chapter, episode };
			}
			Row["curScenario"] = new ArrayList { chapter, episode };
		}

		/// <summary>
		/// 時間逆行：今の章を読み終えていれば次の章へ
		/// </summary>
		public void ResetPrestige()
		{
			int chapter = CurrentChapter;
			if (GetMainScenarioMasters(chapter + 1).Any() && GetMainScenarioMasters(chapter).All(x => IsPlayed(chapter, x.scenario_episode)))
			{
				Row["curScenario"] = new ArrayList { chapter + 1, 0 };
			}
		}

		public bool IsPlayed(int chapter, int episode)
		{
			int readChapter = Get("readScenario", 0);
			return chapter < readChapter || (chapter == readChapter && episode <= Get("readScenario", 1));
		}

		private int Get(string key, int index)
		{
			return global::System.Convert.ToInt32(((IList)Row[key])[index]);
		}

		private IEnumerable<ScenarioMaster> GetMainScenarioMasters(int chapter)
		{
			return Main.MasterDataManager.GetScenarioMasterTable().Get()
				.Where(x => x.scenario_chara_id == 0 && x.scenario_chapter == chapter).OrderBy(x => x.scenario_episode);
		}
	}
}
