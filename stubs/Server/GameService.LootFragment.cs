// Game-server actions of the fragment raid: the player's fragments, who owns a fragment, looting
// one from another player or from an NPC (npc_data: its formation in loot_fragment_enemy_data and
// its level), and combining a full set into its missile or engine. Also the fights the loot modes
// share: the stand-in does not fight (the client plays the fight from the seed); see Fight.
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace Server
{
    public partial class GameService
    {
        // Fights without a round limit of their own last BattleComputer's 30 rounds.
        const int BattleRounds = 30;
        // A won raid gives this much player exp (and exp to each lineup fighter) and cash for each
        // level of the enemy.
        const int LootExpPerLevel = 10;
        const int LootCashPerLevel = 100;

        /// <summary>The fight's result as the client plays it: result (1 won, 0 lost), battleDamage,
        /// battleSeed. The attacker's lineup deals its whole attack every round up to the round limit
        /// and wins when that reaches the enemy's hp.</summary>
        JsonObject Fight(JsonObject attacker, long enemyHp, int rounds)
        {
            long damage = Math.Min(LineupFighters(attacker).Sum(f => Num(f["attack"])) * rounds, enemyHp);
            return Battle(attacker, damage >= enemyHp ? 1 : 0, damage);
        }

        static JsonObject Fragment(JsonObject player, string typeId) { return Find(player["fragmentSelfList"], "typeId", typeId); }

        /// <summary>Adds delta of a fragment (a new entry when the player has none); one that goes to
        /// 0 leaves the list. Gives the entry as it is now.</summary>
        static JsonObject ChangeFragment(JsonObject player, string typeId, int delta)
        {
            JsonArray list = player["fragmentSelfList"].AsArray();
            JsonObject fragment = Fragment(player, typeId);
            if (fragment == null)
            {
                fragment = new JsonObject { ["id"] = NewId("fr"), ["typeId"] = typeId, ["num"] = 0 };
                list.Add(fragment);
            }
            fragment["num"] = N(Num(fragment["num"]) + delta);
            if (Num(fragment["num"]) <= 0) list.Remove(fragment);
            return fragment;
        }

        [Action("getFragmentSelf")]
        Reply GetFragmentSelf(Caller caller, JsonObject command)
        {
            return Ok(new JsonObject { ["fragmentSelfList"] = caller.Player["fragmentSelfList"].DeepClone() });
        }

        /// <summary>The other players who own the fragment typeId.</summary>
        [Action("getFragmentOwner")]
        Reply GetFragmentOwner(Caller caller, JsonObject command)
        {
            string typeId = (string)command["typeId"];
            var owners = new JsonArray();
            foreach (JsonObject other in m_playersById.Values.Where(p => p != caller.Player))
            {
                JsonObject fragment = Fragment(other, typeId);
                if (fragment == null) continue;
                owners.Add(new JsonObject
                {
                    ["id"] = (string)fragment["id"], ["playerId"] = other["playerInfo"]["id"].DeepClone(), ["typeId"] = typeId,
                    ["nickName"] = other["playerInfo"]["nickName"].DeepClone(), ["level"] = other["playerInfo"]["level"].DeepClone(),
                    ["fighterKeys"] = LineupFighterKeys(other),
                });
            }
            return Ok(new JsonObject { ["fragmentOwners"] = owners });
        }

        /// <summary>Fights lootPlayerId's lineup; a win takes one of its fragment typeId.</summary>
        [Action("lootFragment")]
        Reply LootFragment(Caller caller, JsonObject command)
        {
            string typeId = (string)command["typeId"];
            JsonObject defender;
            if (!m_playersById.TryGetValue((string)command["lootPlayerId"] ?? "", out defender) || defender == caller.Player || Fragment(defender, typeId) == null)
                return BadRequest();
            JsonObject result = Fight(caller.Player, LineupHp(defender), BattleRounds);
            if ((int)result["result"] > 0) ChangeFragment(defender, typeId, -1);
            JsonObject data = LootAnswer(caller.Player, typeId, result, (int)Num(defender["playerInfo"]["level"]));
            data["defender"] = Defender(defender);
            return Ok(data);
        }

        /// <summary>Fights the NPC's formation at its level (loot_fragment_enemy_level_data's buff,
        /// in tenths); a win gives one fragment typeId.</summary>
        [Action("lootFragmentNpc")]
        Reply LootFragmentNpc(Caller caller, JsonObject command)
        {
            string typeId = (string)command["typeId"];
            JsonObject npc = TableRow("npc_data", (string)command["npcId"]);
            int npcLevel = (int)Num(command["npcLevel"]);
            if (npc == null || npcLevel != Num(npc["level"]) || TableRow("fragment_type", typeId) == null) return BadRequest();
            string enemies = (string)Table("loot_fragment_enemy_data")[(int)Num(npc["enemy_index"])]["enemy_list"];
            long buff = Num(Table("loot_fragment_enemy_level_data")[npcLevel - 1]["buff"]);
            long hp = enemies.Split(',').Sum(key => Num(TableRow("fighter_type", key)["base_hp"]) * buff / 10);
            return Ok(LootAnswer(caller.Player, typeId, Fight(caller.Player, hp, BattleRounds), npcLevel));
        }

        /// <summary>A raid's answer: the fight with its awards, whether the fragment was taken, and
        /// what changed.</summary>
        JsonObject LootAnswer(JsonObject player, string typeId, JsonObject result, int enemyLevel)
        {
            bool won = (int)result["result"] > 0;
            int exp = won ? LootExpPerLevel * enemyLevel : 0, cash = won ? LootCashPerLevel * enemyLevel : 0;
            result["playerExp"] = exp;
            result["cash"] = cash;
            result["fighterExp"] = exp;
            var data = new JsonObject { ["result"] = result, ["lootSuccess"] = won };
            if (won)
            {
                data["updateFragmentSelfList"] = new JsonArray(ChangeFragment(player, typeId, 1).DeepClone());
                AddPlayerExp(player, exp);
                foreach (JsonObject fighter in LineupFighters(player))
                {
                    AddExp(player, fighter, exp);
                    Updated(data, "updatedFighters", fighter);
                }
                player["playerInfo"]["cash"] = N(Num(player["playerInfo"]["cash"]) + cash);
            }
            data["playerInfo"] = player["playerInfo"].DeepClone();
            return data;
        }

        /// <summary>One of each part (fragment_type) of combineTarType becomes that missile or
        /// engine.</summary>
        [Action("combineFragment")]
        Reply CombineFragment(Caller caller, JsonObject command)
        {
            string key = (string)command["combineTarType"];
            JsonObject player = caller.Player;
            string[] parts = Table("fragment_type").Where(r => (string)r["id_missile"] == key).Select(r => (string)r["id"]).ToArray();
            if (parts.Length == 0 || parts.Any(p => Fragment(player, p) == null)) return BadRequest();
            var updated = new JsonArray();
            var deleted = new JsonArray();
            foreach (string part in parts)
            {
                JsonObject fragment = ChangeFragment(player, part, -1);
                if (Num(fragment["num"]) > 0) updated.Add(fragment.DeepClone());
                else deleted.Add(new JsonObject { ["id"] = (string)fragment["id"] });
            }
            var data = new JsonObject { ["updateFragmentSelfList"] = updated, ["delFragmentSelfList"] = deleted };
            Give(player, key, 1, data);
            return Ok(data);
        }
    }
}
