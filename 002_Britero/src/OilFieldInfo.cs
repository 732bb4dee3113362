using System;
using LitJson;
using Britero.Core;

/// <summary>
/// State of one oil field: who holds it and until when.
/// </summary>
public class OilFieldInfo
{
    public OilFieldInfo()
    {
        TypeKey = string.Empty;
        PlayerId = "-1";
        NickName = string.Empty;
        Level = 0;
        EndTime = Watch.LongToDateTime(0);
        BuyTimes = 0;
    }

    // Id of the field in the oil_field_data table
    public string TypeKey { get; set; }

    // Holder's player id, "-1" when no one holds the field
    public string PlayerId { get; set; }
    public string NickName { get; set; }
    public int Level { get; set; }

    // End of the hold
    public DateTime EndTime { get; set; }

    // Times the hold was extended
    public int BuyTimes { get; set; }

    public void Parse(JsonData data)
    {
        TypeKey = (string)data["typeKey"];
        PlayerId = (string)data["playerId"];
        NickName = (string)data["nickName"];
        Level = (int)data["level"];
        EndTime = Watch.LongToDateTime((long)data["endTime"]);
        BuyTimes = (int)data["buyTimes"];
    }
}
