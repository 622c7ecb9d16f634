// Stand-in for the game's NCMB cloud scripts (*.js): one small C# handler per script name. Each reads
// the request (query and body merged) and the stored rows, changes them, and answers with the JSON that
// NetworkCommand parses; a refusal is an NCMBException carrying the message the client checks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace NCMB
{
	public static partial class NCMBServer
	{
		private const int TutorialCharId = 1;
		private const int UnitLimit = 200;
		private const int MaxChests = 4;
		private const int AdsPerDay = 3;

		private static readonly Dictionary<string, Func<Dictionary<string, object>, object>> scripts = new Dictionary<string, Func<Dictionary<string, object>, object>>
		{
			{ "tutorial.js", Tutorial },
			{ "bonus.js", Bonus },
			{ "AddPresents.js", AddPresents },
			{ "present.js", Present },
			{ "powerup.js", Powerup },
			{ "achievement.js", Achievement },
			{ "prestige.js", Prestige },
			{ "chest.js", Chest },
			{ "openNow.js", OpenNow },
			{ "gacha.js", Gacha },
			{ "verifyGooglePlay.js", Unpaid },
			{ "verifyAppleAppStore.js", Unpaid },
			{ "buy.js", Unpaid },
		};

		internal static byte[] RunScript(string name, IDictionary<string, object> body, IDictionary<string, object> query)
		{
			Func<Dictionary<string, object>, object> handler;
			if (!scripts.TryGetValue(name, out handler))
			{
				throw new NCMBException("E404001 No such script: " + name);
			}
			Dictionary<string, object> args = new Dictionary<string, object>();
			foreach (IDictionary<string, object> source in new[] { query, body })
			{
				if (source != null)
				{
					foreach (KeyValuePair<string, object> pair in source)
					{
						args[pair.Key] = pair.Value;
					}
				}
			}
			try
			{
				return JsonSerializer.SerializeToUtf8Bytes(handler(args));
			}
			finally
			{
				// also after a refusal: prestige.js counts the prestige before it refuses a chest
				Write();
			}
		}

		// ---- scripts ----

		// the first character (and its artifact) of a new player, and the player's deck row
		private static object Tutorial(Dictionary<string, object> a)
		{
			string pid = Arg(a, "playerId");
			Dictionary<string, object> character = NewCharacter(pid, TutorialCharId);
			if (!Owned("Unit", pid).Any())
			{
				Dictionary<string, object> unit = new Dictionary<string, object> { { "playerId", pid } };
				for (int i = 0; i < 5; i++)
				{
					unit["slot" + i] = new ArrayList { i == 0 ? character["objectId"] : "", "", "", "", "", "", "" };
				}
				Insert("Unit", unit);
			}
			return new Dictionary<string, object> { { "characters", new[] { character } } };
		}

		// records the received login-bonus sheet and grants its reward
		private static object Bonus(Dictionary<string, object> a)
		{
			string pid = Arg(a, "playerId");
			NCMBObject player = Row("Player", pid);
			NCMBObject sheet = Row("BonusSheet", Arg(a, "bonusSheetId"));
			Insert("Bonus", new Dictionary<string, object> { { "playerId", pid }, { "bonusScheduleId", Arg(a, "bonusScheduleId") }, { "bonusSheetId", sheet.ObjectId } });
			Grant(player, Str(sheet, "rewardName"), Num(sheet, "rewardNum"), 0);
			return new Dictionary<string, object> { { "freeDiamond", Num(player, "freeDiamond") } };
		}

		// puts the present of every running schedule into the player's box, once per schedule
		private static object AddPresents(Dictionary<string, object> a)
		{
			string pid = Arg(a, "playerId");
			DateTime now = Now();
			foreach (NCMBObject s in Rows("PresentSchedule").Where(s => Compare(Field(s, "startDate"), now) <= 0 && Compare(Field(s, "endDate"), now) > 0).ToList())
			{
				if (!Owned("Present", pid).Any(p => Str(p, "scheduleId") == s.ObjectId))
				{
					NewPresent(pid, s.ObjectId, Str(s, "title"), Str(s, "reason"), Str(s, "item"), Num(s, "num"), Num(s, "char_id"), Field(s, "limitDate") ?? Field(s, "endDate"));
				}
			}
			return new Dictionary<string, object>();
		}

		// receives one present (presentId) or all of the player's: grants them and moves them to the history;
		// one past its limitDate is refused
		private static object Present(Dictionary<string, object> a)
		{
			string pid = Arg(a, "playerId");
			NCMBObject player = Row("Player", pid);
			string id = Arg(a, "presentId");
			List<NCMBObject> presents = (id != null ? new List<NCMBObject> { Row("Present", id) } : Owned("Present", pid)).Where(p => Compare(Field(p, "limitDate"), Now()) > 0).ToList();
			if (id != null && presents.Count == 0)
			{
				throw new NCMBException("Expired");
			}
			List<Dictionary<string, object>> characters = new List<Dictionary<string, object>>();
			foreach (NCMBObject p in presents.Where(p => !Flag(p, "receipt")))
			{
				characters.AddRange(Grant(player, Str(p, "item"), Num(p, "num"), Num(p, "char_id")));
				Set(p, "receipt", true);
			}
			return new Dictionary<string, object> { { "freeDiamond", Num(player, "freeDiamond") }, { "characters", characters } };
		}

		// the consumed characters' exp goes to the target; its level (damage boost) is one per 100 exp
		private static object Powerup(Dictionary<string, object> a)
		{
			NCMBObject target = Row("Character", Arg(a, "targetId"));
			long exp = Num(target, "exp") + Foods(a).Sum(FoodExp);
			Foods(a).ForEach(DeleteCharacter);
			Set(target, "exp", exp);
			Set(target, "level", exp / 100);
			return new Dictionary<string, object> { { "objectId", target.ObjectId }, { "level", exp / 100 }, { "exp", exp } };
		}

		// grants the reward of the quest's level (its "Quest" row lists one per level; the last one past them)
		private static object Achievement(Dictionary<string, object> a)
		{
			string pid = Arg(a, "playerId");
			NCMBObject player = Row("Player", pid);
			long id = Convert.ToInt64(Arg(a, "achv_id"), CultureInfo.InvariantCulture);
			NCMBObject row = Owned("Achievement", pid).FirstOrDefault(r => Num(r, "achv_id") == id)
				?? Insert("Achievement", new Dictionary<string, object> { { "playerId", pid }, { "achv_id", id }, { "level", 0 } });
			ArrayList rewards = (ArrayList)Rows("Quest").First(r => Num(r, "achv_id") == id)["reward"];
			Grant(player, "diamond", Convert.ToInt64(rewards[(int)Math.Min(Num(row, "level"), rewards.Count - 1)]), 0);
			Set(row, "level", Num(row, "level") + 1);
			return new Dictionary<string, object> { { "freeDiamond", Num(player, "freeDiamond") } };
		}

		// the deck's characters count one more prestige and lose their skill levels; a chest by the stage
		// reached (from stage 10; at most four kept)
		private static object Prestige(Dictionary<string, object> a)
		{
			string pid = Arg(a, "playerId");
			int stage = Convert.ToInt32(Arg(a, "stage"), CultureInfo.InvariantCulture);
			NCMBObject unit = Owned("Unit", pid).FirstOrDefault();
			if (unit != null)
			{
				List<string> deck = Enumerable.Range(0, 5).SelectMany(i => ((ArrayList)unit["slot" + i]).Cast<object>()).Select(Convert.ToString).ToList();
				foreach (NCMBObject c in Owned("Character", pid).Where(c => deck.Contains(c.ObjectId)).ToList())
				{
					Set(c, "prestige", Num(c, "prestige") + 1);
					Set(c, "skillLevel", new ArrayList { 0, 0, 0 });
				}
			}
			if (stage < 10)
			{
				throw new NCMBException("No Chest");
			}
			List<NCMBObject> chests = Owned("Chest", pid).ToList();
			if (chests.Count >= MaxChests)
			{
				throw new NCMBException("Too many chests");
			}
			string type = stage >= 100 ? "Gold" : stage >= 50 ? "Silver" : "Bronze";
			Insert("Chest", new Dictionary<string, object> { { "playerId", pid }, { "dropNum", Math.Min(10, stage / 10) }, { "chestType", type },
				{ "opening", !chests.Any(c => Flag(c, "opening")) }, { "openDate", Now().AddHours(ChestHours(type)) } });
			return new Dictionary<string, object>();
		}

		// opens an unlocked chest into characters drawn from the "ChestItem" rows and starts unlocking the next one
		private static object Chest(Dictionary<string, object> a)
		{
			string pid = Arg(a, "playerId");
			NCMBObject chest = Row("Chest", Arg(a, "chestId"));
			if (!Flag(chest, "opening") || Compare(Field(chest, "openDate"), Now()) > 0)
			{
				throw new NCMBException("Unlocking");
			}
			Rows("Chest").Remove(chest);
			List<Dictionary<string, object>> characters = new List<Dictionary<string, object>>();
			List<NCMBObject> items = Rows("ChestItem");
			for (int i = 0; i < Num(chest, "dropNum"); i++)
			{
				characters.Add(NewCharacter(pid, Num(items[random.Next(items.Count)], "char_id")));
			}
			NCMBObject next = Owned("Chest", pid).FirstOrDefault();
			if (next != null && !Owned("Chest", pid).Any(c => Flag(c, "opening")))
			{
				Set(next, "opening", true);
				Set(next, "openDate", Now().AddHours(ChestHours(Str(next, "chestType"))));
			}
			return new Dictionary<string, object> { { "characters", characters } };
		}

		// makes a chest openable at once, for an ad (a few a day) or for 10 diamonds per hour left
		private static object OpenNow(Dictionary<string, object> a)
		{
			NCMBObject player = Row("Player", Arg(a, "playerId"));
			NCMBObject chest = Row("Chest", Arg(a, "chestId"));
			string store = Arg(a, "store");
			if (Convert.ToBoolean(Arg(a, "ads") ?? "false", CultureInfo.InvariantCulture))
			{
				string today = Now().AddHours(9).ToString("yyyyMMdd", CultureInfo.InvariantCulture);
				long count = Str(player, "adsDate") == today ? Num(player, "adsCount") : 0;
				if (count >= AdsPerDay)
				{
					throw new NCMBException("Ads limit");
				}
				Set(player, "adsDate", today);
				Set(player, "adsCount", count + 1);
			}
			else
			{
				double hours = Flag(chest, "opening") ? ((DateTime)Field(chest, "openDate") - Now()).TotalHours : ChestHours(Str(chest, "chestType"));
				Spend(player, store, Math.Max(1, (long)Math.Ceiling(hours)) * 10);
			}
			Set(chest, "opening", true);
			Set(chest, "openDate", Now());
			return Diamonds(player, store);
		}

		// draws from the gacha's table by its rarity rates (one SR or better in ten), for 300 diamonds a draw
		// (3000 for ten); characters past the unit limit go to the present box
		private static object Gacha(Dictionary<string, object> a)
		{
			string pid = Arg(a, "playerId");
			string store = Arg(a, "store");
			NCMBObject player = Row("Player", pid);
			NCMBObject gacha = Row("Gacha", Arg(a, "gachaId"));
			List<NCMBObject> table = Rows(Str(gacha, "gachaName"));
			int num = Convert.ToInt32(Arg(a, "gachaNum"), CultureInfo.InvariantCulture);
			Spend(player, store, num >= 10 ? 3000 : 300 * num);

			string[] rarities = { "N", "R", "SR", "UR" };
			double[] rates = rarities.Select(r => gacha.ContainsKey(r) ? Convert.ToDouble(gacha[r]) : 0).ToArray();
			List<long> drawn = new List<long>();
			int best = 0;
			for (int i = 0; i < num; i++)
			{
				double roll = random.NextDouble() * rates.Sum();
				int rarity = 0;
				while (rarity < 3 && roll >= rates[rarity])
				{
					roll -= rates[rarity];
					rarity++;
				}
				if (num >= 10 && i == num - 1 && rarity < 2 && best < 2)
				{
					rarity = 2;
				}
				best = Math.Max(best, rarity);
				List<NCMBObject> pool = table.Where(r => Str(r, "rarity") == rarities[rarity]).ToList();
				pool = pool.Count > 0 ? pool : table;
				drawn.Add(Num(pool[random.Next(pool.Count)], "char_id"));
			}

			List<Dictionary<string, object>> characters = new List<Dictionary<string, object>>();
			List<Dictionary<string, object>> presents = new List<Dictionary<string, object>>();
			int owned = Owned("Character", pid).Count();
			foreach (long id in drawn)
			{
				if (owned < UnitLimit)
				{
					characters.Add(NewCharacter(pid, id));
					owned++;
				}
				else
				{
					NewPresent(pid, "", "ガチャ", "所持上限を超えたキャラクター", "character", 1, id, Now().AddDays(30));
					presents.Add(new Dictionary<string, object> { { "char_id", id } });
				}
			}
			Dictionary<string, object> result = Diamonds(player, store);
			result["characters"] = characters;
			result["presents"] = presents;
			return result;
		}

		// billing stand-in: no purchase is ever paid, so nothing is granted
		private static object Unpaid(Dictionary<string, object> a)
		{
			throw new NCMBException("Unpaid: the purchase was not verified");
		}

		// ---- helpers ----

		private static string Arg(Dictionary<string, object> a, string key)
		{
			object value;
			return a.TryGetValue(key, out value) && value != null ? Convert.ToString(value, CultureInfo.InvariantCulture) : null;
		}

		private static List<string> Foods(Dictionary<string, object> a)
		{
			List<string> ids = new List<string>();
			for (int i = 0; a.ContainsKey("foodId" + i); i++)
			{
				ids.Add(Arg(a, "foodId" + i));
			}
			return ids;
		}

		private static long Num(NCMBObject row, string key)
		{
			object value = Field(row, key);
			return value == null ? 0 : Convert.ToInt64(value, CultureInfo.InvariantCulture);
		}

		private static string Str(NCMBObject row, string key)
		{
			object value = Field(row, key);
			return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		private static bool Flag(NCMBObject row, string key)
		{
			return Field(row, key) is bool && (bool)Field(row, key);
		}

		private static IEnumerable<NCMBObject> Owned(string className, string playerId)
		{
			return Rows(className).Where(r => Str(r, "playerId") == playerId);
		}

		private static NCMBObject Insert(string className, Dictionary<string, object> fields)
		{
			DateTime now = Now();
			NCMBObject row = new NCMBObject(className) { ObjectId = NewId(16), CreateDate = now, UpdateDate = now };
			foreach (KeyValuePair<string, object> pair in fields)
			{
				row[pair.Key] = Normalize(pair.Value);
			}
			Rows(className).Add(row);
			return row;
		}

		private static void Set(NCMBObject row, string key, object value)
		{
			row[key] = Normalize(value);
			row.UpdateDate = Now();
		}

		// a new character with its artifact, answered as the client's JsonCharacter
		private static Dictionary<string, object> NewCharacter(string playerId, long charId)
		{
			int skill = random.Next(1, 5);
			NCMBObject artifact = Insert("Artifact", new Dictionary<string, object> { { "playerId", playerId }, { "level", 1 }, { "exp", 0 },
				{ "atf_skill_id", skill }, { "atf_skill1_coef", 1.0 }, { "atf_skill2_coef", 1.0 } });
			NCMBObject character = Insert("Character", new Dictionary<string, object> { { "playerId", playerId }, { "char_id", charId },
				{ "artifactId", artifact.ObjectId }, { "exp", 0 }, { "level", 0 }, { "evolution", 0 }, { "prestige", 0 }, { "lock", false },
				{ "skillLevel", new ArrayList { 0, 0, 0 } } });
			return new Dictionary<string, object> { { "objectId", character.ObjectId }, { "char_id", charId }, { "char_level", 0L },
				{ "artifactId", artifact.ObjectId }, { "atf_skill_id", (long)skill }, { "atf_level", 1L }, { "atf_skill1_coef", 1.0 }, { "atf_skill2_coef", 1.0 } };
		}

		private static void DeleteCharacter(string objectId)
		{
			NCMBObject character = Rows("Character").FirstOrDefault(r => r.ObjectId == objectId);
			if (character != null)
			{
				Rows("Character").Remove(character);
				Rows("Artifact").RemoveAll(r => r.ObjectId == Str(character, "artifactId"));
			}
		}

		// exp a consumed character gives: its "CharacterMaster" row's food_exp plus its own exp
		private static long FoodExp(string objectId)
		{
			NCMBObject food = Row("Character", objectId);
			return Num(Rows("CharacterMaster").First(r => Num(r, "char_id") == Num(food, "char_id")), "food_exp") + Num(food, "exp");
		}

		private static int ChestHours(string type)
		{
			return type == "Gold" ? 8 : type == "Silver" ? 3 : 1;
		}

		internal static void NewPresent(string playerId, string scheduleId, string title, string reason, string item, long num, long charId, object limitDate)
		{
			Insert("Present", new Dictionary<string, object> { { "playerId", playerId }, { "scheduleId", scheduleId }, { "title", title }, { "reason", reason },
				{ "item", item }, { "num", num }, { "char_id", charId }, { "limitDate", limitDate }, { "receipt", false } });
		}

		// a reward: "diamond" adds free diamonds, "character" adds num characters of charId and returns them
		private static IEnumerable<Dictionary<string, object>> Grant(NCMBObject player, string item, long num, long charId)
		{
			if (item == "diamond")
			{
				Set(player, "freeDiamond", Num(player, "freeDiamond") + num);
			}
			return Enumerable.Range(0, item == "character" ? (int)num : 0).Select(i => NewCharacter(player.ObjectId, charId)).ToList();
		}

		// the paid diamonds are kept per store ("diamond" + store, e.g. diamondGooglePlay, which GetPlayer reads)
		private static string StoreField(string store)
		{
			return "diamond" + (string.IsNullOrEmpty(store) ? "GooglePlay" : store);
		}

		private static Dictionary<string, object> Diamonds(NCMBObject player, string store)
		{
			return new Dictionary<string, object> { { "freeDiamond", Num(player, "freeDiamond") }, { "storeDiamond", Num(player, StoreField(store)) } };
		}

		// free diamonds are spent first
		private static void Spend(NCMBObject player, string store, long cost)
		{
			long free = Num(player, "freeDiamond");
			long paid = Num(player, StoreField(store));
			if (free + paid < cost)
			{
				throw new NCMBException("Not enought diamonds");
			}
			long fromFree = Math.Min(free, cost);
			Set(player, "freeDiamond", free - fromFree);
			Set(player, StoreField(store), paid - (cost - fromFree));
		}
	}
}
