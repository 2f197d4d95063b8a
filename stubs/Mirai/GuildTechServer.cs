// Stand-in for the Mirai backend's side that the game maker's own server calls (GuildTech for game servers): the same
// in-memory world the SDK stand-in serves (MiraiWorld.cs), so the game server and the SDK see one guild the same way.
// The game server reads a guild, its seats and its join requests, answers the requests, takes a kicked member's seat,
// keeps the guild's level in its metadata, writes its game events into the guild's history and scores its own
// leaderboards (a guild season's trophies).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Mirai
{
    public static class GuildTechServer
    {
        // The guild by id; null when Mirai holds none.
        public static GuildData Guild(string guildId) => Locked(() => Find(guildId)?.data);

        // The Mirai users holding a seat of the guild (not the seats on sale).
        public static List<string> Seats(string guildId) => Locked(() => Find(guildId)?.members.ToList() ?? new List<string>());

        // The guild where the user holds a seat; null when he holds none.
        public static string GuildOfUser(string userId) => Locked(() => MiraiWorld.Guilds.FirstOrDefault(g => g.members.Contains(userId))?.data._id);

        // The requests to join the guild, each with its status (pending, approved, rejected, cancelled).
        public static List<RequestJoinGuild> Requests(string guildId) => Locked(() => Find(guildId)?.requests.ToList() ?? new List<RequestJoinGuild>());

        // The owner's answer to the user's pending request: approved, the user may buy a seat.
        public static void Answer(string guildId, string userId, bool approved) => Locked(() =>
        {
            foreach (var r in Find(guildId).requests.Where(r => r.user == userId && r.status == "pending"))
                r.status = approved ? "approved" : "rejected";
        });

        // A kicked member loses his seat.
        public static void Kick(string guildId, string userId) => Locked(() =>
        {
            var g = Find(guildId);
            g.members.Remove(userId);
            MiraiWorld.Sync(g);
        });

        public static void SetMetadata(string guildId, string key, JToken value) => Locked(() => ((JObject)Find(guildId).data.metadata)[key] = value);

        // A game event in the guild's history ("game-event", its action and details in the metadata), by the user it concerns.
        public static void GameEvent(string guildId, string userId, string action, object details = null) => Locked(() =>
        {
            var metadata = details == null ? new JObject() : JObject.FromObject(details);
            metadata["action"] = action;
            MiraiWorld.Record(Find(guildId), MiraiWorld.Accounts[userId], "game-event", 0, 0, metadata);
        });

        // One backend, one lock: the game server lends the lock it answers under, so that neither side waits on the other.
        public static object Gate { set => MiraiWorld.Gate = value; }

        // A leaderboard the game server scores: each guild's score by its id (asked under the game server's lock).
        public static void Board(string id, string name, Func<string, double> score)
        {
            MiraiWorld.Boards[id] = name;
            MiraiWorld.ServerScores[id] = score;
        }

        private static T Locked<T>(Func<T> body)
        {
            lock (MiraiWorld.Gate) return body();
        }

        private static void Locked(Action body) => Locked(() => { body(); return true; });

        private static MiraiWorld.Guild Find(string guildId) => MiraiWorld.Guilds.FirstOrDefault(g => g.data._id == guildId);
    }
}
