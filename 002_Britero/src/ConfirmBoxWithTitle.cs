/*
 * Shows a popup confirm dialog filled from the data dictionary passed to Enter: a required content
 * text and confirm callback, plus an optional title, tip and cancel callback. The three Text
 * fields are found once in Create and refilled on each Enter, so Create must come first.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using Britero;

public class ConfirmBoxWithTitle : Scene
{
    private Text m_title;
    private Text m_content;
    private Text m_tip;
    
    public ConfirmBoxWithTitle()
    {
        this.CacheGroupName = "global";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Common/confirm_box_with_title");
        m_title = this.FindChildObject("txt_title").GetComponent<Text>();
        m_content = this.FindChildObject("txt_content").GetComponent<Text>();
        m_tip = this.FindChildObject("txt_tip").GetComponent<Text>();
        
        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);

        // "content" and "confirmCallback" are required: a missing key makes the indexer throw
        // KeyNotFoundException, and a value of another type makes the cast throw.
        this.m_content.text = (string)data["content"];
        // Absent optional lines are hidden, so text set by an earlier Enter on the same object
        // does not stay visible.
        if (data.ContainsKey("title"))
        {
            this.m_title.gameObject.SetActive(true);
            this.m_title.text = (string)data["title"];
        }
        else
        {
            this.m_title.gameObject.SetActive(false);
        }

        if (data.ContainsKey("tip"))
        {
            this.m_tip.gameObject.SetActive(true);
            this.m_tip.text = (string)data["tip"];
        }
        else
        {
            this.m_tip.gameObject.SetActive(false);
        }

        UnityAction confirmAction = (UnityAction)data["confirmCallback"];
        UnityAction cancelAction = null;
        if (data.ContainsKey("cancelCallback"))
        {
            cancelAction = (UnityAction)data["cancelCallback"];
        }

        // The confirm button gets the callback as is, with no PopScene, so closing the box on
        // confirm is left to that callback.
        this.AddButtonAction("btn_confirm", confirmAction);
        // Cancel pops the box first and only then runs the optional cancel callback, so the
        // callback sees the scene stack without this popup.
        this.AddButtonAction("btn_cancel", delegate() {
            Britero.SceneManager.Instance.PopScene();

            if(cancelAction != null)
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
