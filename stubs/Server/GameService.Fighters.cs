// Game-server actions of the fighter screens: exp items, fusing, refitting (a preview, then a
// confirm), advancing and combining a fighter from its materials. A fighter's stored stats are
// the ones Fighter.ComputeFighterBaseAttributes makes: base and level growth, refit, advance
// growth and the abilities its advances unlock. The stats may rise together in a refit only by the
// fighter's potential, which the confirm spends (or gets back for stats that fell).
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace Server
{
    public partial class GameService
    {

        static readonly string[] s_stats = { "attack", "defence", "hp", "energy" };
        static readonly string[] s_statNames = { "Attack", "Defence", "Hp", "Energy" };
        readonly Random m_refitRandom = new Random();

        static JsonObject Find(JsonNode list, string field, string value)
        {
            return list.AsArray().OfType<JsonObject>().FirstOrDefault(o => (string)o[field] == value);
        }


        static int[] Needs(JsonObject ratingRow, string column)
        {
            return ((string)ratingRow[column]).Split(',').Select(int.Parse).ToArray();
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

        /// <summary>The player's material of the fighter type, made (count 0) when there is none.</summary>
        JsonObject MaterialOf(JsonObject player, string fighterKey)
        {
            string materialKey = (string)Table("fighter_material_type").First(r => (string)r["id_fighter"] == fighterKey)["id"];
            JsonObject material = Find(player["playerFighterMaterials"], "fighterMaterialKey", materialKey);
            if (material == null)
            {
                material = new JsonObject { ["id"] = NewId("fm"), ["fighterMaterialKey"] = materialKey, ["count"] = 0 };
                player["playerFighterMaterials"].AsArray().Add(material);
            }
            return material;
        }

        static void Add(JsonObject o, string field, int value) { o[field] = (int)o[field] + value; }

        void SetStats(JsonObject fighter)
        {
            JsonObject type = TableRow("fighter_type", (string)fighter["fighterKey"]);
            int level = (int)fighter["level"], advanceTime = (int)fighter["advanceTime"];
            int[] abilityAdd = new int[4];
            string[] abilities = (string)type["ability"] == "-1" ? new string[0] : ((string)type["ability"]).Split(',');
            // Ability i comes with advance i + 2; effect kinds 0-3 are hp, attack, defence, energy.
            for (int i = 0; i < abilities.Length && i <= advanceTime - 2; i++)
            {
                foreach (string effect in ((string)TableRow("fighter_ability_type", abilities[i])["effect_list"]).Split(','))
                {
                    int[] kv = effect.Split(':').Select(int.Parse).ToArray();
                    if (kv[0] < 4) abilityAdd[new[] { 2, 0, 1, 3 }[kv[0]]] += kv[1];
                }
            }
            for (int s = 0; s < 4; s++)
            {
                int growth = (int)type["growth_" + s_stats[s]];
                fighter[s_stats[s]] = (int)type["base_" + s_stats[s]] + growth * (level - 1) / 10
                    + (int)fighter["refit" + s_statNames[s]] + growth * 12 * advanceTime / 10 + abilityAdd[s];
            }
        }

        /// <summary>Levels up while the exp covers the level's need, up to the player's level; at
        /// that cap the fighter stays one exp short of the next level and the rest is lost.</summary>
        void AddExp(JsonObject player, JsonObject fighter, long exp)
        {
            JsonObject type = TableRow("fighter_type", (string)fighter["fighterKey"]);
            JsonObject[] muls = Table("fighter_level_exp_mul");
            Func<int, long> need = l => (long)((long)type["base_exp"] * (float)muls[l]["exp_mul"]);
            int maxLevel = (int)player["playerInfo"]["level"];
            int level = (int)fighter["level"];
            long inLevel = (long)fighter["expInCurrentLevel"] + exp;
            long total = (long)fighter["exp"] + exp;
            while (inLevel >= need(level))
            {
                if (level < maxLevel)
                {
                    inLevel -= need(level);
                    level++;
                }
                else
                {
                    total -= inLevel - need(level) + 1;
                    inLevel = need(level) - 1;
                }
            }
            fighter["level"] = level;
            fighter["exp"] = total;
            fighter["expInCurrentLevel"] = inLevel;
            SetStats(fighter);
        }

        static JsonArray Clones(params JsonNode[] nodes) { return new JsonArray(nodes.Select(n => n.DeepClone()).ToArray()); }

        /// <summary>count exp items (item_type param each) go into the fighter.</summary>
        [Action("useFighterExp")]
        Reply UseFighterExp(Caller caller, JsonObject command)
        {
            JsonObject fighter = Find(caller.Player["playerFighters"], "id", (string)command["fighterId"]);
            JsonObject item = Find(caller.Player["playerItems"], "id", (string)command["expItemId"]);
            int count = (int)command["count"];
            if (fighter == null || item == null || count <= 0 || (int)item["count"] < count) return Answer(ErrorBadRequest, null);
            Add(item, "count", -count);
            AddExp(caller.Player, fighter, (long)(int)TableRow("item_type", (string)item["itemKey"])["param"] * count);
            return Ok(new JsonObject { ["updatedFighters"] = Clones(fighter), ["updatedItems"] = Clones(item) });
        }

        /// <summary>One spar (fuseType 1: the advanced one) fuses a fighter out of the lineup and
        /// the wings into another: its exp goes over, and what it was made of comes back: the
        /// materials of its rating and advances, the cash of its advances and 5 refit metal a refit
        /// times the spar's param %.</summary>
        [Action("fuseFighter")]
        Reply FuseFighter(Caller caller, JsonObject command)
        {
            JsonObject player = caller.Player;
            JsonObject fighter = Find(player["playerFighters"], "id", (string)command["updatedFighterId"]);
            JsonObject fused = Find(player["playerFighters"], "id", (string)command["destroyedFighterId"]);
            JsonObject spar = Find(player["playerItems"], "itemKey", (int)command["fuseType"] == 1 ? "210013" : "210014");
            if (fighter == null || fused == null || fighter == fused || (string)fused["lineupSlotId"] != "" || (int)fused["wingPositionIndex"] >= 0
                || spar == null || (int)spar["count"] < 1) return Answer(ErrorBadRequest, null);

            Add(spar, "count", -1);
            AddExp(player, fighter, (long)fused["exp"]);
            int advanceTime = (int)fused["advanceTime"];
            JsonObject ratingRow = TableRow("fighter_rating_data", ((int)TableRow("fighter_type", (string)fused["fighterKey"])["rating"]).ToString());
            JsonObject material = MaterialOf(player, (string)fused["fighterKey"]);
            Add(material, "count", (int)ratingRow["material_mul"] + Needs(ratingRow, "meterials_advance_need").Take(advanceTime).Sum());
            Add(player["playerInfo"].AsObject(), "cash", Needs(ratingRow, "money_advance_need").Take(advanceTime).Sum());
            JsonObject metal = ItemOf(player, "210012");
            Add(metal, "count", (int)Math.Round((int)fused["refitTime"] * 5 * (int)TableRow("item_type", (string)spar["itemKey"])["param"] / 100.0));

            player["playerFighters"].AsArray().Remove(fused);
            JsonObject missile = Find(player["playerMissiles"], "id", (string)fused["innateMissileId"]);
            player["playerMissiles"].AsArray().Remove(missile);
            return Ok(new JsonObject
            {
                ["updatedFighters"] = Clones(fighter),
                ["deletedFighters"] = new JsonArray(new JsonObject { ["id"] = (string)fused["id"] }),
                ["deletedMissiles"] = new JsonArray(new JsonObject { ["id"] = (string)fused["innateMissileId"] }),
                ["updatedItems"] = Clones(spar, metal),
                ["updatedFighterMaterials"] = Clones(material),
                ["playerInfo"] = player["playerInfo"].DeepClone(),
            });
        }

        /// <summary>Refits once (refitCountType 1: ten times) for 5 refit metal a time, and with
        /// refitType 1 for 1 gold a time with twice the change: each time every stat moves by up to
        /// one (two) either way. The result waits as the preview.</summary>
        [Action("refitFighterPreview")]
        Reply RefitFighterPreview(Caller caller, JsonObject command)
        {
            JsonObject player = caller.Player;
            JsonObject fighter = Find(player["playerFighters"], "id", (string)command["refitFighterId"]);
            int times = (int)command["refitCountType"] == 1 ? 10 : 1;
            int step = (int)command["refitType"] == 1 ? 2 : 1;
            JsonObject metal = Find(player["playerItems"], "itemKey", "210012");
            if (fighter == null || metal == null || (int)metal["count"] < 5 * times) return Answer(ErrorBadRequest, null);
            if (step == 2 && (int)player["playerInfo"]["coins"] < times) return Answer(ErrorNoEnoughCoins, null);

            Add(metal, "count", -5 * times);
            if (step == 2) Add(player["playerInfo"].AsObject(), "coins", -times);
            Add(fighter, "refitTime", times);
            int[] deltas = new int[4];
            for (int t = 0; t < times; t++)
                for (int s = 0; s < 4; s++)
                    deltas[s] += m_refitRandom.Next(-step, step + 1);
            while (deltas.Sum() > (int)fighter["potentialCount"]) deltas[Array.IndexOf(deltas, deltas.Max())]--;
            for (int s = 0; s < 4; s++)
                fighter["preview" + s_statNames[s]] = (int)fighter[s_stats[s]] + deltas[s];
            return Ok(new JsonObject { ["updatedFighters"] = Clones(fighter), ["updatedItems"] = Clones(metal), ["playerInfo"] = player["playerInfo"].DeepClone() });
        }

        /// <summary>Keeps the preview: the refit values take its changes, the potential pays for
        /// the rise.</summary>
        [Action("refitFighterConfirm")]
        Reply RefitFighterConfirm(Caller caller, JsonObject command)
        {
            JsonObject fighter = Find(caller.Player["playerFighters"], "id", (string)command["refitFighterId"]);
            if (fighter == null || (int)fighter["previewHp"] == 0) return Answer(ErrorBadRequest, null);
            for (int s = 0; s < 4; s++)
            {
                int delta = (int)fighter["preview" + s_statNames[s]] - (int)fighter[s_stats[s]];
                Add(fighter, "refit" + s_statNames[s], delta);
                Add(fighter, "potentialCount", -delta);
                fighter["preview" + s_statNames[s]] = 0;
            }
            SetStats(fighter);
            return Ok(new JsonObject { ["updatedFighters"] = Clones(fighter) });
        }

        /// <summary>The next advance takes the materials and cash of the rating's row and needs
        /// its level.</summary>
        [Action("advanceFighter")]
        Reply AdvanceFighter(Caller caller, JsonObject command)
        {
            JsonObject player = caller.Player;
            JsonObject fighter = Find(player["playerFighters"], "id", (string)command["fighterId"]);
            if (fighter == null) return Answer(ErrorBadRequest, null);
            int advanceTime = (int)fighter["advanceTime"];
            JsonObject ratingRow = TableRow("fighter_rating_data", ((int)TableRow("fighter_type", (string)fighter["fighterKey"])["rating"]).ToString());
            JsonObject material = MaterialOf(player, (string)fighter["fighterKey"]);
            if (advanceTime >= (int)Table("game_server_config")[0]["max_advance_level"]
                || (int)material["count"] < Needs(ratingRow, "meterials_advance_need")[advanceTime]) return Answer(ErrorBadRequest, null);
            int cash = Needs(ratingRow, "money_advance_need")[advanceTime];
            if ((int)player["playerInfo"]["cash"] < cash) return Answer(ErrorNoEnoughCash, null);
            if ((int)fighter["level"] < Needs(ratingRow, "level_advance_need")[advanceTime]) return Answer(ErrorNotMeetLevelCondition, null);

            Add(material, "count", -Needs(ratingRow, "meterials_advance_need")[advanceTime]);
            Add(player["playerInfo"].AsObject(), "cash", -cash);
            fighter["advanceTime"] = advanceTime + 1;
            SetStats(fighter);
            return Ok(new JsonObject { ["updatedFighters"] = Clones(fighter), ["updatedFighterMaterials"] = Clones(material), ["playerInfo"] = player["playerInfo"].DeepClone() });
        }

        /// <summary>The rating's material_mul materials make a new level-1 fighter of their type,
        /// with its innate missile; the gallery holds the type.</summary>
        [Action("combineFighter")]
        Reply CombineFighter(Caller caller, JsonObject command)
        {
            JsonObject player = caller.Player;
            JsonObject material = Find(player["playerFighterMaterials"], "id", (string)command["combineFighterMaterialId"]);
            if (material == null) return Answer(ErrorBadRequest, null);
            JsonObject type = TableRow("fighter_type", (string)TableRow("fighter_material_type", (string)material["fighterMaterialKey"])["id_fighter"]);
            int need = (int)TableRow("fighter_rating_data", ((int)type["rating"]).ToString())["material_mul"];
            if ((int)material["count"] < need) return Answer(ErrorBadRequest, null);

            Add(material, "count", -need);
            var missile = new JsonObject { ["id"] = NewId("m"), ["missileKey"] = (string)type["id_innate_missile"], ["lineupSlotId"] = "",
                ["isInnateMissile"] = 1, ["level"] = 1, ["exp"] = 0L, ["expInCurrentLevel"] = 0L };
            var fighter = new JsonObject { ["id"] = NewId("f"), ["fighterKey"] = (string)type["id"], ["lineupSlotId"] = "", ["wingPositionIndex"] = -1,
                ["innateMissileId"] = (string)missile["id"], ["level"] = 1, ["exp"] = 0L, ["expInCurrentLevel"] = 0L, ["potentialCount"] = 0,
                ["advanceTime"] = 0, ["refitTime"] = 0,
                ["partnershipList"] = new JsonArray(((string)type["id_partnership_list"]).Split(',').Select(p => (JsonNode)0).ToArray()) };
            foreach (string stat in s_statNames)
            {
                fighter["preview" + stat] = 0;
                fighter["refit" + stat] = 0;
            }
            SetStats(fighter);
            player["playerFighters"].AsArray().Add(fighter);
            player["playerMissiles"].AsArray().Add(missile);
            JsonArray galleryKeys = player["playerGallery"]["fighterKeys"].AsArray();
            if (!galleryKeys.Any(k => (string)k == (string)type["id"])) galleryKeys.Add((string)type["id"]);
            return Ok(new JsonObject
            {
                ["updatedFighters"] = Clones(fighter),
                ["updatedMissiles"] = Clones(missile),
                ["updatedFighterMaterials"] = Clones(material),
                ["playerGallery"] = player["playerGallery"].DeepClone(),
            });
        }
    }
}
