using System;
using LitJson;
using Britero.Core;

/// <summary>
/// 玩家限时战舰活动数据
/// </summary>
public class PlayerLimitFighter
{
    public PlayerLimitFighter()
    {
        Score = 0;
        NextFreeTime = Watch.LongToDateTime(0);
    }

    // Score gathered in the event
    public int Score { get; set; }

    // When the next free search is available
    public DateTime NextFreeTime { get; set; }

    public void Parse(JsonData data)
    {
        Score = (int)data["score"];
        NextFreeTime = Watch.LongToDateTime((long)data["nextFreeTime"]);
    }
}
