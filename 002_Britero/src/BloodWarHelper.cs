/// <summary>
/// Helpers shared by the blood war screens.
/// </summary>
public static class BloodWarHelper
{
    /// <summary>
    /// The screen a player enters the blood war on. BloodWarBattleEnd shows the day's run in each of
    /// its states: not started (team size 0), between battles, ended.
    /// </summary>
    public static string GetBloodWarSceneName(PlayerBloodWarState playerBloodWarState)
    {
        return "BloodWarBattleEnd";
    }
}
