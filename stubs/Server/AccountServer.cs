// Stand-in for the game's account web server (not reachable here): answers the client's POST
// commands on http://127.0.0.1:<port>/<command> with JSON, keeps the accounts in a JSON file and
// the sessions in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;

namespace Server
{
	public class AccountServer : IDisposable
	{
		// The client's BelnotiaErrorType values, and 108 for an expired or unknown session.
		const int _UserNotExist = 101, _UserNotRegistered = 102, _UserAlreadyRegistered = 103;
		const int _ProfileCorrupted = 104, _AuthFailed = 105, _LogicError = 106, _SessionExpired = 108;

		static readonly HashSet<string> _KnownCommands = new HashSet<string>
		{
			"register_simple", "login_simple", "register_social", "login_social", "start_battle",
			"get_user_rating", "get_leaderboard", "update_rating_score", "save_profile", "billing_verify"
		};
		static readonly JsonSerializerOptions _FileOptions = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		static readonly JsonSerializerOptions _AnswerOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		class Account
		{
			public int UserId;
			public string Nickname, DeviceId;
			public int Platform;
			// NetworkType and NetworkUserId are set only for the accounts made by register_social.
			public int? NetworkType;
			public string NetworkUserId, Profile, ProfileHash;
			public int ProfileVersion, Rating, Games, Wins;
		}

		class Failure : Exception
		{
			public readonly int Code;

			public Failure(int code, string message) : base(message)
			{
				Code = code;
			}
		}

		readonly string _DataFile;
		readonly object _Lock = new object();
		readonly List<Account> _Accounts = new List<Account>();
		readonly Dictionary<string, (int UserId, DateTime Created)> _Sessions = new Dictionary<string, (int UserId, DateTime Created)>();
		readonly List<string> _Commands = new List<string>();
		TimeSpan _SessionLifetime = TimeSpan.FromMinutes(30);
		HttpListener _Listener;
		Thread _Thread;
		int _Port;

		public AccountServer(string dataFile)
		{
			_DataFile = dataFile;
			string text = File.Exists(dataFile) ? File.ReadAllText(dataFile) : string.Empty;
			if (text.Trim().Length > 0) _Accounts = JsonSerializer.Deserialize<List<Account>>(text, _FileOptions) ?? _Accounts;
		}

		public int Port
		{
			get { return _Port; }
		}

		public TimeSpan SessionLifetime
		{
			get { lock (_Lock) return _SessionLifetime; }
			set { lock (_Lock) _SessionLifetime = value; }
		}

		public List<string> Commands
		{
			get { return _Commands; }
		}

		public int Start()
		{
			lock (_Lock)
			{
				if (_Listener != null) return _Port;
				HttpListener listener = _Port != 0 ? Listen(_Port) : null;
				for (int attempt = 0; listener == null; attempt++)
				{
					if (attempt == 10) throw new InvalidOperationException("AccountServer: no free port on 127.0.0.1");
					listener = Listen(FreePort());
				}
				_Listener = listener;
				_Thread = new Thread(() => Serve(listener)) { IsBackground = true, Name = "AccountServer" };
				_Thread.Start();
				return _Port;
			}
		}

		public void Stop()
		{
			HttpListener listener;
			Thread thread;
			lock (_Lock)
			{
				listener = _Listener;
				thread = _Thread;
				_Listener = null;
				_Thread = null;
			}
			if (listener == null) return;
			listener.Close();
			thread.Join(5000);
		}

		public void ExpireSessions()
		{
			lock (_Lock)
			{
				_Sessions.Clear();
			}
		}

		public void Dispose()
		{
			Stop();
		}

		HttpListener Listen(int port)
		{
			var listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			try
			{
				listener.Start();
			}
			catch (Exception)
			{
				listener.Close();
				return null;
			}
			_Port = port;
			return listener;
		}

		static int FreePort()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		void Serve(HttpListener listener)
		{
			while (listener.IsListening)
			{
				try
				{
					Respond(listener.GetContext());
				}
				catch (Exception)
				{
					// Stopped, or the caller went away.
				}
			}
		}

		void Respond(HttpListenerContext context)
		{
			string command = context.Request.Url.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries).LastOrDefault() ?? string.Empty;
			lock (_Commands) _Commands.Add(command);
			bool known = _KnownCommands.Contains(command);
			JsonObject answer = Error(404, "Unknown command '" + command + "'");
			try
			{
				if (known)
				{
					Dictionary<string, string> form = ReadForm(context.Request);
					lock (_Lock) answer = Execute(command, form);
				}
			}
			catch (Failure failure)
			{
				answer = Error(failure.Code, failure.Message);
			}
			catch (Exception e)
			{
				answer = Error(_LogicError, e.Message);
			}
			byte[] bytes = Encoding.UTF8.GetBytes(answer.ToJsonString(_AnswerOptions));
			HttpListenerResponse response = context.Response;
			response.StatusCode = known ? 200 : 404;
			response.ContentType = "application/json";
			response.ContentLength64 = bytes.Length;
			response.OutputStream.Write(bytes, 0, bytes.Length);
			response.Close();
		}

		JsonObject Execute(string command, Dictionary<string, string> form)
		{
			Field(form, "pid");
			Field(form, "app_id");
			Field(form, "sig");
			switch (command)
			{
				case "register_simple": return Register(form, false);
				case "register_social": return Register(form, true);
				case "login_simple":
				{
					int userId = Int(form, "user_id");
					Field(form, "device_id");
					Int(form, "platform");
					Account account = _Accounts.Find(a => a.UserId == userId);
					if (account == null) throw new Failure(_UserNotExist, "User " + userId + " does not exist");
					return Login(account);
				}
				case "login_social":
				{
					int networkType = Int(form, "network_type");
					string networkUserId = Social(form);
					Account account = _Accounts.Find(a => a.NetworkType == networkType && a.NetworkUserId == networkUserId);
					if (account == null) throw new Failure(_UserNotRegistered, "User is not registered in network " + networkType);
					return Login(account);
				}
			}
			string sid;
			(int UserId, DateTime Created) session;
			form.TryGetValue("sid", out sid);
			bool live = sid != null && _Sessions.TryGetValue(sid, out session) && DateTime.UtcNow - session.Created < _SessionLifetime;
			Account caller = live ? _Accounts.Find(a => a.UserId == _Sessions[sid].UserId) : null;
			if (caller == null) throw new Failure(_SessionExpired, "Session expired");
			JsonObject answer = Success(sid);
			switch (command)
			{
				case "save_profile":
					CheckProfile(form, caller);
					Save();
					break;
				case "get_user_rating":
					foreach (KeyValuePair<string, JsonNode> pair in Entry(caller, Ranking().IndexOf(caller) + 1)) answer[pair.Key] = pair.Value.DeepClone();
					break;
				case "update_rating_score":
					int delta = Int(form, "rating_score"), result = Int(form, "battle_result");
					caller.Rating += delta;
					caller.Games++;
					caller.Wins += result == 0 ? 1 : 0;
					Save();
					answer["current_rating_score"] = caller.Rating;
					break;
				case "get_leaderboard":
					int start = Math.Max(0, Int(form, "start_position")), count = Math.Max(0, Int(form, "number_to_display"));
					List<Account> ranking = Ranking();
					var board = new JsonArray();
					for (int i = start; i < ranking.Count && i - start < count; i++) board.Add(Entry(ranking[i], i + 1));
					answer["client"] = Entry(caller, ranking.IndexOf(caller) + 1);
					answer["leaderboard"] = board;
					break;
				case "billing_verify":
					Field(form, "verify_info");
					if (Field(form, "product_id").Length == 0 || Field(form, "transaction_id").Length == 0) throw new Failure(_LogicError, "Empty product or transaction id");
					break;
			}
			return answer;
		}

		JsonObject Register(Dictionary<string, string> form, bool social)
		{
			var account = new Account
			{
				DeviceId = Field(form, "device_id"),
				Platform = Int(form, "platform"),
				ProfileVersion = Int(form, "profile_version")
			};
			if (social)
			{
				account.NetworkType = Int(form, "network_type");
				account.NetworkUserId = Social(form);
				if (_Accounts.Any(a => a.NetworkType == account.NetworkType && a.NetworkUserId == account.NetworkUserId)) throw new Failure(_UserAlreadyRegistered, "User is already registered in network " + account.NetworkType);
			}
			CheckProfile(form, account);
			account.UserId = _Accounts.Count == 0 ? 1 : _Accounts.Max(a => a.UserId) + 1;
			_Accounts.Add(account);
			Save();
			JsonObject answer = Success(NewSession(account));
			answer["user_id"] = account.UserId;
			return answer;
		}

		// A stored profile that no longer matches the hash it was saved with is corrupted.
		JsonObject Login(Account account)
		{
			if (Sha1(account.Profile) != account.ProfileHash) throw new Failure(_ProfileCorrupted, "Stored profile is corrupted");
			JsonObject answer = Success(NewSession(account));
			answer["user_id"] = account.UserId;
			answer["profile_version"] = account.ProfileVersion;
			answer["user_profile"] = account.Profile;
			return answer;
		}

		// Reads nickname, profile_version, profile and profile_hash into the account: the hash must be
		// the upper-case hex SHA-1 of the profile's UTF-8 bytes, as the client's GetSha1 makes it.
		static void CheckProfile(Dictionary<string, string> form, Account account)
		{
			string nickname = Field(form, "nickname"), profile = Field(form, "profile"), hash = Field(form, "profile_hash");
			int version = Int(form, "profile_version");
			if (nickname.Length == 0 || profile.Length == 0) throw new Failure(_AuthFailed, "Empty nickname or profile");
			if (hash != Sha1(profile)) throw new Failure(_ProfileCorrupted, "Profile hash does not match");
			account.Nickname = nickname;
			account.Profile = profile;
			account.ProfileHash = hash;
			account.ProfileVersion = version;
		}

		static string Sha1(string text)
		{
			return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(text ?? string.Empty)));
		}

		static string Social(Dictionary<string, string> form)
		{
			Field(form, "token");
			Field(form, "device_id");
			Int(form, "platform");
			string networkUserId = Field(form, "network_user_id");
			if (networkUserId.Length == 0) throw new Failure(_AuthFailed, "Empty network user id");
			return networkUserId;
		}

		string NewSession(Account account)
		{
			DateTime now = DateTime.UtcNow;
			foreach (string old in _Sessions.Where(s => now - s.Value.Created >= _SessionLifetime).Select(s => s.Key).ToList()) _Sessions.Remove(old);
			string key = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
			_Sessions[key] = (account.UserId, now);
			return key;
		}

		List<Account> Ranking()
		{
			return _Accounts.OrderByDescending(a => a.Rating).ThenBy(a => a.UserId).ToList();
		}

		static JsonObject Entry(Account account, int place)
		{
			return new JsonObject
			{
				["user_id"] = account.UserId,
				["place"] = place,
				["nickname"] = account.Nickname,
				["number_of_wins"] = account.Wins,
				["number_of_games"] = account.Games,
				["rating_score"] = account.Rating
			};
		}

		static JsonObject Success(string sessionKey)
		{
			return new JsonObject { ["errorCode"] = 0, ["session_key"] = sessionKey };
		}

		static JsonObject Error(int code, string message)
		{
			return new JsonObject { ["errorCode"] = code, ["errorMessage"] = message };
		}

		void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_DataFile)));
			string temporary = _DataFile + ".tmp";
			File.WriteAllText(temporary, JsonSerializer.Serialize(_Accounts, _FileOptions), new UTF8Encoding(false));
			File.Move(temporary, _DataFile, true);
		}

		static string Field(Dictionary<string, string> form, string name)
		{
			string value;
			if (!form.TryGetValue(name, out value)) throw new Failure(_LogicError, "Missing field '" + name + "'");
			return value;
		}

		static int Int(Dictionary<string, string> form, string name)
		{
			int value;
			if (!int.TryParse(Field(form, name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value)) throw new Failure(_LogicError, "Field '" + name + "' is not an integer");
			return value;
		}

		// The body's fields, url-encoded or multipart.
		static Dictionary<string, string> ReadForm(HttpListenerRequest request)
		{
			var form = new Dictionary<string, string>();
			byte[] body;
			using (var memory = new MemoryStream())
			{
				request.InputStream.CopyTo(memory);
				body = memory.ToArray();
			}
			string type = request.ContentType ?? string.Empty;
			if (!type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
			{
				foreach (string pair in Encoding.UTF8.GetString(body).Split('&', StringSplitOptions.RemoveEmptyEntries))
				{
					int equals = pair.IndexOf('=');
					form[WebUtility.UrlDecode(equals < 0 ? pair : pair.Substring(0, equals))] = equals < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(equals + 1));
				}
				return form;
			}
			string boundary = type.Split(';').Select(p => p.Trim()).FirstOrDefault(p => p.StartsWith("boundary=", StringComparison.OrdinalIgnoreCase));
			if (boundary == null) throw new Failure(_LogicError, "Multipart form without boundary");
			// Latin-1 keeps every byte as one char, so the parts split cleanly and decode as UTF-8 after.
			string text = Encoding.Latin1.GetString(body);
			foreach (string part in text.Split("--" + boundary.Substring(9).Trim('"')))
			{
				int split = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
				Match name = split < 0 ? Match.Empty : Regex.Match(part.Substring(0, split), ";\\s*name=(?:\"([^\"]*)\"|([^;\\r\\n]*))", RegexOptions.IgnoreCase);
				if (!name.Success) continue;
				string value = part.Substring(split + 4);
				if (value.EndsWith("\r\n", StringComparison.Ordinal)) value = value.Substring(0, value.Length - 2);
				form[name.Groups[1].Success ? name.Groups[1].Value : name.Groups[2].Value.Trim()] = Encoding.UTF8.GetString(Encoding.Latin1.GetBytes(value));
			}
			return form;
		}
	}
}
