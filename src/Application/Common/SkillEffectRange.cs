/*
 * Picks whether a skill affects the whole alliance or one party.
 */
namespace Game.Application.Common
{
	public enum SkillEffectRange
	{
		Alliance,
		Party
	}
}
