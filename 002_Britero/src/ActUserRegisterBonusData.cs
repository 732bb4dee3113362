using System.Collections.Generic;
using LitJson;

/// <summary>
/// The new-server award of one day.
/// </summary>
public class ActUserRegisterBonusData
{
    public ActUserRegisterBonusData(PlayerActivity playerActivity, int day)
    {
        mPlayerActivity = playerActivity;
        this.day = day;
        bonusIds = new List<string>();
        bonusNums = new List<int>();
        IsFirstCanGet = false;
    }

    public PlayerActivity mPlayerActivity { get; private set; }
    public int day { get; private set; }
    public List<string> bonusIds { get; private set; }
    public List<int> bonusNums { get; private set; }
    public int bonusCount { get { return bonusIds.Count; } }

    // The first award not yet received; awards are received in order
    public bool IsFirstCanGet { get; set; }

    /// <summary>
    /// Fills the awards from the day's entry (PlayerActivity.GetBasicBonusByDay).
    /// </summary>
    public void SetBasicData(JsonData data)
    {
        bonusIds.Clear();
        bonusNums.Clear();
        for (int i = 0; i < data["bonusIds"].Count; i++)
        {
            bonusIds.Add((string)data["bonusIds"][i]);
            bonusNums.Add((int)data["bonusNums"][i]);
        }
    }
}
