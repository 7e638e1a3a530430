// Stand-in for the Unity engine's WWW and WWWForm (UnityEngine): real asynchronous HTTP (GET, or POST with
// the form's fields) through System.Net.Http. When env GAME_SERVER_URL is set, http(s)://HOST/PATH?Q goes to
// GAME_SERVER_URL/HOST/PATH?Q instead. error is set on failure or a non-2xx answer. A request is seen done
// from the frame after the one that made it, never sooner: each frame waits for the earlier frames' requests.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		internal readonly List<(string name, string value, byte[] data, string file, string mime)> fields = new List<(string, string, byte[], string, string)>();
		public Dictionary<string, string> headers { get; } = new Dictionary<string, string>();
		public void AddField(string fieldName, string value) => fields.Add((fieldName, value ?? "", null, null, null));
		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
		internal bool Multipart => fields.Any(f => f.data != null);

		internal HttpContent Content()
		{
			if (!Multipart)
				return new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.name, f.value)));
			var m = new MultipartFormDataContent();
			foreach (var f in fields)
			{
				if (f.data == null) m.Add(new StringContent(f.value), f.name);
				else
				{
					var b = new ByteArrayContent(f.data);
					b.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(f.mime);
					m.Add(b, f.name, f.file);
				}
			}
			return m;
		}
	}

	public sealed class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		volatile bool finished;
		readonly int frame = Time.frameCount;
		string err;
		byte[] body;
		Texture2D tex;
		readonly Dictionary<string, string> respHeaders = new Dictionary<string, string>();

		public string url { get; }
		public WWW(string url) : this(url, null, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form, null, form?.headers) { }

		WWW(string url, WWWForm form, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			Task t = Run(form, postData, headers);
			lock (inFlight) inFlight.Add((t, Time.frameCount));
		}

		// Frames run faster than wall-clock time here, so each frame first lets the requests started in
		// earlier frames finish (bounded by the client's timeout): the game sees them done a frame later,
		// the same in every run.
		static readonly List<(Task task, int frame)> inFlight = new List<(Task, int)>();
		internal static void AwaitEarlier()
		{
			Task[] wait;
			lock (inFlight)
			{
				inFlight.RemoveAll(x => x.task.IsCompleted);
				wait = inFlight.Where(x => x.frame < Time.frameCount).Select(x => x.task).ToArray();
			}
			if (wait.Length > 0) Task.WaitAll(wait, TimeSpan.FromSeconds(35));
		}

		internal static string Target(string url)
		{
			string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			if (string.IsNullOrEmpty(server) || !Uri.TryCreate(url, UriKind.Absolute, out Uri u)
				|| (u.Scheme != "http" && u.Scheme != "https")) return url;
			return server.TrimEnd('/') + "/" + u.Host + u.PathAndQuery;
		}

		async Task Run(WWWForm form, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				var req = new HttpRequestMessage(form != null || postData != null ? HttpMethod.Post : HttpMethod.Get, Target(url));
				if (form != null) req.Content = form.Content();
				else if (postData != null) req.Content = new ByteArrayContent(postData);
				if (headers != null)
					foreach (var h in headers)
						if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
						{
							req.Content.Headers.Remove(h.Key);
							req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
				using HttpResponseMessage resp = await client.SendAsync(req).ConfigureAwait(false);
				body = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				foreach (var h in resp.Headers.Concat(resp.Content.Headers)) respHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
				respHeaders["STATUS"] = "HTTP/1.1 " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
				if (!resp.IsSuccessStatusCode) err = (int)resp.StatusCode + " " + resp.ReasonPhrase;
			}
			catch (Exception e)
			{
				err = e is TaskCanceledException ? "Request timeout" : e.InnerException?.Message ?? e.Message;
				body ??= new byte[0];
			}
			finally { finished = true; }
		}

		bool done => finished && Time.frameCount > frame;

		public bool isDone => done;
		public string error => done ? err : null;
		public byte[] bytes => done ? body ?? new byte[0] : new byte[0];
		public string text => done && body != null ? Encoding.UTF8.GetString(body) : "";
		public Texture2D texture
		{
			get
			{
				if (!done || body == null || body.Length == 0) return null;
				if (tex == null) { tex = new Texture2D(2, 2) { name = url }; tex.LoadImage(body); }
				return tex;
			}
		}
		public void Dispose() { }
	}
}
