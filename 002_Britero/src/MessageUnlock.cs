/*
 * Shows the popup that follows a fight in which the player's level rose. Create loads the prefab
 * once and keeps the content text, and each Enter writes the player's current level into the
 * "message_unlock" text; Exit plays the "out" animation.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Britero;

/// <summary>
/// Told after a fight that raised the player's level: the new level, with which features open.
/// </summary>
public class MessageUnlock : Scene
{
    private Text m_txtContent;

    public MessageUnlock()
    {
        CacheGroupName = "global";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Common/message_unlock");
        m_txtContent = FindChildObject("txt_content").GetComponent<Text>();
        // The confirm button only pops this scene off the stack.
        AddButtonAction("btn_confirm", () => { SceneManager.Instance.PopScene(); });
        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);
        // The level is read from the current player data when the popup opens, so it shows
        // whatever level that data already holds.
        m_txtContent.text = string.Format(TextData.Instance["message_unlock"], GameData.Instance.MyPlayerData.mPlayerInfo.level);
    }

    public override void Exit()
    {
        act.SetTrigger("out");
    }
}
