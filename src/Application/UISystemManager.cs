/*
 * Declares two enums with one value each; the class itself has no other members.
 */
namespace Game.Application
{
	/// <summary>
	/// UIシステムのイベントの種類（RankingButtonManager が比べる列挙だけ）
	/// </summary>
	public class UISystemManager
	{
		public enum EventType
		{
			OpenMenu,
		}

		public enum MenuType
		{
			Main,
		}
	}
}
