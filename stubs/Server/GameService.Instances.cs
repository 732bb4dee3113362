// Game-server actions of the cash boss and the two exp instances. Each is a daily number of fights
// (the document's playerCashBoss.limit and expBoss; the cash boss and the missile instance take
// more fights bought at the prices of vip_data) against a boss of world_boss_enemy_data (row 1
// cash, 2 fighter exp, 3 missile exp) within its round limit (see Fight). The cash boss has the hp
// of its level (cash_boss_level); it pays cash_boss_bonus for the damage and grows by the share of
// its hp taken, in its level's exp. A won exp instance gives a fighter exp item or an exp missile.
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace Server
{
    public partial class GameService
    {
        const string FighterExpItem = "210032";
        const string ExpMissile = "22001";

        /// <summary>The player's daily counts (PlayerActivity's), started over at the day's end.</summary>
        JsonObject DailyActivity(JsonObject player)
        {
            ActNewDay(player);
            return player["activity"].AsObject();
        }

        /// <summary>A boss row's fight: its fighters' hp together, and its round limit.</summary>
        JsonObject BossFight(JsonObject player, int row, long hp = 0)
        {
            JsonObject boss = Table("world_boss_enemy_data")[row];
            if (hp == 0)
                hp = Enemies(boss).Sum(e => e[0]);
            return Fight(player, hp, (int)Num(boss["limit_round"]));
        }

        /// <summary>A fight bought for coins at the next price of vip_data's column; the count is
        /// activity's buyKey.</summary>
        Reply BuyFight(Caller caller, JsonObject command, string priceColumn, string buyKey)
        {
            JsonObject player = caller.Player;
            JsonObject activity = DailyActivity(player);
            string[] prices = ((string)Table("vip_data")[(int)Num(player["playerInfo"]["vip"])][priceColumn]).Split(',');
            int bought = (int)Num(activity[buyKey]);
            int coins = (int)Num(command["coins"]);
            if (bought >= prices.Length || coins != int.Parse(prices[bought])) return BadRequest();
            if (!Pay(player, coins)) return Answer(ErrorNoEnoughCoins, null);
            activity[buyKey] = N(bought + 1);
            return Ok(new JsonObject { ["playerInfo"] = player["playerInfo"].DeepClone(), ["activity"] = activity.DeepClone() });
        }

        [Action("getPlayerCashBossInfo")]
        Reply GetPlayerCashBossInfo(Caller caller, JsonObject command)
        {
            return Ok(new JsonObject { ["playerCashBoss"] = caller.Player["playerCashBoss"].DeepClone() });
        }

        [Action("getCashBossBattleResult")]
        Reply GetCashBossBattleResult(Caller caller, JsonObject command)
        {
            JsonObject player = caller.Player;
            JsonObject activity = DailyActivity(player);
            JsonNode boss = player["playerCashBoss"];
            if (Num(boss["limit"]) + Num(activity["cashBossBuyTimes"]) <= Num(activity["cashBossChallengedTimes"])) return BadRequest();
            activity["cashBossChallengedTimes"] = N(Num(activity["cashBossChallengedTimes"]) + 1);

            JsonObject[] levels = Table("cash_boss_level");
            JsonObject level = levels[(int)Num(boss["bossLevel"]) - 1];
            long hp = Num(level["hp"]);
            JsonObject result = BossFight(player, 1, hp);
            long damage = (int)result["battleDamage"];
            long bonus = Table("cash_boss_bonus").Where(r => Num(r["damage"]) <= damage).Select(r => Num(r["bonus"])).DefaultIfEmpty(0).Max();
            player["playerInfo"]["cash"] = N(Num(player["playerInfo"]["cash"]) + bonus);

            long exp = damage * Num(level["exp"]) / hp;
            long bossExp = Num(boss["bossExp"]) + exp;
            int bossLevel = (int)Num(boss["bossLevel"]);
            while (bossLevel < levels.Length && bossExp >= Num(levels[bossLevel - 1]["exp"]))
            {
                bossExp -= Num(levels[bossLevel - 1]["exp"]);
                bossLevel++;
            }
            boss["bossLevel"] = N(bossLevel);
            boss["bossExp"] = N(bossExp);
            return Ok(new JsonObject
            {
                ["result"] = result, ["bonusCash"] = bonus, ["exp"] = exp, ["playerCashBoss"] = boss.DeepClone(),
                ["playerInfo"] = player["playerInfo"].DeepClone(), ["activity"] = activity.DeepClone(),
            });
        }

        [Action("buyCashBossAtkTime")]
        Reply BuyCashBossAtkTime(Caller caller, JsonObject command)
        {
            return BuyFight(caller, command, "cash_boss", "cashBossBuyTimes");
        }

        [Action("getExpBossInfo")]
        Reply GetExpBossInfo(Caller caller, JsonObject command)
        {
            return Ok((JsonObject)caller.Player["expBoss"].DeepClone());
        }

        [Action("getFighterExpBossBattleResult")]
        Reply GetFighterExpBossBattleResult(Caller caller, JsonObject command)
        {
            return ExpBossFight(caller, 2, "fighterExpLimit", "fighterExpInstanceChallengedTimes", null, FighterExpItem);
        }

        [Action("getMissileExpBossBattleResult")]
        Reply GetMissileExpBossBattleResult(Caller caller, JsonObject command)
        {
            return ExpBossFight(caller, 3, "missileExpLimit", "missileExpInstanceChallengedTimes", "missileExpInstanceBuyTimes", ExpMissile);
        }

        [Action("buyMissileExpBossAtkTime")]
        Reply BuyMissileExpBossAtkTime(Caller caller, JsonObject command)
        {
            return BuyFight(caller, command, "missile_exp_boss", "missileExpInstanceBuyTimes");
        }

        /// <summary>An exp instance's fight; a win gives one drop: an item (updatedItems) or a
        /// missile (updatedMissiles).</summary>
        Reply ExpBossFight(Caller caller, int row, string limitKey, string countKey, string buyKey, string drop)
        {
            JsonObject player = caller.Player;
            JsonObject activity = DailyActivity(player);
            long limit = Num(player["expBoss"][limitKey]) + (buyKey == null ? 0 : Num(activity[buyKey]));
            if (Num(activity[countKey]) >= limit) return BadRequest();
            activity[countKey] = N(Num(activity[countKey]) + 1);

            JsonObject result = BossFight(player, row);
            var data = new JsonObject { ["result"] = result, ["activity"] = activity.DeepClone(), ["lstDropResult"] = new JsonArray() };
            if ((int)result["result"] > 0)
            {
                data["lstDropResult"].AsArray().Add(new JsonObject { ["key"] = drop, ["value"] = 1 });
                Give(player, drop, 1, data);
            }
            return Ok(data);
        }
    }
}
