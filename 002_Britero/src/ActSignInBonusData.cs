using LitJson;

/// <summary>
/// The award of one day of the monthly sign-in.
/// </summary>
public class ActSignInBonusData
{
    public ActSignInBonusData()
    {
        bonusId = string.Empty;
        bonusNum = 0;
        bonusVipLevel = 0;
        hasGet = false;
    }

    public string bonusId { get; set; }
    public int bonusNum { get; set; }

    // VIP level from which the award is doubled
    public int bonusVipLevel { get; set; }

    // Already received this month
    public bool hasGet { get; set; }

    public void Parse(JsonData data)
    {
        bonusId = (string)data["bonusId"];
        bonusNum = (int)data["bonusNum"];
        bonusVipLevel = (int)data["bonusVipLevel"];
    }
}
