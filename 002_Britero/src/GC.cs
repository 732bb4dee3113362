/// <summary>
/// Game constants.
/// </summary>
public static class GC
{
    // Award slots in a new-server award cell
    public const int kMaxNewServerAwardCount = 4;

    // Alpha of the label of an award that can't be received yet
    public const float CanNotGetValue = 0.5f;

    // Analytics reward sources
    public const string TALK_USERREGISTER_ACTIVITY = "userRegisterActivity";
}
