/*
 * Copies the short-named fields of a JsonRankingList into readable names; the arrays are shared
 * with the source rather than copied, and sortedListOffset stays -1 after construction.
 */
namespace Game.Application
{
	/// <summary>
	/// ランキングAPIの応答を読める名前に直したもの
	/// </summary>
	public class RankingDecodedList
	{
		public string start;
		public string end;
		public string description;
		public bool has_enter;
		public int refresh_second;
		public JsonRankingRanker[] ranking_list;
		public JsonRankingReward[] reward_list;
		public int offset;
		public int sortedListOffset = -1;      // 整列後の自分の位置（-1：未整列）

		public RankingDecodedList(JsonRankingList list)
		{
			start = list.st;
			end = list.ed;
			description = list.ds;
			has_enter = list.en;
			refresh_second = list.rs;
			ranking_list = list.rw;
			reward_list = list.rr;
			offset = list.of;
		}
	}
}
