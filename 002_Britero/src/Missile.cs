using LitJson;

/// <summary>
/// A player's missile: server state from Parse plus its row of the missile table.
/// </summary>
public class Missile
{
    public Missile()
    {
        Id = string.Empty;
        MissileKey = string.Empty;
        LineupSlotId = string.Empty;
        Level = 1;
    }

    public string Id { get; set; }                  // 玩家导弹的ID
    public string MissileKey { get; set; }          // 导弹的种类ID
    public string LineupSlotId { get; set; }        // 所在阵容ID，未装备时为空
    public int IsInnateMissile { get; set; }        // 1 为机体的先天导弹
    public int Level { get; set; }
    public long Exp { get; set; }                   // 全部经验
    public long ExpInCurrentLevel { get; set; }     // 当前等级的经验
    public JsonData StaticData { get; set; }

    // Power at the current level, the same formula MissileInformationPan shows.
    public int Power
    {
        get { return (Level - 1) * (int)StaticData["growth_power"] / 10 + (int)StaticData["base_power"]; }
    }

    public static Missile MakeDummyMissile(string missileTypeId)
    {
        Missile missile = new Missile();
        missile.MissileKey = missileTypeId;
        missile.StaticData = DataMgr.Instance.MissileType[missileTypeId];
        return missile;
    }

    public void Parse(JsonData data)
    {
        Id = (string)data["id"];
        MissileKey = (string)data["missileKey"];
        LineupSlotId = (string)data["lineupSlotId"];
        IsInnateMissile = (int)data["isInnateMissile"];
        Level = (int)data["level"];
        Exp = (long)data["exp"];
        ExpInCurrentLevel = (long)data["expInCurrentLevel"];
        StaticData = DataMgr.Instance.MissileType[MissileKey];

        if (StaticData == null)
        {
            GameUtils.LogError("Error! Can not get missile type data for id:" + MissileKey);
        }
    }

    public string GetName()
    {
        return GameUtils.GetNameByTypeId(MissileKey);
    }

    public string GetDescription()
    {
        return GameUtils.GetDescriptionByTypeId(MissileKey);
    }

    /// <summary>
    /// Descending by quality, then level, then type id.
    /// </summary>
    public static int SortByQualityLevelFunc(Missile a, Missile b)
    {
        int alv = (int)a.StaticData["quality"] * 10000 + a.Level * 10;
        int blv = (int)b.StaticData["quality"] * 10000 + b.Level * 10;
        if (alv < blv) return 1;
        if (alv > blv) return -1;
        return -1 * a.MissileKey.CompareTo(b.MissileKey);
    }

    /// <summary>
    /// Auto choose takes missiles from the end of the list, so the best fodder sorts last: exp
    /// missiles, then lower rating, then lower level.
    /// </summary>
    public static int SortByAutoChooseFunc(Missile a, Missile b)
    {
        int alv = ((int)a.StaticData["exp_missile"] == 0 ? 1000000 : 0) + (int)a.StaticData["rating"] * 10000 + a.Level * 10;
        int blv = ((int)b.StaticData["exp_missile"] == 0 ? 1000000 : 0) + (int)b.StaticData["rating"] * 10000 + b.Level * 10;
        if (alv < blv) return 1;
        if (alv > blv) return -1;
        return -1 * a.MissileKey.CompareTo(b.MissileKey);
    }
}
