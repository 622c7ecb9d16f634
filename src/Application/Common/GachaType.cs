/*
 * Separates a single gacha pull from a ten pull.
 */
namespace Game.Application.Common
{
	public enum GachaType
	{
		One,
		Ten
	}
}
