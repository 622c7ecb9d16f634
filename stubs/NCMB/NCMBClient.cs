// Stand-in for the NIFCLOUD mobile backend (NCMB) Unity SDK: the client classes that
// src/Application/NetworkCommand.cs calls. They talk to the in-process server stand-in NCMBServer;
// every *Async call answers once, through StandIn.Engine.Post (on the main thread, a moment later).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace NCMB
{
	public delegate void NCMBCallback(NCMBException error);

	public delegate void NCMBQueryCallback<T>(List<T> objects, NCMBException error);

	public delegate void NCMBGetCallback<T>(T obj, NCMBException error);

	public delegate void NCMBExecuteScriptCallback(byte[] data, NCMBException error);

	/// <summary>
	/// This exception carries only a message, whereas the real SDK's exception also has an error
	/// code.
	/// </summary>
	public class NCMBException : Exception
	{
		public NCMBException(string message) : base(message)
		{
		}

		public string ErrorMessage
		{
			get { return Message; }
		}
	}

	public class NCMBObject
	{
		private readonly Dictionary<string, object> data = new Dictionary<string, object>();

		public NCMBObject(string className)
		{
			ClassName = className;
		}

		public string ClassName { get; private set; }

		public string ObjectId { get; set; }

		public DateTime? CreateDate { get; internal set; }

		public DateTime? UpdateDate { get; internal set; }

		// internal in the real SDK; public here because the game reads it from another assembly
		public IDictionary<string, object> estimatedData
		{
			get { return data; }
		}

		public object this[string key]
		{
			get { return data[key]; }
			set { data[key] = value; }
		}

		public bool ContainsKey(string key)
		{
			return data.ContainsKey(key);
		}

		public void SaveAsync(NCMBCallback callback)
		{
			NCMBServer.Call(() => NCMBServer.SaveObject(this), callback);
		}

		public void FetchAsync(NCMBCallback callback)
		{
			NCMBServer.Call(() => NCMBServer.FetchObject(this), callback);
		}
	}

	public class NCMBUser : NCMBObject
	{
		internal string password;

		public NCMBUser() : base("user")
		{
		}

		public static NCMBUser CurrentUser { get; internal set; }

		public string UserName
		{
			get { return ContainsKey("userName") ? Convert.ToString(this["userName"]) : null; }
			set { this["userName"] = value; }
		}

		public string Password
		{
			set { password = value; }
		}

		public string SessionToken { get; internal set; }

		public void SignUpAsync(NCMBCallback callback)
		{
			NCMBServer.Call(() => NCMBServer.SaveObject(this), callback);
		}

		public static void LogInAsync(string name, string password, NCMBCallback callback)
		{
			NCMBServer.Call(() => NCMBServer.LogIn(name, password), callback);
		}
	}

	public class NCMBQuery<T> where T : NCMBObject
	{
		private readonly string className;
		private readonly List<Func<NCMBObject, bool>> conditions = new List<Func<NCMBObject, bool>>();
		private string orderKey;
		private int limit = 100;

		public NCMBQuery(string className)
		{
			this.className = className;
		}

		public int Limit
		{
			get { return limit; }
			set { limit = value; }
		}

		public NCMBQuery<T> WhereEqualTo(string key, object value)
		{
			object v = NCMBServer.Normalize(value);
			conditions.Add(o => NCMBServer.Same(NCMBServer.Field(o, key), v));
			return this;
		}

		public NCMBQuery<T> WhereNotEqualTo(string key, object value)
		{
			object v = NCMBServer.Normalize(value);
			conditions.Add(o => !NCMBServer.Same(NCMBServer.Field(o, key), v));
			return this;
		}

		public NCMBQuery<T> WhereGreaterThan(string key, object value)
		{
			object v = NCMBServer.Normalize(value);
			conditions.Add(o => NCMBServer.Compare(NCMBServer.Field(o, key), v) > 0);
			return this;
		}

		public NCMBQuery<T> WhereLessThanOrEqualTo(string key, object value)
		{
			object v = NCMBServer.Normalize(value);
			conditions.Add(o => NCMBServer.Compare(NCMBServer.Field(o, key), v) <= 0);
			return this;
		}

		public NCMBQuery<T> WhereContainedIn(string key, IEnumerable values)
		{
			ArrayList list = (ArrayList)NCMBServer.Normalize(values);
			conditions.Add(o =>
			{
				object f = NCMBServer.Field(o, key);
				return list.Cast<object>().Any(v => NCMBServer.Same(f, v));
			});
			return this;
		}

		public NCMBQuery<T> OrderByDescending(string key)
		{
			orderKey = key;
			return this;
		}

		public void FindAsync(NCMBQueryCallback<T> callback)
		{
			NCMBServer.Call(() => NCMBServer.Find(className, conditions, orderKey, limit).Cast<T>().ToList(), (list, e) =>
			{
				if (callback != null)
				{
					callback(list, e);
				}
			});
		}

		public void GetAsync(string objectId, NCMBGetCallback<T> callback)
		{
			NCMBServer.Call(() => (T)NCMBServer.Get(className, objectId), (obj, e) =>
			{
				if (callback != null)
				{
					callback(obj, e);
				}
			});
		}
	}

	public class NCMBScript
	{
		public enum MethodType
		{
			POST,
			PUT,
			GET,
			DELETE
		}

		private readonly string name;

		/// <summary>
		/// The method argument is ignored here, so every call runs the same handler, whereas the
		/// real SDK sends the request with that HTTP method.
		/// </summary>
		public NCMBScript(string scriptName, MethodType method)
		{
			name = scriptName;
		}

		/// <summary>
		/// The header is ignored here, unlike the real SDK, which sends it with the request; only
		/// the query and body reach the handler.
		/// </summary>
		public void ExecuteAsync(IDictionary<string, object> header, IDictionary<string, object> body, IDictionary<string, object> query, NCMBExecuteScriptCallback callback)
		{
			NCMBServer.Call(() => NCMBServer.RunScript(name, body, query), (data, e) =>
			{
				if (callback != null)
				{
					callback(data, e);
				}
			});
		}
	}
}
