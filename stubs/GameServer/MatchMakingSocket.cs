// Stand-in for the game's PvP matchmaking socket (a Socket.IO v5 server over Engine.IO v4, WebSocket transport only):
// a player joins the queue of the /matchmaking namespace with the query the game's MatchMakingSocketController sends
// (token, hero, weapon, has_betting) and is paired with the next player of the same betting choice.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class ArenaMatch
    {
        public int id;
        public bool has_betting;
        public string host;
        public int port;
        public List<ArenaPlayer> players = new List<ArenaPlayer>();
    }

    public class ArenaPlayer
    {
        public int user_id, team, position;
        public string hero, weapon;
    }

    public partial class ServerState
    {
        public readonly Dictionary<int, ArenaMatch> Matches = new Dictionary<int, ArenaMatch>();
        // The players waiting for a match, per betting choice, in the order they joined.
        public readonly Dictionary<bool, List<ArenaPlayer>> ArenaQueues = new Dictionary<bool, List<ArenaPlayer>> { [false] = new List<ArenaPlayer>(), [true] = new List<ArenaPlayer>() };
    }

    public static class MatchMakingSocket
    {
        public const string Namespace = "/matchmaking";
        public const int PlayersPerMatch = 2, PingInterval = 25000, PingTimeout = 20000;

        private class Client
        {
            public WebSocket Socket;
            public readonly SemaphoreSlim Sending = new SemaphoreSlim(1, 1);
            public ArenaPlayer Queued;
            public bool Betting;
        }

        public static void Map(WebApplication app, ServerState state)
        {
            var queued = new Dictionary<ArenaPlayer, Client>();
            app.UseWebSockets();
            app.Map("/socket.io", (RequestDelegate)(async ctx =>
            {
                // An Engine.IO server also accepts the polling transport and upgrades from it.
                // Here any request that is not a direct WebSocket connection with EIO=4 gets a
                // 400, so the client has to be set to WebSocket only.
                if (ctx.Request.Query["EIO"] != "4" || ctx.Request.Query["transport"] != "websocket" || !ctx.WebSockets.IsWebSocketRequest)
                {
                    ctx.Response.StatusCode = 400;
                    await ctx.Response.WriteAsync("{\"code\":3,\"message\":\"Bad request\"}");
                    return;
                }
                var client = new Client { Socket = await ctx.WebSockets.AcceptWebSocketAsync() };
                string sid = Guid.NewGuid().ToString("N");
                await Send(client, "0" + JsonConvert.SerializeObject(new { sid, upgrades = new string[0], pingInterval = PingInterval, pingTimeout = PingTimeout, maxPayload = 1000000 }));
                // Closed by the client, or by the server stopping.
                using var closed = CancellationTokenSource.CreateLinkedTokenSource(ctx.RequestAborted, app.Lifetime.ApplicationStopping);
                // Only pings are sent here. Unlike an Engine.IO server, nothing closes the
                // connection when the client's pong fails to arrive within pingTimeout.
                _ = Ping(client, closed.Token);
                try
                {
                    string packet;
                    while ((packet = await Receive(client.Socket, closed.Token)) != null && packet != "1")
                    {
                        // Only ping, namespace connect and namespace disconnect packets are
                        // handled. Event packets ("42") and any others are read and dropped, where
                        // a Socket.IO server passes events to its listeners.
                        if (packet == "2") await Send(client, "3");
                        else if (packet.StartsWith("40")) await Join(client, NamespaceOf(packet), sid, ctx);
                        else if (packet.StartsWith("41")) await SendAll(Leave(client));
                    }
                }
                catch (WebSocketException) { }
                catch (OperationCanceledException) { }
                finally
                {
                    closed.Cancel();
                    await SendAll(Leave(client));
                    if (client.Socket.State == WebSocketState.Open)
                        await client.Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                }
            }));

            async Task Join(Client client, string ns, string sid, HttpContext ctx)
            {
                if (ns != Namespace)
                {
                    await Send(client, $"44{ns},{{\"message\":\"Invalid namespace\"}}");
                    return;
                }
                var query = ctx.Request.Query;
                var outgoing = new List<(Client, string)>();
                lock (state)
                {
                    var player = state.PlayerByToken(query["token"]);
                    if (player == null) outgoing.Add((client, $"44{ns},{{\"message\":\"Unauthorized: missing or unknown access token\"}}"));
                    else if (client.Queued == null)
                    {
                        // The connect answer reuses the Engine.IO sid, whereas a Socket.IO v5
                        // server gives each namespace connection its own socket id.
                        outgoing.Add((client, $"40{ns},{JsonConvert.SerializeObject(new { sid })}"));
                        bool.TryParse(query["has_betting"], out client.Betting);
                        var queue = state.ArenaQueues[client.Betting];
                        // A player queues once: a new connection takes the place of an earlier one.
                        foreach (var earlier in queue.Where(p => p.user_id == player.id).ToList()) Dequeue(queue, earlier);
                        client.Queued = new ArenaPlayer { user_id = player.id, hero = query["hero"], weapon = query["weapon"] };
                        queue.Add(client.Queued);
                        queued[client.Queued] = client;
                        outgoing.AddRange(QueueChanged(queue));
                        if (queue.Count >= PlayersPerMatch)
                        {
                            var match = new ArenaMatch { id = state.NewId(), has_betting = client.Betting, host = ctx.Connection.LocalIpAddress?.ToString(), port = ctx.Connection.LocalPort };
                            foreach (var p in queue.Take(PlayersPerMatch).ToList())
                            {
                                p.team = p.position = match.players.Count;
                                match.players.Add(p);
                                outgoing.Add((Dequeue(queue, p), Event("match:created", new { match_id = match.id, match.host, match.port })));
                            }
                            state.Matches[match.id] = match;
                        }
                    }
                }
                await SendAll(outgoing);
            }

            // The client's place in its queue is given up; the players still waiting are told.
            List<(Client, string)> Leave(Client client)
            {
                lock (state)
                {
                    if (client.Queued == null) return new List<(Client, string)>();
                    var queue = state.ArenaQueues[client.Betting];
                    Dequeue(queue, client.Queued);
                    return QueueChanged(queue);
                }
            }

            // Takes the player out of its queue; answers the client that held the place.
            Client Dequeue(List<ArenaPlayer> queue, ArenaPlayer player)
            {
                queue.Remove(player);
                queued.Remove(player, out var client);
                client.Queued = null;
                return client;
            }

            List<(Client, string)> QueueChanged(List<ArenaPlayer> queue)
            {
                string text = Event("queue:player_changes", new { current = queue.Count, max = PlayersPerMatch });
                return queue.Select(p => (queued[p], text)).ToList();
            }
        }

        private static string Event(string name, object payload) => $"42{Namespace}," + JsonConvert.SerializeObject(new object[] { name, payload });

        // "40/ns,{auth}" or "40{auth}" (the main namespace "/").
        private static string NamespaceOf(string packet)
        {
            string rest = packet.Substring(2);
            if (!rest.StartsWith("/")) return "/";
            int end = rest.IndexOfAny(new[] { ',', '?' });
            return end < 0 ? rest : rest.Substring(0, end);
        }

        private static async Task Ping(Client client, CancellationToken closed)
        {
            try
            {
                while (true)
                {
                    await Task.Delay(PingInterval, closed);
                    await Send(client, "2");
                }
            }
            catch (OperationCanceledException) { }
            catch (WebSocketException) { }
        }

        private static async Task SendAll(List<(Client client, string text)> outgoing)
        {
            foreach (var (client, text) in outgoing)
            {
                try { await Send(client, text); }
                catch (WebSocketException) { }
            }
        }

        private static async Task Send(Client client, string text)
        {
            await client.Sending.WaitAsync();
            try
            {
                if (client.Socket.State == WebSocketState.Open)
                    await client.Socket.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, CancellationToken.None);
            }
            finally { client.Sending.Release(); }
        }

        // The next text message, or null once the client closes.
        private static async Task<string> Receive(WebSocket socket, CancellationToken closed)
        {
            var buffer = new byte[4096];
            var message = new List<byte>();
            while (true)
            {
                var result = await socket.ReceiveAsync(buffer, closed);
                if (result.MessageType == WebSocketMessageType.Close) return null;
                message.AddRange(buffer.Take(result.Count));
                if (result.EndOfMessage) return Encoding.UTF8.GetString(message.ToArray());
            }
        }
    }
}
