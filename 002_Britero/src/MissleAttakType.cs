/// <summary>
/// A missile's attack range, the "type" column of missile_type. The two random kinds are also the
/// number of targets hit (BattleComputer passes the value to AttackRandom).
/// </summary>
public enum MissleAttakType
{
    FrontSingle = 0,    // 前排单体
    BackSingle = 1,     // 后排单体
    Line = 2,           // 纵列
    FrontAll = 3,       // 前排全体
    FrontRandom = 4,    // 随机4个
    BackAll = 5,        // 后排全体
    BackRandom = 6,     // 随机6个
    All = 7,            // 全体
    Area = 8,           // 指定范围
    AreaRound = 9,      // 按回合轮换范围
}
