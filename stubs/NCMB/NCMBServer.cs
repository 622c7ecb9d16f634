// Stand-in for the game's NCMB backend (data store, users): stored classes kept in memory and in
// ncmb.json in StandIn.Engine.DataDir, seeded from Seed.json on first use. Field values are kept as the
// real SDK hands them out: long, double, bool, string, DateTime (UTC, of unspecified kind), ArrayList,
// Dictionary<string, object>, and pointers as NCMBObject stubs (class name and objectId only).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace NCMB
{
	public static partial class NCMBServer
	{
		private const string UserClass = "user";
		/// <summary>How long a call takes to come back, as over a network (game seconds).</summary>
		private const float Latency = 0.2f;
		private static Dictionary<string, List<NCMBObject>> classes;
		private static string loadedDir;
		private static readonly Random random = new Random();

		// the seed read into an empty store; default: NCMB/Seed.json beside this assembly
		public static string SeedPath { get; set; } = Path.Combine(Path.GetDirectoryName(typeof(NCMBServer).Assembly.Location), "NCMB", "Seed.json");

		// forgets the in-memory store and the logged-in user; the next call re-reads the data folder (or the seed)
		public static void Reset()
		{
			classes = null;
			loadedDir = null;
			NCMBUser.CurrentUser = null;
		}

		// the live stored rows of a class (users are class "user"); change them, then call Save()
		public static List<NCMBObject> Rows(string className)
		{
			List<NCMBObject> rows;
			if (!Store.TryGetValue(className, out rows))
			{
				rows = new List<NCMBObject>();
				Store[className] = rows;
			}
			return rows;
		}

		// writes the store to the data folder (values set by hand are first brought to the stored types)
		public static void Save()
		{
			foreach (NCMBObject row in Store.Values.SelectMany(r => r))
			{
				foreach (string key in row.estimatedData.Keys.ToList())
				{
					row.estimatedData[key] = Normalize(row.estimatedData[key]);
				}
			}
			Write();
		}

		private static Dictionary<string, List<NCMBObject>> Store
		{
			get
			{
				if (classes == null || loadedDir != StandIn.Engine.DataDir)
				{
					Load();
				}
				return classes;
			}
		}

		private static string DataFile
		{
			get { return Path.Combine(StandIn.Engine.DataDir ?? ".", "ncmb.json"); }
		}

		private static void Load()
		{
			loadedDir = StandIn.Engine.DataDir;
			if (File.Exists(DataFile))
			{
				classes = Parse(File.ReadAllText(DataFile));
				return;
			}
			classes = Parse(File.ReadAllText(SeedPath));
			Write();
		}

		// ---- calls from the client classes ----

		// work is the server's part, done at once; the client's part it returns (filling in the object,
		// the current user) runs with the callback, on the main thread in the next frame
		internal static void Call(Func<Action> work, NCMBCallback callback)
		{
			Call<Action>(work, (apply, e) =>
			{
				if (apply != null)
				{
					apply();
				}
				if (callback != null)
				{
					callback(e);
				}
			});
		}

		internal static void Call<T>(Func<T> work, Action<T, NCMBException> callback)
		{
			T result = default(T);
			NCMBException error = null;
			if (!StandIn.Engine.NetworkReachable)
			{
				error = new NCMBException("E100001 Connection error: the network is unreachable");
			}
			else
			{
				try
				{
					result = work();
				}
				catch (NCMBException e)
				{
					error = e;
				}
			}
			StandIn.Engine.Post(() => callback(result, error), Latency);
		}

		// insert (no objectId yet; a user is signed up) or update of the fields set on the object
		internal static Action SaveObject(NCMBObject obj)
		{
			NCMBUser user = obj as NCMBUser;
			DateTime now = Now();
			NCMBObject row;
			if (obj.ObjectId == null)
			{
				if (user != null && Rows(UserClass).Any(r => Same(Field(r, "userName"), user.UserName)))
				{
					throw new NCMBException("E409001 Duplication error: userName is already taken");
				}
				row = new NCMBObject(obj.ClassName) { ObjectId = NewId(16), CreateDate = now };
				Rows(obj.ClassName).Add(row);
				if (obj.ClassName == "Player" && !obj.ContainsKey("inquiryKey"))
				{
					// the game id shown to the player for inquiries is given by the server
					row["inquiryKey"] = NewId(10).ToUpperInvariant();
				}
			}
			else
			{
				row = Row(obj.ClassName, obj.ObjectId);
			}
			foreach (KeyValuePair<string, object> pair in obj.estimatedData)
			{
				row[pair.Key] = Normalize(pair.Value);
			}
			if (user != null && user.password != null)
			{
				row["password"] = user.password;
			}
			row.UpdateDate = now;
			Write();
			bool signUp = user != null && obj.ObjectId == null;
			return () =>
			{
				obj.ObjectId = row.ObjectId;
				obj.CreateDate = row.CreateDate;
				obj.UpdateDate = now;
				if (signUp)
				{
					user.SessionToken = NewId(24);
					NCMBUser.CurrentUser = user;
				}
			};
		}

		internal static Action FetchObject(NCMBObject obj)
		{
			NCMBObject copy = Get(obj.ClassName, obj.ObjectId);
			return () =>
			{
				obj.estimatedData.Clear();
				CopyFields(copy, obj);
			};
		}

		internal static Action LogIn(string name, string password)
		{
			NCMBObject row = Rows(UserClass).FirstOrDefault(r => Same(Field(r, "userName"), name));
			if (row == null || !Same(Field(row, "password"), password))
			{
				throw new NCMBException("E401002 Authentication error: wrong userName or password");
			}
			NCMBUser user = (NCMBUser)Copy(row);
			user.SessionToken = NewId(24);
			return () => NCMBUser.CurrentUser = user;
		}

		internal static NCMBObject Get(string className, string objectId)
		{
			return Copy(Row(className, objectId));
		}

		// the live stored row
		private static NCMBObject Row(string className, string objectId)
		{
			NCMBObject row = Rows(className).FirstOrDefault(r => r.ObjectId == objectId);
			if (row == null)
			{
				throw new NCMBException("E404001 No data available: " + className + " " + objectId);
			}
			return row;
		}

		internal static List<NCMBObject> Find(string className, List<Func<NCMBObject, bool>> conditions, string orderKey, int limit)
		{
			IEnumerable<NCMBObject> rows = Rows(className).Where(r => conditions.All(c => c(r)));
			if (orderKey != null)
			{
				rows = rows.OrderByDescending(r => Field(r, orderKey), Comparer<object>.Create((a, b) => Compare(a, b) ?? 0));
			}
			return rows.Take(limit).Select(Copy).ToList();
		}

		// ---- values ----

		// a stored row as a fresh client object (users lose their password)
		internal static NCMBObject Copy(NCMBObject row)
		{
			NCMBObject obj = row.ClassName == UserClass ? new NCMBUser() : new NCMBObject(row.ClassName);
			CopyFields(row, obj);
			return obj;
		}

		private static void CopyFields(NCMBObject row, NCMBObject obj)
		{
			obj.ObjectId = row.ObjectId;
			obj.CreateDate = row.CreateDate;
			obj.UpdateDate = row.UpdateDate;
			foreach (KeyValuePair<string, object> pair in row.estimatedData)
			{
				if (!(obj is NCMBUser && pair.Key == "password"))
				{
					obj[pair.Key] = Normalize(pair.Value);
				}
			}
		}

		// a value as the server keeps and returns it (a fresh copy for containers)
		internal static object Normalize(object value)
		{
			if (value == null || value is string || value is bool || value is long || value is double)
			{
				return value;
			}
			if (value is DateTime)
			{
				DateTime d = (DateTime)value;
				return DateTime.SpecifyKind(d.Kind == DateTimeKind.Local ? d.ToUniversalTime() : d, DateTimeKind.Unspecified);
			}
			if (value is float)
			{
				return double.Parse(((float)value).ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
			}
			if (value is int || value is uint || value is short || value is ushort || value is byte || value is sbyte || value is ulong)
			{
				return Convert.ToInt64(value);
			}
			if (value is decimal)
			{
				return Convert.ToDouble(value);
			}
			NCMBObject obj = value as NCMBObject;
			if (obj != null)
			{
				return new NCMBObject(obj.ClassName) { ObjectId = obj.ObjectId };
			}
			IDictionary dict = value as IDictionary;
			if (dict != null)
			{
				Dictionary<string, object> copy = new Dictionary<string, object>();
				foreach (DictionaryEntry entry in dict)
				{
					copy[Convert.ToString(entry.Key)] = Normalize(entry.Value);
				}
				return copy;
			}
			IEnumerable list = value as IEnumerable;
			if (list != null)
			{
				ArrayList copy = new ArrayList();
				foreach (object item in list)
				{
					copy.Add(Normalize(item));
				}
				return copy;
			}
			return value.ToString();
		}

		internal static object Field(NCMBObject row, string key)
		{
			switch (key)
			{
				case "objectId":
					return row.ObjectId;
				case "createDate":
					return row.CreateDate;
				case "updateDate":
					return row.UpdateDate;
			}
			object value;
			return row.estimatedData.TryGetValue(key, out value) ? value : null;
		}

		// order of two stored values (numbers, strings, dates); null when they do not compare
		internal static int? Compare(object a, object b)
		{
			if ((a is long || a is double) && (b is long || b is double))
			{
				return Convert.ToDouble(a).CompareTo(Convert.ToDouble(b));
			}
			if (a is DateTime && b is DateTime)
			{
				return ((DateTime)a).CompareTo((DateTime)b);
			}
			if (a is string && b is string)
			{
				return string.CompareOrdinal((string)a, (string)b);
			}
			if (a is bool && b is bool)
			{
				return (bool)a == (bool)b ? 0 : 1;
			}
			return null;
		}

		internal static bool Same(object a, object b)
		{
			return (a == null && b == null) || Compare(a, b) == 0;
		}

		internal static DateTime Now()
		{
			long ticks = DateTime.UtcNow.Ticks;
			return new DateTime(ticks - ticks % TimeSpan.TicksPerMillisecond);
		}

		private static string NewId(int length)
		{
			const string chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
			char[] id = new char[length];
			for (int i = 0; i < length; i++)
			{
				id[i] = chars[random.Next(chars.Length)];
			}
			return new string(id);
		}

		// ---- the data file: { className: [ { objectId, createDate, updateDate, fields... } ] },
		// dates as {"__type":"Date","iso":...}, pointers as {"__type":"Pointer","className":...,"objectId":...}

		private static Dictionary<string, List<NCMBObject>> Parse(string json)
		{
			Dictionary<string, List<NCMBObject>> store = new Dictionary<string, List<NCMBObject>>();
			DateTime now = Now();
			using (JsonDocument doc = JsonDocument.Parse(json))
			{
				foreach (JsonProperty table in doc.RootElement.EnumerateObject())
				{
					List<NCMBObject> rows = new List<NCMBObject>();
					int count = table.Value.GetArrayLength();
					foreach (JsonElement element in table.Value.EnumerateArray())
					{
						NCMBObject row = new NCMBObject(table.Name);
						foreach (JsonProperty field in element.EnumerateObject())
						{
							row[field.Name] = Decode(field.Value);
						}
						// seed rows may leave out their id and dates: later rows are the newer ones
						row.ObjectId = row.ContainsKey("objectId") ? (string)row["objectId"] : NewId(16);
						row.CreateDate = row.ContainsKey("createDate") ? (DateTime)row["createDate"] : now.AddSeconds(rows.Count - count);
						row.UpdateDate = row.ContainsKey("updateDate") ? (DateTime)row["updateDate"] : row.CreateDate;
						row.estimatedData.Remove("objectId");
						row.estimatedData.Remove("createDate");
						row.estimatedData.Remove("updateDate");
						rows.Add(row);
					}
					store[table.Name] = rows;
				}
			}
			return store;
		}

		private static object Decode(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					JsonElement type;
					if (e.TryGetProperty("__type", out type) && type.GetString() == "Date")
					{
						return DateTime.SpecifyKind(DateTime.Parse(e.GetProperty("iso").GetString(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal), DateTimeKind.Unspecified);
					}
					if (e.TryGetProperty("__type", out type) && type.GetString() == "Pointer")
					{
						return new NCMBObject(e.GetProperty("className").GetString()) { ObjectId = e.GetProperty("objectId").GetString() };
					}
					Dictionary<string, object> dict = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject())
					{
						dict[p.Name] = Decode(p.Value);
					}
					return dict;
				case JsonValueKind.Array:
					ArrayList list = new ArrayList();
					foreach (JsonElement item in e.EnumerateArray())
					{
						list.Add(Decode(item));
					}
					return list;
				case JsonValueKind.String:
					return e.GetString();
				case JsonValueKind.Number:
					string raw = e.GetRawText();
					return raw.IndexOfAny(new[] { '.', 'e', 'E' }) >= 0 ? (object)e.GetDouble() : e.GetInt64();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		private static void Write()
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (Utf8JsonWriter w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
				{
					w.WriteStartObject();
					foreach (KeyValuePair<string, List<NCMBObject>> table in Store)
					{
						w.WriteStartArray(table.Key);
						foreach (NCMBObject row in table.Value)
						{
							w.WriteStartObject();
							w.WriteString("objectId", row.ObjectId);
							w.WritePropertyName("createDate");
							Encode(w, row.CreateDate.Value);
							w.WritePropertyName("updateDate");
							Encode(w, row.UpdateDate.Value);
							foreach (KeyValuePair<string, object> field in row.estimatedData)
							{
								w.WritePropertyName(field.Key);
								Encode(w, field.Value);
							}
							w.WriteEndObject();
						}
						w.WriteEndArray();
					}
					w.WriteEndObject();
				}
				Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(DataFile)));
				File.WriteAllBytes(DataFile, stream.ToArray());
			}
		}

		private static void Encode(Utf8JsonWriter w, object value)
		{
			if (value == null)
			{
				w.WriteNullValue();
			}
			else if (value is string)
			{
				w.WriteStringValue((string)value);
			}
			else if (value is bool)
			{
				w.WriteBooleanValue((bool)value);
			}
			else if (value is long)
			{
				w.WriteNumberValue((long)value);
			}
			else if (value is double)
			{
				// written with a decimal point so that it is read back as a double
				string s = ((double)value).ToString("R", CultureInfo.InvariantCulture);
				w.WriteRawValue(s.IndexOfAny(new[] { '.', 'E' }) >= 0 ? s : s + ".0");
			}
			else if (value is DateTime)
			{
				w.WriteStartObject();
				w.WriteString("__type", "Date");
				w.WriteString("iso", ((DateTime)value).ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture));
				w.WriteEndObject();
			}
			else if (value is NCMBObject)
			{
				NCMBObject pointer = (NCMBObject)value;
				w.WriteStartObject();
				w.WriteString("__type", "Pointer");
				w.WriteString("className", pointer.ClassName);
				w.WriteString("objectId", pointer.ObjectId);
				w.WriteEndObject();
			}
			else if (value is IDictionary)
			{
				w.WriteStartObject();
				foreach (DictionaryEntry entry in (IDictionary)value)
				{
					w.WritePropertyName(Convert.ToString(entry.Key));
					Encode(w, entry.Value);
				}
				w.WriteEndObject();
			}
			else
			{
				w.WriteStartArray();
				foreach (object item in (IEnumerable)value)
				{
					Encode(w, item);
				}
				w.WriteEndArray();
			}
		}
	}
}
