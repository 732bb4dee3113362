// Stand-in for the game server (/game/<action>): keeps each player's document in memory and
// answers as HttpManager reads it, {"error":0,"data":{...},"timestamp":ms}. A new player starts
// from PlayerDocument.json (the full document PlayerData.UpdateAll reads); each action applies the
// plain effect its name and fields say and answers with the keys UpdateAll reads. The actions are
// the methods marked [Action] in the GameService.*.cs files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;

namespace Server
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ActionAttribute : Attribute
    {
        public string Name { get; private set; }
        public ActionAttribute(string name) { Name = name; }
    }

    /// <summary>An action's caller: the account and its player document (null before createPlayer).</summary>
    public class Caller
    {
        public string Uid;
        public JsonObject Player;
    }

    public partial class GameService : IServiceHandler
    {
        public const int ErrorDuplicateNickname = 2001;
        public const int ErrorNoEnoughCoins = 2006;
        public const int ErrorNoEnoughCash = 2010;
        public const int ErrorNotMeetLevelCondition = 2026;
        public const int ErrorInvalidNickname = 5002;
        public const int ErrorSessionEnded = 5004;
        public const int ErrorBadRequest = 9001;

        readonly UserCenterService m_users;
        readonly string m_dataFolder;
        readonly Dictionary<string, MethodInfo> m_actions = new Dictionary<string, MethodInfo>();
        readonly Dictionary<string, JsonObject> m_playersByUid = new Dictionary<string, JsonObject>();
        readonly Dictionary<string, JsonObject> m_playersById = new Dictionary<string, JsonObject>();

        public GameService(string resourcesFolder, UserCenterService users)
        {
            m_users = users;
            m_dataFolder = Path.Combine(resourcesFolder, "data");
            foreach (MethodInfo m in GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                ActionAttribute a = m.GetCustomAttribute<ActionAttribute>();
                if (a != null) m_actions.Add(a.Name, m);
            }
        }

        /// <summary>The rows of a data table (data/&lt;table&gt;.json).</summary>
        public JsonObject[] Table(string table)
        {
            var root = JsonNode.Parse(File.ReadAllText(Path.Combine(m_dataFolder, table + ".json")));
            return root["root"][table].AsArray().OfType<JsonObject>().ToArray();
        }

        /// <summary>A row of a data table by its id, or null.</summary>
        public JsonObject TableRow(string table, string id)
        {
            return Table(table).FirstOrDefault(r => (string)r["id"] == id);
        }

        /// <summary>Milliseconds added to the real clock: a test moves the server's time of day with it.</summary>
        public static long ClockShift { get; set; }

        /// <summary>A new object id in a player's document.</summary>
        static string NewId(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 8); }

        public static long Now { get { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + ClockShift; } }

        /// <summary>The player's document (the server's state of it), or null.</summary>
        public JsonObject PlayerByUid(string uid)
        {
            return m_playersByUid.TryGetValue(uid, out JsonObject doc) ? doc : null;
        }

        public Reply Handle(string action, string body)
        {
            MethodInfo method;
            if (!m_actions.TryGetValue(action, out method)) return null;
            JsonObject request;
            try { request = JsonNode.Parse(body).AsObject(); }
            catch (Exception) { return Answer(ErrorBadRequest, null); }
            JsonObject command = request["command"] as JsonObject ?? new JsonObject();
            int? uid = m_users.UidOfSessionKey((string)request["header"]?["sk"]);
            if (uid == null) return Answer(ErrorSessionEnded, null);
            var caller = new Caller { Uid = uid.ToString(), Player = Reparsed(PlayerByUid(uid.ToString())) };
            // Every action but the ones that make or look up a player needs the caller's player.
            if (caller.Player == null && method.GetParameters()[0].Name != "anyCaller") return Answer(ErrorBadRequest, null);
            try
            {
                var reply = (Reply)method.Invoke(this, new object[] { caller, command });
                Reparsed(PlayerByUid(caller.Uid));
                return reply;
            }
            catch (TargetInvocationException e) when (e.InnerException is InvalidOperationException || e.InnerException is NullReferenceException || e.InnerException is FormatException)
            {
                // A command without the fields the action needs.
                return Answer(ErrorBadRequest, null);
            }
        }

        /// <summary>The player's document with every number value read anew from its text, so
        /// that it converts to int, long or double alike (a value written as an int would not cast
        /// to long). The objects and arrays stay the same ones.</summary>
        static JsonObject Reparsed(JsonObject player)
        {
            if (player != null) Normalize(player);
            return player;
        }

        static void Normalize(JsonNode node)
        {
            if (node is JsonObject obj)
            {
                foreach (string key in obj.Select(p => p.Key).ToArray())
                {
                    if (obj[key] is JsonValue v) { if (!v.TryGetValue(out System.Text.Json.JsonElement _)) obj[key] = JsonNode.Parse(v.ToJsonString()); }
                    else if (obj[key] != null) Normalize(obj[key]);
                }
            }
            else if (node is JsonArray array)
            {
                for (int i = 0; i < array.Count; i++)
                {
                    if (array[i] is JsonValue v) { if (!v.TryGetValue(out System.Text.Json.JsonElement _)) array[i] = JsonNode.Parse(v.ToJsonString()); }
                    else if (array[i] != null) Normalize(array[i]);
                }
            }
        }

        /// <summary>{"error":code,"data":data,"timestamp":now}.</summary>
        public static Reply Answer(int error, JsonNode data)
        {
            var answer = new JsonObject { ["error"] = error, ["timestamp"] = Now };
            if (data != null) answer["data"] = data;
            return Reply.Text(answer.ToJsonString(), "application/json; charset=utf-8");
        }

        public static Reply Ok(JsonObject data) { return Answer(0, data); }

        [Action("getPlayerByUserCenterId")]
        Reply GetPlayerByUserCenterId(Caller anyCaller, JsonObject command)
        {
            if ((string)command["userCenterId"] != anyCaller.Uid) return Answer(ErrorBadRequest, null);
            if (anyCaller.Player != null) ActNewDay(anyCaller.Player);
            return Ok(anyCaller.Player == null ? new JsonObject() : (JsonObject)anyCaller.Player.DeepClone());
        }

        [Action("getPlayerByPlayerId")]
        Reply GetPlayerByPlayerId(Caller anyCaller, JsonObject command)
        {
            JsonObject other;
            if (!m_playersById.TryGetValue((string)command["playerId"] ?? "", out other)) return Answer(ErrorBadRequest, null);
            return Ok((JsonObject)other.DeepClone());
        }

        [Action("refreshPlayerInfo")]
        Reply RefreshPlayerInfo(Caller caller, JsonObject command)
        {
            return Ok(new JsonObject { ["playerInfo"] = caller.Player["playerInfo"].DeepClone() });
        }

        /// <summary>Payments stay unpaid, so the coins are as they were.</summary>
        [Action("checkPlayerCoins")]
        Reply CheckPlayerCoins(Caller caller, JsonObject command)
        {
            return RefreshPlayerInfo(caller, command);
        }

        [Action("createPlayer")]
        Reply CreatePlayer(Caller anyCaller, JsonObject command)
        {
            string nickName = ((string)command["nickName"] ?? "").Trim();
            string fighterKey = (string)command["fighterKey"] ?? "";
            if (anyCaller.Player != null || (string)command["userCenterId"] != anyCaller.Uid) return Answer(ErrorBadRequest, null);
            if (nickName.Length == 0) return Answer(ErrorInvalidNickname, null);
            if (m_playersById.Values.Any(p => (string)p["playerInfo"]["nickName"] == nickName)) return Answer(ErrorDuplicateNickname, null);
            JsonObject fighterType = TableRow("fighter_type", fighterKey);
            if (fighterType == null) return Answer(ErrorBadRequest, null);

            var doc = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "PlayerDocument.json"))).AsObject();
            string playerId = "p" + anyCaller.Uid;
            JsonObject info = doc["playerInfo"].AsObject();
            info["id"] = playerId;
            info["nickName"] = nickName;
            // The first fighter is the chosen one, with its type's base stats and its own innate
            // missile; the gallery holds both.
            JsonObject fighter = doc["playerFighters"][0].AsObject();
            fighter["fighterKey"] = fighterKey;
            foreach (string stat in new[] { "attack", "defence", "hp", "energy" })
                fighter[stat] = (int)fighterType["base_" + stat];
            string missileKey = (string)fighterType["id_innate_missile"];
            doc["playerMissiles"][0]["missileKey"] = missileKey;
            doc["playerGallery"]["fighterKeys"] = new JsonArray(fighterKey);
            doc["playerGallery"]["missileKeys"] = new JsonArray(missileKey);
            m_playersByUid[anyCaller.Uid] = doc;
            m_playersById[playerId] = doc;
            return Ok((JsonObject)doc.DeepClone());
        }
    }
}
