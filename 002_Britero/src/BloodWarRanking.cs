/*
 * Holds one blood-war ranking row. The constructor sets empty or zero defaults, and Parse replaces
 * all seven fields from a JSON object that must supply each key with a matching type.
 */
using UnityEngine;
using LitJson;

public class BloodWarRanking
{
    public BloodWarRanking()
    {
        Id = string.Empty;
        PlayerId = string.Empty;
        NickName = string.Empty;
        PlayerLevel = 0;
        Level = 0;
        Score = 0;
        TimesInRanking = 0;
    }

    public string Id { get; set; }
    public string PlayerId { get; set; }
    public string NickName { get; set; }
    public int PlayerLevel { get; set; }
    public int Level { get; set; }
    public int Score { get; set; }
    public int TimesInRanking { get; set; }

    public void Parse(JsonData data)
    {
        Id = (string)data["id"];
        PlayerId = (string)data["playerId"];
        NickName = (string)data["nickName"];
        PlayerLevel = (int)data["playerLevel"];
        Level = (int)data["level"];
        Score = (int)data["score"];
        TimesInRanking = (int)data["timesInRanking"];
    }
}
