/// <summary>
/// Helpers shared by the blood war screens.
/// </summary>
public static class BloodWarHelper
{
    /// <summary>
    /// The screen a player enters the blood war on: before today's run is started (no team size
    /// yet) the start screen, during the run the run's home screen.
    /// </summary>
    public static string GetBloodWarSceneName(PlayerBloodWarState playerBloodWarState)
    {
        if (playerBloodWarState.Type == 0)
        {
            return "BloodWarStartScene";
        }
        return "BloodWarHomeScene";
    }
}
