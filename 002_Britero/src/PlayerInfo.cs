using System;
using LitJson;
using Britero.Core;

/// <summary>
/// The player's own record. Times are milliseconds since 1970 as the server sends them, except
/// nextMultiAttackTime, which callers compare with Watch.Now.
/// </summary>
public class PlayerInfo
{
    public string id { get; set; }
    public string nickName { get; set; }
    public int level { get; set; }
    public long exp { get; set; }                   // 全部经验
    public int coins { get; set; }                  // 金币 (gold, bought with money)
    public long cash { get; set; }                  // 现金 (cash, earned in play)
    public int vip { get; set; }
    public int firstPayState { get; set; }          // 1: 首充奖励可领取
    public int pveEnergy { get; set; }              // 体力
    public int maxPveEnergy { get; set; }
    public long pveEnergyFullTime { get; set; }     // 体力回满的时间
    public int pvpEnergy { get; set; }              // 精力
    public int maxPvpEnergy { get; set; }
    public long pvpEnergyFullTime { get; set; }
    public long oil { get; set; }
    public int momentum { get; set; }               // 气势
    public int lineupSlotCount { get; set; }        // 可上阵的战机数
    public string lastLevelDataKey { get; set; }    // 已到达的最远关卡
    public DateTime nextMultiAttackTime { get; set; }  // 扫荡冷却结束的时间
    public int clientFlag { get; set; }             // 已完成的最后一个教学步骤

    public void Parse(JsonData data)
    {
        id = (string)data["id"];
        nickName = (string)data["nickName"];
        level = (int)data["level"];
        exp = (long)data["exp"];
        coins = (int)data["coins"];
        cash = (long)data["cash"];
        vip = (int)data["vip"];
        firstPayState = (int)data["firstPayState"];
        pveEnergy = (int)data["pveEnergy"];
        maxPveEnergy = (int)data["maxPveEnergy"];
        pveEnergyFullTime = (long)data["pveEnergyFullTime"];
        pvpEnergy = (int)data["pvpEnergy"];
        maxPvpEnergy = (int)data["maxPvpEnergy"];
        pvpEnergyFullTime = (long)data["pvpEnergyFullTime"];
        oil = (long)data["oil"];
        momentum = (int)data["momentum"];
        lineupSlotCount = (int)data["lineupSlotCount"];
        lastLevelDataKey = (string)data["lastLevelDataKey"];
        nextMultiAttackTime = Watch.LongToDateTime((long)data["nextMultiAttackTime"]);
        clientFlag = (int)data["clientFlag"];
    }

    // A fighter can not level past its player.
    public int GetPlayerMaxFighterLevel()
    {
        return level;
    }
}
