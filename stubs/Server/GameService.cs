// Stand-in for the game server (/game/<action>): keeps each player's document in memory and
// answers as HttpManager reads it, {"error":0,"data":{...},"timestamp":ms}. A new player starts
// from PlayerDocument.json (the full document PlayerData.UpdateAll reads); each action applies the
// plain effect its name and fields say and answers with the keys UpdateAll reads. The actions are
// the methods marked [Action] in the GameService.*.cs files; the helpers they share end this file.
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
            catch (Exception) { return BadRequest(); }
            JsonObject command = request["command"] as JsonObject ?? new JsonObject();
            int? uid = m_users.UidOfSessionKey((string)request["header"]?["sk"]);
            if (uid == null) return Answer(ErrorSessionEnded, null);
            var caller = new Caller { Uid = uid.ToString(), Player = Reparsed(PlayerByUid(uid.ToString())) };
            // The energies that came back since the player's last action.
            if (caller.Player != null) foreach (string energy in new[] { "pveEnergy", "pvpEnergy" }) RestoreEnergy(caller.Player["playerInfo"].AsObject(), energy);
            // Every action but the ones that make or look up a player needs the caller's player.
            if (caller.Player == null && method.GetParameters()[0].Name != "anyCaller") return BadRequest();
            try
            {
                var reply = (Reply)method.Invoke(this, new object[] { caller, command });
                Reparsed(PlayerByUid(caller.Uid));
                return reply;
            }
            catch (TargetInvocationException e) when (e.InnerException is InvalidOperationException || e.InnerException is NullReferenceException || e.InnerException is FormatException)
            {
                // A command without the fields the action needs.
                return BadRequest();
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

        static Reply BadRequest() { return Answer(ErrorBadRequest, null); }

        [Action("getPlayerByUserCenterId")]
        Reply GetPlayerByUserCenterId(Caller anyCaller, JsonObject command)
        {
            if ((string)command["userCenterId"] != anyCaller.Uid) return BadRequest();
            if (anyCaller.Player != null) ActNewDay(anyCaller.Player);
            return Ok(anyCaller.Player == null ? new JsonObject() : (JsonObject)anyCaller.Player.DeepClone());
        }

        [Action("getPlayerByPlayerId")]
        Reply GetPlayerByPlayerId(Caller anyCaller, JsonObject command)
        {
            JsonObject other;
            if (!m_playersById.TryGetValue((string)command["playerId"] ?? "", out other)) return BadRequest();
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
            if (anyCaller.Player != null || (string)command["userCenterId"] != anyCaller.Uid) return BadRequest();
            if (nickName.Length == 0) return Answer(ErrorInvalidNickname, null);
            if (m_playersById.Values.Any(p => (string)p["playerInfo"]["nickName"] == nickName)) return Answer(ErrorDuplicateNickname, null);
            JsonObject fighterType = TableRow("fighter_type", fighterKey);
            if (fighterType == null) return BadRequest();

            JsonObject doc = NewPlayerDocument();
            string playerId = "p" + anyCaller.Uid;
            JsonObject info = doc["playerInfo"].AsObject();
            info["id"] = playerId;
            info["nickName"] = nickName;
            doc["activity"]["registerTime"] = Now;
            // The first fighter is the chosen one, with its type's base stats and its own innate
            // missile; the gallery holds both.
            JsonObject fighter = doc["playerFighters"][0].AsObject();
            fighter["fighterKey"] = fighterKey;
            foreach (string stat in s_stats)
                fighter[stat] = (int)fighterType["base_" + stat];
            string missileKey = (string)fighterType["id_innate_missile"];
            doc["playerMissiles"][0]["missileKey"] = missileKey;
            doc["playerMissiles"][0]["exp"] = MissileStartExp(missileKey);
            doc["playerGallery"]["fighterKeys"] = new JsonArray(fighterKey);
            doc["playerGallery"]["missileKeys"] = new JsonArray(missileKey);
            m_playersByUid[anyCaller.Uid] = doc;
            m_playersById[playerId] = doc;
            ActNewDay(doc);
            return Ok((JsonObject)doc.DeepClone());
        }

        // The helpers the actions share.

        static readonly string[] s_stats = { "attack", "defence", "hp", "energy" };
        static readonly string[] s_statNames = { "Attack", "Defence", "Hp", "Energy" };

        JsonObject Config() { return Table("game_server_config")[0]; }

        /// <summary>A new player's document (PlayerDocument.json).</summary>
        static JsonObject NewPlayerDocument()
        {
            return JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "PlayerDocument.json"))).AsObject();
        }

        /// <summary>The first object of a list whose field has the value, or null.</summary>
        static JsonObject Find(JsonNode list, string field, string value)
        {
            return list.AsArray().OfType<JsonObject>().FirstOrDefault(o => (string)o[field] == value);
        }

        // A number of the documents as read (parsed) or as set by an action (int or long alike),
        // and a number to set that reads back either way.
        static long Num(JsonNode n) { return long.Parse(n.ToJsonString()); }
        static JsonNode N(long v) { return JsonNode.Parse(v.ToString()); }

        static int[] IntList(JsonNode csv) { return ((string)csv).Split(',').Select(int.Parse).ToArray(); }

        /// <summary>Adds value to a number field; gives the object.</summary>
        static JsonObject Add(JsonObject o, string field, int value) { o[field] = (int)o[field] + value; return o; }

        /// <summary>Takes the coins, if the player has them.</summary>
        static bool Pay(JsonObject player, long coins)
        {
            long has = Num(player["playerInfo"]["coins"]);
            if (has < coins) return false;
            player["playerInfo"]["coins"] = N(has - coins);
            return true;
        }

        /// <summary>Adds exp; the level rises to the last row of player_level_exp (the exp each
        /// level starts at) the total has reached.</summary>
        void AddPlayerExp(JsonObject player, int exp)
        {
            JsonNode info = player["playerInfo"];
            long total = Num(info["exp"]) + exp;
            info["exp"] = N(total);
            info["level"] = N(Math.Max(Num(info["level"]), Table("player_level_exp").Count(r => Num(r["exp"]) <= total)));
        }

        /// <summary>The fighter_rating_data row of a fighter type's rating.</summary>
        JsonObject RatingRow(string fighterKey)
        {
            return TableRow("fighter_rating_data", ((int)TableRow("fighter_type", fighterKey)["rating"]).ToString());
        }

        /// <summary>The answer's list under key, made when there is none.</summary>
        static JsonArray AnswerList(JsonObject answer, string key)
        {
            if (answer[key] == null) answer[key] = new JsonArray();
            return answer[key].AsArray();
        }

        /// <summary>A copy of o in the answer's list under key, in the place of an earlier copy of
        /// it (the same id) if there is one.</summary>
        static void Updated(JsonObject answer, string key, JsonObject o)
        {
            JsonArray list = AnswerList(answer, key);
            JsonObject earlier = Find(list, "id", (string)o["id"]);
            if (earlier == null) list.Add(o.DeepClone());
            else list[list.IndexOf(earlier)] = o.DeepClone();
        }

        /// <summary>The player's item of the type, made (count 0) when there is none.</summary>
        static JsonObject ItemOf(JsonObject player, string itemKey)
        {
            JsonObject item = Find(player["playerItems"], "itemKey", itemKey);
            if (item == null)
            {
                item = new JsonObject { ["id"] = NewId("i"), ["itemKey"] = itemKey, ["count"] = 0,
                    ["totalBuy"] = 0, ["dailyBuy"] = 0, ["nextDailyBuyResetTime"] = 0 };
                player["playerItems"].AsArray().Add(item);
            }
            return item;
        }

        static int ItemCount(JsonObject player, string itemKey)
        {
            return (int?)Find(player["playerItems"], "itemKey", itemKey)?["count"] ?? 0;
        }

        /// <summary>Adds count (less when negative) of an item; gives the item.</summary>
        static JsonObject AddItem(JsonObject player, string itemKey, int count) { return Add(ItemOf(player, itemKey), "count", count); }

        /// <summary>The player's fighter material of the key, made (count 0) when there is none.</summary>
        static JsonObject MaterialOf(JsonObject player, string materialKey)
        {
            JsonObject material = Find(player["playerFighterMaterials"], "fighterMaterialKey", materialKey);
            if (material == null)
            {
                material = new JsonObject { ["id"] = NewId("fm"), ["fighterMaterialKey"] = materialKey, ["count"] = 0 };
                player["playerFighterMaterials"].AsArray().Add(material);
            }
            return material;
        }

        /// <summary>The type of a type key: the key without its last four digits (type_data).</summary>
        static int TypeOfKey(string key) { return int.Parse(key.Substring(0, key.Length - 4)); }

        /// <summary>A new missile at level 1, out of any lineup (isInnate 1: a fighter's own).</summary>
        JsonObject NewMissile(JsonObject player, string missileKey, int isInnate, JsonObject answer)
        {
            var missile = new JsonObject { ["id"] = NewId("m"), ["missileKey"] = missileKey, ["lineupSlotId"] = "", ["isInnateMissile"] = isInnate,
                ["level"] = 1, ["exp"] = MissileStartExp(missileKey), ["expInCurrentLevel"] = 0 };
            player["playerMissiles"].AsArray().Add(missile);
            Updated(answer, "updatedMissiles", missile);
            return missile;
        }

        /// <summary>A new fighter at level 1 with its type's base stats and its own innate
        /// missile, out of any lineup and wing position (the keys of PlayerDocument.json's fighter).</summary>
        JsonObject NewFighter(JsonObject player, string fighterKey, JsonObject answer)
        {
            JsonObject type = TableRow("fighter_type", fighterKey);
            string partnerships = (string)type["id_partnership_list"];
            JsonObject missile = NewMissile(player, (string)type["id_innate_missile"], 1, answer);
            var fighter = new JsonObject { ["id"] = NewId("f"), ["fighterKey"] = fighterKey,
                ["lineupSlotId"] = "", ["wingPositionIndex"] = -1, ["innateMissileId"] = (string)missile["id"], ["level"] = 1, ["exp"] = 0,
                ["expInCurrentLevel"] = 0, ["potentialCount"] = 0, ["advanceTime"] = 0, ["refitTime"] = 0 };
            for (int s = 0; s < 4; s++)
            {
                fighter[s_stats[s]] = (int)type["base_" + s_stats[s]];
                fighter["preview" + s_statNames[s]] = 0;
                fighter["refit" + s_statNames[s]] = 0;
            }
            fighter["partnershipList"] = new JsonArray(partnerships == "-1" ? new JsonNode[0] : partnerships.Split(',').Select(p => (JsonNode)0).ToArray());
            player["playerFighters"].AsArray().Add(fighter);
            Updated(answer, "updatedFighters", fighter);
            return fighter;
        }

        /// <summary>Puts a type key in a list of the player's gallery (fighterKeys, missileKeys)
        /// that lacks it; the answer gets the gallery.</summary>
        static void AddToGallery(JsonObject player, string list, string key, JsonObject answer)
        {
            JsonArray keys = player["playerGallery"][list].AsArray();
            if (!keys.Any(k => (string)k == key)) keys.Add(key);
            answer["playerGallery"] = player["playerGallery"].DeepClone();
        }

        /// <summary>Gives count (less when negative, for counted kinds) of a type key by its type
        /// (type_data): gold to the coins, money to the cash, items, gift packs and fighter
        /// materials count up, each fighter, missile or piece of equipment is a new one. What
        /// changed goes in the answer's updated lists; gives the last object changed (null for
        /// coins and cash).</summary>
        JsonObject Give(JsonObject player, string key, int count, JsonObject answer)
        {
            JsonObject types = Table("type_data")[0];
            JsonObject info = player["playerInfo"].AsObject(), given = null;
            int type = TypeOfKey(key);
            if (type == (int)types["gold"]) info["coins"] = N(Num(info["coins"]) + count);
            else if (type == (int)types["money"]) info["cash"] = N(Num(info["cash"]) + count);
            else if (type == (int)types["item"] || type == (int)types["gift_package"]) Updated(answer, "updatedItems", given = AddItem(player, key, count));
            else if (type == (int)types["fighter_material"]) Updated(answer, "updatedFighterMaterials", given = Add(MaterialOf(player, key), "count", count));
            else if (type == (int)types["fighter"]) for (int i = 0; i < count; i++) given = NewFighter(player, key, answer);
            else if (type == (int)types["missile"]) for (int i = 0; i < count; i++) given = NewMissile(player, key, 0, answer);
            else if (type == (int)types["equipment_cannon"] || type == (int)types["equipment_coat"] || type == (int)types["equipment_armor"])
            {
                for (int i = 0; i < count; i++)
                {
                    given = new JsonObject { ["id"] = NewId("e"), ["equipmentKey"] = key, ["lineupSlotId"] = "", ["level"] = 1,
                        ["alIncreasePercent"] = 0, ["mgIncreasePercent"] = 0, ["tiIncreasePercent"] = 0 };
                    player["playerEquipments"].AsArray().Add(given);
                    Updated(answer, "updatedEquipments", given);
                }
            }
            else throw new InvalidOperationException("nothing to give for " + key);
            return given;
        }

        /// <summary>Gives "key:count,..." times over.</summary>
        void GiveAll(JsonObject player, string content, int times, JsonObject answer)
        {
            foreach (string[] kv in content.Split(',').Select(p => p.Split(':')))
                Give(player, kv[0], int.Parse(kv[1]) * times, answer);
        }

        // What a player document tells of its lineup (an NPC's document holds only these).
        static readonly string[] LineupKeys = { "playerInfo", "playerFighters", "playerMissiles", "playerEquipments", "playerLineupSlots", "playerWingPosition", "playerResearchs" };

        /// <summary>What a fight's other side sees of a player: enough to build its lineup.</summary>
        static JsonObject Defender(JsonObject player)
        {
            var defender = new JsonObject();
            foreach (string key in LineupKeys) defender[key] = player[key].DeepClone();
            return defender;
        }

        /// <summary>The fighters in the lineup's slots, in slot order; count 0: all.</summary>
        static IEnumerable<JsonObject> LineupFighters(JsonObject doc, int count = 0)
        {
            var fighters = doc["playerFighters"].AsArray().OfType<JsonObject>().ToDictionary(f => (string)f["id"]);
            var inLineup = doc["playerLineupSlots"].AsArray().OfType<JsonObject>().OrderBy(s => (int)s["slotIndex"])
                .Where(s => fighters.ContainsKey((string)s["fighterId"] ?? "")).Select(s => fighters[(string)s["fighterId"]]);
            return count > 0 ? inLineup.Take(count) : inLineup;
        }

        static long LineupHp(JsonObject doc) { return LineupFighters(doc).Sum(f => Num(f["hp"])); }

        readonly Dictionary<string, JsonObject> m_lastBattles = new Dictionary<string, JsonObject>();

        /// <summary>A fight's result as the screens read it (result: 0 lost, else won or its stars;
        /// battleDamage; battleSeed, which the client plays it from), kept as the player's last
        /// fight together with what the action adds to it.</summary>
        JsonObject Battle(JsonObject player, int result, long damage)
        {
            var battle = new JsonObject { ["result"] = result, ["battleDamage"] = (int)damage, ["battleSeed"] = (long)Random.Shared.Next(1, int.MaxValue) };
            m_lastBattles[(string)player["playerInfo"]["id"]] = battle;
            return battle;
        }

        static JsonArray LineupFighterKeys(JsonObject doc)
        {
            return new JsonArray(LineupFighters(doc).Select(f => (JsonNode)(string)f["fighterKey"]).ToArray());
        }

        /// <summary>The enemies of a level's or boss's row (enemy1-enemy8, "-1" for none): each
        /// one's hp, attack, defence and energy, the numbers after its fighter key.</summary>
        static IEnumerable<long[]> Enemies(JsonObject row)
        {
            return Enumerable.Range(1, 8).Select(i => ((string)row["enemy" + i]).Split(',')).Where(e => e[0] != "-1")
                .Select(e => e.Skip(1).Take(4).Select(long.Parse).ToArray());
        }

        // The energies of playerInfo (pveEnergy: thew, pvpEnergy: the arena's challenges): each
        // comes back one a restore time (energy_restore_time, stamina_restore_time seconds) up to
        // its max, which it reaches at its full time (pveEnergyFullTime, pvpEnergyFullTime).
        long EnergyRestoreTime(string energy)
        {
            return (long)Config()[energy == "pveEnergy" ? "energy_restore_time" : "stamina_restore_time"] * 1000;
        }

        static string MaxOf(string energy) { return "max" + char.ToUpper(energy[0]) + energy.Substring(1); }

        /// <summary>The energy that came back since it was spent: the most less one for each
        /// restore time still to go before its full time.</summary>
        void RestoreEnergy(JsonObject info, string energy)
        {
            long restore = EnergyRestoreTime(energy);
            long left = (long)info[energy + "FullTime"] - Now;
            int back = (int)info[MaxOf(energy)] - (left <= 0 ? 0 : (int)((left + restore - 1) / restore));
            if ((int)info[energy] < back) info[energy] = back;
        }

        /// <summary>Adds count (less when negative) to the energy; its full time moves a restore
        /// time later for each point it goes below its max, earlier for each point it comes back.</summary>
        void AddEnergy(JsonObject info, string energy, int count)
        {
            int max = (int)info[MaxOf(energy)], before = (int)info[energy];
            info[energy] = before + count;
            int below = Math.Max(0, max - before - count) - Math.Max(0, max - before);
            if (below != 0) info[energy + "FullTime"] = Math.Max((long)info[energy + "FullTime"], Now) + below * EnergyRestoreTime(energy);
        }

        /// <summary>The exp a missile starts level 1 at: its rating's in missile_level_exp's first row.</summary>
        int MissileStartExp(string missileKey)
        {
            return (int)Table("missile_level_exp")[0]["rating_" + (int)TableRow("missile_type", missileKey)["rating"] + "_exp"];
        }
    }
}
