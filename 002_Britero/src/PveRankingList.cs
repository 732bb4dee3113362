/*
 * Turns a JSON array into a list of PveRanking entries, one per element in array order, clearing
 * the previous contents on each Parse.
 */
using System.Collections.Generic;
using LitJson;
using Britero.Core;

/// <summary>
/// PVE排名数据
/// </summary>
public class PveRankingList
{
    /// <summary>
    /// 玩家的储存信息
    /// </summary>
    public PveRankingList()
    {
        RankingList = new List<PveRanking>();
    }

    /// <summary>
    /// 排名靠前的玩家或NPC数据
    /// </summary>
    public List<PveRanking> RankingList { get; set; }

    //解析数据
    public void Parse(JsonData data)
    {
        RankingList.Clear();
        for (int i = 0; i < data.Count; i++)
        {
            PveRanking temp = new PveRanking();
            temp.Parse(data[i]);
            RankingList.Add(temp);
        }
    }
}
