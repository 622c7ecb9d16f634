/*
 * Names two shop items, after None as the default value 0.
 */
namespace Game.Application.Common
{
	public enum ShopItem
	{
		None,
		item_3,
		item_5
	}

}
