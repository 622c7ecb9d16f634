using System.Collections.Generic;
using System.Numerics;
using Game.System;
using Game.Application.Common;

namespace Game.Application
{
	/// <summary>
	/// クエスト一つ（日替わりクエストか実績）
	/// An achievement has a row per level and Level counts the levels received; it is received
	/// for good once all are. A daily quest is received for the day.
	/// </summary>
	public class QuestInfo
	{
		private List<AchievementMaster> achievementLevels;
		private DailyQuestMaster dailyQuest;
		private bool isReceivedToday;

		public QuestInfo(List<AchievementMaster> levels)
		{
			Type = QuestType.ACHIEVEMENT;
			Id = levels[0].achv_id;
			achievementLevels = levels;
		}

		public QuestInfo(DailyQuestMaster master, bool isReceived)
		{
			Type = QuestType.DAILY;
			Id = master.day_qst_id;
			dailyQuest = master;
			isReceivedToday = isReceived;
		}

		/// <summary>
		/// achievement.js の achv_id
		/// </summary>
		public int Id { get; private set; }

		public QuestType Type { get; private set; }

		public int Level { get; set; }

		public bool isReceived
		{
			get { return Type == QuestType.ACHIEVEMENT ? Level >= achievementLevels.Count : isReceivedToday; }
		}

		public bool IsCompleted
		{
			get { return Main.QuestManager.GetAchievementNumber(Type, GetCategory()) >= GetCoef(); }
		}

		/// <summary>
		/// 受け取った：実績は次のレベルへ
		/// </summary>
		public void Receive()
		{
			if (Type == QuestType.ACHIEVEMENT)
			{
				Level++;
			}
			else
			{
				isReceivedToday = true;
			}
		}

		/// <summary>
		/// 今のレベルの行（全レベル受け取り済みなら最後の行）
		/// </summary>
		public AchievementMaster GetAchievementMaster()
		{
			return achievementLevels[global::System.Math.Min(Level, achievementLevels.Count - 1)];
		}

		public DailyQuestMaster GetDailyQuestMaster()
		{
			return dailyQuest;
		}

		public QuestCategory GetCategory()
		{
			return Type == QuestType.ACHIEVEMENT ? GetAchievementMaster().achv_category : dailyQuest.day_qst_category;
		}

		/// <summary>
		/// 達成に必要な数
		/// </summary>
		public BigInteger GetCoef()
		{
			return Type == QuestType.ACHIEVEMENT ? GetAchievementMaster().achv_coef : dailyQuest.day_qst_coef;
		}

		/// <summary>
		/// 報酬のダイヤ数
		/// </summary>
		public int GetReward()
		{
			return Type == QuestType.ACHIEVEMENT ? GetAchievementMaster().achv_reward : dailyQuest.day_qst_reward;
		}
	}

	/// <summary>
	/// 実績マスター：実績一つのレベルごとの行（achv_level は 0 から）
	/// </summary>
	public class AchievementMaster : MasterDataBase
	{
		public int achv_id { get; set; }
		public int achv_level { get; set; }
		public QuestCategory achv_category { get; set; }
		public BigInteger achv_coef { get; set; }
		public int achv_reward { get; set; }
		public string achv_text_id { get; set; }
		public string achv_qst_icon { get; set; }
	}

	/// <summary>
	/// 日替わりクエストマスター：グループごとに日付で一つ選ばれる
	/// </summary>
	public class DailyQuestMaster : MasterDataBase
	{
		public int day_qst_id { get; set; }
		public int day_qst_group { get; set; }
		public QuestCategory day_qst_category { get; set; }
		public BigInteger day_qst_coef { get; set; }
		public int day_qst_reward { get; set; }
		public string day_qst_text_id { get; set; }
	}
}
