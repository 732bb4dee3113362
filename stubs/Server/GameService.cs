// Stand-in for the game server (/game/<action>): keeps each player's document in memory and
// answers as HttpManager reads it, {"error":0,"data":{...},"timestamp":ms}. A new player starts
// from PlayerDocument.json (the full document PlayerData.UpdateAll reads); each action applies the
// plain effect its name and fields say and answers with the keys UpdateAll reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace Server
{
    public class GameService : IServiceHandler
    {
        public const int ErrorDuplicateNickname = 2001;
        public const int ErrorInvalidNickname = 5002;
        public const int ErrorSessionEnded = 5004;
        public const int ErrorBadRequest = 9001;

        readonly UserCenterService m_users;
        readonly string m_dataFolder;
        readonly Dictionary<string, JsonObject> m_playersByUid = new Dictionary<string, JsonObject>();
        readonly Dictionary<string, JsonObject> m_playersById = new Dictionary<string, JsonObject>();

        public GameService(string resourcesFolder, UserCenterService users)
        {
            m_users = users;
            m_dataFolder = Path.Combine(resourcesFolder, "data");
        }

        /// <summary>A row of a data table (data/&lt;table&gt;.json) by its id, or null.</summary>
        public JsonObject TableRow(string table, string id)
        {
            var root = JsonNode.Parse(File.ReadAllText(Path.Combine(m_dataFolder, table + ".json")));
            return root["root"][table].AsArray().OfType<JsonObject>().FirstOrDefault(r => (string)r["id"] == id);
        }

        public static long Now { get { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); } }

        /// <summary>The player's document (the server's state of it), or null.</summary>
        public JsonObject PlayerByUid(string uid)
        {
            return m_playersByUid.TryGetValue(uid, out JsonObject doc) ? doc : null;
        }

        public Reply Handle(string action, string body)
        {
            JsonObject request;
            try { request = JsonNode.Parse(body).AsObject(); }
            catch (Exception) { return Answer(ErrorBadRequest, null); }
            JsonObject command = request["command"] as JsonObject ?? new JsonObject();
            int? uid = m_users.UidOfSessionKey((string)request["header"]?["sk"]);
            if (uid == null) return Answer(ErrorSessionEnded, null);
            string uidText = uid.ToString();
            JsonObject player = PlayerByUid(uidText);

            switch (action)
            {
                case "getPlayerByUserCenterId":
                    if ((string)command["userCenterId"] != uidText) return Answer(ErrorBadRequest, null);
                    return Answer(0, player == null ? new JsonObject() : player.DeepClone());
                case "createPlayer":
                    return CreatePlayer(uidText, player, command);
                case "getPlayerByPlayerId":
                    JsonObject other;
                    if (!m_playersById.TryGetValue((string)command["playerId"] ?? "", out other)) return Answer(ErrorBadRequest, null);
                    return Answer(0, other.DeepClone());
                case "refreshPlayerInfo":
                case "checkPlayerCoins":
                    if (player == null) return Answer(ErrorBadRequest, null);
                    return Answer(0, new JsonObject { ["playerInfo"] = player["playerInfo"].DeepClone() });
            }
            return null;
        }

        Reply CreatePlayer(string uid, JsonObject existing, JsonObject command)
        {
            string nickName = ((string)command["nickName"] ?? "").Trim();
            string fighterKey = (string)command["fighterKey"] ?? "";
            if (existing != null || (string)command["userCenterId"] != uid) return Answer(ErrorBadRequest, null);
            if (nickName.Length == 0) return Answer(ErrorInvalidNickname, null);
            if (m_playersById.Values.Any(p => (string)p["playerInfo"]["nickName"] == nickName)) return Answer(ErrorDuplicateNickname, null);
            JsonObject fighterType = TableRow("fighter_type", fighterKey);
            if (fighterType == null) return Answer(ErrorBadRequest, null);

            var doc = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "PlayerDocument.json"))).AsObject();
            string playerId = "p" + uid;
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
            m_playersByUid[uid] = doc;
            m_playersById[playerId] = doc;
            return Answer(0, doc.DeepClone());
        }

        /// <summary>{"error":code,"data":data,"timestamp":now}.</summary>
        public static Reply Answer(int error, JsonNode data)
        {
            var answer = new JsonObject { ["error"] = error, ["timestamp"] = Now };
            if (data != null) answer["data"] = data;
            return Reply.Text(answer.ToJsonString(), "application/json; charset=utf-8");
        }
    }
}
