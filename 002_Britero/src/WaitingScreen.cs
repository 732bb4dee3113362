using UnityEngine;
using System.Collections.Generic;
using Britero;

/// <summary>
/// The "please wait" layer shown over everything while a request runs (UIUtils.ShowWaiting).
/// </summary>
public class WaitingScreen : Scene
{
    public WaitingScreen()
    {
        CacheGroupName = "global";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Common/waiting");
        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);
        // Drawn above every pop-up, so nothing under it can be touched until it goes.
        RootObject.transform.SetAsLastSibling();
    }

    // Leaves at once: the next request may show it again in the same frame.
    public override void Exit()
    {
        Hide();
    }
}
