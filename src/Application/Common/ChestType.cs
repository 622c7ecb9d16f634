/*
 * Lists three chest tiers, with Bronze as the default value 0.
 */
namespace Game.Application.Common
{
	public enum ChestType
	{
		Bronze,
		Silver,
		Gold
	}
}
