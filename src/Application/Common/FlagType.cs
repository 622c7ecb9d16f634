/*
 * Tells whether a flag holds an int, a bool, or neither.
 */
namespace Game.Application.Common
{
	public enum FlagType
	{
		None,
		Int,
		Bool
	}
}
