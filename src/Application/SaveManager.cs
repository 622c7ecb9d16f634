namespace Game.Application
{
	/// <summary>
	/// セーブデータ
	/// The local records are read from PlayerPrefs when the manager is made and written by their
	/// Save(); SyncData is filled from the server row.
	/// </summary>
	public class SaveManager
	{
		public AccountSaveData Account { get; private set; }
		public AccountLinkSaveData AccountLink { get; private set; }
		public PlayInfoSaveData PlayInfo { get; private set; }
		public RestBonusSaveData RestBonus { get; private set; }
		public SyncSaveData SyncData { get; private set; }
		public bool IsQuitSaveEnable { get; set; }

		public SaveManager()
		{
			Account = new AccountSaveData();
			AccountLink = new AccountLinkSaveData();
			PlayInfo = new PlayInfoSaveData();
			RestBonus = new RestBonusSaveData();
			SyncData = new SyncSaveData();
		}

		/// <summary>
		/// アプリの中断・終了：休憩ボーナスの計測を始め、プレイヤーのセーブを送る（IsQuitSaveEnable の間だけ）
		/// </summary>
		public void SaveOnQuit()
		{
			if (IsQuitSaveEnable)
			{
				RestBonus.LastSleepTime = Game.System.SingletonMonoBehaviour<Game.System.ServerTime>.Instance.GetNow();
				RestBonus.Save();
				Main.NetworkManager.SaveAsyncPlayerSave();
			}
		}
	}
}
