/*
 * Wraps the game's server traffic behind callback-style methods: NCMB data-store queries and
 * saves, NCMB cloud-script calls, and Unity web requests to a separate ranking server. Each public
 * method builds a query, object or parameter dictionary, starts an asynchronous call, and in the
 * reply turns records or UTF-8 JSON into game data objects plus a result enum for the caller's
 * callback. Many script replies also write diamonds or unit data into Main.Registry before the
 * callback runs, so the registry is already current when the caller is told. Several getters park
 * their callback in a private field and finish in a named handler, so only the latest callback of
 * each kind receives a reply. Methods that read NCMBUser.CurrentUser or param player IDs assume
 * Signup or Login and player creation have completed first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using NCMB;
using Game.System;
using Game.System.Utility;

namespace Game.Application
{
	public class NetworkCommand
	{
		/// <summary>
		/// Callbacks held between a request and its reply handler, one per request kind. A new
		/// request of the same kind overwrites the field, so a reply arriving after a second call
		/// goes to the newer callback. Only the gacha schedule and gacha data fields have Cancel
		/// methods that null them.
		/// </summary>
		private Action<string, NetworkCommonMessage> onReceivedSignup;
		private Action<UserDatastore, NetworkCommonMessage> onReceivedLogin;
		private Action<List<LoginBonusScheduleDatastore>, DatastoreMessage> onGetLoginBonusSchedule;
		private Action<List<LoginBonusSheetDatastore>, DatastoreMessage> onGetLoginBonusSheet;
		private Action<List<LoginBonusDatastore>, DatastoreMessage> onGetLoginBonusList;
		private Action<PlayerDatastore, PlayerSaveDatastore, DatastoreMessage> onGetPlayer;
		private Action<List<CharacterDatastore>, DatastoreMessage> onGetCharacterList;
		private Action<List<ArtifactDatastore>, DatastoreMessage> onGetArtifactList;
		private Action<UnitDatastore, DatastoreMessage> onGetUnitList;
		private Action<List<PresentInfo>, PresentBoxMessage> onGetPresentList;
		private Action<List<PresentHistoryInfo>, PresentBoxMessage> onGetPresentHistoryList;
		private Action<List<PresentScheduleDatastore>, DatastoreMessage> onGetPresentSchedule;
		private Action<List<GachaScheduleDatastore>, DatastoreMessage> onGetGachaSchedule;
		private Action<GachaDatastore, DatastoreMessage> onGetGachaData;

		public NetworkCommand ()
		{
		}

		/// <summary>
		/// Reads only the newest Server record (descending createDate, limit 1). A successful query
		/// that finds no record still reports Success with a null datastore, so callers must
		/// null-check before reading fields.
		/// </summary>
		public void GetServerInfo (Action<ServerDatastore, DatastoreMessage> callback)
		{
			NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject> ("Server");
			query.Limit = 1;
			query.OrderByDescending ("createDate");
			query.FindAsync ((List<NCMBObject> objList, NCMBException e) => {
				ServerDatastore datastore = null;
				DatastoreMessage message;

				if (e == null) {
					if (0 < objList.Count) {
						NCMBObject rsc = objList [0];

						bool maintenance = Convert.ToBoolean (rsc ["maintenance"]);
						string eulaVersion = Convert.ToString (rsc ["eulaVersion"]);
						string iOSVersion = Convert.ToString (rsc ["iOSVersion"]);
						string androidVersion = Convert.ToString (rsc ["androidVersion"]);
						// disableLink is cast straight to ArrayList and passed on as it is; the
						// cast throws inside the reply if the stored value is not a list.
						ArrayList housingLinkArrayList = (ArrayList)rsc ["disableLink"];

						// rankingAPI is optional. When present it overwrites the ranking manager's
						// URL, which RankingServerRequest reads later; when absent the previous
						// URL stays, and an empty one makes every ranking call fail early.
						if (rsc.ContainsKey ("rankingAPI")) {
							Main.RankingManager.RankingAPI = Convert.ToString (rsc ["rankingAPI"]);
						}

						datastore = new ServerDatastore (maintenance, eulaVersion, iOSVersion, androidVersion, housingLinkArrayList);
					}

					message = DatastoreMessage.Success;

				} else {
					message = DatastoreMessage.CommunicationError;
				}

				if (callback != null) {
					callback (datastore, message);
				}
			});
		}

		/// <summary>
		/// The callback is parked in onReceivedSignup and invoked from OnReceivedSignup once the
		/// library reports the signup result.
		/// </summary>
		public void Signup (NetworkParameter param, Action<string, NetworkCommonMessage> callback)
		{
			onReceivedSignup = callback;

			NCMBUser user = new NCMBUser ();
			user.UserName = param.UserName;
			user.Password = param.Password;
			user.SignUpAsync (OnReceivedSignup);
		}

		/// <summary>
		/// On success the objectId comes from NCMBUser.CurrentUser; if that is null the callback
		/// still gets Success but with an empty string, so an empty ID does not by itself mean
		/// failure.
		/// </summary>
		private void OnReceivedSignup (NCMBException e)
		{
			NetworkCommonMessage msg;
			string objectId = string.Empty;

			if (e == null) {
				NCMBUser user = NCMBUser.CurrentUser;

				if (user != null) {
					objectId = user.ObjectId;
				}

				msg = NetworkCommonMessage.Success;

			} else {
				msg = NetworkCommonMessage.CommunicationError;
			}

			if (onReceivedSignup != null) {
				onReceivedSignup (objectId, msg);
			}
		}

		/// <summary>
		/// The callback is parked in onReceivedLogin and answered from OnReceivedLogin after the
		/// login attempt finishes.
		/// </summary>
		public void Login (NetworkParameter param, Action<UserDatastore, NetworkCommonMessage> callback)
		{
			onReceivedLogin = callback;

			NCMBUser.LogInAsync (param.UserName, param.Password, OnReceivedLogin);
		}

		/// <summary>
		/// Success with a null UserDatastore is possible when the login reports no error but
		/// CurrentUser is null; only an exception maps to CommunicationError.
		/// </summary>
		private void OnReceivedLogin (NCMBException e)
		{
			UserDatastore user = null;
			NetworkCommonMessage msg;

			if (e == null) {
				NCMBUser currentUser = NCMBUser.CurrentUser;

				if (currentUser != null) {
					string objectId = currentUser.ObjectId;
					user = new UserDatastore (objectId);
				}

				msg = NetworkCommonMessage.Success;

			} else {
				msg = NetworkCommonMessage.CommunicationError;
			}

			if (onReceivedLogin != null) {
				onReceivedLogin (user, msg);
			}
		}

		/// <summary>
		/// Writes plat onto the logged-in user and saves it. CurrentUser is used directly, so a
		/// user must be logged in, and the callback is invoked without a null check, so it must be
		/// supplied.
		/// </summary>
		public void WriteUserPlat (NetworkParameter param, Action<NetworkCommonMessage> callback)
		{
			NCMBUser.CurrentUser ["plat"] = param.Plat;

			NCMBUser.CurrentUser.SaveAsync ((NCMBException e) => {
				if (e == null) {
					callback (NetworkCommonMessage.Success);
				} else {
					callback (NetworkCommonMessage.CommunicationError);
				}
			});
		}

		/// <summary>
		/// The Player object is built with only its objectId and plat set, so the save addresses
		/// the existing record by ID and sends just that field.
		/// </summary>
		public void WritePlayerPlat (NetworkParameter param, Action<NetworkCommonMessage> callback)
		{
			NCMBObject player = new NCMBObject ("Player");
			player.ObjectId = param.PlayerObjectId;
			player ["plat"] = param.Plat;

			player.SaveAsync ((NCMBException e) => {
				if (e == null) {
					// The saved record's UpdateDate, shifted by nine hours, is handed to
					// ServerTime so later GetNow calls follow the server clock. UpdateDate must
					// have a value here or .Value throws.
					SingletonMonoBehaviour<ServerTime>.Instance.SetServerTime (player.UpdateDate.Value.AddHours (9));
					callback (NetworkCommonMessage.Success);
				} else {
					callback (NetworkCommonMessage.CommunicationError);
				}
			});
		}

		/// <summary>
		/// Selects schedules active at the current server time, startDate &lt;= now &lt; endDate,
		/// compared in UTC. For now = 10:00 UTC, a schedule ending at 10:01 matches while one
		/// ending exactly at 10:00 does not.
		/// </summary>
		public void GetLoginBonusSchedule (Action<List<LoginBonusScheduleDatastore>, DatastoreMessage> callback)
		{
			onGetLoginBonusSchedule = callback;
			NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject> ("BonusSchedule");
			DateTime now = SingletonMonoBehaviour<ServerTime>.Instance.GetNow().ToUniversalTime ();
			query.WhereLessThanOrEqualTo ("startDate", now);
			query.WhereGreaterThan ("endDate", now);
			query.FindAsync (OnGetLoginBonusSchedule);
		}

		/// <summary>
		/// Every returned schedule becomes one entry; on error the list is empty but still
		/// non-null, so callbacks can iterate it without a null check.
		/// </summary>
		private void OnGetLoginBonusSchedule (List<NCMBObject> objList, NCMBException e)
		{
			List<LoginBonusScheduleDatastore> datastoreList = new List<LoginBonusScheduleDatastore>();
			DatastoreMessage msg;

			if (e == null) {
				for (int i = 0; i < objList.Count; i++) {
					NCMBObject schedule = objList [i];

					string objectId = schedule.ObjectId;
					string bonusName = Convert.ToString (schedule ["bonusName"]);
					// Start and end dates are shifted by nine hours, the same offset this class
					// applies to every server date it hands back.
					DateTime startDate = Convert.ToDateTime (schedule ["startDate"]).AddHours (9.0);
					DateTime endDate = Convert.ToDateTime (schedule ["endDate"]).AddHours (9.0);

					LoginBonusScheduleDatastore datastore = new LoginBonusScheduleDatastore (objectId, bonusName, startDate, endDate);
					datastoreList.Add (datastore);
				}

				msg = DatastoreMessage.Success;

			} else {
				msg = DatastoreMessage.CommunicationError;
			}

			if (onGetLoginBonusSchedule != null) {
				onGetLoginBonusSchedule (datastoreList, msg);
			}
		}

		/// <summary>
		/// Fetches every BonusSheet row whose bonusScheduleId is one of the given IDs; an empty ID
		/// list simply yields no rows.
		/// </summary>
		public void GetLoginBonusSheet (List<string> bonusScheduleIds, Action<List<LoginBonusSheetDatastore>, DatastoreMessage> callback)
		{
			onGetLoginBonusSheet = callback;

			NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject> ("BonusSheet");
			query.WhereContainedIn ("bonusScheduleId", bonusScheduleIds);
			query.FindAsync (OnGetLoginBonusSheet);
		}

		/// <summary>
		/// Each row becomes one sheet entry carrying its day number and the reward name and count
		/// for that day.
		/// </summary>
		private void OnGetLoginBonusSheet (List<NCMBObject> objList, NCMBException e)
		{
			List<LoginBonusSheetDatastore> datastoreList = new List<LoginBonusSheetDatastore> ();
			DatastoreMessage msg;

			if (e == null) {
				for (int i = 0; i < objList.Count; i++) {
					NCMBObject sheet = objList [i];

					string objectId = sheet.ObjectId;
					string bonusScheduleId = Convert.ToString (sheet ["bonusScheduleId"]);
					int day = Convert.ToInt32 (sheet ["day"]);
					string rewardName = Convert.ToString (sheet ["rewardName"]);
					int rewardNum = Convert.ToInt32 (sheet ["rewardNum"]);

					LoginBonusSheetDatastore datastore = new LoginBonusSheetDatastore (objectId, bonusScheduleId, day, rewardName, rewardNum);
					datastoreList.Add (datastore);
				}

				msg = DatastoreMessage.Success;

			} else {
				msg = DatastoreMessage.CommunicationError;
			}

			if (onGetLoginBonusSheet != null) {
				onGetLoginBonusSheet (datastoreList, msg);
			}
		}

		/// <summary>
		/// Lists the Bonus records created for this player, i.e. rewards already received;
		/// GetLoginBonus is the call that grants a new one.
		/// </summary>
		public void GetLoginBonusList (NetworkParameter param, Action<List<LoginBonusDatastore>, DatastoreMessage> callback)
		{
			onGetLoginBonusList = callback;

			NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject> ("Bonus");
			query.WhereEqualTo ("playerId", param.PlayerObjectId);
			query.FindAsync (OnGetLoginBonusList);
		}

		/// <summary>
		/// gotDate is the record's creation time shifted by nine hours, so the receive time is the
		/// server's write time, not a client time.
		/// </summary>
		private void OnGetLoginBonusList (List<NCMBObject> objList, NCMBException e)
		{
			List<LoginBonusDatastore> datastoreList = new List<LoginBonusDatastore> ();
			DatastoreMessage msg;

			if (e == null) {
				for (int i = 0; i < objList.Count; i++) {
					NCMBObject sheet = objList [i];

					string bonusSheetId = Convert.ToString (sheet ["bonusSheetId"]);
					DateTime gotDate = sheet.CreateDate.Value.AddHours (9.0);

					LoginBonusDatastore datastore = new LoginBonusDatastore (bonusSheetId, gotDate);
					datastoreList.Add (datastore);
				}

				msg = DatastoreMessage.Success;

			} else {
				msg = DatastoreMessage.CommunicationError;
			}

			if (onGetLoginBonusList != null) {
				onGetLoginBonusList (datastoreList, msg);
			}
		}

		/// <summary>
		/// Asks bonus.js to grant the reward of one sheet within one schedule for this player.
		/// Parameters go in the query string because the script is called with GET.
		/// </summary>
		public void GetLoginBonus (NetworkParameter param, string bonusScheduleId, string bonusSheetId, Action<DatastoreMessage> callback)
		{
			NCMBScript script = new NCMBScript ("bonus.js", NCMBScript.MethodType.GET);

			Dictionary<string, object> query = new Dictionary<string,object> ();
			query.Add ("playerId", param.PlayerObjectId);
			query.Add ("bonusScheduleId", bonusScheduleId);
			query.Add ("bonusSheetId", bonusSheetId);

			script.ExecuteAsync (null, null, query, (byte[] result, NCMBException e) => {
				DatastoreMessage msg;

				if (e == null) {
					// Only freeDiamond is read from the reply, parsed with the JsonPresentResult
					// shape, and it replaces the local free diamond count before the callback
					// runs.
					UpdateFreeDiamond (JsonUtility.FromJson<JsonPresentResult> (Encoding.UTF8.GetString (result)).freeDiamond);
					msg = DatastoreMessage.Success;
				} else {
					msg = DatastoreMessage.CommunicationError;
				}

				if (callback != null) {
					callback (msg);
				}
			});
		}

		/// <summary>
		/// Returns the two newest LinkPassword records; their objectIds are the candidate passwords
		/// for link accounts, newest first, which is the order DoAccountLink indexes into.
		/// </summary>
		public void GetLinkPassword (Action<List<LinkPassword>, DatastoreMessage> callback)
		{
			NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject> ("LinkPassword");
			query.Limit = 2; // ローテーション対象は直近の2件
			query.OrderByDescending ("createDate");
			query.FindAsync ((List<NCMBObject> objList, NCMBException e) => {
				List<LinkPassword> datastoreList = new List<LinkPassword>();
				DatastoreMessage msg;

				if (e == null) {
					for (int i = 0; i < objList.Count; i++) {
						NCMBObject linkPassword = objList [i];

						string objectId = linkPassword.ObjectId;
						// Creation time is shifted by nine hours like the other server dates in
						// this class.
						DateTime createDate = linkPassword.CreateDate.Value.AddHours (9.0);

						datastoreList.Add (new LinkPassword (objectId, createDate));
					}

					msg = DatastoreMessage.Success;

				} else {
					msg = DatastoreMessage.CommunicationError;
				}

				if (callback != null) {
					callback (datastoreList, msg);
				}
			});
		}

		/// <summary>
		/// Creates a one-off link account whose login name becomes its own objectId and whose
		/// password is the given LinkPassword objectId, stores the player's ID on it, then logs the
		/// original account back in with the param credentials. The returned code is the link
		/// account's objectId, which DoAccountLink uses as the login name.
		/// </summary>
		public void CreateLinkCode (LinkPassword password, NetworkParameter param, Action<string, DatastoreMessage> callback)
		{
			NCMBUser user = new NCMBUser ();
			user.UserName = UUID.Generate ();
			user.Password = password.objectId;

			user.SignUpAsync ((NCMBException signUpException) => {
				string code = string.Empty;
				// msg starts as CommunicationError and code as empty, so every failure branch only
				// has to invoke the callback; they change only after the final login succeeds.
				DatastoreMessage msg = DatastoreMessage.CommunicationError;
				if (signUpException == null) {
					// linkUser refers to the same object as user, so the rename and playerId apply
					// to the account just signed up.
					NCMBUser linkUser = user;
					linkUser.UserName = user.ObjectId;
					linkUser ["playerId"] = param.PlayerObjectId;

					linkUser.SaveAsync ((NCMBException saveException) => {
						if (saveException == null) {
							// 元のアカウントで再ログイン
							NCMBUser.LogInAsync (param.UserName, param.Password, (NCMBException loginException) => {
								if (loginException == null) {
									// The code is read from linkUser, not CurrentUser, because the
									// re-login has switched the session back to the original
									// account.
									code = linkUser.ObjectId;
									msg = DatastoreMessage.Success;
								}
								if (callback != null) {
									callback (code, msg);
								}
							});
						} else {
							if (callback != null) {
								callback (code, msg);
							}
						}
					});
				} else {
					if (callback != null) {
						callback (code, msg);
					}
				}
			});
		}

		/// <summary>
		/// Moves an account onto this device. It logs in as the link account (name = code) with a
		/// rotated password, refuses codes already marked linked, signs up a new user named uuid
		/// carrying the linked playerId, renames that Player to uuid, copies the new credentials
		/// into NetworkManager.Param, then logs into the link account again to set linked = true.
		/// The callback's int tells outcomes apart: -2 already linked, -1 failed, passwordIndex
		/// when the first login failed.
		/// </summary>
		public void DoAccountLink (string uuid, string code, int passwordIndex, Action<string, int, NetworkCommonMessage> callback)
		{
			// パスワード情報取得
			NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject> ("LinkPassword");
			query.Limit = 2; // ローテーション対象は直近の2件
			query.OrderByDescending ("createDate");
			query.FindAsync ((List<NCMBObject> objList, NCMBException linkPasswordException) => {
				List<string> passwords = new List<string>();

				// A query error and an empty password list are treated the same way, ending with
				// -1, because there is nothing to try.
				if (linkPasswordException == null && 0 < objList.Count) {
					for (int i = 0; i < objList.Count; i++) {
						NCMBObject linkPassword = objList [i];
						passwords.Add (linkPassword.ObjectId);
					}

					// 現在の device UUID 情報を破棄して同期対象ログインを引き継ぐ
					int index = Math.Min (objList.Count - 1, passwordIndex);
					NCMBUser.LogInAsync (code, passwords [index], (NCMBException loginException) => {
						if (loginException == null) {
							// 同じ code から再リンクされるのを防ぐ
							object o;
							// The flag is read through estimatedData so a link account that never
							// had linked set counts as unlinked rather than throwing.
							if (NCMBUser.CurrentUser.estimatedData.TryGetValue ("linked", out o) && Convert.ToBoolean (o)) {
								// -2 marks a code already used; the method returns here so no new
								// user or Player change is made.
								callback (string.Empty, -2, NetworkCommonMessage.CommunicationError);
								return;
							}

							// PlayerObjectId 参照のため退避
							string linkPlayerId = Convert.ToString(NCMBUser.CurrentUser ["playerId"]);

							// 端末から取得した UUID 名を名前に持つ NCMBUser 作成
							NCMBUser user = new NCMBUser ();
							// The new user's password is a fresh random UUID; it is kept in the
							// local password variable because later steps copy it into Param.
							user.UserName = uuid;
							string password = UUID.Generate ();
							user.Password = password;
							user ["playerId"] = linkPlayerId;

							user.SignUpAsync ((NCMBException signUpException) => {
								if (signUpException == null) {
									// Player.userName を端末の UUID に差し替え
									NCMBQuery<NCMBObject> playerQuery = new NCMBQuery<NCMBObject>("Player");
									playerQuery.GetAsync(linkPlayerId, (NCMBObject player, NCMBException playerException) => {
										if (playerException == null) {
											player["userName"] = uuid;
											player.SaveAsync ((NCMBException saveException) => {
												if (saveException == null) {
													// 更新用パラメータを更新し、再ログイン
													Main.NetworkManager.Param.UserObjectId = NCMBUser.CurrentUser.ObjectId;
													Main.NetworkManager.Param.UserName = uuid;
													Main.NetworkManager.Param.Password = password;
													Main.NetworkManager.Param.PlayerObjectId = player.ObjectId;
													// The second login reuses the same code and password
													// index because the linked flag has to be saved on
													// the link account, not on the new uuid user. After
													// this the session user is the link account while
													// Param holds the uuid credentials.
													NCMBUser.LogInAsync (code, passwords [index], (NCMBException reloginException) => {
														if (reloginException == null) {
															// この code からはもう再リンクできないようにフラグ設定
															NCMBUser.CurrentUser["linked"] = true;
															NCMBUser.CurrentUser.SaveAsync((NCMBException e) => {
																if (e == null) {
																	// Success returns the passwordIndex that was passed
																	// in, not the clamped index.
																	callback (uuid, passwordIndex, NetworkCommonMessage.Success);
																} else {
																	// 復帰失敗
																	callback (string.Empty, -1, NetworkCommonMessage.CommunicationError);
																}
															});
														} else {
															// 復帰失敗
															callback (string.Empty, -1, NetworkCommonMessage.CommunicationError);
														}
													});
												} else {
													// 復帰失敗
													callback (string.Empty, -1, NetworkCommonMessage.CommunicationError);
												}
											});
										} else {
											// 復帰失敗
											callback (string.Empty, -1, NetworkCommonMessage.CommunicationError);
										}
									});
								} else {
									// 復帰失敗
									callback (string.Empty, -1, NetworkCommonMessage.CommunicationError);
								}
							});
						} else {
							// Returning passwordIndex (zero or more) instead of -1 or -2 lets the
							// caller tell a wrong password apart from the other failures.
							callback (string.Empty, passwordIndex, NetworkCommonMessage.CommunicationError); // 次回は別パスワードによるリトライ
						}
					});
				} else {
					// 復帰失敗
					callback (string.Empty, -1, NetworkCommonMessage.CommunicationError);
				}
			});
		}

		/// <summary>
		/// Finds the Player whose userName matches the login name; CreatePlayer and DoAccountLink
		/// are the places in this class that set that field.
		/// </summary>
		public void GetPlayer (NetworkParameter param, Action<PlayerDatastore, PlayerSaveDatastore, DatastoreMessage> callback)
		{
			onGetPlayer = callback;
			NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject> ("Player");
			query.WhereEqualTo ("userName", param.UserName);
			query.FindAsync (OnGetPlayer);
		}

		/// <summary>
		/// If no callback is stored, nothing is parsed and the playerSave fetch is skipped
		/// entirely.
		/// </summary>
		private void OnGetPlayer (List<NCMBObject> objList, NCMBException e)
		{
			if (onGetPlayer == null) {
				return;
			}

			PlayerDatastore playerData = null;
			PlayerSaveDatastore playerSaveData = null;

			if (e == null) {
				if (0 < objList.Count) {
					NCMBObject playerObj = objList [0];

					string playerObjectId = playerObj.ObjectId;
					string playerName = Convert.ToString (playerObj ["playerName"]);
					int freeDiamond = Convert.ToInt32 (playerObj ["freeDiamond"]);
					// The age field is converted directly, so the record is expected to always
					// carry it; SavePlayerAge and CreatePlayer write it.
					DateTime age = Convert.ToDateTime (playerObj ["age"]);
					object inquiryKey;
					// inquiryKey is optional and becomes an empty string when the record lacks it.
					string inquiry = playerObj.estimatedData.TryGetValue ("inquiryKey", out inquiryKey) ? Convert.ToString(inquiryKey) : String.Empty;

					object diamondGooglePlay;
					// NOTE 旧データには diamondGooglePlay が入っていないので、0 を設定しておく
					int diamondGooglePlayCached = playerObj.estimatedData.TryGetValue ("diamondGooglePlay", out diamondGooglePlay) ? Convert.ToInt32(diamondGooglePlay) : 0;

					playerData = new PlayerDatastore (playerObjectId, playerName, diamondGooglePlayCached, freeDiamond, age, inquiry);

					// playerSave is a pointer to a separate object, so it is fetched before the
					// callback. A fetch failure still returns the player data but with a null save
					// and CommunicationError.
					NCMBObject playerSaveObj = (NCMBObject)playerObj ["playerSave"];
					playerSaveObj.FetchAsync ((NCMBException playerSaveException) => {
						if (playerSaveException == null) {
							playerSaveData = new PlayerSaveDatastore(playerSaveObj);
							onGetPlayer (playerData, playerSaveData, DatastoreMessage.Success);

						} else {
							onGetPlayer (playerData, null, DatastoreMessage.CommunicationError);
						}
					});
				} else {
					// No matching Player yields Success with both values null, which lets callers
					// tell a missing account apart from a network failure.
					onGetPlayer (null, null, DatastoreMessage.Success);
				}

			} else {
				onGetPlayer (null, null, DatastoreMessage.CommunicationError);
			}
		}

		/// <summary>
		/// Saves a fresh PlayerSave with starting values first, then a Player that points to it,
		/// because the pointer needs the saved object. The callback gets the new Player objectId
		/// and the save wrapper; it is invoked without a null check.
		/// </summary>
		public void CreatePlayer (NetworkParameter param, PlayerDatastore playerData, Action<string, PlayerSaveDatastore, DatastoreMessage> callback)
		{
			NCMBObject playerSave = new NCMBObject ("PlayerSave");

			playerSave ["prologue"] = false;
			playerSave ["scenarioPlaying"] = false;
			// Scenario position lists start at two entries of 1; curScenario and readScenario
			// share that shape.
			playerSave ["curScenario"] = new ArrayList () { 1, 1 };
			playerSave ["readScenario"] = new ArrayList () { 1, 1 };
			playerSave ["scenarioFlags"] = Main.FlagManager.CreateScenarioFlagsSaveWork ();

			playerSave ["playerStats"] = RegistryStats.CreatePlayerSaveWorkForNetwork ();
			playerSave ["allianceLevel"] = new ArrayList () { 1, 0 };
			playerSave ["activeSkillLevel"] = BattleStatusData.CreateActiveSkillLevelSaveWorkForNetwork ();
			playerSave ["activeSkillRecoveryDate"] = BattleStatusData.CreateActiveSkillRecoveryDateSaveWorkForNetwork ();
			playerSave ["passiveSkillLevel"] = BattleStatusData.CreatePassiveSkillLevelSaveWorkForNetwork ();
			playerSave ["supportSlot"] = BattleStatusData.CreateSupportSlotSaveWorkForNetwork ();

			// gold is stored as the string "0" rather than a number, and area starts as a
			// four-entry list.
			playerSave ["gold"] = "0";
			playerSave ["element"] = 0f;
			playerSave ["area"] = new ArrayList () { 1, 1, 0, 0 };

			playerSave.SaveAsync ((NCMBException playerSaveException) => {
				if (playerSaveException == null) {
					NCMBObject player = new NCMBObject ("Player");
					// ユーザ名をバックアップしておく。アカウント引き継ぎ時などに使用する。
					player ["userName"] = param.UserName; 
					player ["playerName"] = playerData.playerName;
					player ["freeDiamond"] = playerData.freeDiamond;
					// The Player references the saved PlayerSave object itself, creating the
					// pointer that GetPlayer later fetches.
					player ["playerSave"] = playerSave;
					player ["age"] = playerData.age;

					player.SaveAsync ((NCMBException e) => {
						if (e == null) {
							PlayerSaveDatastore playerSaveData = new PlayerSaveDatastore(playerSave);
							callback (player.ObjectId, playerSaveData, DatastoreMessage.Success);

						} else {
							callback (string.Empty, null , DatastoreMessage.CommunicationError);
						}
					});
				} else {
					callback (string.Empty, null, DatastoreMessage.CommunicationError);
				}
			});
		}

		/// <summary>
		/// Writes the player's ID onto the logged-in user. With no current user it reports
		/// CommunicationError at once without any request.
		/// </summary>
		public void SavePlayerObjectIdToUser (NetworkParameter param, Action<DatastoreMessage> callback)
		{
			NCMBUser user = NCMBUser.CurrentUser;
			if (user != null) {
				user ["playerId"] = param.PlayerObjectId;

				user.SaveAsync ((NCMBException e) => {
					DatastoreMessage msg;

					if (e == null) {
						msg = DatastoreMessage.Success;
					} else {
						msg = DatastoreMessage.CommunicationError;
					}

					if (callback != null) {
						callback (msg);
					}
				});
			} else {
				if (callback != null) {
					callback (DatastoreMessage.CommunicationError);
				}
			}
		}

		/// <summary>
		/// Stores the birth date as the result of EndOfMonth applied to the first day of the given
		/// year and month. mm outside 1 to 12 makes the DateTime constructor throw before any
		/// request is sent.
		/// </summary>
		public void SavePlayerAge (NetworkParameter param, int yyyy, int mm, Action<DatastoreMessage> callback)
		{
			NCMBObject player = new NCMBObject ("Player");
			player.ObjectId = param.PlayerObjectId;
			DateTime birthday = new DateTime (yyyy, mm, 1);
			player ["age"] = birthday.EndOfMonth();

			player.SaveAsync ((NCMBException e) => {
				DatastoreMessage msg;

				if (e == null) {
					msg = DatastoreMessage.Success;

				} else {
					msg = DatastoreMessage.CommunicationError;
				}

				if (callback != null) {
					callback (msg);
				}
			});
		}

		/// <summary>
		/// Saves only the new name onto the existing Player addressed by ID; the callback must be
		/// supplied because it is invoked without a null check.
		/// </summary>
		public void SavePlayerName (NetworkParameter param, string newName, Action<NetworkCommonMessage> callback)
		{
			NCMBObject player = new NCMBObject ("Player");
			player.ObjectId = param.PlayerObjectId;
			player ["playerName"] = newName;

			player.SaveAsync ((NCMBException e) => {
				if (e == null) {
					callback (NetworkCommonMessage.Success);

				} else {
					callback (NetworkCommonMessage.CommunicationError);
				}
			});
		}

		/// <summary>
		/// When PlayerSaveObject is null the method returns without invoking the callback, so a
		/// caller waiting on it is never answered.
		/// </summary>
		public void SaveAsyncPlayerSave (NetworkParameter param, Action<NetworkCommonMessage> callback)
		{
			if (param.PlayerSaveObject == null) {
				return;
			}

			param.PlayerSaveObject.SaveAsync ((NCMBException e) => {
				if (callback != null) {
					if (e == null) {
						callback (NetworkCommonMessage.Success);
					} else {
						callback (NetworkCommonMessage.CommunicationError);
					}
				}
			});
		}

		/// <summary>
		/// Returns at most 200 of the player's characters, the limit set on the query.
		/// </summary>
		public void GetCharacterList (NetworkParameter param, Action<List<CharacterDatastore>, DatastoreMessage> callback)
		{
			onGetCharacterList = callback;
			NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject> ("Character");
			query.Limit = 200;
			query.WhereEqualTo ("playerId", param.PlayerObjectId);
			query.FindAsync (OnReceivedGetCharacterList);
		}

		/// <summary>
		/// On error the callback still receives an empty list, never null.
		/// </summary>
		private void OnReceivedGetCharacterList (List<NCMBObject> objList, NCMBException e)
		{
			List<CharacterDatastore> datastoreList = new List<CharacterDatastore>();
			DatastoreMessage msg;

			if (e == null) {
				for (int i = 0; i < objList.Count; i++) {
					NCMBObject character = objList [i];

					string objectId = character.ObjectId;
					string artifactId = Convert.ToString (character ["artifactId"]);
					int characterId = Convert.ToInt32 (character ["char_id"]);
					float exp = (float)Convert.ToDouble (character ["exp"]);
					int level = Convert.ToInt32 (character ["level"]);
					int evolution = Convert.ToInt32 (character ["evolution"]);

					object prestige;
					// prestige and lock are optional: a missing prestige reads as 0 and a missing
					// lock as false.
					int prestigeValue = character.estimatedData.TryGetValue ("prestige", out prestige) ? Convert.ToInt32(prestige) : 0;

					object locked;
					bool lockedValue = character.estimatedData.TryGetValue("lock", out locked) && Convert.ToBoolean(locked);

					// skillLevel must hold at least three entries; exactly indexes 0 to 2 are read
					// and any extra entries are ignored.
					ArrayList skillLevelArrayList = (ArrayList)character ["skillLevel"];
					int skillLevel0 = Convert.ToInt32 (skillLevelArrayList [0]);
					int skillLevel1 = Convert.ToInt32 (skillLevelArrayList [1]);
					int skillLevel2 = Convert.ToInt32 (skillLevelArrayList [2]);

					CharacterDatastore datastore = new CharacterDatastore (objectId, characterId, artifactId, exp, level, evolution, prestigeValue, lockedValue, skillLevel0, skillLevel1, skillLevel2);
					datastoreList.Add (datastore);
				}

				msg = DatastoreMessage.Success;

			} else {
				msg = DatastoreMessage.CommunicationError;
			}

			if (onGetCharacterList != null) {
				onGetCharacterList (datastoreList, msg);
			}
		}

		/// <summary>
		/// Returns at most 200 of the player's artifacts, the limit set on the query.
		/// </summary>
		public void GetArtifactList (NetworkParameter param, Action<List<ArtifactDatastore>, DatastoreMessage> callback)
		{
			onGetArtifactList = callback;
			NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject> ("Artifact");
			query.Limit = 200;
			query.WhereEqualTo ("playerId", param.PlayerObjectId);
			query.FindAsync (OnReceivedGetArtifactList);
		}

		/// <summary>
		/// Each artifact row carries its level, exp, skill ID and two skill coefficients; an error
		/// leaves the list empty.
		/// </summary>
		private void OnReceivedGetArtifactList (List<NCMBObject> objList, NCMBException e)
		{
			List<ArtifactDatastore> datastoreList = new List<ArtifactDatastore>();
			DatastoreMessage msg;

			if (e == null) {
				for (int i = 0; i < objList.Count; i++) {
					NCMBObject obj = objList [i];

					string objectId = obj.ObjectId;
					int level = Convert.ToInt32 (obj ["level"]);
					float exp = (float)Convert.ToDouble (obj ["exp"]);
					int skillId = Convert.ToInt32 (obj ["atf_skill_id"]);
					float skillCoef1 = (float)Convert.ToDouble (obj ["atf_skill1_coef"]);
					float skillCoef2 = (float)Convert.ToDouble (obj ["atf_skill2_coef"]);

					ArtifactDatastore datastore = new ArtifactDatastore (objectId, level, exp, skillId, skillCoef1, skillCoef2);
					datastoreList.Add (datastore);
				}

				msg = DatastoreMessage.Success;

			} else {
				msg = DatastoreMessage.CommunicationError;
			}

			if (onGetArtifactList != null) {
				onGetArtifactList (datastoreList, msg);
			}
		}

		/// <summary>
		/// Sends the IDs to deleteCharacters.js as numbered parameters: ["a", "b"] becomes
		/// foodId0=a and foodId1=b. Only after the server succeeds are the same IDs removed from
		/// the local registry.
		/// </summary>
		public void DeleteCharacters (NetworkParameter param, List<string> deleteIdList, Action<NetworkCommonMessage> callback)
		{
			NCMBScript script = new NCMBScript ("deleteCharacters.js", NCMBScript.MethodType.GET);
			Dictionary<string, object> query = new Dictionary<string,object> ();
			query.Add ("playerId", param.PlayerObjectId);
			for (int i = 0; i < deleteIdList.Count; i++) {
				query.Add ("foodId" + i, deleteIdList [i]);
			}

			script.ExecuteAsync (null, null, query, (byte[] result, NCMBException e) => {
				NetworkCommonMessage msg;
				if (e == null) {

					DeleteUnitData (deleteIdList);

					msg = NetworkCommonMessage.Success;

				} else {
					msg = NetworkCommonMessage.CommunicationError;
				}

				if (callback != null) {
					callback (msg);
				}
			});
		}

		/// <summary>
		/// Feeds the food characters into the target on the server. The reply's new exp and level
		/// are applied locally and the callback gets the gains, both 0 on failure.
		/// </summary>
		public void PowerupCharacter (NetworkParameter param, string targetId, List<string> foodIdList, Action<int, int, NetworkPowerupCharacterMessage> callback)
		{
			NCMBScript script = new NCMBScript ("powerup.js", NCMBScript.MethodType.GET);
			Dictionary<string, object> query = new Dictionary<string,object> ();
			query.Add ("playerId", param.PlayerObjectId);
			query.Add ("targetId", targetId);
			for (int i = 0; i < foodIdList.Count; i++) {
				query.Add ("foodId" + i, foodIdList [i]);
			}

			script.ExecuteAsync (null, null, query, (byte[] result, NCMBException e) => {
				int exp = 0;
				int level = 0;
				NetworkPowerupCharacterMessage msg;
				if (e == null) {
					string jsonString = Encoding.UTF8.GetString (result);
					JsonUnitPowerupResult powerupResult = JsonUtility.FromJson<JsonUnitPowerupResult> (jsonString);

					UpdateUnitPowerup (powerupResult, out exp, out level);

					msg = NetworkPowerupCharacterMessage.Success;

				} else {
					msg = NetworkPowerupCharacterMessage.CommunicationError;
				}

				if (callback != null) {
					callback (exp, level, msg);
				}
			});
		}

		/// <summary>
		/// Evolves the target using one food character; a successful reply carries the new
		/// evolution value, which is written to the local unit.
		/// </summary>
		public void EvolutionCharacter (NetworkParameter param, string targetId, string foodId, Action<NetworkEvolutionCharacterMessage> callback)
		{
			NCMBScript script = new NCMBScript ("evolution.js", NCMBScript.MethodType.GET);
			Dictionary<string, object> query = new Dictionary<string,object> ();
			query.Add ("playerId", param.PlayerObjectId);
			query.Add ("targetId", targetId);
			query.Add ("foodId", foodId);

			script.ExecuteAsync (null, null, query, (byte[] result, NCMBException e) => {
				NetworkEvolutionCharacterMessage msg;
				if (e == null) {
					string jsonString = Encoding.UTF8.GetString (result);
					JsonUnitEvolutionResult evolutionResult = JsonUtility.FromJson<JsonUnitEvolutionResult>(jsonString);

					UpdateUnitEvolution (evolutionResult);

					msg = NetworkEvolutionCharacterMessage.Success;

				} else if (e.ErrorMessage.Contains("Limit Evolution")) {
					msg = NetworkEvolutionCharacterMessage.LimitEvolution;
				} else {
					msg = NetworkEvolutionCharacterMessage.CommunicationError;
				}

				if (callback != null) {
					callback (msg);
				}
			});
		}

		/// <summary>
		/// Overwrites the character's whole skillLevel array by ID, the field GetCharacterList
		/// reads back as three levels.
		/// </summary>
		public void SaveSkillLevelCharacter (string objectId, int[] skillLevel, Action<NetworkCommonMessage> callback)
		{
			NCMBObject characterObj = new NCMBObject ("Character");
			characterObj.ObjectId = objectId;
			characterObj ["skillLevel"] = skillLevel;

			characterObj.SaveAsync ((NCMBException e) => {
				if (e == null) {
					callback (NetworkCommonMessage.Success);

				} else {
					callback (NetworkCommonMessage.CommunicationError);
				}
			});
		}

		/// <summary>
		/// Writes the lock field that GetCharacterList reads back, treating a missing value as
		/// unlocked.
		/// </summary>
		public void SaveLockFlagCharacter (string objectId, bool lockFlag, Action<NetworkCommonMessage> callback)
		{
			NCMBObject characterObj = new NCMBObject ("Character");
			characterObj.ObjectId = objectId;
			characterObj ["lock"] = lockFlag;

			characterObj.SaveAsync ((NCMBException e) => {
				if (e == null) {
					callback (NetworkCommonMessage.Success);

				} else {
					callback (NetworkCommonMessage.CommunicationError);
				}
			});
		}

		/// <summary>
		/// Same flow as PowerupCharacter but through artifact.js; the reply names the owning
		/// character, whose artifact fields are updated locally.
		/// </summary>
		public void PowerupArtifact (NetworkParameter param, string targetId, List<string> foodIdList, Action<int, int, NetworkPowerupArtifactMessage> callback)
		{
			NCMBScript script = new NCMBScript ("artifact.js", NCMBScript.MethodType.GET);
			Dictionary<string, object> query = new Dictionary<string,object> ();
			query.Add ("playerId", param.PlayerObjectId);
			query.Add ("targetId", targetId);
			for (int i = 0; i < foodIdList.Count; i++) {
				query.Add ("foodId" + i, foodIdList [i]);
			}

			script.ExecuteAsync (null, null, query, (byte[] result, NCMBException e) => {
				int exp = 0;
				int level = 0;
				NetworkPowerupArtifactMessage msg;
				if (e == null) {
					string jsonString = Encoding.UTF8.GetString (result);
					JsonArtifactPowerupResult powerupResult = JsonUtility.FromJson<JsonArtifactPowerupResult> (jsonString);

					UpdateArtifactPowerup (powerupResult, out exp, out level);

					msg = NetworkPowerupArtifactMessage.Success;

				} else {
					msg = NetworkPowerupArtifactMessage.CommunicationError;
				}

				if (callback != null) {
					callback (exp, level, msg);
				}
			});
		}

		/// <summary>
		/// Transfers from inheritId to targetId with food characters, optionally paying diamonds. A
		/// server call that completes can still report Failed through the success flag in its
		/// reply.
		/// </summary>
		public void InheritArtifact (NetworkParameter param, string targetId, string inheritId, List<string> foodIdList, bool useDiamond, Action<NetworkInheritArtifactMessage> callback)
		{
			NCMBScript script = new NCMBScript ("inherit.js", NCMBScript.MethodType.GET);
			Dictionary<string, object> query = new Dictionary<string,object> ();
			query.Add ("playerId", param.PlayerObjectId);
			query.Add ("targetId", targetId);
			query.Add ("inheritId", inheritId);
			query.Add ("useDiamond", useDiamond);
			for (int i = 0; i < foodIdList.Count; i++) {
				query.Add ("foodId" + i, foodIdList [i]);
			}

			script.ExecuteAsync (null, null, query, (byte[] result, NCMBException e) => {
				NetworkInheritArtifactMessage msg;
				if (e == null) {
					string jsonString = Encoding.UTF8.GetString (result);
					JsonInheritArtifactResult inheritResult = JsonUtility.FromJson<JsonInheritArtifactResult> (jsonString);

					if (inheritResult.success) {
						msg = NetworkInheritArtifactMessage.Success;
					} else {
						msg = NetworkInheritArtifactMessage.Failed;
					}

				} else {
					msg = NetworkInheritArtifactMessage.CommunicationError;
				}

				if (callback != null) {
					callback (msg);
				}
			});
		}

		/// <summary>
		/// Asks tutorial.js to grant the tutorial characters; the reply body is not read, so the
		/// local registry is not changed here.
		/// </summary>
		public void CreateTutorialCharacter (NetworkParameter param, Action<DatastoreMessage> callback)
		{
			NCMBScript script = new NCMBScript ("tutorial.js", NCMBScript.MethodType.GET);
			Dictionary<string, object> query = new Dictionary<string,object> ();
			query.Add ("playerId", param.PlayerObjectId);

			script.ExecuteAsync (null, null, query, (byte[] result, NCMBException e) => {
				DatastoreMessage msg;
				if (e == null) {
					msg = DatastoreMessage.Success;
				} else {
					msg = DatastoreMessage.CommunicationError;
				}

				if (callback != null) {
					callback (msg);
				}
			});
		}

		/// <summary>
		/// Reads the player's Unit record, which holds the saved party slots.
		/// </summary>
		public void GetUnitList (NetworkParameter param, Action<UnitDatastore, DatastoreMessage> callback)
		{
			onGetUnitList = callback;

			NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject> ("Unit");
			query.WhereEqualTo ("playerId", param.PlayerObjectId);
			query.FindAsync (OnReceivedGetUnitList);
		}

		/// <summary>
		/// Uses the first record only. An empty result gives Success with a null datastore.
		/// </summary>
		private void OnReceivedGetUnitList(List<NCMBObject> objList, NCMBException e)
		{
			UnitDatastore datastore = null;
			DatastoreMessage msg;

			if (e == null) {
				if (0 < objList.Count) {

					// Five slot lists, each read as seven entries; every list must hold at least
					// seven or indexing throws.
					int partyCount = 7;
					string[] slot0 = new string[partyCount];
					string[] slot1 = new string[partyCount];
					string[] slot2 = new string[partyCount];
					string[] slot3 = new string[partyCount];
					string[] slot4 = new string[partyCount];

					NCMBObject unitObj = objList [0];
					ArrayList slot0ArrayList = (ArrayList)unitObj ["slot0"];
					ArrayList slot1ArrayList = (ArrayList)unitObj ["slot1"];
					ArrayList slot2ArrayList = (ArrayList)unitObj ["slot2"];
					ArrayList slot3ArrayList = (ArrayList)unitObj ["slot3"];
					ArrayList slot4ArrayList = (ArrayList)unitObj ["slot4"];
					for (int i = 0; i < partyCount; i++) {
						slot0 [i] = Convert.ToString (slot0ArrayList [i]);
						slot1 [i] = Convert.ToString (slot1ArrayList [i]);
						slot2 [i] = Convert.ToString (slot2ArrayList [i]);
						slot3 [i] = Convert.ToString (slot3ArrayList [i]);
						slot4 [i] = Convert.ToString (slot4ArrayList [i]);
					}

					List<string[]> savedPartySlots = new List<string[]>();
					savedPartySlots.Add (slot0);
					savedPartySlots.Add (slot1);
					savedPartySlots.Add (slot2);
					savedPartySlots.Add (slot3);
					savedPartySlots.Add (slot4);

					// The raw Unit object is kept in the datastore along with the slots, which
					// lets SaveUnitList save that same object later.
					datastore = new UnitDatastore (unitObj, savedPartySlots);
				}

				msg = DatastoreMessage.Success;

			} else {
				msg = DatastoreMessage.CommunicationError;
			}

			if (onGetUnitList != null) {
				onGetUnitList (datastore, msg);
			}
		}

		/// <summary>
		/// Saves param.UnitObject as it stands, so changes must already be written onto it; there
		/// is no null check here, unlike SaveAsyncPlayerSave.
		/// </summary>
		public void SaveUnitList (NetworkParameter param, Action<NetworkCommonMessage> callback)
		{
			param.UnitObject.SaveAsync ((NCMBException e) => {
				if (callback != null) {
					if (e == null) {
						callback (NetworkCommonMessage.Success);

					} else {
						callback (NetworkCommonMessage.CommunicationError);
					}
				}
			});
		}

		/// <summary>
		/// Normal mode returns up to 100 unreceived presents; schedule mode returns all presents
		/// with a non-empty scheduleId, received or not, with no Limit set here. Both are newest
		/// first.
		/// </summary>
		public void GetPresentList (NetworkParameter param, Action<List<PresentInfo>, PresentBoxMessage> callback, bool isScheduleMode)
		{
			onGetPresentList = callback;
			NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject> ("Present");
			query.WhereEqualTo ("playerId", param.PlayerObjectId);
			query.OrderByDescending ("createDate");
			if (isScheduleMode) {
				query.WhereNotEqualTo ("scheduleId", String.Empty);
			}
			if (!isScheduleMode) {
				query.WhereEqualTo ("receipt", false);
			}
			if (!isScheduleMode) {
				query.Limit = 100;
			}
			query.FindAsync (OnReceivedGetPresentList);
		}

		/// <summary>
		/// The index i follows the newest-first order of the query and is stored in each
		/// PresentInfo.
		/// </summary>
		private void OnReceivedGetPresentList (List<NCMBObject> objList, NCMBException e)
		{
			List<PresentInfo> infoList = new List<PresentInfo>();
			PresentBoxMessage msg;

			if (e == null) {
				for (int i = 0; i < objList.Count; i++) {
					NCMBObject present = objList [i];
					string objectId = present.ObjectId;

					// スケジュールありプレゼントの場合は、配信スケジュールの objectId が入る
					object scheduleIdCached;
					string scheduleId = present.estimatedData.TryGetValue ("scheduleId", out scheduleIdCached) ? Convert.ToString(scheduleIdCached) : String.Empty;

					string title = Convert.ToString (present ["title"]);
					string reason = Convert.ToString (present ["reason"]);
					// createDate is shifted by nine hours, but limitDate is used as stored without
					// a shift.
					DateTime createDate = present.CreateDate.Value.AddHours (9.0);
					DateTime limitDate = Convert.ToDateTime (present ["limitDate"]);
					bool receipt = Convert.ToBoolean (present ["receipt"]);

					PresentInfo info = new PresentInfo (i, objectId, scheduleId, title, reason, createDate, limitDate, receipt);
					infoList.Add (info);
				}

				msg = PresentBoxMessage.Success;

			} else {
				msg = PresentBoxMessage.CommunicationError;
			}

			if (onGetPresentList != null) {
				onGetPresentList (infoList, msg);
			}
		}

		/// <summary>
		/// Lists up to 100 received presents, newest created first.
		/// </summary>
		public void GetPresentHistoryList (NetworkParameter param, Action<List<PresentHistoryInfo>, PresentBoxMessage> callback)
		{
			onGetPresentHistoryList = callback;
			NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject> ("Present");
			query.Limit = 100;
			query.WhereEqualTo ("playerId", param.PlayerObjectId);
			query.WhereEqualTo ("receipt", true);
			query.OrderByDescending ("createDate");
			query.FindAsync (OnReceivedGetPresentHistoryList);
		}

		private void OnReceivedGetPresentHistoryList (List<NCMBObject> objList, NCMBException e)
		{
			List<PresentHistoryInfo> infoList = new List<PresentHistoryInfo>();
			PresentBoxMessage msg;

			if (e == null) {
				for (int i = 0; i < objList.Count; i++) {
					NCMBObject present = objList [i];

					string title = Convert.ToString (present ["title"]);
					string reason = Convert.ToString (present ["reason"]);
					// The record's last update time, shifted by nine hours, is used as the time
					// the present was received.
					DateTime receiptDate = present.UpdateDate.Value.AddHours (9.0);

					PresentHistoryInfo info = new PresentHistoryInfo (i, title, reason, receiptDate);
					infoList.Add (info);
				}

				msg = PresentBoxMessage.Success;

			} else {
				msg = PresentBoxMessage.CommunicationError;
			}

			if (onGetPresentHistoryList != null) {
				onGetPresentHistoryList (infoList, msg);
			}
		}

		/// <summary>
		/// Claims one present by ID through present.js; the reply's free diamonds and characters
		/// are applied to the registry before the callback.
		/// </summary>
		public void GetPresent (NetworkParameter param, PresentInfo info, Action<PresentBoxMessage> callback)
		{
			NCMBScript script = new NCMBScript ("present.js", NCMBScript.MethodType.GET);
			Dictionary<string, object> query = new Dictionary<string,object> ();
			query.Add ("playerId", param.PlayerObjectId);
			query.Add ("presentId", info.ObjectId);
			script.ExecuteAsync (null, null, query, (byte[] result, NCMBException e) => {
				PresentBoxMessage msg;

				if (e == null) {
					string jsonString = Encoding.UTF8.GetString (result);
					JsonPresentResult presentResult = JsonUtility.FromJson<JsonPresentResult> (jsonString);

					UpdateFreeDiamond (presentResult.freeDiamond);
					AddUnitData (presentResult.characters);

					msg = PresentBoxMessage.Success;

				} else {
					msg = PresentBoxMessage.CommunicationError;
				}

				if (callback != null) {
					callback (msg);
				}
			});
		}

		/// <summary>
		/// Calls the same present.js as GetPresent but without presentId, and applies its free
		/// diamonds and characters the same way.
		/// </summary>
		public void GetPresentAll (NetworkParameter param, Action<PresentBoxMessage> callback)
		{
			NCMBScript script = new NCMBScript ("present.js", NCMBScript.MethodType.GET);
			Dictionary<string, object> query = new Dictionary<string,object> ();
			query.Add ("playerId", param.PlayerObjectId);
			script.ExecuteAsync (null, null, query, (byte[] result, NCMBException e) => {
				PresentBoxMessage msg;

				if (e == null) {
					string jsonString = Encoding.UTF8.GetString (result);
					JsonPresentResult presentResult = JsonUtility.FromJson<JsonPresentResult> (jsonString);

					UpdateFreeDiamond (presentResult.freeDiamond);
					AddUnitData (presentResult.characters);
					
					msg = PresentBoxMessage.Success;
					
				} else {
					msg = PresentBoxMessage.CommunicationError;
				}
				
				if (callback != null) {
					callback (msg);
				}
			});
		}

		/// <summary>
		/// Finds schedules active now, startDate &lt;= now &lt; endDate in UTC, the same window as
		/// the login bonus and gacha schedules.
		/// </summary>
		public void GetPresentSchedule (Action<List<PresentScheduleDatastore>, DatastoreMessage> callback)
		{
			onGetPresentSchedule = callback;

			NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject> ("PresentSchedule");
			DateTime now = SingletonMonoBehaviour<ServerTime>.Instance.GetNow().ToUniversalTime ();
			query.WhereLessThanOrEqualTo ("startDate", now);
			query.WhereGreaterThan ("endDate", now);
			query.FindAsync (OnGetPresentSchedule);
		}

		/// <summary>
		/// Only each schedule's objectId is kept, the value stored in a scheduled present's
		/// scheduleId.
		/// </summary>
		private void OnGetPresentSchedule (List<NCMBObject> objList, NCMBException e)
		{
			List<PresentScheduleDatastore> datastoreList = new List<PresentScheduleDatastore>();
			DatastoreMessage msg;

			if (e == null) {
				for (int i = 0; i < objList.Count; i++) {
					NCMBObject schedule = objList [i];

					string objectId = schedule.ObjectId;

					PresentScheduleDatastore datastore = new PresentScheduleDatastore (objectId);
					datastoreList.Add (datastore);
				}

				msg = DatastoreMessage.Success;

			} else {
				msg = DatastoreMessage.CommunicationError;
			}

			if (onGetPresentSchedule != null) {
				onGetPresentSchedule (datastoreList, msg);
			}
		}

		/// <summary>
		/// Asks AddPresents.js to add scheduled presents for the player; the reply body is ignored,
		/// so GetPresentList must be called to see them.
		/// </summary>
		public void AddSchedulePresent (NetworkParameter param, Action<DatastoreMessage> callback)
		{
			NCMBScript script = new NCMBScript ("AddPresents.js", NCMBScript.MethodType.GET);
			Dictionary<string, object> query = new Dictionary<string,object> ();
			query.Add ("playerId", param.PlayerObjectId);

			script.ExecuteAsync (null, null, query, (byte[] result, NCMBException e) => {
				DatastoreMessage msg;
				if (e == null) {
					msg = DatastoreMessage.Success;
				} else {
					msg = DatastoreMessage.CommunicationError;
				}

				if (callback != null) {
					callback (msg);
				}
			});
		}

		/// <summary>
		/// Returns each achievement's level and also keeps a running maximum of the summed levels
		/// in PlayerPrefs under ClearQuestNumber.
		/// </summary>
		public void GetAchievementLevel (NetworkParameter param, Action<List<AchievementDatastore>, DatastoreMessage> callback)
		{
			NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject> ("Achievement");
			query.WhereEqualTo ("playerId", param.PlayerObjectId);
			query.FindAsync ((List<NCMBObject> objList, NCMBException e) => {
				List<AchievementDatastore> datastoreList = new List<AchievementDatastore>();
				DatastoreMessage msg;

				if (e == null) {
					int totalQuestNumber = 0;

					for (int i = 0; i < objList.Count; i++) {
						NCMBObject achievement = objList [i];

						int achievementId = Convert.ToInt32 (achievement ["achv_id"]);
						int achievementLevel = Convert.ToInt32 (achievement ["level"]);

						totalQuestNumber += achievementLevel;

						AchievementDatastore datastore = new AchievementDatastore (achievementId, achievementLevel);
						datastoreList.Add (datastore);
					}

					// The stored value only grows. Levels 3, 2 and 5 sum to 10, replacing a stored
					// 8 but not a stored 12; an unset key reads as 0.
					if (PlayerPrefs.GetInt ("ClearQuestNumber") < totalQuestNumber) {
						PlayerPrefs.SetInt ("ClearQuestNumber", totalQuestNumber);
					}

					msg = DatastoreMessage.Success;

				} else {
					msg = DatastoreMessage.CommunicationError;
				}

				if (callback != null) {
					callback (datastoreList, msg);
				}
			});
		}

		/// <summary>
		/// Claims an achievement reward through achievement.js; the same QuestInfo is handed back
		/// so the caller knows which quest finished.
		/// </summary>
		public void GetReward (NetworkParameter param, QuestInfo info, Action<QuestInfo, QuestManager.ReceiveMessage> callback)
		{
			NCMBScript script = new NCMBScript ("achievement.js", NCMBScript.MethodType.GET);
			Dictionary<string, object> query = new Dictionary<string,object> ();
			query.Add ("playerId", param.PlayerObjectId);
			query.Add ("achv_id", info.Id);

			script.ExecuteAsync (null, null, query, (byte[] result, NCMBException e) => {
				QuestManager.ReceiveMessage msg;
				if (e == null) {
					string jsonString = Encoding.UTF8.GetString (result);
					JsonAchievementResult presentResult = JsonUtility.FromJson<JsonAchievementResult> (jsonString);

					UpdateFreeDiamond (presentResult.freeDiamond);

					msg = QuestManager.ReceiveMessage.Success;

				} else {
					msg = QuestManager.ReceiveMessage.Failure;
				}

				if (callback != null) {
					callback (info, msg);
				}
			});
		}

		/// <summary>
		/// Runs a prestige at the given area and stage. Error messages are compared exactly, so
		/// only "No Chest" and "Too many chests" get their own results.
		/// </summary>
		public void Prestige (NetworkParameter param, int area, int stage, Action<NetworkPrestigeMessage> callback)
		{
			NCMBScript script = new NCMBScript ("prestige.js", NCMBScript.MethodType.GET);
			Dictionary<string, object> query = new Dictionary<string,object> ();
			query.Add ("playerId", param.PlayerObjectId);
			query.Add ("area", area);
			query.Add ("stage", stage);

			script.ExecuteAsync (null, null, query, (byte[] result, NCMBException e) => {
				NetworkPrestigeMessage msg;
				if (e == null) {
					msg = NetworkPrestigeMessage.Success;
				} else if (e.ErrorMessage == "No Chest") {
					msg = NetworkPrestigeMessage.NoChest;
				} else if (e.ErrorMessage == "Too many chests") {
					msg = NetworkPrestigeMessage.TooManyChests;
				} else {
					msg = NetworkPrestigeMessage.CommunicationError;
				}

				// 成功でも失敗でもプレステージ済みの可能性があるキャラのみ更新
				UpdateUnitPrestige ();

				if (callback != null) {
					callback (msg);
				}
			});
		}

		/// <summary>
		/// Lists the player's chests; openDate is read only when opening is true, otherwise
		/// DateTime.MinValue marks it as unset.
		/// </summary>
		public void GetChestList (NetworkParameter param, Action<List<ChestDatastore>, DatastoreMessage> callback)
		{
			NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject> ("Chest");
			query.WhereEqualTo ("playerId", param.PlayerObjectId);
			query.FindAsync ((List<NCMBObject> objList, NCMBException e) => {
				List<ChestDatastore> datastoreList = new List<ChestDatastore>();
				DatastoreMessage msg;

				if (e == null) {
					for (int i = 0; i < objList.Count; i++) {
						NCMBObject chest = objList [i];

						string objectId = chest.ObjectId;
						int dropNum = Convert.ToInt32 (chest ["dropNum"]);
						string chestType = Convert.ToString (chest ["chestType"]);
						bool opening = Convert.ToBoolean (chest ["opening"]);
						DateTime openDate = opening ? Convert.ToDateTime (chest ["openDate"]).AddHours (9.0) : DateTime.MinValue;

						ChestDatastore datastore = new ChestDatastore (objectId, dropNum, chestType, opening, openDate);
						datastoreList.Add (datastore);
					}

					msg = DatastoreMessage.Success;

				} else {
					msg = DatastoreMessage.CommunicationError;
				}

				if (callback != null) {
					callback (datastoreList, msg);
				}
			});
		}

		/// <summary>
		/// Opens a chest through chest.js and adds its characters to the registry. The parsed
		/// result is null on every failure path.
		/// </summary>
		public void OpenChest (NetworkParameter param, string chestObjectId, Action<JsonChestResult, NetworkOpenChestMessage> callback)
		{
			NCMBScript script = new NCMBScript ("chest.js", NCMBScript.MethodType.GET);
			Dictionary<string, object> query = new Dictionary<string,object> ();
			query.Add ("playerId", param.PlayerObjectId);
			query.Add ("chestId", chestObjectId);

			script.ExecuteAsync (null, null, query, (byte[] result, NCMBException e) => {
				JsonChestResult chestResult = null;
				NetworkOpenChestMessage msg;
				if (e == null) {
					string jsonString = Encoding.UTF8.GetString (result);
					chestResult = JsonUtility.FromJson<JsonChestResult> (jsonString);

					AddUnitData (chestResult.characters);

					msg = NetworkOpenChestMessage.Success;

				} else if (e.ErrorMessage.Contains("Unlocking")) {
					msg = NetworkOpenChestMessage.Unopenable;
				} else {
					msg = NetworkOpenChestMessage.CommunicationError;
				}

				if (callback != null) {
					callback (chestResult, msg);
				}
			});
		}

		/// <summary>
		/// Opens a chest at once, by ad when isAds is true, and replaces both diamond balances from
		/// the reply; "Ads limit" in the error maps to UnopenableAdsLimit.
		/// </summary>
		public void OpenChestNow (NetworkParameter param, string chestObjectId, bool isAds, Action<NetworkOpenChestMessage> callback)
		{
			NCMBScript script = new NCMBScript ("openNow.js", NCMBScript.MethodType.GET);
			Dictionary<string, object> query = new Dictionary<string,object> ();
			query.Add ("playerId", param.PlayerObjectId);
			query.Add ("chestId", chestObjectId);
			query.Add ("ads", isAds);
			query.Add ("store", param.Store);

			script.ExecuteAsync (null, null, query, (byte[] result, NCMBException e) => {
				NetworkOpenChestMessage msg;
				if (e == null) {
					string jsonString = Encoding.UTF8.GetString (result);
					JsonOpenChestResult openResult = JsonUtility.FromJson<JsonOpenChestResult> (jsonString);

					UpdateDiamond (openResult.storeDiamond, openResult.freeDiamond);

					msg = NetworkOpenChestMessage.Success;

				} else if (e.ErrorMessage.Contains("Ads limit")) {
					msg = NetworkOpenChestMessage.UnopenableAdsLimit;
				} else {
					msg = NetworkOpenChestMessage.CommunicationError;
				}

				if (callback != null) {
					callback (msg);
				}
			});
		}

		/// <summary>
		/// Draws gachaNum times from the given gacha. On success both arrays from the reply are
		/// passed on and the drawn characters are already in the registry; on failure both are
		/// null.
		/// </summary>
		public void Gacha (NetworkParameter param, string gachaObjectid, int gachaNum, Action<JsonCharacter[], JsonPresentCharacter[], NetworkGachaMessage> callback)
		{
			NCMBScript script = new NCMBScript ("gacha.js", NCMBScript.MethodType.GET);
			Dictionary<string, object> query = new Dictionary<string,object> ();
			query.Add ("playerId", param.PlayerObjectId);
			query.Add ("gachaId", gachaObjectid);
			query.Add ("gachaNum", gachaNum);
			query.Add ("store", param.Store);

			script.ExecuteAsync (null, null, query, (byte[] result, NCMBException e) => {
				JsonGachaResult gachaResult = null;
				JsonCharacter[] characters = null;
				JsonPresentCharacter[] presents = null;
				NetworkGachaMessage msg;
				if (e == null) {
					string jsonString = Encoding.UTF8.GetString (result);
					gachaResult = JsonUtility.FromJson<JsonGachaResult> (jsonString);

					characters = gachaResult.characters;
					presents = gachaResult.presents;

					AddUnitData (gachaResult.characters);
					UpdateDiamond (gachaResult.storeDiamond, gachaResult.freeDiamond);

					msg = NetworkGachaMessage.Success;

				} else if (e.ErrorMessage.Contains("Not enought diamonds")) {
					msg = NetworkGachaMessage.NotEnoughtDiamonds;
				} else {
					msg = NetworkGachaMessage.CommunicationError;
				}

				if (callback != null) {
					callback (characters, presents, msg);
				}
			});
		}

		/// <summary>
		/// The stored callback is read when the reply arrives, so CancelGetGachaSchedule called
		/// before that drops the result.
		/// </summary>
		public void GetGachaSchedule (Action<List<GachaScheduleDatastore>, DatastoreMessage> callback)
		{
			// ガチャスケジュールを毎回取得して最新を取得する
			onGetGachaSchedule = callback;

			NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject> ("GachaSchedule");
			DateTime now = SingletonMonoBehaviour<ServerTime>.Instance.GetNow().ToUniversalTime ();
			query.WhereLessThanOrEqualTo ("startDate", now);
			query.WhereGreaterThan ("endDate", now);
			query.FindAsync ((List<NCMBObject> objList, NCMBException e) => {
				List<GachaScheduleDatastore> datastoreList = new List<GachaScheduleDatastore>();
				DatastoreMessage msg;

				if (e == null) {
					for (int i = 0; i < objList.Count; i++) {
						NCMBObject schedule = objList [i];

						string gachaId = Convert.ToString (schedule ["gachaId"]);
						string title = Convert.ToString (schedule ["title"]);
						string appVersion = Convert.ToString (schedule ["appVersion"]);
						string banner = Convert.ToString (schedule ["banner"]);
						string sales = Convert.ToString (schedule ["sales"]);
						int priority = Convert.ToInt32 (schedule ["priority"]);
						DateTime startDate = Convert.ToDateTime (schedule ["startDate"]).AddHours (9.0);
						DateTime endDate = Convert.ToDateTime (schedule ["endDate"]).AddHours (9.0);

						GachaScheduleDatastore datastore = new GachaScheduleDatastore (gachaId, title, appVersion, banner, sales, priority, startDate, endDate);
						datastoreList.Add (datastore);
					}

					msg = DatastoreMessage.Success;

				} else {
					msg = DatastoreMessage.CommunicationError;
				}

				if (onGetGachaSchedule != null) {
					onGetGachaSchedule (datastoreList, msg);
				}
			});
		}

		/// <summary>
		/// Clears the stored callback so a reply still in flight is discarded.
		/// </summary>
		public void CancelGetGachaSchedule ()
		{
			onGetGachaSchedule = null;
		}

		/// <summary>
		/// Two queries: the Gacha record by objectId supplies rates and a class name, then every
		/// row of that class supplies character IDs. Any failure or a missing record returns null
		/// with CommunicationError.
		/// </summary>
		public void GetGachaData (string gachaObjectId, Action<GachaDatastore, DatastoreMessage> callback)
		{
			// ガチャデータ（ガチャ情報、ガチャ排出キャラリスト）を毎回取得して最新を取得する
			onGetGachaData = callback;

			NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject> ("Gacha");
			query.WhereEqualTo ("objectId", gachaObjectId);
			query.FindAsync ((List<NCMBObject> gachaList, NCMBException gachaException) => {
				if (gachaException == null) {
					if (0 < gachaList.Count) {
						NCMBObject gachaObj = gachaList [0];

						string gachaName = Convert.ToString (gachaObj ["gachaName"]);
						float N = (float)Convert.ToDouble (gachaObj ["N"]);
						float R = (float)Convert.ToDouble (gachaObj ["R"]);
						float SR = (float)Convert.ToDouble (gachaObj ["SR"]);
						float UR = (float)Convert.ToDouble (gachaObj ["UR"]);

						// The second query's class name is the gachaName value read from the
						// record, so that class has to exist on the server.
						NCMBQuery<NCMBObject> gachaMasterQuery = new NCMBQuery<NCMBObject> (gachaName);
						gachaMasterQuery.FindAsync ((List<NCMBObject> gachaItemList, NCMBException gachaMasterException) => {
							if (gachaMasterException == null) {
								GachaDatastore datastore = new GachaDatastore ();
								datastore.N = N;
								datastore.R = R;
								datastore.SR = SR;
								datastore.UR = UR;

								for (int i = 0; i < gachaItemList.Count; i++) {
									NCMBObject gachaItem = gachaItemList [i];

									int charaId = Convert.ToInt32 (gachaItem ["char_id"]);
									// Duplicate char_id rows collapse to one entry in first-seen
									// order: rows 5, 5, 7 give [5, 7].
									if (!datastore.charaIdList.Contains (charaId)) {
										datastore.charaIdList.Add (charaId);
									}
								}

								if (onGetGachaData != null) {
									onGetGachaData (datastore, DatastoreMessage.Success);
								}

							} else {
								// 失敗は CommunicationError で返す（Success では受け手が null を読む）
								if (onGetGachaData != null) {
									onGetGachaData (null, DatastoreMessage.CommunicationError);
								}
							}
						});
					} else {
						if (onGetGachaData != null) {
							onGetGachaData (null, DatastoreMessage.CommunicationError);
						}
					}
				} else {
					if (onGetGachaData != null) {
						onGetGachaData (null, DatastoreMessage.CommunicationError);
					}
				}
			});
		}

		/// <summary>
		/// Clears the stored callback so a gacha data reply still in flight is discarded.
		/// </summary>
		public void CancelGetGachaData ()
		{
			onGetGachaData = null;
		}

		/// <summary>
		/// Sends the receipt to verifyGooglePlay.js as a POST body. On success the returned
		/// balances replace both diamond counts; the product is handed back unchanged either way.
		/// </summary>
		public void VerifyGooglePlay (NetworkParameter param, Product product, string payloadJson, string signature, string transactionId, Action<Product, NetworkCommonMessage> callback)
		{
			NCMBScript script = new NCMBScript ("verifyGooglePlay.js", NCMBScript.MethodType.POST);
			Dictionary<string, object> body = new Dictionary<string,object> ();
			body.Add ("playerId", param.PlayerObjectId);
			body.Add ("json", payloadJson);
			body.Add ("signature", signature);
			body.Add ("transactionId", transactionId);
			body.Add ("store", param.Store);

			script.ExecuteAsync (null, body, null, (byte[] verifyRes, NCMBException e) => {
				NetworkCommonMessage msg;
				if (e == null) {
					string jsonString = Encoding.UTF8.GetString (verifyRes);
					JsonVerifyGooglePlayResult verifyResult = JsonUtility.FromJson<JsonVerifyGooglePlayResult> (jsonString);

					UpdateDiamond (verifyResult.storeDiamond, verifyResult.freeDiamond);

					msg = NetworkCommonMessage.Success;

				} else {
					msg = NetworkCommonMessage.CommunicationError;
				}

				if (callback != null) {
					callback (product, msg);
				}
			});
		}

		/// <summary>
		/// Same flow as VerifyGooglePlay with verifyAppleAppStore.js, sending only the player ID
		/// and the payload.
		/// </summary>
		public void VerifyAppleAppStore (NetworkParameter param, Product product, string payload, Action<Product, NetworkCommonMessage> callback)
		{
			NCMBScript script = new NCMBScript("verifyAppleAppStore.js", NCMBScript.MethodType.POST);
			Dictionary<string, object> body = new Dictionary<string,object> ();
			body.Add ("playerId", param.PlayerObjectId);
			body.Add ("payload", payload);

			script.ExecuteAsync (null, body, null, (byte[] verifyRes, NCMBException e) => {
				NetworkCommonMessage msg;
				if (e == null) {
					string jsonString = Encoding.UTF8.GetString (verifyRes);
					JsonVerifyAppleAppStoreResult verifyResult = JsonUtility.FromJson<JsonVerifyAppleAppStoreResult> (jsonString);

					UpdateDiamond (verifyResult.storeDiamond, verifyResult.freeDiamond);

					msg = NetworkCommonMessage.Success;

				} else {
					msg = NetworkCommonMessage.CommunicationError;
				}

				if (callback != null) {
					callback (product, msg);
				}
			});
		}

		/// <summary>
		/// Sums price over this month's records for the player. The table name uses the server's
		/// local year and an unpadded month, so months three and ten end in _3 and _10.
		/// </summary>
		public void GetBillingAmountThisMonth (NetworkParameter param, Action<int, NetworkCommonMessage> callback)
		{
			DateTime now = SingletonMonoBehaviour<ServerTime>.Instance.GetNow();
			string logTable = "PayLog" + now.Year + "_" + now.Month;
			NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject> (logTable);
			query.WhereEqualTo ("playerId", param.PlayerObjectId);
			query.FindAsync ((List<NCMBObject> objList, NCMBException e) => {
				NetworkCommonMessage msg;
				int amount = 0;
				if (e == null) {
					for (int i = 0; i < objList.Count; i++) {
						NCMBObject log = objList [i];
						amount += Convert.ToInt32 (log ["price"]);
					}

					msg = NetworkCommonMessage.Success;

				} else {
					msg = NetworkCommonMessage.CommunicationError;
				}

				if (callback != null) {
					callback (amount, msg);
				}
			});
		}

		/// <summary>
		/// Buys an item through buy.js for the given store and replaces both diamond balances from
		/// the reply.
		/// </summary>
		public void BuyItem (NetworkParameter param, string item, Action<NetworkCommonMessage> callback)
		{
			NCMBScript script = new NCMBScript ("buy.js", NCMBScript.MethodType.GET);
			Dictionary<string, object> query = new Dictionary<string,object> ();
			query.Add ("playerId", param.PlayerObjectId);
			query.Add ("item_id", item);
			query.Add ("store", param.Store);

			script.ExecuteAsync (null, null, query, (byte[] result, NCMBException e) => {
				NetworkCommonMessage msg;
				if (e == null) {
					string jsonString = Encoding.UTF8.GetString (result);
					JsonBuyResult buyResult = JsonUtility.FromJson<JsonBuyResult> (jsonString);

					UpdateDiamond (buyResult.storeDiamond, buyResult.freeDiamond);

					msg = NetworkCommonMessage.Success;

				} else {
					msg = NetworkCommonMessage.CommunicationError;
				}

				if (callback != null) {
					callback (msg);
				}
			});
		}

		/// <summary>
		/// Requests the fairy reward through fairy.js and replaces both diamond balances from the
		/// reply.
		/// </summary>
		public void GetFairyDiamond (NetworkParameter param, Action<NetworkCommonMessage> callback)
		{
			NCMBScript script = new NCMBScript ("fairy.js", NCMBScript.MethodType.GET);
			Dictionary<string, object> query = new Dictionary<string,object> ();
			query.Add ("playerId", param.PlayerObjectId);

			script.ExecuteAsync (null, null, query, (byte[] result, NCMBException e) => {
				NetworkCommonMessage msg;
				if (e == null) {
					string jsonString = Encoding.UTF8.GetString (result);
					JsonFairyResult fairyResult = JsonUtility.FromJson<JsonFairyResult> (jsonString);

					UpdateDiamond (fairyResult.storeDiamond, fairyResult.freeDiamond);

					msg = NetworkCommonMessage.Success;

				} else {
					msg = NetworkCommonMessage.CommunicationError;
				}

				if (callback != null) {
					callback (msg);
				}
			});
		}

		/// <summary>
		/// errMsg is null when the request succeeded; otherwise it holds the reason and data may
		/// still be set.
		/// </summary>
		public delegate void RankingServerRequestCallback (byte[] data, string errMsg = null);

		/// <summary>
		/// Coroutine that POSTs form fields to the ranking server. The API name and the current
		/// session token travel as headers, so a user must be logged in.
		/// </summary>
		private IEnumerator RankingServerRequest (string url, string apiName, Dictionary<string, string> query, RankingServerRequestCallback callback)
		{
			if (string.IsNullOrEmpty (url)) {
				// ランキングサーバーが未稼働の時は API URL が空のままになっているので
				// この段階で抜ける。
				yield return null;

				if (callback != null)
					callback (null, "API URL is Empty.");

				yield break;
			}

			// POST リクエスト作成
			UnityEngine.Networking.UnityWebRequest request = UnityEngine.Networking.UnityWebRequest.Post (url, query);
			// Content-Type の設定
			request.SetRequestHeader ("Content-Type", "application/x-www-form-urlencoded");
			// X-NewGame-Api ヘッダーに API 名を設定
			request.SetRequestHeader ("X-NewGame-Api", apiName);
			// X-NewGame-Token ヘッダーに NCMB のセッショントークンを設定
			request.SetRequestHeader ("X-NewGame-Token", NCMB.NCMBUser.CurrentUser.SessionToken);

			// POST リクエスト実行
			yield return request.Send ();

			// errMsg stays null only when the transport succeeded and the body has no error field.
			string errMsg = null;

			// レスポンス成功時は body に { "code" : 数値, "error" : "メッセージ" } という形式のデータが入っている可能性があるので
			// エラーが発生しているかどうかの評価を行う。
			if (!request.isError) {
				try {
					// JsonRankingError にデシリアライズしてエラー情報を取り出す。
					JsonRankingError apiErr = JsonUtility.FromJson<JsonRankingError> (request.downloadHandler.text);
					// error プロパティが設定されている場合はエラーが発生していると判断する。
					if (apiErr.error != null) {
						// 「コード : エラーメッセージ」の形式で error 変数に設定する。
						errMsg = (apiErr.code.ToString () + " : " + apiErr.error);
					}
				} catch (Exception e) {
					// JsonUtility.FromJson が例外を出した場合は catch して対処する。
					errMsg = e.Message;
				}

				UnityEngine.Debug.Log (apiName + " response : " + request.downloadHandler.text);
			} else {
				// 通信エラーが発生した場合は
				// Unity のエラーメッセージを error 変数に設定しエラーであるとする。
				errMsg = request.error;
			}

			if (callback != null) {
				// The body bytes are passed even when errMsg is set, then the request is disposed
				// after the callback returns.
				callback (request.downloadHandler.data, errMsg);
			}
			request.Dispose ();
		}

		/// <summary>
		/// Reads a bundled text asset instead of the network and answers synchronously with its
		/// UTF-8 bytes; the asset must exist at path.
		/// </summary>
		private void WebServerRequestOffline (string path, RankingServerRequestCallback callback)
		{
			TextAsset resource = Resources.Load<TextAsset> (path);

			byte[] data = Encoding.UTF8.GetBytes (resource.text);
			if (callback != null) {
				callback (data, null);
			}
		}

		/// <summary>
		/// Each ranking call below sends player_id plus its own fields and yields until
		/// RankingServerRequest finishes.
		/// </summary>
		public IEnumerator GetRankingSchedule (string playerObjectId, RankingServerRequestCallback callback)
		{
			Dictionary<string, string> query = new Dictionary<string, string> ();
			query.Add ("player_id", playerObjectId);

			yield return RankingServerRequest (Main.RankingManager.RankingAPI, "/schedule_info", query, callback);
		}

		/// <summary>
		/// The stage is sent as stage_id here, while UpdateRanking sends it as stage.
		/// </summary>
		public IEnumerator StartRanking (string playerObjectId, int characterId, int stage, RankingServerRequestCallback callback)
		{
			Dictionary<string, string> query = new Dictionary<string, string> ();
			query.Add ("player_id", playerObjectId);
			query.Add ("character_id", characterId.ToString ());
			query.Add ("stage_id", stage.ToString ());

			yield return RankingServerRequest (Main.RankingManager.RankingAPI, "/start", query, callback);
		}

		public IEnumerator UpdateRanking (string playerObjectId, int stage, RankingServerRequestCallback callback)
		{
			Dictionary<string, string> query = new Dictionary<string, string> ();
			query.Add ("player_id", playerObjectId.ToString ());
			query.Add ("stage", stage.ToString ());

			yield return RankingServerRequest (Main.RankingManager.RankingAPI, "/update", query, callback);
		}

		public IEnumerator ResetRanking (string playerObjectId, RankingServerRequestCallback callback)
		{
			Dictionary<string, string> query = new Dictionary<string, string> ();
			query.Add ("player_id", playerObjectId);

			yield return RankingServerRequest (Main.RankingManager.RankingAPI, "/reset", query, callback);
		}

		public IEnumerator GetRankingList (string playerObjectId, RankingServerRequestCallback callback)
		{
			Dictionary<string, string> query = new Dictionary<string, string> ();
			query.Add ("player_id", playerObjectId);

			yield return RankingServerRequest (Main.RankingManager.RankingAPI, "/ranking_list", query, callback);
		}

		/// <summary>
		/// Registers characters from a server reply as new local units, each with a fresh UID and
		/// zero or false for the fields the reply does not carry. A null array is skipped.
		/// </summary>
		private void AddUnitData (JsonCharacter[] characters)
		{
			// NOTE チュートリアルでキャラが手に入らないケースを考慮
			if (characters == null) {
				return;
			}
			
			for (int i = 0; i < characters.Length; i++) {
				UnitData unitData = new UnitData (characters [i].objectId, Main.Registry.UnitData.GenerateUID (),
				                                  characters [i].char_id, 0, 0, 0f, characters [i].char_level, 
				                                  characters [i].artifactId, characters [i].atf_skill_id, 0f, 
				                                  characters [i].atf_level, characters [i].atf_skill1_coef, 
				                                  characters [i].atf_skill2_coef, false, 0, 0, 0);
				Main.Registry.UnitData.AddUnitData (unitData);
			}
		}

		/// <summary>
		/// Each ID is looked up and then deleted from the local registry.
		/// </summary>
		private void DeleteUnitData (List<string> deleteIdList)
		{
			for (int i = 0; i < deleteIdList.Count; i++) {
				UnitData unitData = Main.Registry.UnitData.GetUnitData (deleteIdList [i]);
				Main.Registry.UnitData.DeleteUnitData (unitData);
			}
		}

		/// <summary>
		/// Refreshes prestige on the leader and every member of each alliance party; IDs with no
		/// local unit are skipped.
		/// </summary>
		private void UpdateUnitPrestige ()
		{
			for (int i = 0; i < Main.Registry.Deck.Data.Alliance.Count; i++) {
				PartyData partyData = Main.Registry.Deck.Data.Alliance [i];

				int leaderId = partyData.LeaderID;
				UnitData leaderUnitData = Main.Registry.UnitData.GetUnitData (leaderId);
				if (leaderUnitData != null) {
					leaderUnitData.UpdateUnitPrestige ();
				}

				for (int j = 0; j < partyData.MemberID.Count; j++) {
					int memberId = partyData.MemberID [j];
					UnitData memberUnitData = Main.Registry.UnitData.GetUnitData (memberId);
					if (memberUnitData != null) {
						memberUnitData.UpdateUnitPrestige ();
					}
				}
			}
		}

		/// <summary>
		/// Computes gains against the local unit before updating it. With server level 12, limit
		/// 10, current 7, exp 500 and local 420: levelCap 10, level gain 3, exp gain 80.
		/// </summary>
		private void UpdateUnitPowerup (JsonUnitPowerupResult powerupResult, out int exp, out int level)
		{
			UnitData unitData = Main.Registry.UnitData.GetUnitData (powerupResult.objectId);
			int expLimit = Utility.StatusCalculator.CalcUnitDamageBoostLimit (unitData);
			int levelCap = Mathf.Min (powerupResult.level, expLimit);
			
			exp = powerupResult.exp - (int)unitData.UnitExp;
			level = levelCap - unitData.DamageBoost;

			// The capped level is stored with the server's uncapped exp.
			unitData.UpdateUnitPowerup (levelCap, powerupResult.exp);
		}
		
		/// <summary>
		/// Applies the server's evolution value to the local unit found by objectId.
		/// </summary>
		public void UpdateUnitEvolution (JsonUnitEvolutionResult evolutionResult)
		{
			UnitData unitData = Main.Registry.UnitData.GetUnitData (evolutionResult.objectId);
			unitData.UpdateUnitEvolution (evolutionResult.evolution);
		}

		/// <summary>
		/// The level gain is clamped by ArtifactLevelCap, while the stored level is the server's
		/// value: server 15, cap 12, current 10 gives gain 2 and stores 15.
		/// </summary>
		private void UpdateArtifactPowerup (JsonArtifactPowerupResult powerupResult, out int exp, out int level)
		{
			UnitData unitData = Main.Registry.UnitData.GetUnitData (powerupResult.characterId);
			exp = powerupResult.exp - (int)unitData.ArtifactExp;
			level = Mathf.Min (powerupResult.level, unitData.ArtifactLevelCap) - unitData.ArtifactLevel;
			unitData.UpdateArtifactPowerup (powerupResult.level, powerupResult.exp);
		}

		/// <summary>
		/// Both balances are replaced, not added to, with the server's values.
		/// </summary>
		private void UpdateDiamond (int diamond, int freeDiamond)
		{
			Main.Registry.UserInfo.Diamond = diamond;
			Main.Registry.UserInfo.FreeDiamond = freeDiamond;
		}

		/// <summary>
		/// Only the free balance is replaced; the paid balance keeps its local value.
		/// </summary>
		private void UpdateFreeDiamond (int freeDiamond)
		{
			Main.Registry.UserInfo.FreeDiamond = freeDiamond;
		}
	}
}
