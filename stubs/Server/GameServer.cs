// Stand-in for the game's server, written from the client's code (src/ConnectionBase.cs,
// src/CryptoData.cs, src/WWWManager.cs, src/HttpDataGetUtility.cs, src/ScreenShotScript.cs).
// One HttpListener on 127.0.0.1 serves the API (/api/), the resource files (/resource/) and the
// icon bucket (/bucket/). All state is in memory.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;

public partial class GameServer : IDisposable
{
	/// <summary>The folder served under ResourceUrl + "android/"; the .smile files are built into it.</summary>
	public string ResourceFolder { get; private set; }
	public int Port { get; private set; }
	public string BaseUrl { get { return "http://127.0.0.1:" + Port + "/"; } }
	/// <summary>API base: the client posts to ApiUrl + "alive-info" and so on (AppConstant GAME_API_URL).</summary>
	public string ApiUrl { get { return BaseUrl + "api/"; } }
	/// <summary>Resource base (AppConstant GAME_RESOURCE_URL): files are at ResourceUrl + "android/" + path.</summary>
	public string ResourceUrl { get { return BaseUrl + "resource/"; } }
	/// <summary>Icon bucket (AppConstant GAME_BUCKET_URL): POST a form here, GET BucketUrl + key.</summary>
	public string BucketUrl { get { return BaseUrl + "bucket/"; } }

	/// <summary>The app_ver of every reply; a test raises it to see the client's update dialog.</summary>
	public string AppVersion { get; set; }
	/// <summary>The top-level "index" of replies: resource_index of the built dd_001.smile, unless set.</summary>
	public string ResourceIndex { get; set; }
	/// <summary>Build the .smile files with SmileBuilder on Start (default true).</summary>
	public bool BuildResources { get; set; }
	/// <summary>When set, API replies are this text as text/plain: the client's maintenance notice.</summary>
	public string MaintenanceText { get; set; }
	/// <summary>Time in epoch milliseconds; a test may replace it.</summary>
	public Func<long> Clock { get; set; }
	/// <summary>Serial codes for 404: code to the item given (cid, pid, id_item, num, title).</summary>
	public Dictionary<string, Rec> SerialCodes { get; private set; }
	/// <summary>Events sent as type 119 (UserEventData fields, without the per-player status).</summary>
	public List<Rec> Events { get; private set; }
	/// <summary>Request type codes answered so far, in order.</summary>
	public IList<int> Requests { get { lock (gate) { return requests.ToList(); } } }
	public Master Master { get; private set; }

	readonly object gate = new object();
	readonly Dictionary<string, Player> players = new Dictionary<string, Player>();
	readonly Dictionary<string, string> sessions = new Dictionary<string, string>();	// cookie tail -> uid
	readonly Dictionary<string, string> restoreCodes = new Dictionary<string, string>();	// code -> uid
	readonly ConcurrentDictionary<string, byte[]> bucket = new ConcurrentDictionary<string, byte[]>();
	readonly Random random = new Random();
	readonly List<int> requests = new List<int>();
	HttpListener listener;
	int failCount, failStatus = 500;

	public GameServer(string resourceFolder, int port = 0)
	{
		ResourceFolder = Path.GetFullPath(resourceFolder).TrimEnd(Path.DirectorySeparatorChar);
		Port = port;
		AppVersion = "1.0.0";
		BuildResources = true;
		Clock = () => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		Master = new Master();
		SerialCodes = new Dictionary<string, Rec> {
			["SERIAL0001"] = new Rec { ["cid"] = 0, ["pid"] = 0, ["id_item"] = 2, ["num"] = 5, ["title"] = "Serial code present" },
		};
		long now = Clock();
		Events = new List<Rec> {
			new Rec { ["no_event"] = 1L, ["event_name"] = "Welcome event", ["event_body"] = "Thank you for playing.", ["event_genre"] = 1,
				["flag_home_banner"] = 0, ["event_start_date"] = now - 86400000L, ["event_end_date"] = now + 30 * 86400000L,
				["start_date"] = now - 86400000L, ["end_date"] = now + 30 * 86400000L, ["event_data1"] = 0, ["event_data2"] = 0,
				["event_data3"] = "", ["delivery_date"] = now - 86400000L, ["delete_date"] = 0L },
		};
	}

	/// <summary>The next count API requests fail with this HTTP status, or are dropped unanswered when
	/// status is 0 (the client counts either as a failed try and retries 3 times).</summary>
	public void FailNextRequests(int count, int status = 500)
	{
		lock (gate) { failCount = count; failStatus = status; }
	}
	/// <summary>How many of the failures that FailNextRequests asked for are still to come.</summary>
	public int FailuresLeft { get { lock (gate) { return failCount; } } }

	public Player FindPlayer(string uid) { lock (gate) { Player p; return uid != null && players.TryGetValue(uid, out p) ? p : null; } }
	public IList<Player> Players { get { lock (gate) { return players.Values.ToList(); } } }

	/// <summary>Puts a mail (master_mail id) in a player's box, sent with 201 and 212.</summary>
	public void AddMail(string uid, int idMail)
	{
		lock (gate) {
			var p = players[uid];
			p.Mails.Add(new Rec { ["no_mail"] = p.NextMail++, ["flag_state"] = 0, ["id_mail"] = idMail, ["delivery_date"] = Clock(), ["read_date"] = 0L, ["delete_date"] = 0L });
		}
	}

	/// <summary>Puts a notice in a player's info list; with an item (cid, pid, id_item, num) it is a present box.</summary>
	public Rec AddInfo(string uid, string title, string body, int cid = 0, int pid = 0, int idItem = 0, int num = 0, bool item = true)
	{
		lock (gate) { return addInfo(players[uid], title, body, cid, pid, idItem, num, item); }
	}

	Rec addInfo(Player p, string title, string body, int cid, int pid, int idItem, int num, bool item)
	{
		var info = new Rec { ["no_info"] = p.NextInfo++, ["flag_state"] = 0, ["genre"] = item ? 2 : 0, ["title"] = title, ["body"] = body,
			["cid"] = cid, ["pid"] = pid, ["id_item"] = idItem, ["num"] = num, ["delivery_date"] = Clock() };
		p.Infos.Add(info);
		return info;
	}

	public GameServer Start()
	{
		Directory.CreateDirectory(ResourceFolder);
		loadState();
		if (BuildResources) SmileBuilder.BuildAll(ResourceFolder);
		Master = Master.Load(Path.Combine(ResourceFolder, "50", "00", "md_001.smile"));
		if (ResourceIndex == null) ResourceIndex = readResourceIndex(Path.Combine(ResourceFolder, "02", "00", "dd_001.smile"));
		for (int attempt = 0; ; attempt++) {
			int port = Port != 0 ? Port : freePort();
			var l = new HttpListener();
			l.Prefixes.Add("http://127.0.0.1:" + port + "/");
			try {
				l.Start();
			} catch (HttpListenerException) {
				l.Close();
				if (Port != 0 || attempt > 5) throw;
				continue;
			}
			Port = port;
			listener = l;
			break;
		}
		Task.Run(acceptLoop);
		return this;
	}

	public void Stop()
	{
		var l = listener;
		listener = null;
		if (l != null) { try { l.Stop(); l.Close(); } catch (ObjectDisposedException) { } }
	}

	public void Dispose() { Stop(); }

	static int freePort()
	{
		var t = new TcpListener(IPAddress.Loopback, 0);
		t.Start();
		int port = ((IPEndPoint)t.LocalEndpoint).Port;
		t.Stop();
		return port;
	}

	static string readResourceIndex(string path)
	{
		if (!File.Exists(path)) return "0";
		var cs = new SqliteConnectionStringBuilder { DataSource = path, Mode = SqliteOpenMode.ReadOnly, Pooling = false }.ToString();
		using (var db = new SqliteConnection(cs)) {
			db.Open();
			var rows = Master.Query(db, "SELECT resource_index FROM master_version WHERE os = 'android' ORDER BY no DESC LIMIT 1");
			return rows.Count > 0 ? rows[0].S("resource_index") : "0";
		}
	}

	async Task acceptLoop()
	{
		var l = listener;
		while (l != null && l.IsListening) {
			HttpListenerContext ctx;
			try { ctx = await l.GetContextAsync(); } catch (Exception) { return; }
			_ = Task.Run(() => serve(ctx));
		}
	}

	void serve(HttpListenerContext ctx)
	{
		try {
			string path = ctx.Request.Url.AbsolutePath;
			if (path.StartsWith("/api/")) serveApi(ctx, path.Substring(5));
			else if (path.StartsWith("/resource/android/") && ctx.Request.HttpMethod == "GET") serveFile(ctx, Uri.UnescapeDataString(path.Substring(18)));
			else if (path == "/bucket/" && ctx.Request.HttpMethod == "POST") serveUpload(ctx);
			else if (path.StartsWith("/bucket/") && ctx.Request.HttpMethod == "GET") serveBucket(ctx, Uri.UnescapeDataString(path.Substring(8)));
			else respond(ctx, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
		} catch (Exception e) {
			Console.Error.WriteLine("server: " + e);
			try { respond(ctx, 500, "text/plain", Encoding.UTF8.GetBytes("error")); } catch (Exception) { }
		}
	}

	static void respond(HttpListenerContext ctx, int status, string contentType, byte[] body, string cookie = null)
	{
		var res = ctx.Response;
		res.StatusCode = status;
		res.ContentType = contentType;
		if (cookie != null) res.AppendHeader("Set-Cookie", cookie);
		res.ContentLength64 = body.Length;
		res.OutputStream.Write(body, 0, body.Length);
		res.Close();
	}

	// ---- resources and bucket ----

	void serveFile(HttpListenerContext ctx, string relative)
	{
		string full = Path.GetFullPath(Path.Combine(ResourceFolder, relative));
		if (!full.StartsWith(ResourceFolder + Path.DirectorySeparatorChar) || !File.Exists(full)) {
			respond(ctx, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
			return;
		}
		respond(ctx, 200, "application/octet-stream", File.ReadAllBytes(full));
	}

	void serveBucket(HttpListenerContext ctx, string key)
	{
		byte[] data;
		if (bucket.TryGetValue(key, out data)) respond(ctx, 200, "image/png", data);
		else respond(ctx, 404, "application/xml", Encoding.UTF8.GetBytes("<Error><Code>NoSuchKey</Code></Error>"));
	}

	/// <summary>An S3 browser-form POST: the "file" part is stored under the "key" field.</summary>
	void serveUpload(HttpListenerContext ctx)
	{
		var ms = new MemoryStream();
		ctx.Request.InputStream.CopyTo(ms);
		var fields = Multipart.Parse(ctx.Request.ContentType, ms.ToArray());
		byte[] key, file;
		if (!fields.TryGetValue("key", out key) || !fields.TryGetValue("file", out file)) {
			respond(ctx, 400, "application/xml", Encoding.UTF8.GetBytes("<Error><Code>InvalidArgument</Code></Error>"));
			return;
		}
		string k = Encoding.UTF8.GetString(key);
		bucket[k] = file;
		byte[] status;
		int code = fields.TryGetValue("success_action_status", out status) && Encoding.UTF8.GetString(status) == "201" ? 201 : 204;
		respond(ctx, code, "application/xml", Encoding.UTF8.GetBytes("<PostResponse><Location>" + BucketUrl + k + "</Location><Key>" + k + "</Key></PostResponse>"));
	}

	/// <summary>Files uploaded to the bucket, by key.</summary>

	// ---- API ----

	static int endpointBase(string endpoint)
	{
		switch (endpoint) {
		case "alive-info": return 100;
		case "value-reference": return 200;
		case "value-operation": return 300;
		case "other-operation": return 400;
		default: return -1;
		}
	}

	void serveApi(HttpListenerContext ctx, string endpoint)
	{
		var body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
		lock (gate) {
			if (failCount > 0) {
				failCount--;
				if (failStatus <= 0) ctx.Response.Abort();
				else respond(ctx, failStatus, "text/plain", Encoding.UTF8.GetBytes("failure"));
				return;
			}
		}
		if (MaintenanceText != null) {
			respond(ctx, 200, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(MaintenanceText));
			return;
		}
		string c = null;
		foreach (string part in (ctx.Request.Headers["Cookie"] ?? "").Split(';')) {
			string t = part.Trim();
			if (t.StartsWith("c=")) { c = t.Substring(2); break; }
		}
		byte[] iv48 = c != null && c.Length >= 80 ? ApiCrypto.FromHex(c.Substring(0, 48)) : null;
		if (iv48 == null || ctx.Request.HttpMethod != "POST") {
			respond(ctx, 400, "text/plain", Encoding.UTF8.GetBytes("bad request"));
			return;
		}
		string md5 = c.Substring(48, 32), tail = c.Substring(80);
		lock (gate) {
			string uid = null;
			if (tail.Length > 0 && !sessions.TryGetValue(tail, out uid)) {
				// A tail this server never gave, or one whose player moved to another device (401).
				respond(ctx, 403, "text/plain", Encoding.UTF8.GetBytes("unknown session"));
				return;
			}
			byte[] plainIv = ApiCrypto.PlainIv(iv48);
			byte[] plain = ApiCrypto.Decrypt(body, ApiCrypto.Key(plainIv), plainIv, md5);
			if (plain == null && uid != null) plain = ApiCrypto.Decrypt(body, ApiCrypto.Key(uid), ApiCrypto.MixedIv(iv48), md5);
			var envelope = plain == null ? null : Json.Read(Encoding.UTF8.GetString(plain)) as Rec;
			object data = null;
			var list = envelope != null && envelope.TryGetValue("data", out data) ? data as List<object> : null;
			var request = list != null && list.Count > 0 ? list[0] as Rec : null;
			int type = request == null ? 0 : request.I("type");
			if (request == null || type / 100 * 100 != endpointBase(endpoint)) {
				respond(ctx, 400, "text/plain", Encoding.UTF8.GetBytes("bad request"));
				return;
			}
			requests.Add(type);
			var call = new Call { Server = this, Type = type, Req = request, Now = Clock(), Tail = uid != null ? tail : null };
			if (uid != null) call.P = players[uid];
			handle(call);
			var reply = new Rec { ["app_ver"] = AppVersion, ["platform"] = "android", ["index"] = ResourceIndex, ["uid"] = call.P != null ? call.P.Uid : null,
				["result_code"] = 0, ["time"] = call.Now, ["data"] = call.Finish() };
			byte[] replyPlain = Encoding.UTF8.GetBytes(Json.Write(reply));
			byte[] replyIv48 = ApiCrypto.NewIv48(), key, iv;
			ApiCrypto.ReplyKey(type, replyIv48, envelope.S("uid"), tail.Length > 0, out key, out iv);
			string cookie = "c=" + ApiCrypto.Hex(replyIv48) + ApiCrypto.Md5Hex(replyPlain) + (call.Tail ?? "") + "; Path=/";
			respond(ctx, 200, "application/octet-stream", Encoding.UTF8.GetBytes(ApiCrypto.Encrypt(replyPlain, key, iv)), cookie);
			saveState();
		}
	}

	/// <summary>A new session for a player; its cookie tail goes back in the reply.</summary>
	string newSession(string uid)
	{
		string tail = ApiCrypto.Hex(System.Security.Cryptography.RandomNumberGenerator.GetBytes(16));
		sessions[tail] = uid;
		return tail;
	}

	string newCode(int length, string chars)
	{
		var sb = new StringBuilder();
		for (int i = 0; i < length; i++) sb.Append(chars[random.Next(chars.Length)]);
		return sb.ToString();
	}
}

/// <summary>One API request being answered: the player, the request fields and the data entries of the reply.</summary>
public class Call
{
	public GameServer Server;
	public int Type;
	public Rec Req;
	public Player P;
	public long Now;
	/// <summary>The cookie tail of the session the reply names (null: none).</summary>
	public string Tail;
	public List<Rec> Out = new List<Rec>();
	/// <summary>Items added or changed, sent as type 108 in this order after the other entries.</summary>
	public List<Rec> Items = new List<Rec>();
	public bool StatusChanged, StaminaChanged;
	Rec error;

	public void Error(int code, string text)
	{
		error = new Rec { ["type"] = 500, ["api"] = Type, ["error_code"] = code, ["error_str"] = text };
	}
	public bool Failed { get { return error != null; } }

	public List<Rec> Finish()
	{
		if (error != null) return new List<Rec> { error };
		var all = new List<Rec>();
		if (StatusChanged) all.Add(P.Entry(101, P.Status));
		if (StaminaChanged) all.Add(P.ParameterEntry(Now));
		all.AddRange(Out);
		foreach (var item in Items) all.Add(P.Entry(108, item));
		foreach (var item in Items.Where(i => i.I("flag_status") != 3)) all.Add(P.ItemStatusEntry(item));
		return all;
	}
}
