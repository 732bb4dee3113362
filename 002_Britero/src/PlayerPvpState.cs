/*
 * Holds the player's PVP id, current rank and two ranking lists, all replaced by Parse from a
 * single JSON object.
 */
using System.Collections.Generic;
using LitJson;
using Britero.Core;
using Britero;

/// <summary>
/// 玩家的PVP相关信息
/// </summary>
public class PlayerPvpState
{
    public PlayerPvpState()
    {
        Id = string.Empty;
        CurrentRank = 0;
        TopPvpRank = new List<PvpRanking>();
        BottomPvpRank = new List<PvpRanking>();
    }

    public string Id { get; set; }

    //当前排名
    public int CurrentRank { get; set; }

    //之前最好的排名
    public List<PvpRanking> TopPvpRank { get; set; }

    //绝望木桩列表
    public List<PvpRanking> BottomPvpRank { get; set; }

    //解析数据
    public void Parse(JsonData data)
    {
        Id = (string)data["id"];
        CurrentRank = (int)data["currentRank"];

        // Each list is cleared before it is filled, so Parse replaces rather than appends; the
        // same list objects are kept, so references held elsewhere see the new contents. An empty
        // array leaves its list empty.
        TopPvpRank.Clear();
        JsonData dataTopRank = data["topPvpRank"];
        for (int i = 0; i < dataTopRank.Count; i++)
        {
            PvpRanking temp = new PvpRanking();
            temp.Parse(dataTopRank[i]);
            TopPvpRank.Add(temp);
        }

        BottomPvpRank.Clear();
        JsonData dataBottomRank = data["bottomPvpRank"];
        for (int i = 0; i < dataBottomRank.Count; i++)
        {
            PvpRanking temp = new PvpRanking();
            temp.Parse(dataBottomRank[i]);
            BottomPvpRank.Add(temp);
        }
    }

}
