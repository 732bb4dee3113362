/*
 * Holds one research entry's id, type key, level and points, plus its static definition, looked up
 * by type key during parsing.
 */
using LitJson;

/// <summary>
/// 科研
/// </summary>
public class Research
{
    public Research()
    {
        Id = string.Empty;
        ResearchKey = string.Empty;
        Level = 0;
        Exp = 0;
    }

    // ObjectID
    public string Id { get; set; }

    // 科研类型Key
    public string ResearchKey { get; set; }

    // 科研等级
    public int Level { get; set; }
    
    // 科研点数
    public long Exp { get; set; }

    // 静态数据
    public JsonData StaticData { get; set; }

    public void Parse(JsonData data)
    {
        Id = (string)data["id"];
        ResearchKey = (string)data["researchKey"];
        Level = (int)data["level"];
        Exp = (long)data["exp"];
        // StaticData stays null until Parse runs, so GetName and GetDescription need Parse first.
        StaticData = DataMgr.Instance.ResearchType[ResearchKey];
    }


    /// <summary>
    /// 得到名字
    /// </summary>
    public string GetName()
    {
        // The text key is "name_" plus the static record's id; e.g. id "r1" gives "name_r1".
        string key = "name_" + (string)StaticData["id"];
        return TextData.Instance[key];
    }


    /// <summary>
    /// 得到描述
    /// </summary>
    public string GetDescription()
    {
        string key = "desc_" + (string)StaticData["id"];
        return TextData.Instance[key];
    }
}
