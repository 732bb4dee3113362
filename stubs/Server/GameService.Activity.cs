// Game-server actions of the activity pages: daily sign-in, supplies (in their hours), level-up
// and new-server awards, the daily missions' score and chests, the activity missions (act tasks)
// and the time-limited fighter's draft and ranking. The awards and tasks are in the player's
// document (PlayerDocument.json: activity, playerActTasks, actLimitTimeFighter, actOverviewData).
// The day's counts start over at local midnight, as the client reads them (Watch: local time).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Server
{
    public partial class GameService
    {
        // The codes the award cells tell apart: out of order, and not (or no longer) to be had now
        const int ErrorActOutOfOrder = 1;
        const int ErrorActNotNow = 2;

        // The daily missions the activity actions count (daily_task_type's "type")
        const int TaskActivityAward = 0, TaskLimitFighterDraft = 1, TaskSignIn = 2, TaskSupplies = 3;

        // Supplies are handed out from these hours, for two hours each
        static readonly int[] s_supplyHours = { 12, 18 };

        readonly Random m_actRandom = new Random();

        // Local time as the client's Watch reads a server time: the epoch in local time plus the ms
        static readonly DateTime s_localEpoch = new DateTime(1970, 1, 1) + TimeZoneInfo.Local.GetUtcOffset(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
        static DateTime LocalTime(long ms) { return s_localEpoch.AddMilliseconds(ms); }
        static long LocalMs(DateTime local) { return (long)(local - s_localEpoch).TotalMilliseconds; }

        /// <summary>Starts the day over once its reset time has passed: today's counts are 0 (the
        /// month's sign-ins too in a new month, and the store's buys), and the daily missions start
        /// again; the next supply hour is set. The document given at log-in goes through it too.</summary>
        void ActNewDay(JsonObject player)
        {
            DateTime today = LocalTime(Now).Date;
            JsonObject activity = player["activity"].AsObject();
            if (Now >= (long)activity["nextResetTime"])
            {
                DateTime lastDay = LocalTime((long)activity["nextResetTime"] - 1);
                if (lastDay.Year != today.Year || lastDay.Month != today.Month) activity["signCount"] = 0;
                activity["hasSignIn"] = false;
                foreach (string count in new[] { "getSupplyValue", "fighterExpInstanceChallengedTimes", "missileExpInstanceChallengedTimes",
                    "missileExpInstanceBuyTimes", "cashBossChallengedTimes", "cashBossBuyTimes" })
                    activity[count] = 0;
                foreach (JsonNode row in player["storeItemBuys"].AsArray().Concat(player["storeGiftPackageBuys"].AsArray())) row["dailyBuy"] = 0;
                activity["nextResetTime"] = LocalMs(today.AddDays(1));
            }
            // The next supply hour to come
            DateTime now = LocalTime(Now);
            DateTime next = s_supplyHours.Select(h => today.AddHours(h)).Concat(new[] { today.AddDays(1).AddHours(s_supplyHours[0]) }).First(t => t > now);
            activity["nextPveEnergyGetTime"] = LocalMs(next);
            JsonObject task = player["playerDailyTask"].AsObject();
            if (Now >= (long)task["nextUpdateTime"])
            {
                int n = Table("daily_task_type").Length;
                task["score"] = 0;
                foreach (string list in new[] { "processList", "statusList" })
                    task[list] = new JsonArray(Enumerable.Repeat(0, n).Select(v => (JsonNode)v).ToArray());
                task["awardStatusList"] = new JsonArray(Enumerable.Repeat(0, Table("daily_task_award").Length).Select(v => (JsonNode)v).ToArray());
                task["nextUpdateTime"] = LocalMs(today.AddDays(1));
            }
        }

        /// <summary>One more of a daily mission done (up to its target).</summary>
        void ActCountTask(JsonObject player, int type, JsonObject answer)
        {
            ActNewDay(player);
            JsonObject row = Table("daily_task_type").First(r => (int)r["type"] == type);
            JsonArray process = player["playerDailyTask"]["processList"].AsArray();
            process[type] = Math.Min((int)process[type] + 1, (int)row["target"]);
            answer["playerDailyTask"] = player["playerDailyTask"].DeepClone();
            answer["activity"] = player["activity"].DeepClone();
        }

        /// <summary>Gives an award (type ids and counts; see Give, fighters go in the gallery too)
        /// and puts what changed in the answer.</summary>
        void ActGive(JsonObject player, IList<string> ids, IList<int> nums, JsonObject answer)
        {
            for (int i = 0; i < ids.Count; i++)
            {
                if (TypeOfKey(ids[i]) == (int)Table("type_data")[0]["fighter"]) for (int n = 0; n < nums[i]; n++) ActNewFighter(player, ids[i], answer);
                else Give(player, ids[i], nums[i], answer);
            }
            ActCheckExchanges(player, answer);
            answer["playerInfo"] = player["playerInfo"].DeepClone();
        }

        /// <summary>An award written "typeId:count,...".</summary>
        void ActGive(JsonObject player, string award, JsonObject answer)
        {
            string[][] parts = award.Split(',').Select(p => p.Split(':')).ToArray();
            ActGive(player, parts.Select(p => p[0]).ToList(), parts.Select(p => int.Parse(p[1])).ToList(), answer);
        }

        /// <summary>An exchange mission is finished while its cost is held: checked again when
        /// the action changed items.</summary>
        void ActCheckExchanges(JsonObject player, JsonObject answer)
        {
            if (answer["updatedItems"] == null) return;
            foreach (JsonObject task in player["playerActTasks"].AsArray().OfType<JsonObject>().Where(t => (int)t["taskType"] == 3))
            {
                string process = ActHolds(player, (string)task["cost"]) ? (string)task["goal"] : "0";
                if ((string)task["process"] == process) continue;
                task["process"] = process;
                Updated(answer, "updatedPlayerActTasks", task);
            }
        }

        static bool ActHolds(JsonObject player, string cost)
        {
            return cost.Split(',').Select(c => c.Split(':')).All(c => ItemCount(player, c[0]) >= int.Parse(c[1]));
        }

        /// <summary>A new fighter (see NewFighter); the gallery holds it and its innate missile.</summary>
        JsonObject ActNewFighter(JsonObject player, string fighterKey, JsonObject answer)
        {
            JsonObject fighter = NewFighter(player, fighterKey, answer);
            AddToGallery(player, "fighterKeys", fighterKey, answer);
            AddToGallery(player, "missileKeys", (string)TableRow("fighter_type", fighterKey)["id_innate_missile"], answer);
            return fighter;
        }

        [Action("signIn")]
        Reply SignIn(Caller caller, JsonObject command)
        {
            ActNewDay(caller.Player);
            JsonObject activity = caller.Player["activity"].AsObject();
            int day = (int)activity["signCount"];
            if ((bool)activity["hasSignIn"] || day >= activity["signInBonus"].AsArray().Count) return Answer(ErrorActNotNow, null);
            JsonNode bonus = activity["signInBonus"][day];
            int vip = (int)bonus["bonusVipLevel"];
            int num = (int)bonus["bonusNum"] * (vip > 0 && (int)caller.Player["playerInfo"]["vip"] >= vip ? 2 : 1);
            activity["hasSignIn"] = true;
            activity["signCount"] = day + 1;
            var answer = new JsonObject();
            ActGive(caller.Player, new[] { (string)bonus["bonusId"] }, new[] { num }, answer);
            ActCountTask(caller.Player, TaskSignIn, answer);
            return Ok(answer);
        }

        /// <summary>Supplies once in each of their hours' windows, so twice a day.</summary>
        [Action("getPveEnergy")]
        Reply GetPveEnergy(Caller caller, JsonObject command)
        {
            ActNewDay(caller.Player);
            JsonObject activity = caller.Player["activity"].AsObject();
            DateTime now = LocalTime(Now);
            int window = Array.FindIndex(s_supplyHours, h => now.Hour >= h && now.Hour < h + 2);
            if (window < 0 || (int)activity["getSupplyValue"] >= window + 1) return Answer(ErrorActNotNow, null);
            activity["getSupplyValue"] = window + 1;
            JsonObject info = caller.Player["playerInfo"].AsObject();
            AddEnergy(info, "pveEnergy", (int)Config()["daily_energy_bonus"]);
            var answer = new JsonObject { ["playerInfo"] = info.DeepClone() };
            ActCountTask(caller.Player, TaskSupplies, answer);
            return Ok(answer);
        }

        /// <summary>An award cell's bonus (bonusIds, bonusNums) given; it counts as an activity award.</summary>
        Reply ActBonus(JsonObject player, JsonNode bonus)
        {
            var answer = new JsonObject();
            ActGive(player, bonus["bonusIds"].AsArray().Select(b => (string)b).ToList(), bonus["bonusNums"].AsArray().Select(b => (int)b).ToList(), answer);
            ActCountTask(player, TaskActivityAward, answer);
            return Ok(answer);
        }

        /// <summary>The first award above the last one received, once the player's level reaches it.</summary>
        [Action("getLevelUpBonus")]
        Reply GetLevelUpBonus(Caller caller, JsonObject command)
        {
            JsonObject activity = caller.Player["activity"].AsObject();
            int status = (int)activity["levelUpAwardStatus"];
            JsonNode bonus = activity["levelUpBonus"].AsArray().FirstOrDefault(b => (int)b["needLevel"] > status);
            if (bonus == null || (int)bonus["needLevel"] > (int)caller.Player["playerInfo"]["level"]) return Answer(ErrorActNotNow, null);
            activity["levelUpAwardStatus"] = (int)bonus["needLevel"];
            return ActBonus(caller.Player, bonus);
        }

        /// <summary>The next day's award, once its day since sign-up has come (the sign-up day is day 1).</summary>
        [Action("getUserRegisterBonus")]
        Reply GetUserRegisterBonus(Caller caller, JsonObject command)
        {
            JsonObject activity = caller.Player["activity"].AsObject();
            int status = (int)activity["userRegisterAwardStatus"];
            JsonArray days = activity["userRegisterBonus"].AsArray();
            if (status >= days.Count) return Answer(ErrorActOutOfOrder, null);
            JsonNode bonus = days[status];
            if ((int)bonus["day"] > (LocalTime(Now).Date - LocalTime((long)activity["registerTime"]).Date).Days + 1) return Answer(ErrorActNotNow, null);
            activity["userRegisterAwardStatus"] = status + 1;
            return ActBonus(caller.Player, bonus);
        }

        /// <summary>A daily mission done today gives its score, once.</summary>
        [Action("getTaskScore")]
        Reply GetTaskScore(Caller caller, JsonObject command)
        {
            ActNewDay(caller.Player);
            int type = (int)command["type"];
            JsonObject row = Table("daily_task_type").First(r => (int)r["type"] == type);
            JsonObject task = caller.Player["playerDailyTask"].AsObject();
            if ((int)task["statusList"][type] == 1 || (int)task["processList"][type] < (int)row["target"]) return Answer(ErrorActNotNow, null);
            task["statusList"][type] = 1;
            task["score"] = (int)task["score"] + (int)row["score"];
            return Ok(new JsonObject { ["playerDailyTask"] = task.DeepClone() });
        }

        /// <summary>A chest of the score bar, once today's score reaches it.</summary>
        [Action("getTaskAward")]
        Reply GetTaskAward(Caller caller, JsonObject command)
        {
            ActNewDay(caller.Player);
            int index = (int)command["awardIndex"];
            JsonObject chest = Table("daily_task_award")[index];
            JsonObject task = caller.Player["playerDailyTask"].AsObject();
            if ((int)task["awardStatusList"][index] == 1 || (int)task["score"] < (int)chest["score_need"]) return Answer(ErrorActNotNow, null);
            task["awardStatusList"][index] = 1;
            var answer = new JsonObject { ["playerDailyTask"] = task.DeepClone() };
            ActGive(caller.Player, (string)chest["content"], answer);
            return Ok(answer);
        }

        /// <summary>A finished activity mission: its cost taken, its reward given. It goes from the
        /// list once done as many times as it may be.</summary>
        [Action("finishActTask")]
        Reply FinishActTask(Caller caller, JsonObject command)
        {
            JsonArray tasks = caller.Player["playerActTasks"].AsArray();
            JsonObject task = Find(tasks, "id", (string)command["taskId"]);
            string cost = (string)task["cost"];
            if ((string)task["process"] != (string)task["goal"] || (cost != "" && !ActHolds(caller.Player, cost))) return Answer(ErrorActNotNow, null);

            var answer = new JsonObject();
            task["finishTime"] = (int)task["finishTime"] + 1;
            if ((int)task["finishTime"] >= (int)task["limitTimes"])
            {
                tasks.Remove(task);
                answer["deletedPlayerActTasks"] = new JsonArray(new JsonObject { ["id"] = (string)task["id"] });
            }
            else
            {
                answer["updatedPlayerActTasks"] = new JsonArray(task.DeepClone());
            }
            if (cost != "") GiveAll(caller.Player, cost, -1, answer);
            ActGive(caller.Player, (string)task["reward"], answer);
            ActCountTask(caller.Player, TaskActivityAward, answer);
            return Ok(answer);
        }

        /// <summary>The players with a time-limited fighter score, highest first (the top ten), and
        /// the caller's place among them (-1 without a score).</summary>
        JsonObject LimitFighterRanking(JsonObject player)
        {
            List<JsonObject> ranked = m_playersById.Values.Where(p => (int)p["playerLimitFighter"]["score"] > 0)
                .OrderByDescending(p => (int)p["playerLimitFighter"]["score"]).ToList();
            var list = new JsonArray(ranked.Take(10).Select(p => (JsonNode)new JsonObject {
                ["nickname"] = (string)p["playerInfo"]["nickName"], ["score"] = (int)p["playerLimitFighter"]["score"] }).ToArray());
            int rank = ranked.IndexOf(player);
            return new JsonObject { ["playerRank"] = rank < 0 ? -1 : rank + 1, ["rankList"] = list };
        }

        [Action("refreshLimitFighterInfo")]
        Reply RefreshLimitFighterInfo(Caller caller, JsonObject command)
        {
            return Ok(new JsonObject { ["limitFighterRankInfo"] = LimitFighterRanking(caller.Player),
                ["playerLimitFighter"] = caller.Player["playerLimitFighter"].DeepClone() });
        }

        /// <summary>draftType 0: the day's free draw; 1: one draw, 2: ten, at the store's price
        /// (store_fighter_data's third row). Each draw is one of the event's fighters and 10 points,
        /// while the event is open.</summary>
        [Action("draftLimitFighter")]
        Reply DraftLimitFighter(Caller caller, JsonObject command)
        {
            JsonObject player = caller.Player;
            int draftType = (int)command["draftType"];
            JsonNode act = player["actOverviewData"].AsArray().FirstOrDefault(a => (int)a["type"] == 1);
            if (act == null || Now < (long)act["startTime"] || Now >= (long)act["endTime"]) return Answer(ErrorActNotNow, null);
            JsonObject limit = player["playerLimitFighter"].AsObject();
            JsonObject info = player["playerInfo"].AsObject();
            int draws = draftType == 2 ? 10 : 1;
            if (draftType == 0)
            {
                if ((long)limit["nextFreeTime"] > Now) return Answer(ErrorActNotNow, null);
                limit["nextFreeTime"] = LocalMs(LocalTime(Now).Date.AddDays(1));
            }
            else if (!Pay(player, (int)Table("store_fighter_data")[2]["gold"] * draws)) return Answer(ErrorNoEnoughCoins, null);
            string[] fighters = ((string)player["actLimitTimeFighter"]["awardFighters"]).Split(',');
            var answer = new JsonObject();
            var results = new JsonArray();
            for (int i = 0; i < draws; i++)
            {
                JsonObject fighter = ActNewFighter(player, fighters[m_actRandom.Next(fighters.Length)], answer);
                results.Add(new JsonObject { ["key"] = (string)fighter["id"], ["value"] = -1 });
            }
            limit["score"] = (int)limit["score"] + 10 * draws;
            answer["lstDraftResult"] = results;
            answer["playerInfo"] = info.DeepClone();
            answer["playerLimitFighter"] = limit.DeepClone();
            answer["limitFighterRankInfo"] = LimitFighterRanking(player);
            ActCountTask(player, TaskLimitFighterDraft, answer);
            return Ok(answer);
        }
    }
}
