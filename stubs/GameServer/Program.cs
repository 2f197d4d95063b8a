// Stand-in for the game's backend server (REST on loopback, in-memory state); answers what the game's API clients ask.
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class GameServerHost
    {
        public const int DefaultPort = 5180;

        // The state of the server started last (tests read it to check what the game changed).
        public static ServerState State { get; private set; }

        public static WebApplication Start(int port, ServerState state = null)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ApplicationName = typeof(GameServerHost).Assembly.GetName().Name });
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
            var app = builder.Build();
            State = state ?? new ServerState();
            var routes = new Routes(app, State);
            AccountRoutes.Map(routes);
            HeroRoutes.Map(routes);
            PlayRoutes.Map(routes);
            ShopMailRoutes.Map(routes);
            GuildRoutes.Map(routes);
            RentingRoutes.MapRenting(app);
            MatchMakingSocket.Map(app, State);
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        // The port of Resources/APIConfig.json's game.devUrl (looked up from the working folder upwards), else 5180.
        public static int ConfiguredPort()
        {
            for (var dir = new DirectoryInfo(Directory.GetCurrentDirectory()); dir != null; dir = dir.Parent)
            {
                var file = Path.Combine(dir.FullName, "Resources", "APIConfig.json");
                if (!File.Exists(file)) continue;
                var url = (string)JObject.Parse(File.ReadAllText(file)).SelectToken("game.devUrl");
                return url != null && Uri.TryCreate(url, UriKind.Absolute, out var uri) ? uri.Port : DefaultPort;
            }
            return DefaultPort;
        }

        public static void Main(string[] args)
        {
            int port = ConfiguredPort();
            int at = Array.IndexOf(args, "--port");
            if (at >= 0 && at + 1 < args.Length) port = int.Parse(args[at + 1]);
            var app = Start(port);
            Console.WriteLine($"Game server stand-in listening on http://127.0.0.1:{port}/ (Ctrl+C to stop)");
            app.WaitForShutdownAsync().GetAwaiter().GetResult();
        }
    }

    // A refusal: answered as {status:false, message, error_code} with the given HTTP status.
    public class ApiError : Exception
    {
        public int Status { get; }
        public ApiError(int status, string message) : base(message) { Status = status; }
        public static ApiError Bad(string message) => new ApiError(400, message);
        public static ApiError NotFound(string message) => new ApiError(404, message);
    }

    // One request as the handlers see it: the caller, the JSON body, route and query values.
    public class Req
    {
        public HttpContext Http;
        public ServerState State;
        public Player Player;
        public JObject Body;

        public string Route(string key) => Convert.ToString(Http.Request.RouteValues[key]);
        public int RouteInt(string key) => int.TryParse(Route(key), out var v) ? v : throw ApiError.Bad($"'{key}' must be a number");
        public string Query(string key) => Http.Request.Query.TryGetValue(key, out var v) ? v.ToString() : null;
        public int QueryInt(string key, int fallback) => int.TryParse(Query(key), out var v) ? v : fallback;
        public bool? QueryBool(string key) => bool.TryParse(Query(key), out var v) ? v : (bool?)null;

        public JToken Token(string key) => Body?[key];
        public string Str(string key) => Token(key)?.Type == JTokenType.Null ? null : (string)Token(key);
        public int Int(string key) => Token(key) == null || Token(key).Type == JTokenType.Null ? throw ApiError.Bad($"'{key}' is required") : (int)Token(key);
        public bool Bool(string key) => Token(key) != null && Token(key).Type != JTokenType.Null && (bool)Token(key);
        public T Get<T>(string key) => Token(key) == null || Token(key).Type == JTokenType.Null ? default : Token(key).ToObject<T>();
        public string Need(string key) => string.IsNullOrEmpty(Str(key)) ? throw ApiError.Bad($"'{key}' is required") : Str(key);
    }

    // Maps handlers; each runs under the state's lock and its result is wrapped as {status, message, error_code, data}.
    public class Routes
    {
        private readonly WebApplication app;
        public readonly ServerState State;

        public Routes(WebApplication app, ServerState state) { this.app = app; State = state; }

        public void Get(string pattern, Func<Req, object> handler, bool auth = true) => Map("GET", pattern, handler, auth);
        public void Post(string pattern, Func<Req, object> handler, bool auth = true) => Map("POST", pattern, handler, auth);

        private void Map(string method, string pattern, Func<Req, object> handler, bool auth)
        {
            app.MapMethods(pattern, new[] { method }, (RequestDelegate)(ctx => Handle(ctx, handler, auth)));
        }

        private async Task Handle(HttpContext ctx, Func<Req, object> handler, bool auth)
        {
            int status = 200;
            object reply;
            try
            {
                string text = await new StreamReader(ctx.Request.Body, Encoding.UTF8).ReadToEndAsync();
                var req = new Req { Http = ctx, State = State, Body = string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text) };
                lock (State)
                {
                    req.Player = State.PlayerByToken(Regex.Replace(ctx.Request.Headers["Authorization"].ToString(), "^Bearer\\s+", ""));
                    if (auth && req.Player == null) throw new ApiError(401, "Unauthorized: missing or unknown access token");
                    if (req.Player != null) State.Regenerate(req.Player);
                    if (req.Player != null) GuildRoutes.Sync(State, req.Player);
                    reply = new { status = true, message = "", error_code = (string)null, data = handler(req) };
                }
            }
            catch (ApiError e)
            {
                status = e.Status;
                reply = new { status = false, message = e.Message, error_code = status == 401 ? "UNAUTHORIZED" : status == 404 ? "NOT_FOUND" : "BAD_REQUEST", data = (object)null };
            }
            catch (JsonException e)
            {
                status = 400;
                reply = new { status = false, message = "Malformed request: " + e.Message, error_code = "BAD_REQUEST", data = (object)null };
            }
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json";
            await ctx.Response.WriteAsync(JsonConvert.SerializeObject(reply));
        }
    }
}
