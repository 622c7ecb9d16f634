/*
 * Forwards every server request to one shared NetworkCommand, adding the NetworkParameter built
 * from the saved account for calls made on behalf of the logged-in user. Calls that read shared
 * server data, such as schedules, gacha data and link passwords, are forwarded without it. Results
 * come back only through the callbacks passed in. Ranking requests are coroutines and are started
 * on Main.RankingManager so that they run on a MonoBehaviour.
 */
using System;
using System.Collections.Generic;

namespace Game.Application
{
	/// <summary>
	/// 通信の窓口：NetworkCommand へ自分のパラメータを付けて転送する
	/// </summary>
	public class NetworkManager
	{
		/// <summary>
		/// One command instance serves every call, so CancelGetGachaSchedule acts on the same
		/// object that GetGachaSchedule used.
		/// </summary>
		private NetworkCommand command = new NetworkCommand();

		/// <summary>
		/// The setter is private but the fields inside are public, so the same instance goes to
		/// every call and any change made to it is seen by later requests.
		/// </summary>
		public NetworkParameter Param { get; private set; }

		/// <summary>
		/// Reads Main.SaveManager.Account, so the save manager must exist before this manager is
		/// constructed.
		/// </summary>
		public NetworkManager()
		{
			// 保存済みの UUID とパスワードでログインする（空なら LoadingScene が新しく作る）
			Param = new NetworkParameter();
			Param.UserName = Main.SaveManager.Account.UUID;
			// パスワードを保存していないアカウントはユーザー名をパスワードにしている
			Param.Password = string.IsNullOrEmpty(Main.SaveManager.Account.Password) ? Param.UserName : Main.SaveManager.Account.Password;
		}

		public void GetServerInfo(Action<ServerDatastore, DatastoreMessage> callback)
		{
			command.GetServerInfo(callback);
		}

		public void Signup(Action<string, NetworkCommonMessage> callback)
		{
			command.Signup(Param, callback);
		}

		public void Login(Action<UserDatastore, NetworkCommonMessage> callback)
		{
			command.Login(Param, callback);
		}

		public void WriteUserPlat(Action<NetworkCommonMessage> callback)
		{
			command.WriteUserPlat(Param, callback);
		}

		public void WritePlayerPlat(Action<NetworkCommonMessage> callback)
		{
			command.WritePlayerPlat(Param, callback);
		}

		public void GetPlayer(Action<PlayerDatastore, PlayerSaveDatastore, DatastoreMessage> callback)
		{
			command.GetPlayer(Param, callback);
		}

		public void CreatePlayer(PlayerDatastore playerData, Action<string, PlayerSaveDatastore, DatastoreMessage> callback)
		{
			command.CreatePlayer(Param, playerData, callback);
		}

		public void SavePlayerObjectIdToUser(Action<DatastoreMessage> callback)
		{
			command.SavePlayerObjectIdToUser(Param, callback);
		}

		public void SavePlayerName(string newName, Action<NetworkCommonMessage> callback)
		{
			command.SavePlayerName(Param, newName, callback);
		}

		public void SaveAsyncPlayerSave(Action<NetworkCommonMessage> callback = null)
		{
			// UpdateSaveObject first copies the in-memory sync values into the PlayerSave row so
			// the request sends current values; when no row has been loaded yet it writes nothing.
			Main.SaveManager.SyncData.UpdateSaveObject();
			command.SaveAsyncPlayerSave(Param, callback);
		}

		public void GetLoginBonusSchedule(Action<List<LoginBonusScheduleDatastore>, DatastoreMessage> callback)
		{
			command.GetLoginBonusSchedule(callback);
		}

		public void GetLoginBonusSheet(List<string> bonusScheduleIds, Action<List<LoginBonusSheetDatastore>, DatastoreMessage> callback)
		{
			command.GetLoginBonusSheet(bonusScheduleIds, callback);
		}

		public void GetLoginBonusList(Action<List<LoginBonusDatastore>, DatastoreMessage> callback)
		{
			command.GetLoginBonusList(Param, callback);
		}

		public void GetLoginBonus(string bonusScheduleId, string bonusSheetId, Action<DatastoreMessage> callback)
		{
			command.GetLoginBonus(Param, bonusScheduleId, bonusSheetId, callback);
		}

		public void GetLinkPassword(Action<List<LinkPassword>, DatastoreMessage> callback)
		{
			command.GetLinkPassword(callback);
		}

		public void CreateLinkCode(LinkPassword password, Action<string, DatastoreMessage> callback)
		{
			command.CreateLinkCode(password, Param, callback);
		}

		public void DoAccountLink(string uuid, string code, int passwordIndex, Action<string, int, NetworkCommonMessage> callback)
		{
			// Goes out without Param: the account to link is named by the uuid and code arguments
			// instead.
			command.DoAccountLink(uuid, code, passwordIndex, callback);
		}

		public void GetCharacterList(Action<List<CharacterDatastore>, DatastoreMessage> callback)
		{
			command.GetCharacterList(Param, callback);
		}

		public void GetArtifactList(Action<List<ArtifactDatastore>, DatastoreMessage> callback)
		{
			command.GetArtifactList(Param, callback);
		}

		public void CreateTutorialCharacter(Action<DatastoreMessage> callback)
		{
			command.CreateTutorialCharacter(Param, callback);
		}

		public void GetUnitList(Action<UnitDatastore, DatastoreMessage> callback)
		{
			command.GetUnitList(Param, callback);
		}

		public void SaveUnitList(Action<NetworkCommonMessage> callback)
		{
			command.SaveUnitList(Param, callback);
		}

		public void PowerupCharacter(string targetId, List<string> foodIdList, Action<int, int, NetworkPowerupCharacterMessage> callback)
		{
			command.PowerupCharacter(Param, targetId, foodIdList, callback);
		}

		public void SaveLockFlagCharacter(string objectId, bool lockFlag, Action<NetworkCommonMessage> callback)
		{
			// Sends only the object id and the flag, without the session parameter.
			command.SaveLockFlagCharacter(objectId, lockFlag, callback);
		}

		public void SaveSkillLevelCharacter(string objectId, int activeSkill, int passiveSkill01, int passiveSkill02, Action<NetworkCommonMessage> callback)
		{
			// Packs the three levels into one array in the fixed order active, passive 1, passive
			// 2, and the command receives them in that order.
			command.SaveSkillLevelCharacter(objectId, new int[] { activeSkill, passiveSkill01, passiveSkill02 }, callback);
		}

		public void GetAchievementLevel(Action<List<AchievementDatastore>, DatastoreMessage> callback)
		{
			command.GetAchievementLevel(Param, callback);
		}

		public void GetPresentSchedule(Action<List<PresentScheduleDatastore>, DatastoreMessage> callback)
		{
			command.GetPresentSchedule(callback);
		}

		/// <summary>
		/// isScheduleMode is passed straight through to the command; PresentBoxScene calls this
		/// with false.
		/// </summary>
		public void GetPresentList(Action<List<PresentInfo>, PresentBoxMessage> callback, bool isScheduleMode)
		{
			command.GetPresentList(Param, callback, isScheduleMode);
		}

		public void AddSchedulePresent(Action<DatastoreMessage> callback)
		{
			command.AddSchedulePresent(Param, callback);
		}

		public void GetPresent(PresentInfo info, Action<PresentBoxMessage> callback)
		{
			command.GetPresent(Param, info, callback);
		}

		public void GetPresentAll(Action<PresentBoxMessage> callback)
		{
			command.GetPresentAll(Param, callback);
		}

		public void GetPresentHistoryList(Action<List<PresentHistoryInfo>, PresentBoxMessage> callback)
		{
			command.GetPresentHistoryList(Param, callback);
		}

		public void GetGachaSchedule(Action<List<GachaScheduleDatastore>, DatastoreMessage> callback)
		{
			command.GetGachaSchedule(callback);
		}

		/// <summary>
		/// Acts on the shared command, so it concerns a GetGachaSchedule request made through this
		/// manager.
		/// </summary>
		public void CancelGetGachaSchedule()
		{
			command.CancelGetGachaSchedule();
		}

		public void GetGachaData(string gachaObjectId, Action<GachaDatastore, DatastoreMessage> callback)
		{
			command.GetGachaData(gachaObjectId, callback);
		}

		public void GachaOnce(string gachaObjectId, Action<JsonCharacter[], JsonPresentCharacter[], NetworkGachaMessage> callback)
		{
			// GachaOnce and GachaTenTimes differ only in the draw count handed to the same command
			// call, 1 here and 10 below.
			command.Gacha(Param, gachaObjectId, 1, callback);
		}

		public void GachaTenTimes(string gachaObjectId, Action<JsonCharacter[], JsonPresentCharacter[], NetworkGachaMessage> callback)
		{
			command.Gacha(Param, gachaObjectId, 10, callback);
		}

		public void Prestige(int area, int stage, Action<NetworkPrestigeMessage> callback)
		{
			command.Prestige(Param, area, stage, callback);
		}

		public void GetChestList(Action<List<ChestDatastore>, DatastoreMessage> callback)
		{
			command.GetChestList(Param, callback);
		}

		public void OpenChest(string chestObjectId, Action<JsonChestResult, NetworkOpenChestMessage> callback)
		{
			command.OpenChest(Param, chestObjectId, callback);
		}

		public void OpenChestNow(string chestObjectId, bool isAds, Action<NetworkOpenChestMessage> callback)
		{
			command.OpenChestNow(Param, chestObjectId, isAds, callback);
		}

		// ランキングAPIはコルーチンなので常駐する RankingManager の上で回す
		public void GetRankingSchedule(string playerObjectId, NetworkCommand.RankingServerRequestCallback callback)
		{
			// The routine from the command runs on Main.RankingManager, so it lives as long as
			// that object and stops if that object is disabled or destroyed; the callback is
			// reached from inside that routine.
			Main.RankingManager.StartCoroutine(command.GetRankingSchedule(playerObjectId, callback));
		}

		public void StartRanking(string playerObjectId, int characterId, int stage, NetworkCommand.RankingServerRequestCallback callback)
		{
			// Same pattern as the schedule request: the command's routine is started on the
			// ranking manager, this time carrying the character id and stage.
			Main.RankingManager.StartCoroutine(command.StartRanking(playerObjectId, characterId, stage, callback));
		}

		public void UpdateRanking(string playerObjectId, int stage, NetworkCommand.RankingServerRequestCallback callback)
		{
			Main.RankingManager.StartCoroutine(command.UpdateRanking(playerObjectId, stage, callback));
		}

		public void ResetRanking(string playerObjectId, NetworkCommand.RankingServerRequestCallback callback)
		{
			Main.RankingManager.StartCoroutine(command.ResetRanking(playerObjectId, callback));
		}

		public void GetRankingList(string playerObjectId, NetworkCommand.RankingServerRequestCallback callback)
		{
			Main.RankingManager.StartCoroutine(command.GetRankingList(playerObjectId, callback));
		}
	}
}
