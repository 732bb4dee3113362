/*
 * Popup whose name field is filled with the player's current nickname on Enter. Confirm first
 * checks the length locally, then sends the name to the server. On success the returned data
 * updates the current player data and the dialog pops. On failure, two known error codes show a
 * message.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Britero;

/// <summary>
/// Dialog for changing the player's nickname (opened by the bag's rename card). The name follows
/// the rule of the tutorial's naming step.
/// </summary>
public class RenameScene : Scene
{
    private InputField m_inputName;

    public RenameScene()
    {
        CacheGroupName = "global";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Common/rename");
        m_inputName = FindChildObject("input_name").GetComponent<InputField>();

        AddButtonAction("btn_cancel", delegate
        {
            SceneManager.Instance.PopScene();
        });

        AddButtonAction("btn_confirm", delegate
        {
            int length = m_inputName.text.Length;
            // Length counts UTF-16 characters, so 2 to 7 pass: a 7-character name is sent, while
            // an 8-character one only shows the rule.
            if (length < 2 || length > 7)
            {
                UIUtils.ShowMessageBox(TextData.Instance["nickname_rule"], "OK");
                return;
            }
            HttpClient.updatePlayerInfoNickName(m_inputName.text, (data) =>
            {
                GameData.Instance.CurrentPlayerData.UpdateAll(data);
                SceneManager.Instance.PopScene(true);
            },
            (errorCode) =>
            {
                // Error codes other than 2001 and 5002 show nothing and leave the dialog open.
                if (errorCode == 2001)
                {
                    UIUtils.ShowMessageBox(TextData.Instance["nickname_is_used"], "OK");
                }
                else if (errorCode == 5002)
                {
                    UIUtils.ShowMessageBox(TextData.Instance["error_invalid_nickname"], "OK");
                }
            });
        });

        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);
        m_inputName.text = GameData.Instance.MyPlayerData.mPlayerInfo.nickName;
    }

    public override void Exit()
    {
        act.SetTrigger("out");
    }
}
