/*
 * Orders rarities from N (1) to UR (4) after None at 0, with Max at 5.
 */
namespace Game.Application.Common
{
	public enum RarityType
	{
		None,
		N,
		R,
		SR,
		UR,
		Max
	}
}
