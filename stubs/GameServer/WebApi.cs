// Stand-in for the game's web API (the *.example hosts, the media host and the picture host): not
// rebuilt, plain answers. A request for http://host/path arrives here as /host/path (the engine
// stand-in's WWW forwards it). Data endpoints answer with the game's own data files (apicache/<key>.json,
// the key APIManager uses); the others answer from what earlier requests stored, in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

class WebApi
{
	class Offer { public string From, To, Currency; public bool Claimed; }
	class Player { public bool Registered; public int Netrinos, Chipcoins; public Dictionary<string, int> Scores = new Dictionary<string, int>(); }

	// A valid 1x1 transparent PNG: the answer for every picture and downloaded art.
	static readonly byte[] BlankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

	readonly HttpListener listener = new HttpListener();
	readonly string dataDir;
	readonly Random random;
	readonly ChatServer chat;
	readonly object gate = new object();
	readonly Dictionary<string, Player> players = new Dictionary<string, Player>();
	readonly List<Offer> offers = new List<Offer>();
	readonly HashSet<string> claimedBoxes = new HashSet<string>();
	readonly Dictionary<string, Dictionary<string, string>> devices = new Dictionary<string, Dictionary<string, string>>();
	readonly Dictionary<string, DateTime> dailyNext = new Dictionary<string, DateTime>();
	readonly List<Dictionary<string, string>> sales = new List<Dictionary<string, string>>();
	readonly Dictionary<string, string> friendNames = new Dictionary<string, string>();

	public WebApi(int port, string dataDir, Random random, ChatServer chat)
	{
		this.dataDir = dataDir;
		this.random = random;
		this.chat = chat;
		foreach (string pair in Program.Env("FB_FRIENDS", "").Split(',', StringSplitOptions.RemoveEmptyEntries)) {
			string[] p = pair.Split(':', 2);
			friendNames[p[0].Trim()] = p.Length > 1 ? p[1].Trim() : p[0].Trim();
		}
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
	}

	public void Start()
	{
		listener.Start();
		Task.Run(async () => {
			while (listener.IsListening) {
				HttpListenerContext ctx;
				try { ctx = await listener.GetContextAsync(); } catch (Exception) { return; }
				_ = Task.Run(() => Serve(ctx));
			}
		});
	}

	public void Stop() { try { listener.Stop(); } catch (Exception) { } }

	class Answer
	{
		public int Status = 200; public string Type = "application/json"; public byte[] Body; public string Summary;
		public static Answer Json(JsonNode node, string summary) { return Text(node.ToJsonString(), summary); }
		public static Answer Text(string text, string summary) { return new Answer { Body = Encoding.UTF8.GetBytes(text), Summary = summary }; }
	}

	void Serve(HttpListenerContext ctx)
	{
		string raw = ctx.Request.RawUrl ?? "/";
		string pathOnly = raw.Split('?')[0];
		string[] segs = pathOnly.Trim('/').Split('/');
		string host = segs[0];
		string[] path = segs.Skip(1).Select(WebUtility.UrlDecode).ToArray();
		Answer a;
		try {
			Dictionary<string, string> f = Fields(ctx.Request);
			lock (gate) a = Route(ctx.Request.HttpMethod, host, path, f);
		} catch (Exception e) {
			a = Answer.Text("{\"status\":\"error\"}", "error: " + e.Message);
			a.Status = 500;
		}
		Program.Log(ctx.Request.HttpMethod + " " + raw.TrimStart('/') + " -> " + a.Status + " " + a.Summary);
		try {
			ctx.Response.StatusCode = a.Status;
			ctx.Response.ContentType = a.Type;
			ctx.Response.ContentLength64 = a.Body.Length;
			ctx.Response.OutputStream.Write(a.Body, 0, a.Body.Length);
			ctx.Response.Close();
		} catch (Exception) { }
	}

	// Query string and posted form fields (url-encoded or multipart), by name.
	static Dictionary<string, string> Fields(HttpListenerRequest req)
	{
		var f = new Dictionary<string, string>();
		foreach (string k in req.QueryString.AllKeys) if (k != null) f[k] = req.QueryString[k];
		if (!req.HasEntityBody) return f;
		string body;
		using (var r = new StreamReader(req.InputStream, Encoding.UTF8)) body = r.ReadToEnd();
		string type = req.ContentType ?? "";
		Match b = Regex.Match(type, "boundary=\"?([^\";]+)");
		if (type.StartsWith("multipart/") && b.Success) {
			foreach (string part in body.Split("--" + b.Groups[1].Value)) {
				int split = part.IndexOf("\r\n\r\n");
				Match n = Regex.Match(part, "name=\"([^\"]*)\"");
				if (split < 0 || !n.Success) continue;
				string v = part.Substring(split + 4);
				f[n.Groups[1].Value] = v.EndsWith("\r\n") ? v.Substring(0, v.Length - 2) : v;
			}
		} else {
			foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries)) {
				string[] kv = pair.Split('=', 2);
				f[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "";
			}
		}
		return f;
	}

	static string Get(Dictionary<string, string> f, string key) { string v; return f.TryGetValue(key, out v) ? v : ""; }

	Answer Route(string method, string host, string[] path, Dictionary<string, string> f)
	{
		string first = path.Length > 0 ? path[0] : "";
		string last = path.Length > 0 ? path[path.Length - 1] : "";
		// Every graph.facebook.com path gets the blank PNG here, even requests that the real Graph
		// API answers with JSON.
		if (host.Contains("media.") || host == "graph.facebook.com" || Regex.IsMatch(last, @"\.(png|jpe?g)$"))
			return new Answer { Type = "image/png", Body = BlankPng, Summary = "blank image" };
		if (host == "chat" && first == "thread") {
			uint uid;
			if (!uint.TryParse(Get(f, "uid"), out uid)) uid = 1002;
			uint id = chat.CreateThread(uid, Get(f, "nick"), Get(f, "text") == "" ? "New thread" : Get(f, "text"));
			return Answer.Json(new JsonObject { ["status"] = "success", ["thread"] = id }, "chat thread " + id + " created");
		}
		switch (first) {
		case "loadmap": return LoadMap(path.Length > 1 ? path[1] : Get(f, "userid"));
		case "misc": return DataFile("misc");
		case "languages": return DataFile("languages");
		case "strings": return DataFile("localisation" + last);
		case "characters": return DataFile("characters");
		case "characterselect": return DataFile("characterselect");
		case "alleconomics": return DataFile("economics");
		case "store": return DataFile("store");
		case "coreupgrades": return DataFile("upgrades");
		case "tutorial": return DataFile("tutorial");
		case "achievements": return DataFile("achievements");
		case "mysterybox":
			if (method != "POST") return DataFile("mysterybox");
			JsonNode prize = Draw();
			return Answer.Json(new JsonObject { ["status"] = "success", ["prize"] = prize }, "prize " + Describe(prize));
		case "claimbox": return ClaimBox(Get(f, "user") != "" ? Get(f, "user") : Get(f, "device"));
		case "pregame": return Pregame(Get(f, "device"), f.ContainsKey("force_reset"));
		case "device_save": {
			string device = Get(f, "device");
			if (!devices.ContainsKey(device)) devices[device] = new Dictionary<string, string>();
			foreach (var kv in f) devices[device][kv.Key] = kv.Value;
			return Answer.Json(new JsonObject { ["status"] = "success" }, "saved device " + device + " (coin doubler on)");
		}
		case "auth": return Auth(Get(f, "userid") != "" ? Get(f, "userid") : UserOfToken(Get(f, "token")));
		case "pushscores": return PushScores(f);
		case "socialbox": return SocialBox(Get(f, "userid"));
		case "playergift_lives": return Send(f, "lifegift");
		case "playergift_key": return Send(f, "key");
		case "playerrequest_lives": return Send(f, "liferequest");
		case "playerrequest_key": return Send(f, "gaterequest");
		case "playergift_claim": {
			Offer o = offers.FirstOrDefault(x => !x.Claimed && x.To == Get(f, "userid") && x.From == Get(f, "sender"));
			if (o != null) o.Claimed = true;
			return Answer.Json(new JsonObject { ["status"] = "success", ["claimed"] = o != null ? 1 : 0 },
				o != null ? "claimed " + o.Currency + " from " + o.From + " to " + o.To : "nothing to claim");
		}
		case "playergift_clearkeys": {
			int n = 0;
			foreach (Offer o in offers.Where(x => !x.Claimed && x.To == Get(f, "userid") && x.Currency == "key")) { o.Claimed = true; n++; }
			return Answer.Json(new JsonObject { ["status"] = "success", ["cleared"] = n }, "cleared " + n + " keys of " + Get(f, "userid"));
		}
		case "detectfriends": return DetectFriends(Get(f, "friends"));
		case "tracksale":
			sales.Add(f);
			return Answer.Json(new JsonObject { ["status"] = "success" }, "sale " + Get(f, "income") + " by " + Get(f, "userid"));
		}
		return new Answer { Status = 404, Body = Encoding.UTF8.GetBytes("{\"status\":\"unknown\"}"), Summary = "unknown path" };
	}

	string FindFile(string key)
	{
		foreach (string ext in new[] { ".json", ".txt", ".bytes" }) {
			string p = Path.Combine(dataDir, key + ext);
			if (File.Exists(p)) return p;
		}
		return null;
	}

	Answer DataFile(string key)
	{
		string p = FindFile(key);
		if (p == null) return new Answer { Status = 404, Body = Encoding.UTF8.GetBytes("{\"status\":\"no data\"}"), Summary = "no data file " + key };
		byte[] body = File.ReadAllBytes(p);
		return new Answer { Body = body, Summary = Path.GetFileName(p) + " (" + body.Length + " bytes)" };
	}

	static JsonNode ParseFile(string path)
	{
		return JsonNode.Parse(File.ReadAllText(path), null, new System.Text.Json.JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = System.Text.Json.JsonCommentHandling.Skip });
	}

	Player PlayerOf(string id)
	{
		Player p;
		if (!players.TryGetValue(id, out p)) players[id] = p = new Player();
		return p;
	}

	// Friends: the FB_FRIENDS ids when that setting is given, otherwise every other signed-in player.
	List<string> Friends(string id)
	{
		if (friendNames.Count > 0) return friendNames.Keys.Where(k => k != id).ToList();
		return players.Where(kv => kv.Value.Registered && kv.Key != id).Select(kv => kv.Key).ToList();
	}

	string NameOf(string id) { string n; return friendNames.TryGetValue(id, out n) ? n : id; }

	int ScoreOf(string id, string node)
	{
		Player p; int s;
		return players.TryGetValue(id, out p) && p.Scores.TryGetValue(node, out s) ? s : 0;
	}

	// Levels of the world map data in file order, as (node_number, level node).
	List<(string, JsonNode)> Levels(JsonNode map)
	{
		var list = new List<(string, JsonNode)>();
		foreach (JsonNode world in map?["result"] as JsonArray ?? new JsonArray())
			foreach (JsonNode level in world?["levels"] as JsonArray ?? new JsonArray())
				if (level != null) list.Add((level["node_number"]?.ToString() ?? "", level));
		return list;
	}

	// The furthest level (node_number) a player has a score on, or null.
	string Furthest(List<(string, JsonNode)> levels, string id)
	{
		string node = null;
		foreach (var l in levels) if (ScoreOf(id, l.Item1) > 0) node = l.Item1;
		return node;
	}

	Answer LoadMap(string user)
	{
		string file = FindFile("worldmap");
		if (file == null) return DataFile("worldmap");
		JsonNode map = ParseFile(file);
		var levels = Levels(map);
		List<string> friends = Friends(user);
		var here = friends.ToDictionary(x => x, x => Furthest(levels, x));
		foreach (var l in levels) {
			int mine = ScoreOf(user, l.Item1);
			if (mine > 0) l.Item2["myscore"] = mine;
			var scores = new JsonArray();
			var positions = new JsonArray();
			foreach (string fr in friends) {
				if (ScoreOf(fr, l.Item1) > 0)
					scores.Add(new JsonObject { ["name"] = NameOf(fr), ["face"] = fr, ["score"] = ScoreOf(fr, l.Item1) });
				if (here[fr] == l.Item1) positions.Add(new JsonObject { ["fb_id"] = fr });
			}
			l.Item2["friendscores"] = scores;
			l.Item2["friendshere"] = positions;
		}
		return Answer.Json(map, "worldmap for " + user + " (" + levels.Count + " levels, " + friends.Count + " friends)");
	}

	// The game's auth sends only the sign-in token: "<anything>:<id>" names the player, a bare token
	// stands for the FB_USER_ID test user when that is set, else it is the player id itself.
	static string UserOfToken(string token)
	{
		int i = token.LastIndexOf(':');
		return i >= 0 ? token.Substring(i + 1) : token == "" ? "" : Program.Env("FB_USER_ID", token);
	}

	Answer Auth(string user)
	{
		if (user == "") return Answer.Json(new JsonObject { ["status"] = "error" }, "no token");
		Player p = PlayerOf(user);
		bool isNew = !p.Registered;
		p.Registered = true;
		return Answer.Json(new JsonObject {
			["status"] = "success", ["user"] = user, ["member"] = isNew ? "new" : "returning",
			["netrinos"] = p.Netrinos, ["chipcoins"] = p.Chipcoins }, (isNew ? "new member " : "returning member ") + user);
	}

	Answer PushScores(Dictionary<string, string> f)
	{
		string user = Get(f, "userid"), node = Get(f, "levelnode");
		Player p = PlayerOf(user);
		int score, v;
		int.TryParse(Get(f, "score"), out score);
		if (score > ScoreOf(user, node)) p.Scores[node] = score;
		if (int.TryParse(Get(f, "netrinos"), out v)) p.Netrinos = v;
		if (int.TryParse(Get(f, "chipcoins"), out v)) p.Chipcoins = v;
		var scores = new JsonArray();
		foreach (string fr in Friends(user))
			if (ScoreOf(fr, node) > 0) scores.Add(new JsonObject { ["name"] = NameOf(fr), ["face"] = fr, ["score"] = ScoreOf(fr, node) });
		return Answer.Json(new JsonObject { ["status"] = "success", ["levelnode"] = node, ["score"] = ScoreOf(user, node), ["friendscores"] = scores },
			"score " + score + " on " + node + " by " + user + " (best " + ScoreOf(user, node) + ")");
	}

	Answer SocialBox(string user)
	{
		var list = new JsonArray();
		var actions = new JsonArray();
		foreach (Offer o in offers.Where(x => !x.Claimed && x.To == user)) {
			list.Add(new JsonObject { ["friend"] = o.From, ["text"] = "", ["currency"] = o.Currency });
			actions.Add(new JsonObject { ["friend"] = o.From, ["text"] = "", ["currency"] = o.Currency });
		}
		var mapFriends = new JsonArray();
		string file = FindFile("worldmap");
		var levels = file != null ? Levels(ParseFile(file)) : new List<(string, JsonNode)>();
		foreach (string fr in Friends(user)) {
			string node = Furthest(levels, fr);
			int progress;
			mapFriends.Add(new JsonObject { ["fb_id"] = fr, ["mapprogress"] = int.TryParse(node, out progress) ? progress : 0 });
		}
		return Answer.Json(new JsonObject { ["status"] = "success", ["socialoffers"] = list, ["socialactions"] = actions, ["mapfriends"] = mapFriends },
			list.Count + " offers, " + mapFriends.Count + " friends for " + user);
	}

	// fbpost is the app-request answer, e.g. {'to':[123,456]} or {"request":"1","to":["123"]}.
	Answer Send(Dictionary<string, string> f, string currency)
	{
		string from = Get(f, "userid");
		Match m = Regex.Match(Get(f, "fbpost"), @"to['""]?\s*:\s*\[([^\]]*)\]");
		if (!m.Success) m = Regex.Match(Get(f, "fbpost"), @"to['""]?\s*:\s*['""]([^'""]*)['""]");
		var to = m.Success ? Regex.Matches(m.Groups[1].Value, @"[\w.\-]+").Select(x => x.Value).ToList() : new List<string>();
		foreach (string id in to) offers.Add(new Offer { From = from, To = id, Currency = currency });
		return Answer.Json(new JsonObject { ["status"] = "success", ["sent"] = to.Count }, currency + " from " + from + " to [" + string.Join(",", to) + "]");
	}

	Answer DetectFriends(string names)
	{
		var wanted = names.Split(':', StringSplitOptions.RemoveEmptyEntries);
		var result = new JsonArray();
		foreach (var kv in friendNames.Where(kv => wanted.Contains(kv.Value))) {
			Player p;
			bool playing = players.TryGetValue(kv.Key, out p) && p.Registered;
			result.Add(new JsonObject { ["id"] = kv.Key, ["name"] = kv.Value, ["installed"] = playing ? "true" : "false",
				["picture"] = new JsonObject { ["data"] = new JsonObject { ["url"] = "https://graph.facebook.com/" + kv.Key + "/picture" } } });
		}
		return Answer.Json(new JsonObject { ["status"] = "success", ["result"] = result }, result.Count + " of " + wanted.Length + " friends known");
	}

	// A prize from the mysterybox data, weighted by rarity_weight.
	JsonNode Draw()
	{
		string file = FindFile("mysterybox");
		var boxes = (file != null ? ParseFile(file)?["data"] as JsonArray : null)?.Where(x => x != null).ToList() ?? new List<JsonNode>();
		if (boxes.Count == 0) return null;
		Func<JsonNode, int> weight = b => { int w; return int.TryParse(b["rarity_weight"]?.ToString(), out w) && w > 0 ? w : 0; };
		int total = boxes.Sum(weight);
		JsonNode pick = boxes[random.Next(boxes.Count)];
		if (total > 0) {
			int r = random.Next(total);
			foreach (JsonNode b in boxes) { r -= weight(b); if (r < 0) { pick = b; break; } }
		}
		return new JsonObject { ["description"] = pick["description"]?.ToString(), ["contains_type"] = pick["contains_type"]?.ToString(),
			["contains_qty"] = pick["contains_qty"]?.DeepClone(), ["special_pool"] = pick["special_pool"]?.ToString() };
	}

	static string Describe(JsonNode prize) { return prize == null ? "none (no data)" : prize["contains_qty"] + " " + prize["contains_type"]; }

	// The like-for-a-box claim: once per player; later claims answer "NO" (what the game checks).
	Answer ClaimBox(string user)
	{
		if (!claimedBoxes.Add(user)) return new Answer { Type = "text/plain", Body = Encoding.UTF8.GetBytes("NO"), Summary = "box already claimed by " + user };
		JsonNode prize = Draw();
		return Answer.Json(new JsonObject { ["status"] = "success", ["prize"] = prize }, "box claimed by " + user + ": " + Describe(prize));
	}

	// Daily popup in the shape IntroPopup reads, from the pregame data (its first entry's keys and
	// interval): the reward is ready at first, a claim (force_reset) starts the countdown of the data's
	// interval; while it runs the entry has no leadtoview (no popup; the map shows the countdown);
	// coindoubler is 1 once the device saved the doubler.
	Answer Pregame(string device, bool reset)
	{
		string file = FindFile("pregame");
		if (file == null) return DataFile("pregame");
		JsonObject entry = ParseFile(file)["data"][0].DeepClone().AsObject();
		double interval = entry["interval"].GetValue<double>();
		DateTime now = DateTime.UtcNow;
		if (reset || !dailyNext.ContainsKey(device)) dailyNext[device] = reset ? now.AddSeconds(interval) : now;
		double left = Math.Max(0, (dailyNext[device] - now).TotalSeconds);
		bool ready = left <= 0;
		bool doubler = devices.ContainsKey(device);
		entry["reward"] = ready ? "true" : "false";
		if (!ready) entry.Remove("leadtoview");
		return Answer.Json(new JsonObject { ["status"] = "success", ["loadup"] = (int)Math.Ceiling(left), ["countdown"] = ready ? -1 : Math.Round(left, 1),
			["coindoubler"] = doubler ? 1 : 0, ["data"] = new JsonArray { entry } },
			(ready ? "daily reward ready" : "daily reward in " + (int)Math.Ceiling(left) + "s") + (reset ? " (reset)" : "") + (doubler ? ", coin doubler" : "") + " for " + device);
	}
}
