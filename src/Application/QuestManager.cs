/*
 * Keeps the daily quest list and the achievement list and receives their rewards through its own
 * NetworkCommand. Achievements are read lazily from their CSV on first request and take levels
 * from OverwriteAchievementLevel. RequestDailyQuest must run before SaveQuestClearData will write
 * any daily keys. Progress toward a quest is read from PlayerPrefs and the registry by category.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using UnityEngine;
using Game.System;
using Game.Application.Common;

namespace Game.Application
{
	/// <summary>
	/// 日替わりクエストと実績
	/// Daily quests are one per group of the daily master, picked by the server date; the day's
	/// received ones are kept in PlayerPrefs by SaveQuestClearData. Achievement levels come from
	/// the server ("Achievement" rows); a reward is received through achievement.js.
	/// </summary>
	public class QuestManager
	{
		public enum ReceiveMessage
		{
			Success,
			Failure,
			/// <summary>
			/// OK shares Success's value, so comparing against either gives the same answer.
			/// </summary>
			OK = Success,	// 受け取り側のノードは OK と比べる
		}

		private const string DAILY_DATE_KEY = "DailyQuestDate";
		private const string DAILY_RECEIVED_KEY = "DailyQuestReceived";
		private const string CLEAR_QUEST_NUMBER_KEY = "ClearQuestNumber";

		private NetworkCommand command = new NetworkCommand();
		private List<QuestInfo> achievementList;
		private List<QuestInfo> dailyQuestList = new List<QuestInfo>();

		public QuestManager()
		{
			DailyQuestLastUpdateTime = DateTime.MinValue;
		}

		/// <summary>
		/// 日替わりクエストを作った日（起動ごとに最初の表示で作り直す）
		/// </summary>
		public DateTime DailyQuestLastUpdateTime { get; private set; }

		public bool IsReceivedDailyQuest { get; private set; }

		public List<QuestInfo> GetAchievementList()
		{
			if (achievementList == null)
			{
				var table = new MasterDataTable<AchievementMaster>();
				table.LoadCSV("MasterData/Achievement");
				// Rows are sorted by level before grouping, and grouping keeps that order, so each
				// QuestInfo gets its levels ascending, e.g. rows (7, level 1) and (7, level 0)
				// become one quest with [level 0, level 1].
				achievementList = table.Get().OrderBy(x => x.achv_level).GroupBy(x => x.achv_id)
					.Select(x => new QuestInfo(x.ToList())).ToList();
			}
			return achievementList;
		}

		public List<QuestInfo> GetDailyQuestHashList()
		{
			return dailyQuestList;
		}

		/// <summary>
		/// ログインから読んだ実績レベル（日替わりクエストの行は実績にないので無視）
		/// </summary>
		public void OverwriteAchievementLevel(int achv_id, int level)
		{
			QuestInfo info = GetAchievementList().Find(x => x.Id == achv_id);
			if (info != null)
			{
				info.Level = level;
			}
		}

		/// <summary>
		/// 今日の日替わりクエストを選ぶ：グループごとに日数で回す。同じ日なら受け取り済みを引き継ぐ
		/// </summary>
		public void RequestDailyQuest()
		{
			// Cleared first and set again only once the new list is built.
			IsReceivedDailyQuest = false;

			DateTime today = SingletonMonoBehaviour<ServerTime>.Instance.GetNow().Date;
			// Saved received ids count only when the saved date matches today; on any other day
			// the quests start unreceived.
			string[] received = PlayerPrefs.GetString(DAILY_DATE_KEY) == today.ToString("yyyyMMdd")
				? PlayerPrefs.GetString(DAILY_RECEIVED_KEY).Split(',') : new string[0];
			// Whole days since the start of DateTime, so the pick changes once per server day.
			long day = today.Ticks / TimeSpan.TicksPerDay;

			var table = new MasterDataTable<DailyQuestMaster>();
			table.LoadCSV("MasterData/DailyQuest");
			// Groups are ordered by group number and each takes row day % count, e.g. a group of 3
			// rows on a day number divisible by 3 takes its first row; rows keep their CSV order
			// inside a group.
			dailyQuestList = table.Get().GroupBy(x => x.day_qst_group).OrderBy(x => x.Key)
				.Select(x => x.ElementAt((int)(day % x.Count())))
				.Select(x => new QuestInfo(x, received.Contains(x.day_qst_id.ToString()))).ToList();

			DailyQuestLastUpdateTime = today;
			IsReceivedDailyQuest = true;
		}

		/// <summary>
		/// 進行度：0 ログイン、1 クエストクリア数、2 到達ステージ、3 所持ユニット数
		/// </summary>
		public BigInteger GetAchievementNumber(QuestType type, QuestCategory category)
		{
			switch (category)
			{
			case QuestCategory.QUEST_CATEGORY_00:
				return 1;
			case QuestCategory.QUEST_CATEGORY_01:
				return PlayerPrefs.GetInt(CLEAR_QUEST_NUMBER_KEY);
			case QuestCategory.QUEST_CATEGORY_02:
				return Main.Registry.BattleStatus.Status.Stage;
			case QuestCategory.QUEST_CATEGORY_03:
				return Main.Registry.UnitData.UnitList.Count;
			default:
				return 0;
			}
		}

		/// <summary>
		/// 報酬を受け取る（ダイヤはサーバーの値で更新される）
		/// </summary>
		public void RequestReceiveQuest(QuestInfo info, Action<ReceiveMessage> callback)
		{
			command.GetReward(Main.NetworkManager.Param, info, (QuestInfo quest, ReceiveMessage msg) =>
			{
				if (msg == ReceiveMessage.Success)
				{
					quest.Receive();
					// Every successful reward, daily or achievement, adds one to the clear count
					// that category 01 reports.
					PlayerPrefs.SetInt(CLEAR_QUEST_NUMBER_KEY, PlayerPrefs.GetInt(CLEAR_QUEST_NUMBER_KEY) + 1);
				}
				callback(msg);
			});
		}

		/// <summary>
		/// 今日受け取った日替わりクエストを保存する
		/// </summary>
		public void SaveQuestClearData()
		{
			if (IsReceivedDailyQuest)
			{
				PlayerPrefs.SetString(DAILY_DATE_KEY, DailyQuestLastUpdateTime.ToString("yyyyMMdd"));
				// Ids are joined with commas, the separator RequestDailyQuest splits on.
				PlayerPrefs.SetString(DAILY_RECEIVED_KEY, string.Join(",", dailyQuestList.Where(x => x.isReceived).Select(x => x.Id.ToString()).ToArray()));
			}
			// PlayerPrefs is flushed even when no daily list was built, which also writes the
			// clear count.
			PlayerPrefs.Save();
		}
	}
}
