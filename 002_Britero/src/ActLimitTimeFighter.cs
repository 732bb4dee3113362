/*
 * Holds the reward settings of a limited-time fighter activity. Parse fills them from a LitJson
 * object, and every key it reads must be present with a matching type.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class ActLimitTimeFighter
{
    public ActLimitTimeFighter()
    {
        AwardFighters = null;
        AwardLevels = new List<string>();
        AwardItems = new List<string>();
        AwardScore = 0;
        AwardScoreItem = null;
    }

    public string AwardFighters { get; set; }
    public List<string> AwardLevels { get; set; }
    public List<string> AwardItems { get; set; }
    public int AwardScore { get; set; }
    public string AwardScoreItem { get; set; }

    public void Parse(JsonData data)
    {
        AwardFighters = (string)data["awardFighters"];
        // The lists are cleared before refilling, so a repeated Parse replaces earlier tiers
        // rather than appending. Index 0 holds award tier 1 and index 4 holds tier 5.
        AwardLevels.Clear();
        AwardLevels.Add((string)data["award1Levels"]);
        AwardLevels.Add((string)data["award2Levels"]);
        AwardLevels.Add((string)data["award3Levels"]);
        AwardLevels.Add((string)data["award4Levels"]);
        AwardLevels.Add((string)data["award5Levels"]);
        AwardItems.Clear();
        AwardItems.Add((string)data["award1Items"]);
        AwardItems.Add((string)data["award2Items"]);
        AwardItems.Add((string)data["award3Items"]);
        AwardItems.Add((string)data["award4Items"]);
        AwardItems.Add((string)data["award5Items"]);
        // Tier 6 is stored on its own as a score threshold and an item string, outside the two
        // five-entry lists.
        AwardScore = (int)data["award6Score"];
        AwardScoreItem = (string)data["award6Items"];
    }
}
