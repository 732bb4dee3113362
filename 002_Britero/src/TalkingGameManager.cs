using LitJson;

/// <summary>
/// The analytics service. It is absent here: each call is logged and goes no further.
/// </summary>
public static class TalkingGameManager
{
    public static void OnStart()
    {
        GameUtils.Log("TalkingGame OnStart");
    }

    public static void OnEnd()
    {
        GameUtils.Log("TalkingGame OnEnd");
    }

    public static void SetAccount()
    {
        GameUtils.Log("TalkingGame SetAccount: " + GameData.Instance.MyPlayerData.mPlayerInfo.id);
    }

    public static void SetLevel()
    {
        GameUtils.Log("TalkingGame SetLevel: " + GameData.Instance.MyPlayerData.mPlayerInfo.level);
    }

    public static void SetGameServer()
    {
        GameUtils.Log("TalkingGame SetGameServer");
    }

    // data is the server reply that holds the reward.
    public static void OnReward(JsonData data, string reason)
    {
        GameUtils.Log("TalkingGame OnReward: " + reason);
    }

    public static void OnPurchase(string item, int count, int coins)
    {
        GameUtils.Log(string.Format("TalkingGame OnPurchase: item={0}, count={1}, coins={2}", item, count, coins));
    }

    public static void OnMissileCompleted(string levelKey)
    {
        GameUtils.Log("TalkingGame OnMissileCompleted: " + levelKey);
    }

    public static void OnMissileFailed(string levelKey)
    {
        GameUtils.Log("TalkingGame OnMissileFailed: " + levelKey);
    }
}
