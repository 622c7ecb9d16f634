// Stand-in of the Unity engine for running the game outside Unity: UnityWebRequest POST, served
// in-process by a handler registered with Engine.RegisterWebHandler, else by a real HTTP POST.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using StandIn;

namespace UnityEngine.Networking
{
	public class DownloadHandler
	{
		internal byte[] bytes = new byte[0];

		public byte[] data { get { return bytes; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
	}

	public class UnityWebRequest
	{
		static readonly HttpClient client = new HttpClient();
		readonly string url;
		readonly Dictionary<string, string> form;
		readonly Dictionary<string, string> headers = new Dictionary<string, string>();
		readonly DownloadHandler handler = new DownloadHandler();

		UnityWebRequest(string url, Dictionary<string, string> form)
		{
			this.url = url;
			this.form = form ?? new Dictionary<string, string>();
		}

		public bool isError { get; private set; }
		public string error { get; private set; }
		public DownloadHandler downloadHandler { get { return handler; } }

		public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
		{
			return new UnityWebRequest(uri, formFields);
		}

		/// <summary>Nothing native to release here.</summary>
		public void Dispose()
		{
		}

		public void SetRequestHeader(string name, string value)
		{
			headers[name] = value;
		}

		/// <summary>Completes in a later frame: isDone, then downloadHandler or isError/error.</summary>
		public AsyncOperation Send()
		{
			var op = new AsyncOperation();
			var served = Engine.webHandlers.Where(h => url.StartsWith(h.Key, StringComparison.Ordinal)).OrderByDescending(h => h.Key.Length).ToList();
			if (served.Count > 0)
			{
				var serve = served[0].Value;
				Engine.Post(() =>
				{
					try
					{
						Finish(op, Encoding.UTF8.GetBytes(serve(url, new Dictionary<string, string>(form), new Dictionary<string, string>(headers)) ?? ""), null);
					}
					catch (Exception ex)
					{
						Finish(op, null, ex.Message);
					}
				});
				return op;
			}
			var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = new FormUrlEncodedContent(form) };
			foreach (var h in headers)
			{
				// A Content-Type set with SetRequestHeader is dropped here and the body goes as
				// form-urlencoded, whereas Unity sends the header as given.
				if (!string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
					request.Headers.TryAddWithoutValidation(h.Key, h.Value);
			}
			client.SendAsync(request).ContinueWith(t =>
			{
				byte[] body = null;
				string err = null;
				try
				{
					body = t.Result.Content.ReadAsByteArrayAsync().Result;
				}
				catch (Exception ex)
				{
					err = ex.GetBaseException().Message;
				}
				Engine.Post(() => Finish(op, body, err));
			});
			return op;
		}

		void Finish(AsyncOperation op, byte[] body, string err)
		{
			handler.bytes = body ?? new byte[0];
			isError = err != null;
			error = err;
			// Progress jumps from 0 to 1 at completion, unlike Unity, which reports progress while
			// the transfer runs.
			op.progress = 1f;
			op.isDone = true;
		}
	}
}
