namespace DraroMex
{
    /// <summary>
    /// Pay results beyond the SDK's own actions, in the same numbering (RenvoLixPayAction).
    /// </summary>
    public enum PayResult
    {
        PaySdkPaying = 2006,    // still paying
        PaySdkNeedCheck = 2008, // the game must ask its server about the order
    }
}
