// Game-server actions of the black market and the bag. Fighter searches read store_fighter_data:
// per tier (draftType 0-2) the price "gold", the junior tier's "daily_free_num_limit", the free
// search's interval "free_interval" (seconds) and the "pool" a search draws from (fighter keys and
// "materialKey:count" entries). Store items and gift packs are sold within their item_type limits
// for the player's VIP level, at the row's price raised for each one bought today. The
// first-recharge gift (game_server_config first_pay_gift) is given only when the player has
// recharged (firstPayState 1), which no payment here ever sets. The bag's items give what their
// item_type row says ("content", "param"). Recharges stay unpaid (checkPlayerCoins).
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace Server
{
    public partial class GameService
    {
        public const int ErrorPvpDailyCountNotZero = 2050;

        static readonly Random s_storeRandom = new Random();

        /// <summary>The answer of the store's actions: what changed (see Updated), the four
        /// updated lists the client reads (empty ones too) and the player's info.</summary>
        static JsonObject StoreAnswer(JsonObject player, JsonObject answer)
        {
            foreach (string list in new[] { "updatedItems", "updatedFighters", "updatedMissiles", "updatedFighterMaterials" }) AnswerList(answer, list);
            answer["playerInfo"] = player["playerInfo"].DeepClone();
            return answer;
        }

        /// <summary>The player's item of that id (or, with byKey, of that type key) with at least
        /// count left, and takes count of it.</summary>
        static JsonObject TakeItem(JsonObject player, string idOrKey, int count, JsonObject answer, bool byKey = false)
        {
            JsonObject item = player["playerItems"].AsArray().OfType<JsonObject>()
                .First(i => (string)i[byKey ? "itemKey" : "id"] == idOrKey && (int)i["count"] >= count);
            Updated(answer, "updatedItems", Add(item, "count", -count));
            return item;
        }

        /// <summary>draftTimes searches of tier draftType: one search is free while the tier's
        /// free search is due (the junior tier's also while today's free count lasts, refilled
        /// each day); otherwise each costs the tier's gold. lstDraftResult: per search the new
        /// fighter's id with value -1, or the material's id with the count drawn.</summary>
        [Action("draftFighter")]
        Reply DraftFighter(Caller caller, JsonObject command)
        {
            int draftType = (int)command["draftType"];
            int draftTimes = (int)command["draftTimes"];
            JsonObject[] tiers = Table("store_fighter_data");
            if (draftType < 0 || draftType >= tiers.Length || draftTimes < 1) return BadRequest();
            JsonObject tier = tiers[draftType];
            JsonObject store = caller.Player["playerStoreFighter"].AsObject();
            long now = Now;
            if ((long)store["nextDailyCountResetTime0"] < now)
            {
                store["dailyCount0"] = (int)tiers[0]["daily_free_num_limit"];
                store["nextDailyCountResetTime0"] = (now / 86400000 + 1) * 86400000;
            }
            string nextStartTime = "nextStartTime" + draftType;
            if (draftTimes == 1 && (long)store[nextStartTime] < now && (draftType != 0 || (int)store["dailyCount0"] > 0))
            {
                store[nextStartTime] = now + (long)tier["free_interval"] * 1000;
                if (draftType == 0) store["dailyCount0"] = (int)store["dailyCount0"] - 1;
            }
            else if (!Pay(caller.Player, (int)tier["gold"] * draftTimes)) return Answer(ErrorNoEnoughCoins, null);

            string[] pool = ((string)tier["pool"]).Split(',');
            var answer = new JsonObject();
            var results = new JsonArray();
            for (int i = 0; i < draftTimes; i++)
            {
                // A fighter key alone, or "materialKey:count"
                string[] entry = pool[s_storeRandom.Next(pool.Length)].Split(':');
                int count = entry.Length == 1 ? 1 : int.Parse(entry[1]);
                results.Add(new JsonObject { ["key"] = (string)Give(caller.Player, entry[0], count, answer)["id"], ["value"] = entry.Length == 1 ? -1 : count });
            }
            answer["playerStoreFighter"] = store.DeepClone();
            answer["lstDraftResult"] = results;
            return Ok(StoreAnswer(caller.Player, answer));
        }

        /// <summary>count of a store item or gift pack (storeItemBuys, storeGiftPackageBuys),
        /// refused past its daily or total limit for the player's VIP level (item_type's
        /// vip_buy_num_*_limit, one a VIP level, -1 last for none); each one costs the row's coins
        /// and gold_increase for each bought today before it, at most gold_max. Its daily and total
        /// buy counts grow by count.</summary>
        [Action("buyStoreItem")]
        Reply BuyStoreItem(Caller caller, JsonObject command)
        {
            string itemKey = (string)command["itemKey"];
            int count = (int)command["count"];
            ActNewDay(caller.Player);
            string list = caller.Player["storeItemBuys"].AsArray().Any(r => (string)r["typeKey"] == itemKey) ? "storeItemBuys" : "storeGiftPackageBuys";
            JsonObject row = caller.Player[list].AsArray().OfType<JsonObject>().First(r => (string)r["typeKey"] == itemKey);
            JsonObject type = TableRow("item_type", itemKey);
            int vip = (int)caller.Player["playerInfo"]["vip"], dailyBuy = (int)row["dailyBuy"];
            Func<string, int, bool> over = (limits, bought) => { int[] l = IntList(type[limits]); return l[l.Length - 1] != -1 && bought + count > l[vip]; };
            if (count < 1 || over("vip_buy_num_daily_limit", dailyBuy) || over("vip_buy_num_total_limit", (int)row["totalBuy"])) return Answer(ErrorNotMeetBuyCondition, null);
            int coins = Enumerable.Range(dailyBuy, count).Sum(n => Math.Min((int)row["coins"] + n * (int)type["gold_increase"], (int)type["gold_max"]));
            if (!Pay(caller.Player, coins)) return Answer(ErrorNoEnoughCoins, null);
            Add(row, "dailyBuy", count);
            Add(row, "totalBuy", count);
            var answer = new JsonObject();
            Give(caller.Player, itemKey, count, answer);
            answer[list] = caller.Player[list].DeepClone();
            return Ok(StoreAnswer(caller.Player, answer));
        }

        /// <summary>Refused until the player has recharged (firstPayState 1); then the gift, and
        /// firstPayState 2.</summary>
        [Action("getFirstRechargeAward")]
        Reply GetFirstRechargeAward(Caller caller, JsonObject command)
        {
            JsonObject info = caller.Player["playerInfo"].AsObject();
            if ((int)info["firstPayState"] != 1) return BadRequest();
            info["firstPayState"] = 2;
            var answer = new JsonObject();
            GiveAll(caller.Player, (string)Config()["first_pay_gift"], 1, answer);
            return Ok(StoreAnswer(caller.Player, answer));
        }

        [Action("useGiftPackage")]
        Reply UseGiftPackage(Caller caller, JsonObject command)
        {
            var answer = new JsonObject();
            JsonObject item = TakeItem(caller.Player, (string)command["giftPackageId"], 1, answer);
            GiveAll(caller.Player, (string)TableRow("item_type", (string)item["itemKey"])["content"], 1, answer);
            return Ok(StoreAnswer(caller.Player, answer));
        }

        /// <summary>A box (210019-210022) opens with its key (210023-210026), type (1 or 10) of
        /// each; content: the box's content, type times over.</summary>
        [Action("useChest")]
        Reply UseChest(Caller caller, JsonObject command)
        {
            int times = (int)command["type"];
            int number = int.Parse((string)caller.Player["playerItems"].AsArray().First(i => (string)i["id"] == (string)command["chestId"])["itemKey"]);
            string boxKey = (number >= 210023 ? number - 4 : number).ToString();
            string keyKey = (int.Parse(boxKey) + 4).ToString();
            if (ItemCount(caller.Player, boxKey) < times || ItemCount(caller.Player, keyKey) < times) return BadRequest();
            var answer = new JsonObject();
            TakeItem(caller.Player, boxKey, times, answer, true);
            TakeItem(caller.Player, keyKey, times, answer, true);
            string content = (string)TableRow("item_type", boxKey)["content"];
            GiveAll(caller.Player, content, times, answer);
            answer["content"] = string.Join(",", content.Split(',').Select(p => p.Split(':')).Select(kv => kv[0] + ":" + int.Parse(kv[1]) * times));
            return Ok(StoreAnswer(caller.Player, answer));
        }

        /// <summary>One entry of the pack's content, drawn at random.</summary>
        [Action("useRandomPackage")]
        Reply UseRandomPackage(Caller caller, JsonObject command)
        {
            var answer = new JsonObject();
            JsonObject item = TakeItem(caller.Player, (string)command["itemId"], 1, answer);
            string[] entries = ((string)TableRow("item_type", (string)item["itemKey"])["content"]).Split(',');
            string entry = entries[s_storeRandom.Next(entries.Length)];
            GiveAll(caller.Player, entry, 1, answer);
            answer["content"] = entry;
            return Ok(StoreAnswer(caller.Player, answer));
        }

        /// <summary>The entry of the pack's content whose key is selectId.</summary>
        [Action("useSelectPackage")]
        Reply UseSelectPackage(Caller caller, JsonObject command)
        {
            var answer = new JsonObject();
            JsonObject item = TakeItem(caller.Player, (string)command["itemId"], 1, answer);
            string entry = ((string)TableRow("item_type", (string)item["itemKey"])["content"]).Split(',')
                .First(e => e.Split(':')[0] == (string)command["selectId"]);
            GiveAll(caller.Player, entry, 1, answer);
            answer["content"] = entry;
            return Ok(StoreAnswer(caller.Player, answer));
        }

        /// <summary>One energy item of that type: its param (or count, when given) added to the energy.</summary>
        Reply UseEnergyItem(Caller caller, string itemTypeId, string energy, int count = 0)
        {
            var answer = new JsonObject();
            TakeItem(caller.Player, itemTypeId, 1, answer, true);
            AddEnergy(caller.Player["playerInfo"].AsObject(), energy, count > 0 ? count : (int)TableRow("item_type", itemTypeId)["param"]);
            return Ok(StoreAnswer(caller.Player, answer));
        }

        [Action("usePveEnergyItem")]
        Reply UsePveEnergyItem(Caller caller, JsonObject command)
        {
            return UseEnergyItem(caller, (string)command["itemTypeId"], "pveEnergy");
        }

        [Action("usePvpEnergyItem")]
        Reply UsePvpEnergyItem(Caller caller, JsonObject command)
        {
            return UseEnergyItem(caller, (string)command["itemTypeId"], "pvpEnergy");
        }

        /// <summary>The pvp badge (210028) refills the day's challenges, up to their max, only when none are left.</summary>
        [Action("usePvpBadge")]
        Reply UsePvpBadge(Caller caller, JsonObject command)
        {
            if ((int)caller.Player["playerInfo"]["pvpEnergy"] > 0) return Answer(ErrorPvpDailyCountNotZero, null);
            return UseEnergyItem(caller, "210028", "pvpEnergy", (int)caller.Player["playerInfo"]["maxPvpEnergy"]);
        }
    }
}
