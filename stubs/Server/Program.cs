// Stand-in for the game's servers on loopback: asset host, identity config and token, game server (time, save, leaderboard).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;

// Game server statusCode values: 0 success, 1 bad request, 2 missing or unknown token, 3 nothing stored.
class Store
{
	public Dictionary<string, string> Tokens = new Dictionary<string, string>();	// token -> user name
	public Dictionary<string, string> Saves = new Dictionary<string, string>();	// user name -> base64 save
	public List<Score> Scores = new List<Score>();
	public long ResetAt;	// UTC ticks of the next weekly leaderboard reset
}

class Score
{
	public string User;
	public int BossId;
	public int Value;	// fight time in ms: lower ranks higher
	public string Powers;
	public long At;
}

static class Program
{
	const int BOARD_SIZE = 50;

	static string mBase;
	static string mWww;
	static Store mStore = new Store();
	static readonly object mLock = new object();
	static readonly ManualResetEventSlim mStop = new ManualResetEventSlim();

	static int Main(string[] aArgs)
	{
		int port = aArgs.Length > 0 ? int.Parse(aArgs[0]) : 8642;
		mWww = Path.Combine(AppContext.BaseDirectory, "www");
		mBase = "http://127.0.0.1:" + port;

		HttpListener listener = new HttpListener();
		listener.Prefixes.Add(mBase + "/");
		try
		{
			listener.Start();
		}
		catch (HttpListenerException e)
		{
			Console.Error.WriteLine("cannot listen on " + mBase + "/: " + e.Message);
			return 1;
		}

		PosixSignalRegistration sigInt = PosixSignalRegistration.Create(PosixSignal.SIGINT, OnSignal);
		PosixSignalRegistration sigTerm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, OnSignal);
		// A parent that holds our stdin as a pipe stops us by closing it; /dev/null or a terminal does not.
		if (Console.IsInputRedirected && (new FileInfo("/proc/self/fd/0").LinkTarget ?? "").StartsWith("pipe:"))
			new Thread(() => { while (Console.In.ReadLine() != null) { } mStop.Set(); }) { IsBackground = true }.Start();

		new Thread(() =>
		{
			try
			{
				while (true)
				{
					HttpListenerContext context = listener.GetContext();
					ThreadPool.QueueUserWorkItem(_ => Handle(context));
				}
			}
			catch (Exception) { mStop.Set(); }
		}) { IsBackground = true }.Start();

		Console.WriteLine("files: " + mWww);
		Console.WriteLine("listening on " + mBase + "/");
		mStop.Wait();
		listener.Close();
		GC.KeepAlive(sigInt);
		GC.KeepAlive(sigTerm);
		Console.WriteLine("stopped");
		return 0;
	}

	static void OnSignal(PosixSignalContext aContext)
	{
		aContext.Cancel = true;
		mStop.Set();
	}

	#region Requests
	static void Handle(HttpListenerContext aContext)
	{
		HttpListenerRequest request = aContext.Request;
		(int code, byte[] body, string type) reply;
		try
		{
			reply = Route(request, Uri.UnescapeDataString(request.Url.AbsolutePath));
		}
		catch (Exception e)
		{
			reply = (500, Encoding.UTF8.GetBytes(e.Message), "text/plain");
		}
		Console.WriteLine(request.HttpMethod + " " + request.Url.PathAndQuery + " -> " + reply.code);
		try
		{
			aContext.Response.StatusCode = reply.code;
			aContext.Response.ContentType = reply.type;
			aContext.Response.ContentLength64 = reply.body.Length;
			aContext.Response.OutputStream.Write(reply.body, 0, reply.body.Length);
			aContext.Response.Close();
		}
		catch (Exception) { }
	}

	static (int, byte[], string) Route(HttpListenerRequest aRequest, string aPath)
	{
		bool get = aRequest.HttpMethod == "GET";
		Match match;
		if (get && aPath == "/id")
			return (200, Encoding.UTF8.GetBytes("ok"), "text/plain");
		if (get && (match = Regex.Match(aPath, @"^/id/([A-Za-z]{2}(?:-[A-Za-z]{2})?)/go/(\d+)/(\w+)/[^/]+$")).Success)
			return ServeFile("id/go/" + match.Groups[2].Value + "/" + match.Groups[3].Value + ".json", match.Groups[1].Value);
		if (get && Regex.IsMatch(aPath, @"^/id/token/[^/]+\.json$"))
			return IssueToken(aRequest.QueryString["user"]);
		if (aPath.StartsWith("/api/"))
		{
			lock (mLock)
				return Api(aRequest, aPath.Substring(5));
		}
		if (get)
			return ServeFile(aPath.TrimStart('/'), null);
		return NotFound();
	}

	static (int, byte[], string) ServeFile(string aRelativePath, string aCulture)
	{
		string path = Path.GetFullPath(Path.Combine(mWww, aRelativePath));
		if (!path.StartsWith(mWww + Path.DirectorySeparatorChar) || !File.Exists(path))
			return NotFound();
		byte[] bytes = File.ReadAllBytes(path);
		string extension = Path.GetExtension(path).ToLowerInvariant();
		if (extension == ".json")
		{
			// Served JSON files name this server as {base} (the port is an argument) and the request's culture as {culture}.
			string text = Encoding.UTF8.GetString(bytes).Replace("{base}", mBase);
			bytes = Encoding.UTF8.GetBytes(aCulture != null ? text.Replace("{culture}", aCulture) : text);
		}
		string type = extension switch { ".json" => "application/json", ".txt" => "text/plain", ".png" => "image/png", ".mp4" => "video/mp4", _ => "application/octet-stream" };
		return (200, bytes, type);
	}

	static (int, byte[], string) IssueToken(string aUser)
	{
		if (string.IsNullOrEmpty(aUser))
			return Reply(400, 1, "user missing");
		lock (mLock)
		{
			string token = mStore.Tokens.FirstOrDefault(p => p.Value == aUser).Key;
			if (token == null)
			{
				token = Guid.NewGuid().ToString("N");
				mStore.Tokens[token] = aUser;
			}
			return Json(200, new Dictionary<string, object> { ["Token"] = token });
		}
	}
	#endregion

	#region Game server
	static (int, byte[], string) Api(HttpListenerRequest aRequest, string aResource)
	{
		string method = aRequest.HttpMethod;
		if (method == "GET" && aResource == "time")
			return Reply(200, 0, null, ("time", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()));
		if (method == "GET" && aResource == "leaderboard/reset")
		{
			CheckWeeklyReset();
			// The client reads nextReset as a TimeSpan in ticks: the time left until the board resets.
			return Reply(200, 0, null, ("nextReset", mStore.ResetAt - DateTime.UtcNow.Ticks));
		}
		bool known = (aResource == "save" || aResource == "leaderboard") && (method == "GET" || method == "POST")
			|| aResource == "leaderboard/user" && method == "GET";
		if (!known)
			return NotFound();

		string user = null;
		string authorization = aRequest.Headers["Authorization"];
		if (authorization == null || !authorization.StartsWith("Bearer ") || !mStore.Tokens.TryGetValue(authorization.Substring(7).Trim(), out user))
			return Reply(401, 2, "missing or unknown token");

		JsonElement body = default;
		if (method == "POST")
		{
			try
			{
				using (StreamReader reader = new StreamReader(aRequest.InputStream))
					body = JsonDocument.Parse(reader.ReadToEnd()).RootElement;
			}
			catch (JsonException)
			{
				return Reply(400, 1, "body is not JSON");
			}
			if (body.ValueKind != JsonValueKind.Object)
				return Reply(400, 1, "body is not a JSON object");
		}

		if (aResource == "save")
		{
			if (method == "GET")
				return mStore.Saves.TryGetValue(user, out string saved) ? Reply(200, 0, null, ("data", saved)) : Reply(404, 3, "no save");
			string data = body.TryGetProperty("data", out JsonElement dataNode) && dataNode.ValueKind == JsonValueKind.String ? dataNode.GetString() : null;
			if (data == null || !Convert.TryFromBase64String(data, new byte[data.Length], out _))
				return Reply(400, 1, "data must be a base64 string");
			// An empty save is how the client clears its copy.
			if (data.Length == 0)
				mStore.Saves.Remove(user);
			else
				mStore.Saves[user] = data;
			return Reply(200, 0, null);
		}

		CheckWeeklyReset();
		int bossId;
		if (method == "POST")
		{
			int? score = ReadInt(body, "score");
			int? boss = ReadInt(body, "bossId");
			if (score == null || score < 0 || boss == null)
				return Reply(400, 1, "score and bossId must be integers");
			bossId = boss.Value;
			string powers = body.TryGetProperty("powerup", out JsonElement powerNode) && powerNode.ValueKind == JsonValueKind.String ? powerNode.GetString() : "";
			Score entry = mStore.Scores.FirstOrDefault(s => s.User == user && s.BossId == bossId);
			if (entry == null)
				mStore.Scores.Add(entry = new Score { User = user, BossId = bossId, Value = int.MaxValue });
			if (score.Value < entry.Value)
			{
				entry.Value = score.Value;
				entry.Powers = powers;
				entry.At = DateTime.UtcNow.Ticks;
			}
			return Reply(200, 0, null, ("entry", Entry(entry)));
		}

		if (!int.TryParse(aRequest.QueryString["bossId"], out bossId))
			return Reply(400, 1, "bossId missing");
		Score own = mStore.Scores.FirstOrDefault(s => s.User == user && s.BossId == bossId);
		if (aResource == "leaderboard/user")
			return own != null ? Reply(200, 0, null, ("entry", Entry(own))) : Reply(404, 3, "no score");
		List<Dictionary<string, object>> entries = mStore.Scores.Where(s => s.BossId == bossId).OrderBy(s => s.Value).ThenBy(s => s.At).Take(BOARD_SIZE).Select(Entry).ToList();
		return own != null ? Reply(200, 0, null, ("entries", entries), ("userEntry", Entry(own))) : Reply(200, 0, null, ("entries", entries));
	}

	static Dictionary<string, object> Entry(Score aScore)
	{
		int rank = 1 + mStore.Scores.Count(s => s.BossId == aScore.BossId && s.Value < aScore.Value);
		return new Dictionary<string, object> { ["rank"] = rank, ["username"] = aScore.User, ["score"] = aScore.Value, ["powers"] = aScore.Powers };
	}

	static void CheckWeeklyReset()
	{
		DateTime now = DateTime.UtcNow;
		if (now.Ticks < mStore.ResetAt)
			return;
		// The board runs from Monday 00:00 UTC to the next Monday.
		mStore.Scores.Clear();
		int days = ((int)DayOfWeek.Monday - (int)now.DayOfWeek + 7) % 7;
		mStore.ResetAt = now.Date.AddDays(days == 0 ? 7 : days).Ticks;
	}

	// The client's JSON writer may send numbers as strings.
	static int? ReadInt(JsonElement aObject, string aName)
	{
		if (!aObject.TryGetProperty(aName, out JsonElement node))
			return null;
		if (node.ValueKind == JsonValueKind.Number && node.TryGetInt32(out int number))
			return number;
		if (node.ValueKind == JsonValueKind.String && int.TryParse(node.GetString(), out number))
			return number;
		return null;
	}

	#endregion

	#region Replies
	static (int, byte[], string) Reply(int aHttpCode, int aStatusCode, string aMessage, params (string, object)[] aFields)
	{
		Dictionary<string, object> json = new Dictionary<string, object> { ["statusCode"] = aStatusCode };
		if (aMessage != null)
			json["message"] = aMessage;
		foreach ((string name, object value) in aFields)
			json[name] = value;
		return Json(aHttpCode, json);
	}

	static (int, byte[], string) Json(int aHttpCode, Dictionary<string, object> aJson)
	{
		return (aHttpCode, JsonSerializer.SerializeToUtf8Bytes(aJson), "application/json");
	}

	static (int, byte[], string) NotFound()
	{
		return (404, Encoding.UTF8.GetBytes("not found"), "text/plain");
	}
	#endregion
}
