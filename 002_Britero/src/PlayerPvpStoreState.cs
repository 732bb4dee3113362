/*
 * Holds the player's best PVP rank and per-item daily and total purchase counts, parsed from
 * comma-separated strings into integer lists.
 */
using System;
using System.Collections.Generic;
using LitJson;
using Britero.Core;
using Britero;

/// <summary>
/// 玩家的擂台商店相关信息
/// </summary>
public class PlayerPvpStoreState
{
    public PlayerPvpStoreState()
    {
        MaxRank = 0;
        DailyBuyCountList = new List<int>();
        TotalBuyCountList = new List<int>();
    }

    //最高排名
    public int MaxRank { get; set; }

    //已售价：每天已经购买的试剂种类数量
    public List<int> DailyBuyCountList { get; set; }

    //已售价：总共已经购买的试剂种类数量
    public List<int> TotalBuyCountList { get; set; }

    //解析数据
    public void Parse(JsonData data)
    {
        MaxRank = (int)data["maxRank"];
        DailyBuyCountList.Clear();
        // E.g. "3,0,1" becomes [3, 0, 1] in that order; an empty string splits into one empty
        // entry, which int.Parse rejects with a FormatException.
        string[] dailyBuyCountStrArray = ((string)data["dailyBuyCount"]).Split(',');
        for (int i = 0; i < dailyBuyCountStrArray.Length; i++)
        {
            DailyBuyCountList.Add(int.Parse(dailyBuyCountStrArray[i]));
        }

        TotalBuyCountList.Clear();
        string[] totalBuyCountStrArray = ((string)data["totalBuyCount"]).Split(',');
        for (int i = 0; i < totalBuyCountStrArray.Length; i++)
        {
            TotalBuyCountList.Add(int.Parse(totalBuyCountStrArray[i]));
        }
    }
}
