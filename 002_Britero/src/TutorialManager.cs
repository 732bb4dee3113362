using LitJson;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The tutorial's progress. The player's client flag (kept on the server with UpdateClientFlag)
/// is the id of the last tutorial step done; the tutorial is finished once the player exists and
/// the flag has reached the last step of tutorial_data.
/// </summary>
public class TutorialManager
{
    private static TutorialManager s_instance;

    private int m_lastStepId;
    private GameObject m_dialog;    // the step's dialog on screen, until it is tapped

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

    /// <summary>
    /// Shows the dialog of the first step after the player's client flag on the scene. Tapping it
    /// saves that step as done (UpdateClientFlag) and shows the next, until the last step is done.
    /// </summary>
    public void ShowNextStep(Britero.Scene scene)
    {
        if (IsFinish() || m_dialog != null)
        {
            return;
        }
        JsonData tutorialData = DataMgr.Instance.TutorialData;
        JsonData step = null;
        for (int i = 0; i < tutorialData.Count && step == null; i++)
        {
            if (int.Parse((string)tutorialData[i]["id"]) > GameData.Instance.MyPlayerData.mPlayerInfo.clientFlag)
            {
                step = tutorialData[i];
            }
        }
        int stepId = int.Parse((string)step["id"]);
        UnityAction onDone = () =>
        {
            // The tapped dialog goes at the end of the frame; the next step's may come before.
            m_dialog = null;
            HttpClient.UpdateClientFlag(stepId, (data) =>
            {
                GameData.Instance.CurrentPlayerData.UpdateAll(data);
                ShowNextStep(scene);
            });
        };
        m_dialog = scene.InstantiatePrefab(scene.RootObject, "UI/Tutorial/tutorial_dialog");
        m_dialog.AddComponent<TutorialDialogUpdate>().Init(new object[] { onDone, TextData.Instance[(string)step["dialog"]],
            (string)step["avatar"], (int)step["side"], (int)step["in"], (int)step["out"] });
    }
}
