/*
 * Lists fairy services: gold and diamond rewards, four skills and three ad-based rewards.
 */
namespace Game.Application.Common
{
	public enum FairyServices
	{
		Gold,
		Dia,
		Skill_Critical,
		Skill_TapDamage,
		Skill_Speedup,
		Skill_Shadow,
		Ad_Gold,
		Ad_Skill,
		Ad_Dia,
	}
}
