/*
 * Ranks enemies as normal, stage boss or area boss, ending with a Max bound.
 */
namespace Game.Application.Common
{
	public enum EnemyType
	{
		Normal,
		StageBoss,
		AreaBoss,
		Max
	}
}
