/*
 * Holds the player's daily purchase count and several reset and start times, converting each
 * millisecond timestamp in the JSON into a local DateTime.
 */
using System;
using LitJson;
using Britero.Core;
using Britero;

/// <summary>
/// 玩家的战训商店相关信息
/// </summary>
public class PlayerStoreFighter
{
    public PlayerStoreFighter()
    {
        Id = string.Empty;
        DailyCount0 = 0;
    }

    public string Id { get; set; }

    //每日已经购买次数
    public int DailyCount0 { get; set; }

    //下次重置每日购买次数的时间
    public DateTime NextDailyCountResetTime0 { get; set; }

    //下次可以用金币购买战训
    public DateTime NextStartTime0 { get; set; }

    //下次可以用钻石购买战训
    public DateTime NextStartTime1 { get; set; }

    //下次可以用真实货币购买战训
    public DateTime NextStartTime2 { get; set; }

    //解析数据
    public void Parse(JsonData data)
    {
        Id = (string)data["id"];
        DailyCount0 = (int)data["dailyCount0"];
        // Each time is the 1970-01-01 epoch passed through the current time zone's ToLocalTime,
        // plus the given milliseconds; e.g. 86400000 gives one day after that local epoch. All
        // four times follow the same two steps.
        NextDailyCountResetTime0 = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        NextDailyCountResetTime0 = NextDailyCountResetTime0.AddMilliseconds((long)data["nextDailyCountResetTime0"]);
        NextStartTime0 = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        NextStartTime0 = NextStartTime0.AddMilliseconds((long)data["nextStartTime0"]);
        NextStartTime1 = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        NextStartTime1 = NextStartTime1.AddMilliseconds((long)data["nextStartTime1"]);
        NextStartTime2 = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        NextStartTime2 = NextStartTime2.AddMilliseconds((long)data["nextStartTime2"]);
    }
}
