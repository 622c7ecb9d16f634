// Stand-in for the game's ranking server (the ranking API that the Server row's rankingAPI names):
// answers the POSTs of NetworkCommand.RankingServerRequest in-process (registered with
// StandIn.Engine.RegisterWebHandler), by the API name in the X-NewGame-Api header. It keeps one
// schedule, its reward tiers and the entries in ranking.json in StandIn.Engine.DataDir; a new folder
// starts with a week-long schedule and a few rival entries. Times are server time (JST).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace RankingServer
{
	public class RankingEntry
	{
		public string Player;       // player_id
		public string Name;
		public int Stage;           // 最高ステージ
		public int Character;
		public string Date;         // 最高ステージに届いた日時
	}

	public class RankingRewardItem
	{
		public string Id;           // "diamond" かキャラのテキストID
		public int Count;
	}

	public class RankingRewardTier
	{
		public int From;
		public int To;
		public string Description;
		public List<RankingRewardItem> Items = new List<RankingRewardItem>();
	}

	public class RankingData
	{
		public string Start;
		public string End;
		public string Description;
		public int RefreshSecond;
		public List<RankingRewardTier> Rewards = new List<RankingRewardTier>();
		public List<RankingEntry> Entries = new List<RankingEntry>();
	}

	public static class RankingAPI
	{
		public const string DateFormat = "yyyy-MM-dd HH:mm:ss";
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		static readonly JsonSerializerOptions wire = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		static RankingData data;
		static string loadedDir;
		static string downDir;

		/// <summary>The stored schedule, rewards and entries of the data folder; change them, then call Save().</summary>
		public static RankingData Data
		{
			get
			{
				if (data == null || loadedDir != StandIn.Engine.DataDir)
				{
					Load();
				}
				return data;
			}
		}

		/// <summary>The server does not answer (a connection error) until set back or the data folder changes.</summary>
		public static bool Down
		{
			get { return downDir == StandIn.Engine.DataDir; }
			set { downDir = value ? StandIn.Engine.DataDir : null; }
		}

		/// <summary>Server time: JST, as the game's ServerTime.</summary>
		public static DateTime Now()
		{
			DateTime now = DateTime.UtcNow.AddHours(9);
			return new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
		}

		public static void Save()
		{
			File.WriteAllText(DataFile, JsonSerializer.Serialize(Data, options));
		}

		static string DataFile
		{
			get { return Path.Combine(StandIn.Engine.DataDir, "ranking.json"); }
		}

		static void Load()
		{
			loadedDir = StandIn.Engine.DataDir;
			if (File.Exists(DataFile))
			{
				data = JsonSerializer.Deserialize<RankingData>(File.ReadAllText(DataFile), options);
				return;
			}
			data = Seed();
			Save();
		}

		/// <summary>A week from yesterday's hour, five reward tiers, twelve rivals.</summary>
		static RankingData Seed()
		{
			DateTime now = Now();
			DateTime start = new DateTime(now.Year, now.Month, now.Day, now.Hour, 0, 0).AddDays(-1);
			var seed = new RankingData
			{
				Start = start.ToString(DateFormat),
				End = start.AddDays(7).ToString(DateFormat),
				Description = "ランキング戦開催中！\n期間中に到達した最高ステージを競おう。",
				RefreshSecond = 60,
			};
			const string rewardText = "順位に応じて報酬をプレゼントボックスに送ります。";
			seed.Rewards.Add(Tier(1, 1, rewardText, "diamond", 1000, "char_name_ch0009", 1));
			seed.Rewards.Add(Tier(2, 3, rewardText, "diamond", 500, "char_name_ch0012", 3));
			seed.Rewards.Add(Tier(4, 10, rewardText, "diamond", 300));
			seed.Rewards.Add(Tier(11, 50, rewardText, "diamond", 100));
			seed.Rewards.Add(Tier(51, 99999, rewardText, "diamond", 30));
			int[] stages = { 150, 120, 90, 70, 55, 40, 30, 20, 12, 8, 4, 2 };
			for (int i = 0; i < stages.Length; i++)
			{
				seed.Entries.Add(new RankingEntry
				{
					Player = "rival" + (i + 1),
					Name = "ランカー" + (i + 1),
					Stage = stages[i],
					Character = i % 10 + 1,
					Date = start.AddMinutes(i + 1).ToString(DateFormat),
				});
			}
			return seed;
		}

		static RankingRewardTier Tier(int from, int to, string description, params object[] items)
		{
			var tier = new RankingRewardTier { From = from, To = to, Description = description };
			for (int i = 0; i < items.Length; i += 2)
			{
				tier.Items.Add(new RankingRewardItem { Id = (string)items[i], Count = (int)items[i + 1] });
			}
			return tier;
		}

		/// <summary>The web handler: url, form fields, headers → response body.</summary>
		public static string Handle(string url, Dictionary<string, string> form, Dictionary<string, string> headers)
		{
			if (Down || !StandIn.Engine.NetworkReachable)
			{
				throw new IOException("Cannot connect to destination host");
			}
			string api;
			headers.TryGetValue("X-NewGame-Api", out api);
			string player;
			form.TryGetValue("player_id", out player);
			DateTime now = Now();
			bool held = DateTime.Parse(Data.Start) <= now && now <= DateTime.Parse(Data.End);
			RankingEntry entry = Data.Entries.Find(x => x.Player == player);
			switch (api)
			{
				case "/schedule_info":
				case "/ranking_list":
					return List(player);
				case "/start":
					if (!held)
					{
						return Error(403, "Ranking is not held");
					}
					if (entry == null)
					{
						Data.Entries.Add(new RankingEntry
						{
							Player = player,
							Name = PlayerName(player),
							Stage = int.Parse(form["stage_id"]),
							Character = int.Parse(form["character_id"]),
							Date = now.ToString(DateFormat),
						});
						Save();
					}
					return List(player);
				case "/update":
					if (entry == null)
					{
						return Error(404, "Not entered");
					}
					int stage = int.Parse(form["stage"]);
					if (held && stage > entry.Stage)
					{
						entry.Stage = stage;
						entry.Date = now.ToString(DateFormat);
						Save();
					}
					List<RankingEntry> sorted = Sorted();
					return JsonSerializer.Serialize(new Dictionary<string, object>
					{
						["rw"] = sorted.Select(Ranker).ToList(),
						["of"] = sorted.IndexOf(entry),
					}, wire);
				case "/reset":
					// 報酬の受け取り：順位の段の報酬をゲームサーバーのプレゼントボックスに送り、参加を終える
					int rank = Sorted().IndexOf(entry) + 1;
					foreach (RankingRewardItem item in Data.Rewards.Where(r => r.From <= rank && rank <= r.To).SelectMany(r => r.Items))
					{
						NCMB.NCMBObject character = NCMB.NCMBServer.Rows("CharacterMaster").Find(x => Convert.ToString(x["char_text_id"]) == item.Id);
						NCMB.NCMBServer.NewPresent(player, "", "ランキング報酬", rank + "位の報酬", character == null ? item.Id : "character", item.Count,
							character == null ? 0 : (long)character["char_id"], NCMB.NCMBServer.Now().AddDays(30));
					}
					NCMB.NCMBServer.Save();
					Data.Entries.Remove(entry);
					Save();
					return "{}";
				default:
					return Error(404, "Unknown API " + api);
			}
		}

		/// <summary>Highest stage first; equal stages: who reached it first.</summary>
		static List<RankingEntry> Sorted()
		{
			return Data.Entries.OrderByDescending(x => x.Stage).ThenBy(x => DateTime.Parse(x.Date)).ToList();
		}

		static string List(string player)
		{
			List<RankingEntry> sorted = Sorted();
			int of = sorted.FindIndex(x => x.Player == player);
			return JsonSerializer.Serialize(new Dictionary<string, object>
			{
				["st"] = Data.Start,
				["ed"] = Data.End,
				["ds"] = Data.Description,
				["en"] = of >= 0,
				["rs"] = Data.RefreshSecond,
				["rw"] = sorted.Select(Ranker).ToList(),
				["rr"] = Data.Rewards.Select(r => new Dictionary<string, object>
				{
					["f"] = r.From,
					["t"] = r.To,
					["d"] = r.Description,
					["i"] = r.Items.Select(i => new Dictionary<string, object> { ["i"] = i.Id, ["n"] = i.Count }).ToList(),
				}).ToList(),
				["of"] = of,
			}, wire);
		}

		static Dictionary<string, object> Ranker(RankingEntry e)
		{
			return new Dictionary<string, object> { ["n"] = e.Name, ["s"] = e.Stage, ["c"] = e.Character, ["d"] = e.Date };
		}

		static string Error(int code, string message)
		{
			return JsonSerializer.Serialize(new Dictionary<string, object> { ["code"] = code, ["error"] = message }, wire);
		}

		/// <summary>The player's name in the game server's Player class.</summary>
		static string PlayerName(string player)
		{
			NCMB.NCMBObject row = NCMB.NCMBServer.Rows("Player").Find(x => x.ObjectId == player);
			return row != null && row.ContainsKey("playerName") ? Convert.ToString(row["playerName"]) : player;
		}
	}
}
