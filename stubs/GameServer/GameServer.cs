// Stands in for the game's server: an HttpListener on 127.0.0.1 answering the JSON that API.Connector posts
// to baseUrl_ + "<endpoint>", from one player's state seeded from seed.json beside this assembly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
	/// <summary>Answers one endpoint: reads the request, changes the state, returns the reply's fields.</summary>
	public delegate JsonObject Handler(Request _req);

	/// <summary>An endpoint: its handler, and whether it needs a logged-in access_info.</summary>
	public sealed class Endpoint
	{
		public Handler Handler { get; set; }
		public bool NeedsLogin { get; set; }
	}

	/// <summary>A refusal: answered as result_info { code 2, err_code, err_msg }.</summary>
	public sealed class ServerError : Exception
	{
		public int ErrCode { get; }

		public ServerError(int _errCode, string _message) : base(_message)
		{
			ErrCode = _errCode;
		}
	}

	/// <summary>One posted request.</summary>
	public sealed class Request
	{
		/// <summary>The posted JSON (access_info, when sent, is one of its members).</summary>
		public JsonObject Body { get; set; }
		public ServerState State { get; set; }
		public PlayerState Player => State.Player;

		public int Int(string _key)
		{
			JsonNode node = Body[_key];
			return node == null ? 0 : node.GetValue<int>();
		}

		public string Str(string _key)
		{
			JsonNode node = Body[_key];
			return node == null ? string.Empty : node.GetValue<string>();
		}
	}

	public sealed class GameServer
	{
		private readonly string statePath_;
		private readonly object sync_ = new object();
		private HttpListener listener_;
		private Thread thread_;

		/// <summary>Endpoint path (without leading '/') → its handler. Each Handlers/*.cs adds its own.</summary>
		public Dictionary<string, Endpoint> Endpoints { get; } = new Dictionary<string, Endpoint>();

		/// <summary>The state the handlers change; tests read and change it between requests.</summary>
		public ServerState State { get; private set; }

		/// <summary>"http://127.0.0.1:PORT/": the game appends the endpoint to it as Connector does to baseUrl_.</summary>
		public string BaseUrl { get; private set; }

		public int Port { get; private set; }

		/// <summary>
		/// The clock and the random seed a server takes at its start: null, the real clock and an unseeded roll. A test sets
		/// them before the start, so that the rules of time (stamina, the daily login bonus, the other players' answers) and of
		/// chance (the gamble) run as the test says.
		/// </summary>
		public static Func<DateTimeOffset> Clock { get; set; }
		public static int? RandomSeed { get; set; }

		/// <summary>seed.json beside the assembly.</summary>
		public static string SeedPath => Path.Combine(AppContext.BaseDirectory, "seed.json");

		/// <summary>A server whose state lives only in memory.</summary>
		public GameServer() : this(null)
		{
		}

		/// <summary>A server that keeps its player in _statePath between runs (seeded when the file is missing).</summary>
		public GameServer(string _statePath)
		{
			statePath_ = _statePath;
			State = Seeded();
			if (statePath_ != null && File.Exists(statePath_))
			{
				State.LoadSaved(statePath_);
			}
			// every handler class (Handlers/*.cs) registers its endpoints through its static Register(GameServer)
			foreach (Type type in typeof(GameServer).Assembly.GetTypes())
			{
				System.Reflection.MethodInfo register = type.GetMethod("Register", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static, null, new[] { typeof(GameServer) }, null);
				if (register != null)
				{
					register.Invoke(null, new object[] { this });
				}
			}
		}

		/// <summary>Adds or replaces an endpoint.</summary>
		public void Add(string _path, Handler _handler, bool _needsLogin = true)
		{
			Endpoints[_path] = new Endpoint { Handler = _handler, NeedsLogin = _needsLogin };
		}

		/// <summary>Throws the state away and seeds it again.</summary>
		public void Reset()
		{
			lock (sync_)
			{
				State = Seeded();
				Save();
			}
		}

		/// <summary>A fresh state from the seed, on the clock and dice set for the start.</summary>
		private static ServerState Seeded()
		{
			ServerState state = ServerState.FromSeed(SeedPath);
			state.Clock = Clock ?? (() => DateTimeOffset.UtcNow);
			state.Random = RandomSeed.HasValue ? new Random(RandomSeed.Value) : new Random();
			return state;
		}

		/// <summary>Listens on _port, or on a free port when it is 0.</summary>
		public void Start(int _port = 0)
		{
			for (int attempt = 0; ; attempt++)
			{
				int port = _port != 0 ? _port : FreePort();
				HttpListener listener = new HttpListener();
				listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
				try
				{
					listener.Start();
				}
				catch (HttpListenerException) when (attempt < 10)
				{
					listener.Close();
					if (_port != 0)
					{
						Thread.Sleep(100);
					}
					continue;
				}
				listener_ = listener;
				BaseUrl = "http://127.0.0.1:" + port + "/";
				Port = port;
				break;
			}
			thread_ = new Thread(Serve) { IsBackground = true, Name = "GameServer" };
			thread_.Start();
		}

		public void Stop()
		{
			if (listener_ == null)
			{
				return;
			}
			listener_.Close();
			thread_.Join();
			listener_ = null;
			thread_ = null;
		}

		private static int FreePort()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		private void Serve()
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = listener_.GetContext();
				}
				catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
				{
					return;
				}
				try
				{
					Answer(context);
				}
				catch (Exception e)
				{
					Console.Error.WriteLine("GameServer: " + e);
				}
			}
		}

		private void Answer(HttpListenerContext _context)
		{
			// "/war/battle/withdraw" arrives as "//war/battle/withdraw": the path is the endpoint without its slashes
			string path = _context.Request.Url.AbsolutePath.Trim('/');
			string body;
			using (StreamReader reader = new StreamReader(_context.Request.InputStream, Encoding.UTF8))
			{
				body = reader.ReadToEnd();
			}

			JsonObject reply;
			lock (sync_)
			{
				reply = Handle(path, body);
				Save();
			}
			HttpListenerResponse response = _context.Response;
			byte[] bytes = Encoding.UTF8.GetBytes(reply.ToJsonString(ServerState.JsonOptions));
			response.ContentType = "application/json; charset=utf-8";
			response.ContentLength64 = bytes.Length;
			response.OutputStream.Write(bytes, 0, bytes.Length);
			response.Close();
		}

		/// <summary>The reply to a request: the handler's fields and result_info, or a refusal.</summary>
		private JsonObject Handle(string _path, string _body)
		{
			Endpoint endpoint;
			if (!Endpoints.TryGetValue(_path, out endpoint))
			{
				// not written yet: refused at once, where a missing page would leave the game waiting out its time-out
				Console.Error.WriteLine("GameServer: no endpoint " + _path);
				return Refusal(ErrorCode.InternalError, "サーバーエラーが発生しました。");
			}
			try
			{
				Request req = new Request { Body = JsonNode.Parse(_body).AsObject(), State = State };
				if (endpoint.NeedsLogin)
				{
					CheckAccessInfo(req);
				}
				State.PassTime();
				JsonObject reply = endpoint.Handler(req) ?? new JsonObject();
				State.PassTime();
				reply["result_info"] = new JsonObject { ["code"] = ResultCode.Success };
				return reply;
			}
			catch (ServerError e)
			{
				return Refusal(e.ErrCode, e.Message);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("GameServer: " + _path + ": " + e);
				return Refusal(ErrorCode.InternalError, "サーバーエラーが発生しました。");
			}
		}

		private static JsonObject Refusal(int _errCode, string _message)
		{
			return new JsonObject
			{
				["result_info"] = new JsonObject { ["code"] = ResultCode.Refused, ["err_code"] = _errCode, ["err_msg"] = _message },
			};
		}

		/// <summary>access_info must carry the player's id and the session key of its last login.</summary>
		private static void CheckAccessInfo(Request _req)
		{
			JsonObject access = _req.Body["access_info"] as JsonObject;
			PlayerState player = _req.Player;
			if (access == null || string.IsNullOrEmpty(player.SessionKey)
				|| (int?)access["user_id"] != player.UserId || (string)access["session_key"] != player.SessionKey)
			{
				throw new ServerError(ErrorCode.InvalidAccessInfo, "ログイン情報が正しくありません。");
			}
		}

		private void Save()
		{
			if (statePath_ != null)
			{
				State.Save(statePath_);
			}
		}
	}
}
