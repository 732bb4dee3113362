using LitJson;

/// <summary>
/// The tutorial's progress. The player's client flag (kept on the server with UpdateClientFlag)
/// is the id of the last tutorial step done; the tutorial is finished once the player exists and
/// the flag has reached the last step of tutorial_data.
/// </summary>
public class TutorialManager
{
    private static TutorialManager s_instance;

    private int m_lastStepId;

    private TutorialManager()
    {
    }

    public static TutorialManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new TutorialManager();
            }
            return s_instance;
        }
    }

    // Called once the player data is loaded at log-in.
    public void Init()
    {
        JsonData tutorialData = DataMgr.Instance.TutorialData;
        m_lastStepId = int.Parse((string)tutorialData[tutorialData.Count - 1]["id"]);
    }

    public bool IsFinish()
    {
        PlayerInfo playerInfo = GameData.Instance.MyPlayerData.mPlayerInfo;
        if (string.IsNullOrEmpty(playerInfo.id))
        {
            return false;
        }
        return playerInfo.clientFlag >= m_lastStepId;
    }
}
