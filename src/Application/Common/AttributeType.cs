/*
 * Lists three elements between a None marker at 0 and a Max bound at 4.
 */
namespace Game.Application.Common
{
	public enum AttributeType
	{
		None,
		Fire,
		Water,
		Earth,
		Max
	}
}
