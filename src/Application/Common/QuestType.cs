/*
 * Separates daily quests from achievement quests.
 */
namespace Game.Application.Common
{
    public enum QuestType
    {
        DAILY,
        ACHIEVEMENT
    }
}
