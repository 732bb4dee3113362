using System.Collections.Generic;

/// <summary>
/// Achievements the player has reached (ids of achievement_type rows).
/// </summary>
public class PlayerAchievements
{
    public PlayerAchievements()
    {
        AchievementIds = new List<string>();
    }

    public List<string> AchievementIds { get; private set; }

    /// <summary>
    /// The server sends a comma-separated id list; "-1" means none.
    /// </summary>
    public void Parse(string data)
    {
        AchievementIds.Clear();
        if (data != "-1" && data != string.Empty)
        {
            AchievementIds.AddRange(data.Split(','));
        }
    }
}
