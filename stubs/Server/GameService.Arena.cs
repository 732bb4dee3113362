// Game-server actions of the arena: one ladder of ranks for every player, held at first by the NPCs
// of npc_data in the table's order; a player joins at its bottom on first looking at it. A player
// may challenge the three ranks above and the two below; each challenge takes one of the player's
// challenges (pvpEnergy, one back every stamina_restore_time seconds). The side of the greater
// power wins (Power: the lineup's attack, defence, hp and energy); a win over a higher rank swaps
// the two and earns the PvP points (item 210036) that pvp_point_award_data gives the rank reached.
// The PvP store (store_pvp_data) sells its items for PvP points to players whose best rank reaches
// the row's max_rank, within its daily and total limits (-1: none).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Server
{
    public partial class GameService
    {
        public const int ErrorNotMeetBuyCondition = 2027;
        public const int ErrorNoEnoughPvpEnergy = 2039;
        public const int ErrorNoEnoughPvpScore = 2047;
        public const string PvpPointsItem = "210036";

        // The ladder: rank - 1 to its holder's document (a player's, or an NPC's).
        readonly List<JsonObject> m_ladder = new List<JsonObject>();

        [Action("getPvpInfo")]
        Reply GetPvpInfo(Caller caller, JsonObject command)
        {
            return Ok(PvpAnswer(caller));
        }

        /// <summary>A challenge of the holder of defenderRank; result 0 is a loss, else the stars.</summary>
        [Action("getPvpPlayerDataAndResult")]
        Reply GetPvpPlayerDataAndResult(Caller caller, JsonObject command)
        {
            int defenderRank = (int)command["defenderRank"];
            int rank = LadderRank(caller.Player);
            if (!Opponents(rank).Contains(defenderRank)) return BadRequest();
            JsonObject info = caller.Player["playerInfo"].AsObject();
            if ((int)info["pvpEnergy"] < 1) return Answer(ErrorNoEnoughPvpEnergy, null);
            AddEnergy(info, "pvpEnergy", -1);

            JsonObject defender = m_ladder[defenderRank - 1];
            JsonObject defenderData = Defender(defender);
            JsonObject result = BattleResult(caller.Player, Power(caller.Player, 0, null), Power(defender, 0, null), LineupHp(defender));
            var updatedItems = new JsonArray();
            if ((int)result["result"] > 0)
            {
                if (defenderRank < rank)
                {
                    m_ladder[rank - 1] = defender;
                    m_ladder[defenderRank - 1] = caller.Player;
                    rank = defenderRank;
                }
                int points = Table("pvp_point_award_data").Where(r => rank >= (int)r["start_rank"] && rank <= (int)r["end_rank"])
                    .Select(r => (int)r["point_award"]).FirstOrDefault();
                if (points > 0) updatedItems.Add(AddItem(caller.Player, PvpPointsItem, points).DeepClone());
            }
            JsonObject answer = PvpAnswer(caller);
            answer["defenderPlayerData"] = defenderData;
            answer["result"] = result;
            answer["updatedItems"] = updatedItems;
            return Ok(answer);
        }

        [Action("buyPvpItem")]
        Reply BuyPvpItem(Caller caller, JsonObject command)
        {
            JsonObject[] rows = Table("store_pvp_data");
            int index = Array.FindIndex(rows, r => (string)r["id"] == (string)command["itemId"]);
            if (index < 0) return BadRequest();
            JsonObject row = rows[index];
            JsonObject store = PvpStoreState(caller.Player, rows.Length);
            int maxRank = (int)store["maxRank"];
            int[] daily = IntList(store["dailyBuyCount"]), total = IntList(store["totalBuyCount"]);
            if (maxRank == 0 || maxRank > (int)row["max_rank"]
                || ((int)row["daily_limit"] >= 0 && daily[index] >= (int)row["daily_limit"])
                || ((int)row["total_limit"] >= 0 && total[index] >= (int)row["total_limit"]))
                return Answer(ErrorNotMeetBuyCondition, null);
            int price = (int)row["price"];
            if (ItemCount(caller.Player, PvpPointsItem) < price) return Answer(ErrorNoEnoughPvpScore, null);

            daily[index]++;
            total[index]++;
            store["dailyBuyCount"] = string.Join(",", daily);
            store["totalBuyCount"] = string.Join(",", total);
            var updatedItems = new JsonArray(AddItem(caller.Player, PvpPointsItem, -price).DeepClone(), AddItem(caller.Player, (string)row["id"], 1).DeepClone());
            return Ok(new JsonObject { ["playerPvpStoreState"] = store.DeepClone(), ["updatedItems"] = updatedItems });
        }

        /// <summary>The player's ranks and the ladder's top ten, store and challenges.</summary>
        JsonObject PvpAnswer(Caller caller)
        {
            int rank = LadderRank(caller.Player);
            JsonObject store = PvpStoreState(caller.Player, Table("store_pvp_data").Length);
            if ((int)store["maxRank"] == 0 || rank < (int)store["maxRank"]) store["maxRank"] = rank;
            JsonObject state = caller.Player["playerPvpState"].AsObject();
            state["currentRank"] = rank;
            state["topPvpRank"] = new JsonArray(Opponents(rank).Where(r => r < rank).Select(PvpRanking).ToArray());
            state["bottomPvpRank"] = new JsonArray(Opponents(rank).Where(r => r > rank).Select(PvpRanking).ToArray());
            return new JsonObject
            {
                ["pvpRankingTopTen"] = new JsonArray(Enumerable.Range(1, Math.Min(10, m_ladder.Count)).Select(PvpRanking).ToArray()),
                ["playerPvpState"] = state.DeepClone(),
                ["playerPvpStoreState"] = store.DeepClone(),
                ["playerInfo"] = caller.Player["playerInfo"].DeepClone(),
            };
        }

        /// <summary>The player's rank, joining the ladder at its bottom the first time.</summary>
        int LadderRank(JsonObject player)
        {
            if (m_ladder.Count == 0)
                foreach (JsonObject npc in Table("npc_data")) m_ladder.Add(NpcDocument(npc));
            if (!m_ladder.Contains(player)) m_ladder.Add(player);
            return m_ladder.IndexOf(player) + 1;
        }

        IEnumerable<int> Opponents(int rank)
        {
            return Enumerable.Range(rank - 3, 6).Where(r => r >= 1 && r <= m_ladder.Count && r != rank);
        }

        JsonNode PvpRanking(int rank)
        {
            JsonObject doc = m_ladder[rank - 1];
            JsonObject info = doc["playerInfo"].AsObject();
            return new JsonObject
            {
                ["id"] = rank,
                ["playerId"] = (string)info["id"],
                ["isNpc"] = doc.ContainsKey("isNpc") ? 1 : 0,
                ["playerData"] = new JsonObject
                {
                    ["name"] = (string)info["nickName"],
                    ["level"] = (int)info["level"],
                    ["fighterKeys"] = LineupFighterKeys(doc),
                },
            };
        }

        /// <summary>An NPC as a player document: its fighters at their types' base stats, each in a
        /// lineup slot with its innate missile.</summary>
        JsonObject NpcDocument(JsonObject npc)
        {
            JsonObject template = NewPlayerDocument();
            var doc = new JsonObject { ["isNpc"] = 1 };
            foreach (string key in LineupKeys) doc[key] = template[key].DeepClone();
            doc["playerInfo"]["id"] = "npc" + (string)npc["id"];
            doc["playerInfo"]["nickName"] = (string)npc["name"];
            doc["playerInfo"]["level"] = (int)npc["level"];
            var fighters = new JsonArray();
            var missiles = new JsonArray();
            var slots = template["playerLineupSlots"].AsArray();
            string[] keys = ((string)npc["fighter_keys"]).Split(',');
            for (int i = 0; i < keys.Length; i++)
            {
                JsonObject type = TableRow("fighter_type", keys[i]);
                JsonObject fighter = template["playerFighters"][0].DeepClone().AsObject();
                fighter["id"] = "nf" + i;
                fighter["fighterKey"] = keys[i];
                fighter["lineupSlotId"] = (string)slots[i]["id"];
                fighter["innateMissileId"] = "nm" + i;
                foreach (string stat in s_stats)
                    fighter[stat] = (int)type["base_" + stat];
                fighters.Add(fighter);
                JsonObject missile = template["playerMissiles"][0].DeepClone().AsObject();
                missile["id"] = "nm" + i;
                missile["missileKey"] = (string)type["id_innate_missile"];
                missile["lineupSlotId"] = (string)slots[i]["id"];
                missiles.Add(missile);
                slots[i]["fighterId"] = "nf" + i;
                slots[i]["missile1Id"] = "nm" + i;
            }
            for (int i = keys.Length; i < slots.Count; i++) slots[i]["fighterId"] = "";
            doc["playerFighters"] = fighters;
            doc["playerMissiles"] = missiles;
            doc["playerLineupSlots"] = slots.DeepClone();
            return doc;
        }

        /// <summary>The player's store state, its daily counts started again on a new day.</summary>
        JsonObject PvpStoreState(JsonObject player, int rows)
        {
            JsonObject store = player["playerPvpStoreState"].AsObject();
            if ((string)store["day"] != Today)
            {
                store["day"] = Today;
                store["dailyBuyCount"] = string.Join(",", new int[rows]);
            }
            return store;
        }

        static string Today { get { return DateTime.UtcNow.ToString("yyyy-MM-dd"); } }

        /// <summary>A side's power: its lineup's attack, defence, hp and energy added up, each raised
        /// by its buff in percent (attack, defence, hp, energy; null: none).</summary>
        static long Power(JsonObject doc, int count, int[] buffs)
        {
            return LineupFighters(doc, count).Sum(f => Enumerable.Range(0, 4).Sum(i => (long)(int)f[s_stats[i]] * (100 + (buffs == null ? 0 : buffs[i])) / 100));
        }

        /// <summary>A fight's result as the screens read it: result 0 for a loss, else a star for
        /// each whole time the attacker's power holds the defender's (at most 3); the damage is
        /// all the defender's hp on a win, else its share matching the two powers.</summary>
        JsonObject BattleResult(JsonObject player, long power, long enemyPower, long enemyHp)
        {
            int stars = power > enemyPower ? (int)Math.Min(3, power / Math.Max(1, enemyPower)) : 0;
            long damage = stars > 0 ? enemyHp : enemyHp * power / Math.Max(1, enemyPower);
            return Battle(player, stars, damage);
        }
    }
}
