/*
 * Parses a JSON array of PVP ranking entries into TopTenList in array order; the list holds as
 * many entries as the array has, with no limit of ten.
 */
using System.Collections.Generic;
using LitJson;
using Britero.Core;

/// <summary>
/// PVP排名数据
/// </summary>
public class PvpRankingTopTen
{
    /// <summary>
    /// 玩家的储存信息
    /// </summary>
    public PvpRankingTopTen()
    {
        TopTenList = new List<PvpRanking>();
    }

    /// <summary>
    /// 排名靠前的玩家或NPC数据
    /// </summary>
    public List<PvpRanking> TopTenList { get; set; }

    //解析数据
    public void Parse(JsonData data)
    {
        TopTenList.Clear();
        for (int i = 0; i < data.Count; i++)
        {
            PvpRanking temp = new PvpRanking();
            temp.Parse(data[i]);
            TopTenList.Add(temp);
        }
    }
}
