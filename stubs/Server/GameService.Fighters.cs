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
        readonly Random m_refitRandom = new Random();

        /// <summary>The player's material of the fighter type, made (count 0) when there is none.</summary>
        JsonObject FighterMaterialOf(JsonObject player, string fighterKey)
        {
            return MaterialOf(player, (string)Table("fighter_material_type").First(r => (string)r["id_fighter"] == fighterKey)["id"]);
        }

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
            if (fighter == null || item == null || count <= 0 || (int)item["count"] < count) return BadRequest();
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
                || spar == null || (int)spar["count"] < 1) return BadRequest();

            Add(spar, "count", -1);
            AddExp(player, fighter, (long)fused["exp"]);
            int advanceTime = (int)fused["advanceTime"];
            JsonObject ratingRow = RatingRow((string)fused["fighterKey"]);
            JsonObject material = FighterMaterialOf(player, (string)fused["fighterKey"]);
            Add(material, "count", (int)ratingRow["material_mul"] + IntList(ratingRow["meterials_advance_need"]).Take(advanceTime).Sum());
            Add(player["playerInfo"].AsObject(), "cash", IntList(ratingRow["money_advance_need"]).Take(advanceTime).Sum());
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
            if (fighter == null || metal == null || (int)metal["count"] < 5 * times) return BadRequest();
            if (step == 2 && !Pay(player, times)) return Answer(ErrorNoEnoughCoins, null);

            Add(metal, "count", -5 * times);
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
            if (fighter == null || (int)fighter["previewHp"] == 0) return BadRequest();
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
            if (fighter == null) return BadRequest();
            int advanceTime = (int)fighter["advanceTime"];
            JsonObject ratingRow = RatingRow((string)fighter["fighterKey"]);
            JsonObject material = FighterMaterialOf(player, (string)fighter["fighterKey"]);
            if (advanceTime >= (int)Config()["max_advance_level"]
                || (int)material["count"] < IntList(ratingRow["meterials_advance_need"])[advanceTime]) return BadRequest();
            int cash = IntList(ratingRow["money_advance_need"])[advanceTime];
            if ((int)player["playerInfo"]["cash"] < cash) return Answer(ErrorNoEnoughCash, null);
            if ((int)fighter["level"] < IntList(ratingRow["level_advance_need"])[advanceTime]) return Answer(ErrorNotMeetLevelCondition, null);

            Add(material, "count", -IntList(ratingRow["meterials_advance_need"])[advanceTime]);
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
            if (material == null) return BadRequest();
            string fighterKey = (string)TableRow("fighter_material_type", (string)material["fighterMaterialKey"])["id_fighter"];
            int need = (int)RatingRow(fighterKey)["material_mul"];
            if ((int)material["count"] < need) return BadRequest();

            var answer = new JsonObject { ["updatedFighterMaterials"] = Clones(Add(material, "count", -need)) };
            NewFighter(player, fighterKey, answer);
            AddToGallery(player, "fighterKeys", fighterKey, answer);
            return Ok(answer);
        }
    }
}
