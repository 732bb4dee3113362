// Game-server action of the research screen: the chosen fighters and material units are used up
// and their research exp (fighter_rating_data, as ResearchButtonPan.GetUpdatedLevel counts it)
// raises the research's level (research_center_level_exp: the highest row the total exp reaches,
// short of the last).
using System.Linq;
using System.Text.Json.Nodes;

namespace Server
{
    public partial class GameService
    {
        [Action("upgradeResearch")]
        Reply UpgradeResearch(Caller caller, JsonObject command)
        {
            JsonObject player = caller.Player;
            JsonObject research = Find(player["playerResearchs"], "id", (string)command["updatedResearchId"]);
            JsonArray fighters = player["playerFighters"].AsArray();
            JsonArray materials = player["playerFighterMaterials"].AsArray();
            if (research == null) return BadRequest();

            // Checked first, so a wrong request changes nothing.
            var usedFighters = command["destroyedFighterIdList"].AsArray().Select(id => Find(fighters, "id", (string)id)).ToArray();
            var usedMaterials = command["destroyedFighterMaterialIdList"].AsArray().OfType<JsonObject>()
                .Select(m => new { Stack = Find(materials, "id", (string)m["id"]), Count = (int)m["count"] }).ToArray();
            if (usedFighters.Any(f => f == null || (string)f["lineupSlotId"] != "" || (int)f["wingPositionIndex"] != -1)
                || usedMaterials.Any(m => m.Stack == null || m.Count < 1 || m.Count > (int)m.Stack["count"]))
                return BadRequest();

            long exp = (long)research["exp"];
            var deleted = new JsonArray();
            foreach (JsonObject fighter in usedFighters)
            {
                JsonObject rating = RatingRow((string)fighter["fighterKey"]);
                exp += (int)rating["material_mul"] * (int)rating["material_research_center_xp_add"];
                fighters.Remove(fighter);
                deleted.Add(new JsonObject { ["id"] = (string)fighter["id"] });
            }
            var updatedMaterials = new JsonArray();
            foreach (var used in usedMaterials)
            {
                string fighterKey = (string)TableRow("fighter_material_type", (string)used.Stack["fighterMaterialKey"])["id_fighter"];
                exp += used.Count * (int)RatingRow(fighterKey)["material_research_center_xp_add"];
                used.Stack["count"] = (int)used.Stack["count"] - used.Count;
                // An empty stack goes; the client drops it on reading count 0.
                if ((int)used.Stack["count"] == 0) materials.Remove(used.Stack);
                updatedMaterials.Add(used.Stack.DeepClone());
            }

            JsonObject[] levels = Table("research_center_level_exp");
            int level = (int)research["level"];
            // The last row is only the next level's exp that the screens read at the highest level.
            for (int i = 0; i < levels.Length - 1 && exp >= (long)levels[i]["exp"]; i++) level = i;
            research["exp"] = exp;
            research["level"] = level;
            return Ok(new JsonObject
            {
                ["updatedResearchs"] = new JsonArray(research.DeepClone()),
                ["deletedFighters"] = deleted,
                ["updatedFighterMaterials"] = updatedMaterials,
            });
        }
    }
}
