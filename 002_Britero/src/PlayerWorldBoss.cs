using System;
using LitJson;
using Britero.Core;

/// <summary>
/// 玩家世界BOSS数据
/// </summary>
public class PlayerWorldBoss
{
    /// <summary>
    /// 构造函数
    /// </summary>
    public PlayerWorldBoss()
    {
        // These defaults hold until Parse runs. LastAttackTime starts at local time now.
        Damage = 0;
        Times = 0;
        LastAttackTime = DateTime.Now;
    }

    /// <summary> 玩家本轮伤害总值 </summary>
    public long Damage { get; set; }
    /// <summary> 攻击/挑战次数 </summary>
    public int Times { get; set; }
    /// <summary> 最后一次挑战时间 </summary>
    public DateTime LastAttackTime { get; set; }

    /// <summary>
    /// 解析一条记录
    /// </summary>
    /// <param name="data"></param>
    public void Parse(JsonData data)
    {
        // damage is read as a long because a round's total damage is a long.
        Damage = (long)data["damage"];
        Times = (int)data["times"];
        LastAttackTime = Watch.LongToDateTime((long)data["lastAtkTime"]);
    }
}
