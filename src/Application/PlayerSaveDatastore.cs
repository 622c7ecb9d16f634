/*
 * Wraps one PlayerSave NCMB row; SyncSaveData.Load reads its fields through ncmbObject.
 */
using NCMB;

namespace Game.Application
{
	/// <summary>
	/// "PlayerSave"：サーバーに同期するセーブデータの行
	/// </summary>
	public class PlayerSaveDatastore
	{
		public NCMBObject ncmbObject;

		public PlayerSaveDatastore(NCMBObject ncmbObject)
		{
			this.ncmbObject = ncmbObject;
		}
	}
}
