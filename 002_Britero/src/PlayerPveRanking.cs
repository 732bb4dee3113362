/*
 * Holds the player's PVE rank, score and next refresh time; Parse overwrites all three from
 * myRank, score and nextUpdateTime, converting the last through Watch.LongToDateTime.
 */
using System;
using LitJson;
using Britero.Core;

/// <summary>
/// 玩家PVE排名信息
/// </summary>
public class PlayerPveRanking
{
    public PlayerPveRanking()
    {
        Ranking = 0;
        Score = 0;
        NextRefreshTime = Watch.Instance.Now;
    }
    
    public int Ranking { get; set; } //战场排位：等于0表示尚未排名
    public int Score { get; set; } //战场分数
    public DateTime NextRefreshTime { get; set; } //下次可以刷新排位的时间


    public void Parse(JsonData data)
    {
        Ranking = (int)data["myRank"];
        Score = (int)data["score"];
        NextRefreshTime = Watch.LongToDateTime((long)data["nextUpdateTime"]);
    }
}
