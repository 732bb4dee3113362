/*
 * Lets the new player name their force, then creates the player on the server with that name and
 * the fighter chosen on the previous screen. Enter needs a "selected_fighter_key" entry in data.
 * The confirm handler checks the name length before sending the request. The success callback
 * stores the returned player data, then moves on to the tutorial battle or straight home depending
 * on Config.ENABLE_TUTORIAL.
 */
using UnityEngine;
using System.Collections.Generic;
using Britero;
using UnityEngine.UI;

public class TutorialCreateForceScene : Britero.Scene
{
    public TutorialCreateForceScene()
    {
        CacheGroupName = "toturial";
    }

    private InputField m_inputName;
    private Button m_btnRandom;
    private Button m_btnConfirm;

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Tutorial/tutorial_create_force");
        m_inputName = FindChildObject("input_name").GetComponent<InputField>();
        m_btnRandom = FindChildObject("btn_random").GetComponent<Button>();
        m_btnConfirm = FindChildObject("btn_confirm").GetComponent<Button>();

        Britero.Scene.AddButtonAction(m_btnRandom, () =>
        {
            m_inputName.text = UIUtils.GetRandomForceName();
        });

        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);

        // The cast fails if data lacks this key or holds a non-string under it, so the scene must
        // be pushed with initData built like the fighter selection scene's.
        var selectedFighterKey = (string)data["selected_fighter_key"];

        // Only an empty field gets a random name, so a name already in the field is kept on
        // re-entry.
        if (m_inputName.text == string.Empty)
        {
            m_inputName.text = UIUtils.GetRandomForceName();
        }

        this.AddButtonAction("btn_confirm", ()=> 
        {
            // 判断名称长度是否合法
            int length = m_inputName.text.Length;
            // Only the character count is checked here. For example, "Al" (2) and "Seven77" (7)
            // pass, while "A" and "EightChr" are rejected.
            if (length < 2 || length > 7)
            {
                // 名称仅可包含英文、空格和数字，且长度需在2-7之间
                UIUtils.ShowMessageBox(TextData.Instance["nickname_rule"], 
                    "OK");
                return;
            }
            // On success the returned data is applied first, because PlayerId is then read from
            // the freshly updated player info.
            HttpClient.createPlayer(Game.Instance.ucUser.UIDString, m_inputName.text, selectedFighterKey,
            (jsonData) =>
            {
                GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
                HttpManager.Instance.PlayerId = GameData.Instance.CurrentPlayerData.mPlayerInfo.id;
                SceneManager.Instance.PopScene();
                RenvoLixTools.SubmitData(true);
                // With the tutorial on, the flow continues to the first black screen. Otherwise
                // the scene stack is unwound and the home scene is shown.
                if (Config.ENABLE_TUTORIAL)
                {
                    SceneManager.Instance.ChangeToScene("TutorialBlackScreen1Scene", "anim=none");
                }
                else
                {
                    SceneManager.Instance.GoBack();
                    SceneManager.Instance.ChangeToScene("HomeScene", null);
                }
            },
            (errorCode) =>
            {
                // Only error codes 2001 and 5002 show a message; any other code gets no response
                // here.
                if (errorCode == 2001)
                {
                    // 该昵称已被使用
                    UIUtils.ShowMessageBox(TextData.Instance["nickname_is_used"], "OK");
                }
                else if (errorCode == 5002)
                {
                    // 昵称中包含非法关键字
                    UIUtils.ShowMessageBox(TextData.Instance["error_invalid_nickname"], "OK");
                }
            });
        });
    }
}
