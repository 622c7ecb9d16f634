/*
 * Lists four book kinds, with None as the default value 0.
 */
namespace Game.Application.Common
{
	public enum BookType
	{
		None,
		TheWest,
		Japanese,
		Oriental,
		Magic
	}
}
