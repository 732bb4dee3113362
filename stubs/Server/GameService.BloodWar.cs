// Game-server actions of the blood war: one run a day (UTC). Starting it sets the team size (type)
// to the player's lineup slot count, kept to the ranking's 5 to 8, and offers the first attribute
// upgrade. Each level offers three enemies, the rows of blood_war_enemy_data (enemyIndex 0-2), at
// the strength of blood_war_enemy_level_data's row for the level; a win (GameService.Arena's power
// rule) scores its stars times the enemy's number and goes on to the next level, every fifth level
// cleared offers another attribute upgrade (+10% to attack, defence, hp or energy), and a loss ends
// the run. Its reward is the cash of the blood_war_level_bonus rows of the levels cleared. The
// rankings are today's runs of each team size, by score and then level.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Server
{
    public partial class GameService
    {
        const int BloodWarUpgradePercent = 10;

        [Action("getPlayerBloodWarState")]
        Reply GetPlayerBloodWarState(Caller caller, JsonObject command)
        {
            return Ok(BloodWarAnswer(caller.Player));
        }

        [Action("startBloodWar")]
        Reply StartBloodWar(Caller caller, JsonObject command)
        {
            JsonObject state = BloodWarState(caller.Player);
            if ((int)state["type"] != 0) return BadRequest();
            state["type"] = Math.Clamp((int)caller.Player["playerInfo"]["lineupSlotCount"], 5, 8);
            state["battleLevelCurrent"] = 1;
            state["upgrade"] = 1;
            return Ok(BloodWarAnswer(caller.Player));
        }

        /// <summary>The run's first attribute upgrade: index 0-3, attack, defence, hp or energy.</summary>
        [Action("getBloodWarFirstAttributeUpgrade")]
        Reply GetBloodWarFirstAttributeUpgrade(Caller caller, JsonObject command)
        {
            return BloodWarUpgrade(caller, (int)command["index"], 1);
        }

        /// <summary>The attribute upgrade offered after every fifth level.</summary>
        [Action("getBloodWarAttributeUpgrade")]
        Reply GetBloodWarAttributeUpgrade(Caller caller, JsonObject command)
        {
            return BloodWarUpgrade(caller, (int)command["index"], 2);
        }

        Reply BloodWarUpgrade(Caller caller, int index, int offered)
        {
            JsonObject state = BloodWarState(caller.Player);
            if ((int)state["upgrade"] != offered || index < 0 || index > 3) return BadRequest();
            state["buffs"][index] = (int)state["buffs"][index] + BloodWarUpgradePercent;
            state["upgrade"] = 0;
            return Ok(BloodWarAnswer(caller.Player));
        }

        [Action("getBloodWarBattleResult")]
        Reply GetBloodWarBattleResult(Caller caller, JsonObject command)
        {
            int enemyIndex = (int)command["enemyIndex"];
            JsonObject state = BloodWarState(caller.Player);
            JsonObject enemy = TableRow("blood_war_enemy_data", (enemyIndex + 1).ToString());
            int type = (int)state["type"];
            if (type == 0 || (int)state["ended"] != 0 || enemy == null) return BadRequest();
            int level = (int)state["battleLevelCurrent"];

            JsonObject[] levels = Table("blood_war_enemy_level_data");
            JsonObject levelRow = levels[Math.Min(level - 1, levels.Length - 1)];
            int fighterLevel = IntList(levelRow["enemy_level"])[type - 5] - 1;
            long enemyPower = 0, enemyHp = 0;
            foreach (string key in ((string)enemy["enemy_list"]).Split(',').Take(type))
            {
                JsonObject fighter = TableRow("fighter_type", key);
                foreach (string stat in s_stats)
                {
                    long value = ((int)fighter["base_" + stat] + (int)fighter["growth_" + stat] * fighterLevel / 10) * (int)enemy["buff_" + stat] / 10;
                    enemyPower += value;
                    if (stat == "hp") enemyHp += value;
                }
            }
            int[] buffs = state["buffs"].AsArray().Select(b => (int)b).ToArray();
            JsonObject result = BattleResult(caller.Player, Power(caller.Player, type, buffs), enemyPower, enemyHp);
            int stars = (int)result["result"];
            if (stars > 0)
            {
                state["score"] = (int)state["score"] + stars * (enemyIndex + 1);
                state["battleLevelCurrent"] = level + 1;
                if (level % 5 == 0) state["upgrade"] = 2;
            }
            else
            {
                state["ended"] = 1;
            }
            JsonObject answer = BloodWarAnswer(caller.Player);
            answer["result"] = result;
            answer["battleCurrentLevel"] = level;
            return Ok(answer);
        }

        /// <summary>The run's reward, once, after it ended.</summary>
        [Action("getBloodWarReward")]
        Reply GetBloodWarReward(Caller caller, JsonObject command)
        {
            JsonObject state = BloodWarState(caller.Player);
            if ((int)state["ended"] == 0 || (int)state["rewarded"] != 0) return BadRequest();
            int cleared = (int)state["battleLevelCurrent"] - 1;
            int cash = Table("blood_war_level_bonus").Where(r => (int)r["level"] <= cleared).Sum(r => (int)r["cash"]);
            JsonObject info = caller.Player["playerInfo"].AsObject();
            info["cash"] = (long)info["cash"] + cash;
            state["rewarded"] = 1;
            JsonObject answer = BloodWarAnswer(caller.Player);
            answer["playerInfo"] = info.DeepClone();
            answer["cash"] = cash;
            return Ok(answer);
        }

        [Action("getBloodWarRanking")]
        Reply GetBloodWarRanking(Caller caller, JsonObject command)
        {
            JsonObject answer = BloodWarAnswer(caller.Player);
            answer["myLastRanking"] = (int)BloodWarState(caller.Player)["rankingLast"];
            for (int type = 5; type <= 8; type++)
            {
                answer["bloodWarRanking" + type] = new JsonArray(BloodWarRanking(type).Select(p =>
                {
                    JsonObject s = p["playerBloodWarState"].AsObject();
                    return (JsonNode)new JsonObject
                    {
                        ["id"] = "bw" + (string)p["playerInfo"]["id"],
                        ["playerId"] = (string)p["playerInfo"]["id"],
                        ["nickName"] = (string)p["playerInfo"]["nickName"],
                        ["playerLevel"] = (int)p["playerInfo"]["level"],
                        ["level"] = (int)s["battleLevelCurrent"],
                        ["score"] = (int)s["score"],
                        ["timesInRanking"] = (int)s["timesInRanking"] + 1,
                    };
                }).ToArray());
            }
            return Ok(answer);
        }

        JsonObject BloodWarAnswer(JsonObject player)
        {
            JsonObject state = BloodWarState(player);
            int type = (int)state["type"];
            state["rankingCurrent"] = type == 0 ? 0 : BloodWarRanking(type).ToList().IndexOf(player) + 1;
            return new JsonObject { ["playerBloodWarState"] = state.DeepClone() };
        }

        /// <summary>Today's runs of a team size, best first.</summary>
        IEnumerable<JsonObject> BloodWarRanking(int type)
        {
            return m_playersById.Values.Where(p => (string)p["playerBloodWarState"]["day"] == Today && (int)p["playerBloodWarState"]["type"] == type)
                .OrderByDescending(p => (int)p["playerBloodWarState"]["score"]).ThenByDescending(p => (int)p["playerBloodWarState"]["battleLevelCurrent"]);
        }

        /// <summary>The player's blood war state, begun afresh on a new day (yesterday's team size
        /// and rank kept as the last ones).</summary>
        JsonObject BloodWarState(JsonObject player)
        {
            JsonObject state = player["playerBloodWarState"].AsObject();
            if ((string)state["day"] == Today) return state;
            state["typeLast"] = (int)state["type"];
            state["rankingLast"] = (int)state["rankingCurrent"];
            state["timesInRanking"] = ((int?)state["timesInRanking"] ?? 0) + ((int)state["rankingCurrent"] > 0 ? 1 : 0);
            state["day"] = Today;
            state["type"] = 0;
            state["battleLevelCurrent"] = 0;
            state["rankingCurrent"] = 0;
            state["score"] = 0;
            state["buffs"] = new JsonArray(0, 0, 0, 0);
            state["upgrade"] = 0;
            state["ended"] = 0;
            state["rewarded"] = 0;
            return state;
        }
    }
}
