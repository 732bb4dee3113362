/*
 * Static help popup built from its prefab, with nothing filled in from the Enter data. Its confirm
 * button pops it off the scene stack, and Exit sets the "out" trigger.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Britero;

public class MessageBoxHelpRadar : Scene
{
    private Button m_btnConfirm;

    public MessageBoxHelpRadar()
    {
        this.CacheGroupName = "global";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Common/message_radar_help");
        this.m_btnConfirm = this.FindChildObject("btn_confirm").GetComponent<Button>();

        Scene.AddButtonAction(this.m_btnConfirm, delegate
        {
            Britero.SceneManager.Instance.PopScene();
        });
        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);
    }

    public override void Exit()
    {
        this.act.SetTrigger("out");
    }
}
