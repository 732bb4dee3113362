// Game-server actions of the black market and the bag. Fighter searches read store_fighter_data:
// per tier (draftType 0-2) the price "gold", the junior tier's "daily_free_num_limit", the free
// search's interval "free_interval" (seconds) and the "pool" a search draws from (fighter keys and
// "materialKey:count" entries). Store items and gift packs are bought for the coins the request
// names. The first-recharge gift (game_server_config first_pay_gift) is given only when the player
// has recharged (firstPayState 1), which no payment here ever sets. The bag's items give what
// their item_type row says ("content", "param"). Recharges stay unpaid (checkPlayerCoins).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace Server
{
    public partial class GameService
    {
        public const int ErrorPvpDailyCountNotZero = 2050;

        static readonly Random s_storeRandom = new Random();

        /// <summary>What an action changed, answered in the keys PlayerData.UpdateAll reads.</summary>
        class StoreChanges
        {
            public readonly List<JsonObject> Items = new List<JsonObject>();
            public readonly List<JsonObject> Fighters = new List<JsonObject>();
            public readonly List<JsonObject> Missiles = new List<JsonObject>();
            public readonly List<JsonObject> Materials = new List<JsonObject>();

            public static void Touch(List<JsonObject> list, JsonObject o) { if (!list.Contains(o)) list.Add(o); }

            public JsonObject Answer(JsonObject player)
            {
                Func<List<JsonObject>, JsonArray> clone = l => new JsonArray(l.Select(o => o.DeepClone()).ToArray());
                return new JsonObject
                {
                    ["playerInfo"] = player["playerInfo"].DeepClone(),
                    ["updatedItems"] = clone(Items),
                    ["updatedFighters"] = clone(Fighters),
                    ["updatedMissiles"] = clone(Missiles),
                    ["updatedFighterMaterials"] = clone(Materials),
                };
            }
        }

        static string NewObjectId(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 8); }

        /// <summary>The type of a type key: the key without its last four digits (type_data).</summary>
        int TypeOfKey(string key) { return int.Parse(key.Substring(0, key.Length - 4)); }

        /// <summary>Adds "key:count,..." times over: items and gift packs to the bag, gold to the
        /// coins, money to the cash, fighter materials, fighters and missiles.</summary>
        void GiveContent(Caller caller, string content, int times, StoreChanges changes)
        {
            JsonObject types = Table("type_data")[0];
            JsonObject info = caller.Player["playerInfo"].AsObject();
            foreach (string part in content.Split(','))
            {
                string[] kv = part.Split(':');
                string key = kv[0];
                int count = int.Parse(kv[1]) * times;
                int type = TypeOfKey(key);
                if (type == (int)types["item"] || type == (int)types["gift_package"])
                {
                    JsonArray items = caller.Player["playerItems"].AsArray();
                    JsonObject item = items.OfType<JsonObject>().FirstOrDefault(i => (string)i["itemKey"] == key);
                    if (item == null)
                    {
                        item = new JsonObject { ["id"] = NewObjectId("i"), ["itemKey"] = key, ["count"] = 0, ["totalBuy"] = 0, ["dailyBuy"] = 0, ["nextDailyBuyResetTime"] = 0 };
                        items.Add(item);
                    }
                    item["count"] = (int)item["count"] + count;
                    StoreChanges.Touch(changes.Items, item);
                }
                else if (type == (int)types["gold"]) info["coins"] = (int)info["coins"] + count;
                else if (type == (int)types["money"]) info["cash"] = (long)info["cash"] + count;
                else if (type == (int)types["fighter_material"]) GiveMaterial(caller, key, count, changes);
                else if (type == (int)types["fighter"]) for (int i = 0; i < count; i++) GiveFighter(caller, key, changes);
                else if (type == (int)types["missile"]) for (int i = 0; i < count; i++) GiveMissile(caller, key, 0, changes);
                else throw new InvalidOperationException("nothing to give for " + key);
            }
        }

        JsonObject GiveMaterial(Caller caller, string key, int count, StoreChanges changes)
        {
            JsonArray materials = caller.Player["playerFighterMaterials"].AsArray();
            JsonObject material = materials.OfType<JsonObject>().FirstOrDefault(m => (string)m["fighterMaterialKey"] == key);
            if (material == null)
            {
                material = new JsonObject { ["id"] = NewObjectId("fm"), ["fighterMaterialKey"] = key, ["count"] = 0 };
                materials.Add(material);
            }
            material["count"] = (int)material["count"] + count;
            StoreChanges.Touch(changes.Materials, material);
            return material;
        }

        JsonObject GiveMissile(Caller caller, string key, int isInnate, StoreChanges changes)
        {
            var missile = new JsonObject { ["id"] = NewObjectId("m"), ["missileKey"] = key, ["lineupSlotId"] = "", ["isInnateMissile"] = isInnate,
                ["level"] = 1, ["exp"] = 0, ["expInCurrentLevel"] = 0 };
            caller.Player["playerMissiles"].AsArray().Add(missile);
            StoreChanges.Touch(changes.Missiles, missile);
            return missile;
        }

        /// <summary>A new fighter at level 1 with its type's base stats and its own innate
        /// missile, out of any lineup (the new player's fighter of PlayerDocument.json is the
        /// pattern).</summary>
        JsonObject GiveFighter(Caller caller, string key, StoreChanges changes)
        {
            JsonObject fighterType = TableRow("fighter_type", key);
            var doc = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "PlayerDocument.json")));
            JsonObject fighter = doc["playerFighters"][0].DeepClone().AsObject();
            fighter["id"] = NewObjectId("f");
            fighter["fighterKey"] = key;
            fighter["lineupSlotId"] = "";
            fighter["innateMissileId"] = (string)GiveMissile(caller, (string)fighterType["id_innate_missile"], 1, changes)["id"];
            foreach (string stat in new[] { "attack", "defence", "hp", "energy" })
                fighter[stat] = (int)fighterType["base_" + stat];
            caller.Player["playerFighters"].AsArray().Add(fighter);
            StoreChanges.Touch(changes.Fighters, fighter);
            return fighter;
        }

        /// <summary>The player's item of that id (or, with byKey, of that type key) with at least
        /// count left, and takes count of it.</summary>
        JsonObject TakeItem(Caller caller, string idOrKey, int count, StoreChanges changes, bool byKey = false)
        {
            JsonObject item = caller.Player["playerItems"].AsArray().OfType<JsonObject>()
                .First(i => (string)i[byKey ? "itemKey" : "id"] == idOrKey && (int)i["count"] >= count);
            item["count"] = (int)item["count"] - count;
            StoreChanges.Touch(changes.Items, item);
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
            if (draftType < 0 || draftType >= tiers.Length || draftTimes < 1) return Answer(ErrorBadRequest, null);
            JsonObject tier = tiers[draftType];
            JsonObject store = caller.Player["playerStoreFighter"].AsObject();
            JsonObject info = caller.Player["playerInfo"].AsObject();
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
            else
            {
                int coins = (int)tier["gold"] * draftTimes;
                if ((int)info["coins"] < coins) return Answer(ErrorNoEnoughCoins, null);
                info["coins"] = (int)info["coins"] - coins;
            }

            string[] pool = ((string)tier["pool"]).Split(',');
            var changes = new StoreChanges();
            var results = new JsonArray();
            for (int i = 0; i < draftTimes; i++)
            {
                string[] entry = pool[s_storeRandom.Next(pool.Length)].Split(':');
                if (entry.Length == 1)
                    results.Add(new JsonObject { ["key"] = (string)GiveFighter(caller, entry[0], changes)["id"], ["value"] = -1 });
                else
                    results.Add(new JsonObject { ["key"] = (string)GiveMaterial(caller, entry[0], int.Parse(entry[1]), changes)["id"], ["value"] = int.Parse(entry[1]) });
            }
            JsonObject answer = changes.Answer(caller.Player);
            answer["playerStoreFighter"] = store.DeepClone();
            answer["lstDraftResult"] = results;
            return Ok(answer);
        }

        /// <summary>count of a store item or gift pack (storeItemBuys, storeGiftPackageBuys) for
        /// the coins the request names; its daily and total buy counts grow by count.</summary>
        [Action("buyStoreItem")]
        Reply BuyStoreItem(Caller caller, JsonObject command)
        {
            string itemKey = (string)command["itemKey"];
            int count = (int)command["count"];
            int coins = (int)command["coins"];
            string list = caller.Player["storeItemBuys"].AsArray().Any(r => (string)r["typeKey"] == itemKey) ? "storeItemBuys" : "storeGiftPackageBuys";
            JsonObject row = caller.Player[list].AsArray().OfType<JsonObject>().First(r => (string)r["typeKey"] == itemKey);
            JsonObject info = caller.Player["playerInfo"].AsObject();
            if ((int)info["coins"] < coins) return Answer(ErrorNoEnoughCoins, null);
            info["coins"] = (int)info["coins"] - coins;
            row["dailyBuy"] = (int)row["dailyBuy"] + count;
            row["totalBuy"] = (int)row["totalBuy"] + count;
            var changes = new StoreChanges();
            GiveContent(caller, itemKey + ":" + count, 1, changes);
            JsonObject answer = changes.Answer(caller.Player);
            answer[list] = caller.Player[list].DeepClone();
            return Ok(answer);
        }

        /// <summary>Refused until the player has recharged (firstPayState 1); then the gift, and
        /// firstPayState 2.</summary>
        [Action("getFirstRechargeAward")]
        Reply GetFirstRechargeAward(Caller caller, JsonObject command)
        {
            JsonObject info = caller.Player["playerInfo"].AsObject();
            if ((int)info["firstPayState"] != 1) return Answer(ErrorBadRequest, null);
            info["firstPayState"] = 2;
            var changes = new StoreChanges();
            GiveContent(caller, (string)Table("game_server_config")[0]["first_pay_gift"], 1, changes);
            return Ok(changes.Answer(caller.Player));
        }

        [Action("useGiftPackage")]
        Reply UseGiftPackage(Caller caller, JsonObject command)
        {
            var changes = new StoreChanges();
            JsonObject item = TakeItem(caller, (string)command["giftPackageId"], 1, changes);
            GiveContent(caller, (string)TableRow("item_type", (string)item["itemKey"])["content"], 1, changes);
            return Ok(changes.Answer(caller.Player));
        }

        /// <summary>A box (210019-210022) opens with its key (210023-210026), type (1 or 10) of
        /// each; content: the box's content, type times over.</summary>
        [Action("useChest")]
        Reply UseChest(Caller caller, JsonObject command)
        {
            int times = (int)command["type"];
            JsonArray items = caller.Player["playerItems"].AsArray();
            int number = int.Parse((string)items.OfType<JsonObject>().First(i => (string)i["id"] == (string)command["chestId"])["itemKey"]);
            string boxKey = (number >= 210023 ? number - 4 : number).ToString();
            string keyKey = (int.Parse(boxKey) + 4).ToString();
            if (!items.Any(i => (string)i["itemKey"] == boxKey && (int)i["count"] >= times) || !items.Any(i => (string)i["itemKey"] == keyKey && (int)i["count"] >= times))
                return Answer(ErrorBadRequest, null);
            var changes = new StoreChanges();
            TakeItem(caller, boxKey, times, changes, true);
            TakeItem(caller, keyKey, times, changes, true);
            string content = (string)TableRow("item_type", boxKey)["content"];
            GiveContent(caller, content, times, changes);
            JsonObject answer = changes.Answer(caller.Player);
            answer["content"] = string.Join(",", content.Split(',').Select(p => p.Split(':')).Select(kv => kv[0] + ":" + int.Parse(kv[1]) * times));
            return Ok(answer);
        }

        /// <summary>One entry of the pack's content, drawn at random.</summary>
        [Action("useRandomPackage")]
        Reply UseRandomPackage(Caller caller, JsonObject command)
        {
            var changes = new StoreChanges();
            JsonObject item = TakeItem(caller, (string)command["itemId"], 1, changes);
            string[] entries = ((string)TableRow("item_type", (string)item["itemKey"])["content"]).Split(',');
            string entry = entries[s_storeRandom.Next(entries.Length)];
            GiveContent(caller, entry, 1, changes);
            JsonObject answer = changes.Answer(caller.Player);
            answer["content"] = entry;
            return Ok(answer);
        }

        /// <summary>The entry of the pack's content whose key is selectId.</summary>
        [Action("useSelectPackage")]
        Reply UseSelectPackage(Caller caller, JsonObject command)
        {
            var changes = new StoreChanges();
            JsonObject item = TakeItem(caller, (string)command["itemId"], 1, changes);
            string entry = ((string)TableRow("item_type", (string)item["itemKey"])["content"]).Split(',')
                .First(e => e.Split(':')[0] == (string)command["selectId"]);
            GiveContent(caller, entry, 1, changes);
            JsonObject answer = changes.Answer(caller.Player);
            answer["content"] = entry;
            return Ok(answer);
        }

        /// <summary>One energy item of that type: its param added to the energy.</summary>
        Reply UseEnergyItem(Caller caller, string itemTypeId, string energy)
        {
            var changes = new StoreChanges();
            TakeItem(caller, itemTypeId, 1, changes, true);
            JsonObject info = caller.Player["playerInfo"].AsObject();
            info[energy] = (int)info[energy] + (int)TableRow("item_type", itemTypeId)["param"];
            return Ok(changes.Answer(caller.Player));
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

        /// <summary>The pvp badge (210028) refills the day's challenges only when none are left.</summary>
        [Action("usePvpBadge")]
        Reply UsePvpBadge(Caller caller, JsonObject command)
        {
            if ((int)caller.Player["playerInfo"]["pvpEnergy"] > 0) return Answer(ErrorPvpDailyCountNotZero, null);
            return UseEnergyItem(caller, "210028", "pvpEnergy");
        }
    }
}
