// Stands in for the game server (and for the iTunes lookup, reached with http_proxy set to it): in memory, on 127.0.0.1, data from data.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Server
{
	/// <summary>
	/// POST .../&lt;method&gt; (any path; its last segment names the method) takes the game's send params as
	/// JSON and answers with code 1, or code 0 and a message. GET /bundles/&lt;name&gt; gives a zip of silent
	/// WAVs, GET /news the news page, and GET /&lt;cc&gt;/lookup?id=, /artwork/&lt;id&gt;.png
	/// answer the iTunes lookup (whatever the Host header, so both proxied and direct requests work).
	/// </summary>
	public static class GameServer
	{
		static readonly JsonSerializerOptions Json = new JsonSerializerOptions { IncludeFields = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		public static void Main(string[] args) => Build(args).Run();

		/// <summary>
		/// args: "--urls URL", or a port as the first argument (127.0.0.1:5000 when neither);
		/// "--needUpdate 1" makes appUserSignIn ask for an update.
		/// </summary>
		public static WebApplication Build(string[] args)
		{
			bool portFirst = args.Length > 0 && int.TryParse(args[0], out _);
			var builder = WebApplication.CreateBuilder(portFirst ? args[1..] : args);
			if (portFirst)
				builder.WebHost.UseUrls("http://127.0.0.1:" + args[0]);
			else if (builder.Configuration["urls"] == null)
				builder.WebHost.UseUrls("http://127.0.0.1:5000");
			builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
			var dataFile = Path.Combine(Path.GetDirectoryName(typeof(GameServer).Assembly.Location), "data.json");
			var store = new Store(JsonSerializer.Deserialize<Data>(File.ReadAllText(dataFile), Json));
			store.NeedUpdate = builder.Configuration["needUpdate"] ?? store.data.settings.needUpdate;
			var app = builder.Build();

			app.MapPost("/{**path}", async (HttpContext ctx, string path) => {
				var method = path.Split('/', StringSplitOptions.RemoveEmptyEntries).LastOrDefault() ?? "";
				var text = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
				JsonElement body = default;
				try { body = JsonDocument.Parse(text).RootElement; } catch (JsonException) { }
				object answer;
				lock (store) answer = store.Handle(method, body, "http://" + ctx.Request.Host);
				return answer == null ? Results.NotFound() : Results.Json(answer, Json);
			});
			app.MapGet("/bundles/{name}", (string name) => {
				var songs = store.data.songs.Where(s => s.assetbundle_file == name).ToList();
				return songs.Count == 0 ? Results.NotFound() : Results.File(Bundle(songs), "application/zip");
			});
			app.MapGet("/news", () => Results.Content("<html><body><h1>News</h1><p>New songs are in the shop.</p></body></html>", "text/html"));
			app.MapGet("/{cc}/lookup", (HttpContext ctx, string cc, string id) => {
				var host = "http://" + ctx.Request.Host;
				// The preview and artwork links point back to this server as WAV and PNG files,
				// whereas the iTunes lookup gives .m4a previews and .jpg artwork.
				var found = store.data.songs.Where(s => s.itunes_id != null && s.itunes_id.Substring(2) == id).Select(s => new {
					trackName = s.name, artistName = s.artist,
					previewUrl = host + "/preview/" + id + ".wav",
					artworkUrl100 = host + "/artwork/" + id + ".png",
					trackViewUrl = host + "/" + cc + "/album/id" + id + "?i=" + id }).ToList();
				// The answer has only the results list, without the resultCount field that the
				// iTunes lookup also sends.
				return Results.Json(new { results = found }, Json);
			});
			app.MapGet("/artwork/{file}", (string file) => Results.File(Png(100, file.Aggregate(7, (h, ch) => h * 31 + ch)), "image/png"));
			return app;
		}

		/// <summary>
		/// Builds and starts the server on 127.0.0.1 (port 0: a free one); BaseUrl is "http://127.0.0.1:PORT"
		/// without a trailing slash (the game's serverURL is then BaseUrl + "/api/", assetBundlePath
		/// BaseUrl + "/bundles/").
		/// </summary>
		public static (WebApplication App, string BaseUrl) Start(int port = 0)
		{
			var app = Build(new[] { "--urls", "http://127.0.0.1:" + port });
			app.Start();
			return (app, app.Urls.First().TrimEnd('/'));
		}

		/// <summary>
		/// Entries &lt;resource&gt;.wav, &lt;resource&gt;a/b/c.wav for the song's tracks, &lt;resource&gt;_preview.wav and
		/// NNN_preview.wav (the bundle number in three digits, as the shop asks for it).
		/// </summary>
		static byte[] Bundle(List<Song> songs)
		{
			var entries = new Dictionary<string, float>();
			foreach (var s in songs) {
				entries[s.resource_name] = s.length;
				foreach (var t in s.tracks) entries[s.resource_name + t] = s.length;
				entries[s.resource_name + "_preview"] = s.preview_length;
				entries[int.Parse(s.assetbundle_file).ToString("D3") + "_preview"] = s.preview_length;
			}
			var ms = new MemoryStream();
			using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
				foreach (var e in entries) {
					using var stream = zip.CreateEntry(e.Key + ".wav").Open();
					stream.Write(Wav(e.Value));
				}
			return ms.ToArray();
		}

		/// <summary>Silent 16-bit mono PCM at 22050 Hz.</summary>
		static byte[] Wav(float seconds)
		{
			int rate = 22050, bytes = (int)(seconds * rate) * 2;
			var ms = new MemoryStream();
			var w = new BinaryWriter(ms);
			w.Write("RIFF"u8); w.Write(36 + bytes); w.Write("WAVEfmt "u8); w.Write(16);
			w.Write((short)1); w.Write((short)1); w.Write(rate); w.Write(rate * 2); w.Write((short)2); w.Write((short)16);
			w.Write("data"u8); w.Write(bytes); w.Write(new byte[bytes]);
			return ms.ToArray();
		}

		/// <summary>A square PNG of one colour.</summary>
		static byte[] Png(int size, int colour)
		{
			var raw = new byte[size * (1 + size * 3)];
			for (int y = 0; y < size; y++)
				for (int x = 0; x < size; x++)
					for (int c = 0; c < 3; c++) raw[y * (1 + size * 3) + 1 + x * 3 + c] = (byte)(colour >> (c * 8));
			var packed = new MemoryStream();
			using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true)) z.Write(raw);
			var ms = new MemoryStream();
			ms.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			var header = new byte[13];
			header[3] = (byte)size; header[7] = (byte)size; header[8] = 8; header[9] = 2;
			Chunk(ms, "IHDR", header);
			Chunk(ms, "IDAT", packed.ToArray());
			Chunk(ms, "IEND", new byte[0]);
			return ms.ToArray();
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			var typed = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
			uint crc = 0xFFFFFFFF;
			foreach (var b in typed) {
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			s.Write(BigEndian((uint)data.Length)); s.Write(typed); s.Write(BigEndian(~crc));
		}

		static byte[] BigEndian(uint v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
	}

	/// <summary>The users and their scores, in memory; every answer is worked out here.</summary>
	class Store
	{
		static readonly string[] Difficulties = { "Easy", "Normal", "Hard" };
		public readonly Data data;
		public string NeedUpdate;
		readonly List<User> users = new List<User>();
		int lastId;

		public Store(Data data)
		{
			this.data = data;
			foreach (var r in data.rivals)
				users.Add(new User { id = (++lastId).ToString(), name = r.name,
					scores = r.scores.ToDictionary(kv => kv.Key, kv => (kv.Value, r.type)) });
		}

		/// <summary>The answer for a method, null for an unknown one.</summary>
		public object Handle(string method, JsonElement body, string host)
		{
			switch (method) {
			case "appUserSignUp": {
				var name = Str(body, "name");
				if (string.IsNullOrWhiteSpace(name)) return Fail("Name required");
				if (!int.TryParse(Str(body, "charater"), out int type) || !data.settings.startingCharacters.Contains(type))
					return Fail("Unknown character");
				var u = new User { id = (++lastId).ToString(), name = name, login = NewLogin(), token = Guid.NewGuid().ToString("N"),
					songs = data.songs.Where(s => s.free).Select(s => s.id).ToList() };
				u.characters.Add(new Character { id = (++lastId).ToString(), type = type.ToString() });
				users.Add(u);
				return Account(u, "Sign up success");
			}
			case "appUserRestore": {
				var code = Str(body, "restoreCode")?.Trim();
				var u = users.FirstOrDefault(x => x.login != null && string.Equals(x.login, code, StringComparison.OrdinalIgnoreCase));
				return u == null ? Fail("Invalid restore code") : Account(u, "Restore success");
			}
			case "appUserSignIn": case "getRestoreCode": case "appGetNews": case "getSongPattern": case "resultSubmit":
			case "getShopPackages": case "shopPurchase": case "getRanking":
				break;
			default:
				return null;
			}

			var token = Str(body, "token");
			var user = users.FirstOrDefault(x => x.token != null && x.token == token);
			if (user == null) return Fail("Invalid token");
			switch (method) {
			case "appUserSignIn":
				return Account(user, "Login success");
			case "getRestoreCode":
				return new { code = 1, message = "OK", restoreCode = user.login };
			case "appGetNews": {
				// titleSC "1" the first time (news not shown yet), "0" after.
				var answer = new { code = 1, message = "OK", news = new[] { new { titleTC = host + "/news", titleSC = user.newsSeen ? "0" : "1" } } };
				user.newsSeen = true;
				return answer;
			}
			case "getShopPackages":
				return new { code = 1, message = "OK", packages = data.packages.Select(p => new {
					p.packageId, p.packageName, p.androidItemID, p.status, isPurchased = user.packages.Contains(p.packageId) ? "true" : "false",
					p.release_date, characterCount = p.characters.Count, p.characters,
					songs = p.songs.Select(id => data.songs.First(s => s.id == id)).Select(s => new {
						s.name, s.assetbundle_file, resource_preview = s.resource_name + "_preview" }).ToList() }).ToList() };
			case "shopPurchase": {
				var p = data.packages.FirstOrDefault(x => x.packageId == Str(body, "packageId"));
				if (p == null) return Fail("Package not found");
				if (p.status != "1") return Fail("Package not on sale");
				if (!Receipt(Str(body, "receipt"), p.androidItemID)) return Fail("Invalid receipt");
				if (user.packages.Contains(p.packageId)) return Fail("Duplicated Purchase!");
				user.packages.Add(p.packageId);
				user.songs.AddRange(p.songs.Except(user.songs));
				foreach (var type in p.characters.Select(t => t.ToString()).Where(t => !user.characters.Any(c => c.type == t)))
					user.characters.Add(new Character { id = (++lastId).ToString(), type = type });
				return new { code = 1, message = "Purchase success", songs = Songs(user), characters = Characters(user) };
			}
			}

			// The rest are about one song and difficulty.
			var song = data.songs.FirstOrDefault(s => s.id == Str(body, "song_id"));
			if (song == null) return Fail("Song not found");
			var diff = Difficulties.FirstOrDefault(d => d.Equals(Str(body, "difficulty"), StringComparison.OrdinalIgnoreCase)
				|| Array.IndexOf(Difficulties, d).ToString() == Str(body, "difficulty"));
			if (diff == null) return Fail("Unknown difficulty");
			var key = song.id + "/" + diff;
			switch (method) {
			case "getSongPattern":
				return new Dictionary<string, object> { ["code"] = 1, ["message"] = "OK", ["id"] = song.id,
					["pattern_" + diff.ToLowerInvariant()] = JsonSerializer.Serialize(song.patterns[diff]) };
			case "resultSubmit": {
				int.TryParse(Str(body, "score"), out int score);
				int.TryParse(Str(body, "characterId"), out int charIndex);
				int old = Score(user, key);
				bool isNew = score > old;
				if (isNew) user.scores[key] = (score, charIndex);
				// Exp goes to the played character (characterId is its type minus one).
				var c = user.characters.FirstOrDefault(x => x.type == (charIndex + 1).ToString());
				if (c != null) AddExp(c, data.settings.expBase + score / data.settings.scorePerExp);
				int high = Math.Max(score, old);
				return new { code = 1, message = "OK", Rank = (1 + users.Count(x => Score(x, key) > high)).ToString(),
					HighScore = high.ToString(), isNewRecord = isNew, characters = Characters(user) };
			}
			default: { // getRanking; character types in rankings are zero-based profile indexes.
				var ranks = users.Where(x => Score(x, key) > 0).OrderByDescending(x => Score(x, key)).ToList();
				int Type(string k) => user.scores.TryGetValue(k, out var s) ? s.type : 0;
				return new { code = 1, message = "OK",
					Ranks = ranks.Take(50).Select(x => new { x.name, score = Score(x, key).ToString(), type = x.scores[key].type.ToString() }).ToList(),
					Me = new { rank = (ranks.IndexOf(user) + 1).ToString(),
						score_easy = Score(user, song.id + "/Easy").ToString(), score_normal = Score(user, song.id + "/Normal").ToString(),
						score_hard = Score(user, song.id + "/Hard").ToString(), character_type_easy = Type(song.id + "/Easy"),
						character_type_normal = Type(song.id + "/Normal"), character_type_hard = Type(song.id + "/Hard") } };
			}
			}
		}

		object Account(User u, string message) => new { code = 1, message,
			me = new { u.id, u.name, u.login, level = u.characters.Max(c => c.level).ToString(), access_token = u.token },
			songs = Songs(u), characters = Characters(u), needUpdate = NeedUpdate };

		IEnumerable<object> Songs(User u) => u.songs.Select(id => data.songs.First(s => s.id == id)).Select(s => new {
			s.id, s.name, s.composer, s.description, s.level_easy, s.level_normal, s.level_hard,
			score_easy = Score(u, s.id + "/Easy").ToString(), score_normal = Score(u, s.id + "/Normal").ToString(),
			score_hard = Score(u, s.id + "/Hard").ToString(), s.assetbundle_file, s.resource_name, s.itunes_id,
			s.needWatchAd, s.watch_ad_free_time }).ToList();

		IEnumerable<object> Characters(User u) => u.characters.Select(c => new {
			c.id, c.type, level = c.level.ToString(), exp = c.exp.ToString(), expLevelUp = ExpLevelUp(c.level).ToString() }).ToList();

		/// <summary>Level L needs expPerLevel × L exp; the top level needs none ("0").</summary>
		int ExpLevelUp(int level) => level >= data.settings.maxLevel ? 0 : data.settings.expPerLevel * level;

		void AddExp(Character c, int exp)
		{
			c.exp += exp;
			while (c.level < data.settings.maxLevel && c.exp >= ExpLevelUp(c.level)) {
				c.exp -= ExpLevelUp(c.level);
				c.level++;
			}
			if (c.level >= data.settings.maxLevel) c.exp = 0;
		}

		static int Score(User u, string key) => u.scores.TryGetValue(key, out var s) ? s.score : 0;

		string NewLogin()
		{
			const string letters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
			string code;
			do code = new string(Enumerable.Range(0, 14).Select(_ => letters[Random.Shared.Next(letters.Length)]).ToArray());
			while (users.Any(x => x.login == code));
			return code;
		}

		static object Fail(string message) => new { code = 0, message };

		/// <summary>Whether a receipt is one the store stand-in writes for the product: {"Store":"StandIn","TransactionID":..,"Payload":productId}.</summary>
		static bool Receipt(string receipt, string productId)
		{
			try {
				var r = JsonDocument.Parse(receipt ?? "").RootElement;
				return Str(r, "Store") == "StandIn" && !string.IsNullOrEmpty(Str(r, "TransactionID")) && Str(r, "Payload") == productId;
			} catch (JsonException) { return false; }
		}

		/// <summary>A field of the request as text (numbers too), null when missing.</summary>
		static string Str(JsonElement body, string name) =>
			body.ValueKind == JsonValueKind.Object && body.TryGetProperty(name, out var v)
				? (v.ValueKind == JsonValueKind.String ? v.GetString() : v.ValueKind == JsonValueKind.Null ? null : v.GetRawText())
				: null;
	}

	class User
	{
		public string id, name, login, token;
		public bool newsSeen;
		public List<string> songs = new List<string>();
		public List<Character> characters = new List<Character>();
		public HashSet<string> packages = new HashSet<string>();
		/// <summary>High score and zero-based character type per "songId/Difficulty".</summary>
		public Dictionary<string, (int score, int type)> scores = new Dictionary<string, (int score, int type)>();
	}

	class Character
	{
		public string id, type;
		public int level = 1, exp;
	}

	/// <summary>The shape of data.json.</summary>
	class Data
	{
		public Settings settings;
		public List<Song> songs;
		public List<Package> packages;
		public List<Rival> rivals;
	}

	class Settings
	{
		public string needUpdate;
		public List<int> startingCharacters;
		public int expBase, scorePerExp, expPerLevel, maxLevel;
	}

	/// <summary>One song: length and preview_length in seconds, patterns as NotesModel JSON per difficulty.</summary>
	class Song
	{
		public string id, name, composer, artist, description, level_easy, level_normal, level_hard;
		public string assetbundle_file, resource_name, itunes_id;
		public List<string> tracks;
		public float length, preview_length, watch_ad_free_time;
		public bool free, needWatchAd;
		public Dictionary<string, JsonElement> patterns;
	}

	class Package
	{
		public string packageId, packageName, androidItemID, status;
		public long release_date;
		public List<int> characters;
		public List<string> songs;
	}

	class Rival
	{
		public string name;
		public int type;
		public Dictionary<string, int> scores;
	}
}
