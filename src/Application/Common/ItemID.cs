/*
 * Numbers seven diamond items from 1 to 7, after None at 0.
 */
namespace Game.Application.Common
{
	public enum ItemID
	{
		None,
		DIAMOND_1,
		DIAMOND_2,
		DIAMOND_3,
		DIAMOND_4,
		DIAMOND_5,
		DIAMOND_6,
		DIAMOND_7,
	}
}
