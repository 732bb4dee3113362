/*
 * Holds one PVE leaderboard entry (player id, score, nickname, level and fighter keys), filled by
 * Parse from JSON.
 */
using System.Collections.Generic;
using LitJson;
using Britero.Core;

/// <summary>
/// 玩家的储存信息
/// </summary>
public class PveRanking
{
    public PveRanking()
    {
        PlayerId = string.Empty;
        Score = 0;
        Name = string.Empty;
        Level = 0;
        FighterKeys = new List<string>();
    }

    /// <summary> 玩家ID </summary>
    public string PlayerId { get; set; }

    /// <summary> 玩家关卡分数 </summary>
    public int Score { get; set; }

    /// <summary> 玩家昵称 </summary>
    public string Name { get; set; }

    /// <summary> 玩家等级 </summary>
    public int Level { get; set; }

    /// <summary> 玩家拥有的战训 </summary>
    public List<string> FighterKeys { get; set; }

    //解析数据
    public void Parse(JsonData data)
    {
        PlayerId = (string)data["playerId"];
        Score = (int)data["score"];
        // The name is read from the nickName key, not from name as in PvpPlayerData.
        Name = (string)data["nickName"];
        Level = (int)data["level"];
        // Cleared first, so parsing the same object again replaces the keys instead of adding to
        // them.
        FighterKeys.Clear();
        JsonData fighterList = data["fighters"];
        for (int i = 0; i < fighterList.Count; i++)
        {
            FighterKeys.Add((string)fighterList[i]);
        }
    }
}
