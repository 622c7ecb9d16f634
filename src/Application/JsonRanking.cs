using System;

namespace Game.Application
{
	// ランキングAPIの応答（JsonUtility で読む）。エラーの JsonRankingError は JsonResults.cs

	/// <summary>
	/// /schedule_info と /ranking_list の応答：開催期間、説明、参加フラグ、更新間隔、ランカー、報酬、自分の位置
	/// </summary>
	[Serializable]
	public class JsonRankingList
	{
		public string st;                   // 開始日時
		public string ed;                   // 終了日時
		public string ds;                   // 説明文
		public bool en;                     // 参加済み
		public int rs;                      // 更新間隔（秒）
		public JsonRankingRanker[] rw;      // ランカー
		public JsonRankingReward[] rr;      // 報酬
		public int of;                      // rw の中の自分の位置
	}

	/// <summary>
	/// ランカー：名前、スコア（最高ステージ）、キャラID、日時
	/// </summary>
	[Serializable]
	public class JsonRankingRanker
	{
		public string n;
		public int s;
		public int c;
		public string d;
	}

	/// <summary>
	/// 報酬：f位からt位まで、説明、アイテム
	/// </summary>
	[Serializable]
	public class JsonRankingReward
	{
		public int f;
		public int t;
		public string d;
		public JsonRankingRewardItem[] i;
	}

	/// <summary>
	/// 報酬アイテム："diamond" かキャラのテキストID、個数
	/// </summary>
	[Serializable]
	public class JsonRankingRewardItem
	{
		public string i;
		public int n;
	}

	/// <summary>
	/// /update の応答：ランカーと自分の位置
	/// </summary>
	[Serializable]
	public class JsonRankingUpdate
	{
		public JsonRankingRanker[] rw;
		public int of;
	}
}
