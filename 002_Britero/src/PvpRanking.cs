/*
 * Defines a PVP leaderboard entry and the player summary it contains; PvpRanking.Parse fills its
 * own fields and passes the nested playerData object to its PvpPlayerData.
 */
using System.Collections.Generic;
using LitJson;
using Britero.Core;

/// <summary>
/// 玩家的储存信息
/// </summary>
public class PvpPlayerData
{
    public PvpPlayerData()
    {
        Name = string.Empty;
        Level = 0;
        FighterKeys = new List<string>();
    }

    /// <summary> 昵称 </summary>
    public string Name { get; set; }

    /// <summary> 玩家等级 </summary>
    public int Level { get; set; }

    /// <summary> 玩家拥有的战训 </summary>
    public List<string> FighterKeys { get; set; }

    //解析数据
    public void Parse(JsonData data)
    {
        // Reads the name and fighterKeys keys, where PveRanking uses nickName and fighters.
        Name = (string)data["name"];
        Level = (int)data["level"];
        FighterKeys.Clear();
        JsonData fighterList = data["fighterKeys"];
        for (int i = 0; i < fighterList.Count; i++)
        {
            FighterKeys.Add((string)fighterList[i]);
        }
    }
}

/// <summary>
/// PVP排名数据
/// </summary>
public class PvpRanking
{
    /// <summary>
    /// 玩家的储存信息
    /// </summary>
    public PvpRanking()
    {
        Id = 0;
        PlayerId = string.Empty;
        IsNpc = 0;
        PlayerData = new PvpPlayerData();
    }

    /// <summary> Id </summary>
    public int Id { get; set; }

    /// <summary> 玩家ID </summary>
    public string PlayerId { get; set; }

    /// <summary> 是否为NPC：0：非NPC， 1：是NPC </summary>
    public int IsNpc { get; set; }

    public PvpPlayerData PlayerData { get; set; }

    //解析数据
    public void Parse(JsonData data)
    {
        Id = (int)data["id"];
        PlayerId = (string)data["playerId"];
        IsNpc = (int)data["isNpc"];
        // Parses into the PlayerData instance created by the constructor, so that object is reused
        // rather than replaced.
        PlayerData.Parse(data["playerData"]);
    }

    /// <summary>
    /// Two rankings are equal when their runtime types match and both Id and PlayerId match; IsNpc
    /// and PlayerData are ignored. List methods such as Contains and Remove use this.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj == null || obj.GetType() != GetType())
        {
            return false;
        }

        PvpRanking item = (PvpRanking)obj;
        // E.g. an entry with Id 5 and PlayerId "p1" equals any other Id 5, "p1" entry, even if the
        // names differ.
        return Id == item.Id && PlayerId == item.PlayerId;
    }


}
