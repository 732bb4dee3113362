// Game-server actions of the campaign: a level's fight (one, or the sweep of up to ten), a
// chapter's energy reward, buying back a level's daily attacks, ending the sweep's cooldown, energy
// items and the campaign ranking. The fight is decided plainly from the stored lineup and the
// level's enemies (Decide); the client replays it from the answer's seed and shows this result.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Server
{
    public partial class GameService
    {
        public const int ErrorNoEnoughPveEnergy = 2032;
        // The energy a campaign fight takes (CampaignBaseScene lets none start below it).
        const int PveEnergyCost = 5;
        const int MultiAttackCount = 10;
        // How long after a sweep the next one waits, unless its cooldown is bought off.
        const long MultiAttackCooldown = 10 * 60 * 1000;

        /// <summary>
        /// multi 0: one fight, won or lost; 1: the sweep of a level already won, as many fights as
        /// the energy and the attacks left allow, up to ten, then its cooldown. A fight takes its
        /// energy and an attack; a win gives the level's exp, cash and drops and its stars, and the
        /// first win of the furthest level opens the next (and its chapter).
        /// </summary>
        [Action("getPveBattleResult")]
        Reply GetPveBattleResult(Caller caller, JsonObject command)
        {
            string levelKey = (string)command["levelKey"];
            bool multi = (int)command["multi"] == 1;
            JsonObject player = caller.Player, info = player["playerInfo"].AsObject(), config = Config();
            JsonObject level = TableRow("level_data", levelKey);
            JsonObject levelData = Find(player["playerLevelDatas"], "levelKey", levelKey);
            if (level == null || levelData == null) return BadRequest();
            int attacksLeft = (int)level["fight_daily_limit_num"] - (int)levelData["dailyAttackCount"];
            if (attacksLeft <= 0) return BadRequest();
            if ((int)info["pveEnergy"] < PveEnergyCost) return Answer(ErrorNoEnoughPveEnergy, null);
            if (multi && ((int)levelData["starCount"] == 0 || (long)info["nextMultiAttackTime"] > Now
                || ((int)info["level"] < (int)config["attack_multi_player_level_limit"] && (int)info["vip"] < (int)config["attack_multi_vip_limit"])))
                return BadRequest();

            int fights = multi ? Math.Min(MultiAttackCount, Math.Min(attacksLeft, (int)info["pveEnergy"] / PveEnergyCost)) : 1;
            var answer = new JsonObject();
            var results = new JsonArray();
            var levelDatas = new JsonArray();
            var chapterDatas = new JsonArray();
            for (int i = 0; i < fights; i++)
            {
                int damage;
                int star = Decide(player, level, out damage);
                AddEnergy(info, "pveEnergy", -PveEnergyCost);
                levelData["dailyAttackCount"] = (int)levelData["dailyAttackCount"] + 1;
                levelData["updatedAt"] = Now;
                JsonObject result = Battle(player, star, damage);
                result["playerExp"] = 0;
                result["cash"] = 0;
                result["lstDropResult"] = new JsonArray();
                results.Add(result);
                if (star == 0) continue;

                result["playerExp"] = (int)level["player_exp"];
                result["cash"] = (int)level["cash"];
                AddPlayerExp(player, (int)level["player_exp"]);
                info["cash"] = (long)info["cash"] + (int)level["cash"];
                if ((string)level["item_drop"] != "-1")
                {
                    foreach (string drop in ((string)level["item_drop"]).Split(','))
                    {
                        string[] keyCount = drop.Split(':');
                        Give(player, keyCount[0], int.Parse(keyCount[1]), answer);
                        result["lstDropResult"].AsArray().Add(new JsonObject { ["key"] = keyCount[0], ["value"] = int.Parse(keyCount[1]) });
                    }
                }
                levelData["starCount"] = Math.Max((int)levelData["starCount"], star);
                if (levelKey == (string)info["lastLevelDataKey"]) OpenNextLevel(player, levelKey, levelDatas, chapterDatas);
            }
            levelDatas.Add(levelData.DeepClone());
            chapterDatas.Add(CountChapterStars(player, (string)level["id_chapter"]).DeepClone());
            if (multi) info["nextMultiAttackTime"] = Now + MultiAttackCooldown;
            answer["result"] = results;
            answer["updatedLevelDatas"] = levelDatas;
            answer["updatedChapterDatas"] = chapterDatas;
            answer["playerInfo"] = info.DeepClone();
            return Ok(answer);
        }

        /// <summary>
        /// Each side fires its fighters' whole attack, less the other side's whole defence (at
        /// least 1), at the other side's whole hp, mine first, until one side's hp is gone. A loss
        /// gives 0 stars; a win 3 with over two thirds of my hp kept, 2 with over a third, else 1.
        /// damage: the hp my side took off the enemies.
        /// </summary>
        int Decide(JsonObject player, JsonObject level, out int damage)
        {
            long myHp = 0, myAttack = 0, myDefence = 0, hp = 0, attack = 0, defence = 0;
            foreach (JsonObject fighter in LineupFighters(player))
            {
                myHp += (int)fighter["hp"];
                myAttack += (int)fighter["attack"];
                myDefence += (int)fighter["defence"];
            }
            foreach (long[] enemy in Enemies(level))
            {
                hp += enemy[0];
                attack += enemy[1];
                defence += enemy[2];
            }
            long myVolley = Math.Max(1, myAttack - defence), volley = Math.Max(1, attack - myDefence);
            long myRounds = (hp + myVolley - 1) / myVolley, rounds = myHp == 0 ? 0 : (myHp + volley - 1) / volley;
            if (myRounds > rounds)
            {
                damage = (int)(myVolley * rounds);
                return 0;
            }
            damage = (int)hp;
            long kept = myHp - volley * (myRounds - 1);
            return kept * 3 > myHp * 2 ? 3 : kept * 3 > myHp ? 2 : 1;
        }

        /// <summary>
        /// The level after levelKey in the level table becomes the furthest; a chapter it starts is
        /// added, its stars counted out of three a level.
        /// </summary>
        void OpenNextLevel(JsonObject player, string levelKey, JsonArray levelDatas, JsonArray chapterDatas)
        {
            JsonObject[] levels = Table("level_data");
            int index = Array.FindIndex(levels, l => (string)l["id"] == levelKey);
            if (index + 1 >= levels.Length) return;
            JsonObject next = levels[index + 1];
            string chapterKey = (string)next["id_chapter"];
            player["playerInfo"]["lastLevelDataKey"] = (string)next["id"];
            var levelData = new JsonObject { ["id"] = NewId("ld"), ["levelKey"] = (string)next["id"], ["dailyAttackCount"] = 0,
                ["dailyBuyCount"] = 0, ["starCount"] = 0, ["updatedAt"] = Now };
            player["playerLevelDatas"].AsArray().Add(levelData);
            levelDatas.Add(levelData.DeepClone());
            if (Find(player["playerChapterDatas"], "chapterKey", chapterKey) != null) return;
            var chapterData = new JsonObject { ["id"] = NewId("cd"), ["chapterKey"] = chapterKey, ["currentChapterStarCount"] = 0,
                ["chapterStarCountMax"] = 3 * levels.Count(l => (string)l["id_chapter"] == chapterKey), ["energyRewardState"] = 0 };
            player["playerChapterDatas"].AsArray().Add(chapterData);
            chapterDatas.Add(chapterData.DeepClone());
        }

        /// <summary>The chapter's stars: the sum of its levels' stars.</summary>
        JsonObject CountChapterStars(JsonObject player, string chapterKey)
        {
            var levelKeys = new HashSet<string>(Table("level_data").Where(l => (string)l["id_chapter"] == chapterKey).Select(l => (string)l["id"]));
            JsonObject chapterData = Find(player["playerChapterDatas"], "chapterKey", chapterKey);
            chapterData["currentChapterStarCount"] = player["playerLevelDatas"].AsArray().OfType<JsonObject>()
                .Where(l => levelKeys.Contains((string)l["levelKey"])).Sum(l => (int)l["starCount"]);
            return chapterData;
        }

        /// <summary>A chapter with all its stars gives its energy reward (chapter_data), once.</summary>
        [Action("getPveEnergyReward")]
        Reply GetPveEnergyReward(Caller caller, JsonObject command)
        {
            string chapterKey = (string)command["chapterKey"];
            JsonObject info = caller.Player["playerInfo"].AsObject();
            JsonObject chapterData = Find(caller.Player["playerChapterDatas"], "chapterKey", chapterKey);
            if (chapterData == null || (int)chapterData["energyRewardState"] == 1
                || (int)chapterData["currentChapterStarCount"] < (int)chapterData["chapterStarCountMax"])
                return BadRequest();
            AddEnergy(info, "pveEnergy", (int)TableRow("chapter_data", chapterKey)["energy_reward"]);
            chapterData["energyRewardState"] = 1;
            return Ok(new JsonObject { ["playerInfo"] = info.DeepClone(), ["updatedChapterDatas"] = new JsonArray(chapterData.DeepClone()) });
        }

        /// <summary>
        /// An elite (type 1) or boss level's attacks for today, bought back for gold: the price is
        /// the config's list for its type, by the buys made today; from the VIP level the config
        /// names.
        /// </summary>
        [Action("resetDailyAttackCount")]
        Reply ResetDailyAttackCount(Caller caller, JsonObject command)
        {
            string levelKey = (string)command["levelKey"];
            JsonObject info = caller.Player["playerInfo"].AsObject(), config = Config();
            JsonObject level = TableRow("level_data", levelKey);
            JsonObject levelData = Find(caller.Player["playerLevelDatas"], "levelKey", levelKey);
            if (level == null || levelData == null || (int)level["type"] == 0) return BadRequest();
            string[] prices = ((string)config[(int)level["type"] == 1 ? "elite_level_fight_limit_reset_gold" : "boss_level_fight_limit_reset_gold"]).Split(',');
            int bought = (int)levelData["dailyBuyCount"];
            if (bought >= prices.Length || (int)info["vip"] < (int)config["level_fight_limit_reset_vip_limit"]) return BadRequest();
            if (!Pay(caller.Player, int.Parse(prices[bought]))) return Answer(ErrorNoEnoughCoins, null);
            levelData["dailyAttackCount"] = 0;
            levelData["dailyBuyCount"] = bought + 1;
            levelData["updatedAt"] = Now;
            return Ok(new JsonObject { ["playerInfo"] = info.DeepClone(), ["updatedLevelDatas"] = new JsonArray(levelData.DeepClone()) });
        }

        /// <summary>The sweep's cooldown ends now, for the config's gold a started five minutes left.</summary>
        [Action("resetMultiAttackColdDown")]
        Reply ResetMultiAttackColdDown(Caller caller, JsonObject command)
        {
            JsonObject info = caller.Player["playerInfo"].AsObject();
            long left = (long)info["nextMultiAttackTime"] - Now;
            if (left <= 0) return BadRequest();
            if (!Pay(caller.Player, (left / 300000 + 1) * (int)Config()["attack_multi_reset_gold"])) return Answer(ErrorNoEnoughCoins, null);
            info["nextMultiAttackTime"] = 0L;
            return RefreshPlayerInfo(caller, command);
        }

        /// <summary>
        /// The players ranked by their campaign stars (those with none are not ranked): the
        /// caller's rank and score and the first ten, each with their lineup's fighters. It may be
        /// asked again at once.
        /// </summary>
        [Action("getPveRanking")]
        Reply GetPveRanking(Caller caller, JsonObject command)
        {
            Func<JsonObject, int> score = p => p["playerChapterDatas"].AsArray().OfType<JsonObject>().Sum(c => (int)c["currentChapterStarCount"]);
            JsonObject[] ranked = m_playersById.Values.Where(p => score(p) > 0).OrderByDescending(score).ToArray();
            var list = new JsonArray();
            foreach (JsonObject p in ranked.Take(10))
            {
                list.Add(new JsonObject { ["playerId"] = (string)p["playerInfo"]["id"], ["score"] = score(p), ["nickName"] = (string)p["playerInfo"]["nickName"],
                    ["level"] = (int)p["playerInfo"]["level"], ["fighters"] = LineupFighterKeys(p) });
            }
            var mine = new JsonObject { ["myRank"] = Array.IndexOf(ranked, caller.Player) + 1, ["score"] = score(caller.Player), ["nextUpdateTime"] = Now };
            caller.Player["playerPveRanking"] = mine;
            caller.Player["pveRankingList"] = list;
            return Ok(new JsonObject { ["playerPveRanking"] = mine.DeepClone(), ["pveRankingList"] = list.DeepClone() });
        }
    }
}
