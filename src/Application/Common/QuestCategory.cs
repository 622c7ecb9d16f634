/*
 * Numbers fifteen quest categories from 0 to 14, so MAX equals 15, the category count, and can
 * size a per-category array.
 */
namespace Game.Application.Common
{
    public enum QuestCategory
    {
        QUEST_CATEGORY_00,
        QUEST_CATEGORY_01,
        QUEST_CATEGORY_02,
        QUEST_CATEGORY_03,
        QUEST_CATEGORY_04,
        QUEST_CATEGORY_05,
        QUEST_CATEGORY_06,
        QUEST_CATEGORY_07,
		QUEST_CATEGORY_08,
		QUEST_CATEGORY_09,
		QUEST_CATEGORY_10,
		QUEST_CATEGORY_11,
		QUEST_CATEGORY_12,
		QUEST_CATEGORY_13,
		QUEST_CATEGORY_14,
		MAX
    }
}
