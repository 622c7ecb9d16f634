/*
 * Holds the session data that NetworkManager builds from the saved account and passes to each
 * user-bound request, plus fixed platform and store names.
 */
using NCMB;

namespace Game.Application
{
	/// <summary>
	/// 通信パラメータ：サーバー呼び出しごとに NetworkCommand へ渡すセッション情報
	/// </summary>
	public class NetworkParameter
	{
		public string UserName;
		public string Password;
		public string UserObjectId;
		public string PlayerObjectId;
		public NCMBObject PlayerSaveObject;
		public NCMBObject UnitObject;
		// 端末とストア（Android 版）
		public string Plat = "android";
		public string Store = "GooglePlay";
	}
}
