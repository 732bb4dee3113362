using System.Collections.Generic;
using LitJson;

/// <summary>
/// The award given on reaching a player level.
/// </summary>
public class ActLevelUpBonusData
{
    public ActLevelUpBonusData()
    {
        needLevel = 0;
        bonusIds = new List<string>();
        bonusNums = new List<int>();
        IsFirstCanGet = false;
    }

    public int needLevel { get; set; }
    public List<string> bonusIds { get; private set; }
    public List<int> bonusNums { get; private set; }
    public int bonusCount { get { return bonusIds.Count; } }

    // The first award not yet received; awards are received in order
    public bool IsFirstCanGet { get; set; }

    public void Parse(JsonData data)
    {
        needLevel = (int)data["needLevel"];
        bonusIds.Clear();
        bonusNums.Clear();
        for (int i = 0; i < data["bonusIds"].Count; i++)
        {
            bonusIds.Add((string)data["bonusIds"][i]);
            bonusNums.Add((int)data["bonusNums"][i]);
        }
    }
}
