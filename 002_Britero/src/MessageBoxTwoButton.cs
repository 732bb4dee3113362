/*
 * Confirm/cancel popup filled on each Enter. data["content"] sets the text and
 * data["confirmCallback"] is required, while data["cancelCallback"] is optional; a missing
 * required key makes the indexer throw.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Britero;

public class MessageBoxTwoButton : Scene
{
    private Text m_content;

    public MessageBoxTwoButton()
    {
        this.CacheGroupName = "global";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Common/message_box_two_button");
        this.m_content = this.FindChildObject("txt_content").GetComponent<Text>();
        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);
        this.m_content.text = (string)data["content"];

        UnityAction confirmAction = (UnityAction)data["confirmCallback"];
        UnityAction cancelAction = null;
        if (data.ContainsKey("cancelCallback"))
        {
            cancelAction = (UnityAction)data["cancelCallback"];
        }

        // Confirm gets the callback directly with no PopScene, so the callback decides whether the
        // box closes. Cancel pops first and then runs the optional callback.
        this.AddButtonAction("btn_confirm", confirmAction);
        this.AddButtonAction("btn_cancel", delegate()
        {
            Britero.SceneManager.Instance.PopScene();
            if (cancelAction != null)
            {
                cancelAction();
            }
        });
    }

    public override void Exit()
    {
        this.act.SetTrigger("out");
    }
}
