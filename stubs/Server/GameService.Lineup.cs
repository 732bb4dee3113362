// Game-server actions of the lineup, missiles and equipment: arming and swapping lineup slots, the
// wing positions, the missile upgrade and the equipment's enhance, melt and reforge. Costs and
// amounts come from the game's data tables, read as the client reads them (equipment rating rows
// from rating 2 up, the per-type money and metal lists by equipment type; missile level rows by
// level).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Server
{
    public partial class GameService
    {
        public const int ErrorEnhanceToMaxLevel = 2018;

        /// <summary>A slot's positions and the player lists their ids name.</summary>
        static readonly string[,] s_slotParts = {
            { "fighterId", "playerFighters" }, { "missile1Id", "playerMissiles" }, { "missile2Id", "playerMissiles" },
            { "missile3Id", "playerMissiles" }, { "cannonId", "playerEquipments" }, { "coatId", "playerEquipments" },
            { "armorId", "playerEquipments" } };

        /// <summary>The metals of a reforge type (0 aluminium, 1 magnesium, 2 titanium; Item.k*MetalId).</summary>
        static readonly string[] s_metalKeys = { "210031", "210030", "210029" };
        static readonly string[] s_metals = { "al", "mg", "ti" };

        static JsonObject ById(Caller caller, string list, string id) { return id == "" ? null : Find(caller.Player[list], "id", id); }

        /// <summary>What the slots named before lose and what they name now point back at them; the
        /// answer holds the slots and every fighter, missile and equipment touched.</summary>
        Reply SlotsChanged(Caller caller, List<JsonObject> before, params JsonObject[] slots)
        {
            var touched = new List<JsonObject>();
            foreach (JsonObject o in before)
            {
                o["lineupSlotId"] = "";
                touched.Add(o);
            }
            foreach (JsonObject slot in slots)
                foreach (JsonObject o in SlotContents(caller, slot))
                {
                    o["lineupSlotId"] = (string)slot["id"];
                    touched.Add(o);
                }
            var answer = new JsonObject { ["updatedLineupSlots"] = new JsonArray(slots.Select(s => s.DeepClone()).ToArray()) };
            foreach (string list in new[] { "playerFighters", "playerMissiles", "playerEquipments" })
            {
                JsonArray all = caller.Player[list].AsArray();
                answer["updated" + list.Substring(6)] = new JsonArray(touched.Distinct().Where(o => all.Contains(o)).Select(o => o.DeepClone()).ToArray());
            }
            return Ok(answer);
        }

        static List<JsonObject> SlotContents(Caller caller, JsonObject slot)
        {
            var contents = new List<JsonObject>();
            for (int i = 0; i < s_slotParts.GetLength(0); i++)
            {
                JsonObject o = ById(caller, s_slotParts[i, 1], (string)slot[s_slotParts[i, 0]]);
                if (o != null) contents.Add(o);
            }
            return contents;
        }

        int FireRound(Caller caller, JsonNode missileId)
        {
            JsonObject missile = ById(caller, "playerMissiles", (string)missileId);
            return missile == null ? -1 : (int)TableRow("missile_type", (string)missile["missileKey"])["fire_round"];
        }

        /// <summary>One request for every change of a slot: a fighter (its innate missile comes
        /// with it, and a second missile of the same round goes), a second or third missile (not
        /// innate, another round than the first), a cannon, coat or armor (equipment of type 0, 1,
        /// 2); an empty id empties the position. Items in another slot are refused, and a fighter
        /// for an empty slot once lineupSlotCount slots hold one.</summary>
        [Action("updateLineupSlot")]
        Reply UpdateLineupSlot(Caller caller, JsonObject command)
        {
            JsonObject slot = ById(caller, "playerLineupSlots", (string)command["updatedLineupSlotId"]);
            if (slot == null) return BadRequest();
            string slotId = (string)slot["id"];
            List<JsonObject> before = SlotContents(caller, slot);

            if (command.ContainsKey("updatedFighterId"))
            {
                JsonObject fighter = ById(caller, "playerFighters", (string)command["updatedFighterId"]);
                if (fighter == null || (string)fighter["lineupSlotId"] != "" || (int)fighter["wingPositionIndex"] != -1) return BadRequest();
                int used = caller.Player["playerLineupSlots"].AsArray().Count(s => (string)s["fighterId"] != "");
                if ((string)slot["fighterId"] == "" && used >= (int)caller.Player["playerInfo"]["lineupSlotCount"]) return BadRequest();
                slot["fighterId"] = (string)fighter["id"];
                slot["missile1Id"] = (string)fighter["innateMissileId"];
                if (FireRound(caller, slot["missile2Id"]) == FireRound(caller, slot["missile1Id"])) slot["missile2Id"] = "";
            }

            string[] keys = { "Missile2", "Missile3", "Cannon", "Coat", "Armor" };
            for (int i = 0; i < keys.Length; i++)
            {
                string field = char.ToLower(keys[i][0]) + keys[i].Substring(1) + "Id";
                if (!command.ContainsKey("updated" + keys[i] + "Id")) continue;
                string id = (string)command["updated" + keys[i] + "Id"] ?? "";
                if (id != "")
                {
                    JsonObject item = ById(caller, i < 2 ? "playerMissiles" : "playerEquipments", id);
                    if (item == null || ((string)item["lineupSlotId"] != "" && (string)item["lineupSlotId"] != slotId)) return BadRequest();
                    if (i < 2 && ((int)item["isInnateMissile"] != 0 || FireRound(caller, id) == FireRound(caller, slot["missile1Id"]))) return BadRequest();
                    if (i >= 2 && (int)TableRow("equipment_type", (string)item["equipmentKey"])["type"] != i - 2) return BadRequest();
                }
                slot[field] = id;
            }
            return SlotsChanged(caller, before, slot);
        }

        /// <summary>The two slots exchange what they hold: fighter, missiles and equipment.</summary>
        [Action("swapLineupSlot")]
        Reply SwapLineupSlot(Caller caller, JsonObject command)
        {
            JsonObject slot1 = ById(caller, "playerLineupSlots", (string)command["swapLineupSlotId1"]);
            JsonObject slot2 = ById(caller, "playerLineupSlots", (string)command["swapLineupSlotId2"]);
            if (slot1 == null || slot2 == null || slot1 == slot2) return BadRequest();
            for (int i = 0; i < s_slotParts.GetLength(0); i++)
            {
                string field = s_slotParts[i, 0];
                string held = (string)slot1[field];
                slot1[field] = (string)slot2[field];
                slot2[field] = held;
            }
            return SlotsChanged(caller, new List<JsonObject>(), slot1, slot2);
        }

        /// <summary>Opens the next wing position (an empty entry in fighterIdList), one for each
        /// row of wing_position_data, from the level level_unlock_data gives it (type 7).</summary>
        [Action("activeNextWingPosition")]
        Reply ActiveNextWingPosition(Caller caller, JsonObject command)
        {
            JsonArray fighterIds = caller.Player["playerWingPosition"]["fighterIdList"].AsArray();
            int needLevel = (int)Table("level_unlock_data").First(r => (int)r["type"] == 7)["level"];
            if ((int)caller.Player["playerInfo"]["level"] < needLevel || fighterIds.Count >= Table("wing_position_data").Length) return BadRequest();
            fighterIds.Add("");
            return Ok(new JsonObject { ["playerWingPosition"] = caller.Player["playerWingPosition"].DeepClone() });
        }

        /// <summary>Puts a fighter that is in no slot and no wing position on an open wing
        /// position; the fighter there before leaves it.</summary>
        [Action("updateWingPosition")]
        Reply UpdateWingPosition(Caller caller, JsonObject command)
        {
            JsonArray fighterIds = caller.Player["playerWingPosition"]["fighterIdList"].AsArray();
            int index = (int)command["updatedWingPositionIndex"];
            JsonObject fighter = ById(caller, "playerFighters", (string)command["updatedFighterId"]);
            if (index < 0 || index >= fighterIds.Count || fighter == null || (string)fighter["lineupSlotId"] != "" || (int)fighter["wingPositionIndex"] != -1) return BadRequest();
            var updated = new JsonArray();
            JsonObject before = ById(caller, "playerFighters", (string)fighterIds[index]);
            if (before != null)
            {
                before["wingPositionIndex"] = -1;
                updated.Add(before.DeepClone());
            }
            fighterIds[index] = (string)fighter["id"];
            fighter["wingPositionIndex"] = index;
            updated.Add(fighter.DeepClone());
            return Ok(new JsonObject { ["playerWingPosition"] = caller.Player["playerWingPosition"].DeepClone(), ["updatedFighters"] = updated });
        }

        /// <summary>The used-up missiles (in no slot, not innate) go; the upgraded one gains their
        /// experience (MissileUpgradeScene.GetMissileExpGain) for their cash, up to the levels the
        /// player's level opens (UIUtils.GetMissileMaxLevelAndExp). Level L takes the experience
        /// of the level rows before row L.</summary>
        [Action("upgradeMissile")]
        Reply UpgradeMissile(Caller caller, JsonObject command)
        {
            JsonObject missile = ById(caller, "playerMissiles", (string)command["updatedMissileId"]);
            List<JsonObject> usedUp = command["destroyedMissileIdList"].AsArray().Select(id => ById(caller, "playerMissiles", (string)id)).ToList();
            if (missile == null || usedUp.Count == 0 || usedUp.Distinct().Count() != usedUp.Count
                || usedUp.Any(m => m == null || m == missile || (string)m["lineupSlotId"] != "" || (int)m["isInnateMissile"] != 0)) return BadRequest();

            JsonObject[] levels = Table("missile_level_exp");
            JsonObject info = caller.Player["playerInfo"].AsObject();
            int cash = 0, gain = 0;
            foreach (JsonObject m in usedUp)
            {
                JsonObject type = TableRow("missile_type", (string)m["missileKey"]);
                JsonObject level = levels[(int)m["level"]];
                cash += (int)level["rating_" + (int)type["rating"] + "_money"];
                gain += (int)type["exp_missile"] == 0 ? (int)level["rating_" + (int)type["rating"] + "_exp_gain"] : (int)type["exp"];
            }
            if (cash > (int)info["cash"]) return Answer(ErrorNoEnoughCash, null);

            string column = "rating_" + (int)TableRow("missile_type", (string)missile["missileKey"])["rating"] + "_exp";
            long maxExp = 0;
            int openLevels = 0;
            foreach (JsonObject row in levels)
            {
                if ((int)info["level"] < (int)row["need_level"])
                {
                    maxExp += (int)row[column] - 1;
                    break;
                }
                maxExp += (int)row[column];
                openLevels++;
            }
            long exp = Math.Min((long)missile["exp"] + gain, maxExp);
            int newLevel = 0;
            long levelExp = 0;
            while (newLevel < openLevels && exp >= levelExp + (int)levels[newLevel][column]) levelExp += (int)levels[newLevel++][column];
            missile["exp"] = exp;
            missile["level"] = Math.Max(newLevel, (int)missile["level"]);
            missile["expInCurrentLevel"] = Math.Max(0, exp - levelExp);
            info["cash"] = (int)info["cash"] - cash;
            foreach (JsonObject m in usedUp) caller.Player["playerMissiles"].AsArray().Remove(m);
            return Ok(new JsonObject
            {
                ["playerInfo"] = info.DeepClone(),
                ["updatedMissiles"] = new JsonArray(missile.DeepClone()),
                ["deletedMissiles"] = new JsonArray(usedUp.Select(m => (JsonNode)new JsonObject { ["id"] = (string)m["id"] }).ToArray()),
            });
        }

        JsonObject EquipmentRating(JsonObject equipment, out int type)
        {
            JsonObject row = TableRow("equipment_type", (string)equipment["equipmentKey"]);
            type = (int)row["type"];
            return Table("equipment_rating_data")[(int)row["rating"] - 2];
        }

        /// <summary>enhanceType 0 adds a level, 1 adds levels while the cash lasts; each costs the
        /// enhance money of the rating and type. The cap is twice the player's level.</summary>
        [Action("enhanceEquipment")]
        Reply EnhanceEquipment(Caller caller, JsonObject command)
        {
            JsonObject equipment = ById(caller, "playerEquipments", (string)command["updatedEquipmentId"]);
            if (equipment == null) return BadRequest();
            int type;
            int cost = IntList(EquipmentRating(equipment, out type)["enhance_base_money"])[type];
            JsonObject info = caller.Player["playerInfo"].AsObject();
            int cap = 2 * (int)info["level"];
            if ((int)equipment["level"] >= cap) return Answer(ErrorEnhanceToMaxLevel, null);
            if ((int)info["cash"] < cost) return Answer(ErrorNoEnoughCash, null);
            do
            {
                equipment["level"] = (int)equipment["level"] + 1;
                info["cash"] = (int)info["cash"] - cost;
            } while ((int)command["enhanceType"] == 1 && (int)equipment["level"] < cap && (int)info["cash"] >= cost);
            return Ok(new JsonObject { ["playerInfo"] = info.DeepClone(), ["updatedEquipments"] = new JsonArray(equipment.DeepClone()) });
        }

        /// <summary>Equipment in no slot goes for the melt money of its rating and type.</summary>
        [Action("meltEquipment")]
        Reply MeltEquipment(Caller caller, JsonObject command)
        {
            List<JsonObject> melted = command["destroyedEquipmentIdList"].AsArray().Select(id => ById(caller, "playerEquipments", (string)id)).ToList();
            if (melted.Count == 0 || melted.Distinct().Count() != melted.Count || melted.Any(e => e == null || (string)e["lineupSlotId"] != "")) return BadRequest();
            JsonObject info = caller.Player["playerInfo"].AsObject();
            foreach (JsonObject equipment in melted)
            {
                int type;
                info["cash"] = (int)info["cash"] + IntList(EquipmentRating(equipment, out type)["melt_base_money"])[type];
                caller.Player["playerEquipments"].AsArray().Remove(equipment);
            }
            return Ok(new JsonObject
            {
                ["playerInfo"] = info.DeepClone(),
                ["deletedEquipments"] = new JsonArray(melted.Select(e => (JsonNode)new JsonObject { ["id"] = (string)e["id"] }).ToArray()),
            });
        }

        /// <summary>Equipment of rating 4 and up: the reforge type's metal is spent (as much as the
        /// rating and type need) and that metal's increase percent rises by one.</summary>
        [Action("reforgeEquipment")]
        Reply ReforgeEquipment(Caller caller, JsonObject command)
        {
            JsonObject equipment = ById(caller, "playerEquipments", (string)command["updatedEquipmentId"]);
            int reforgeType = (int)command["reforgeType"];
            if (equipment == null || reforgeType < 0 || reforgeType > 2
                || (int)TableRow("equipment_type", (string)equipment["equipmentKey"])["rating"] < 4) return BadRequest();
            int type;
            int need = IntList(EquipmentRating(equipment, out type)["reforge_" + s_metals[reforgeType] + "_needed"])[type];
            JsonObject metal = Find(caller.Player["playerItems"], "itemKey", s_metalKeys[reforgeType]);
            if (metal == null || (int)metal["count"] < need) return BadRequest();
            metal["count"] = (int)metal["count"] - need;
            string percent = s_metals[reforgeType] + "IncreasePercent";
            equipment[percent] = (int)equipment[percent] + 1;
            return Ok(new JsonObject { ["updatedItems"] = new JsonArray(metal.DeepClone()), ["updatedEquipments"] = new JsonArray(equipment.DeepClone()) });
        }
    }
}
