using LitJson;

/// <summary>
/// 玩家血色战场状态
/// </summary>
public class PlayerBloodWarState
{
    public PlayerBloodWarState()
    {
        Type = 0;
        TypeLast = 0;
        BattleLevelCurrent = 0;
        RankingCurrent = 0;
    }

    // Team size of today's run (5, 6 or 7 fighters)
    public int Type { get; set; }

    // Team size of yesterday's run
    public int TypeLast { get; set; }

    // 1-based number of the battle level reached today
    public int BattleLevelCurrent { get; set; }

    // Today's ranking, 0 when not ranked
    public int RankingCurrent { get; set; }

    public void Parse(JsonData data)
    {
        Type = (int)data["type"];
        TypeLast = (int)data["typeLast"];
        BattleLevelCurrent = (int)data["battleLevelCurrent"];
        RankingCurrent = (int)data["rankingCurrent"];
    }
}
