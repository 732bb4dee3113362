using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using Britero;

/// <summary>
/// Asks before downloading a resource update. "totalSize" (float, MB) and "downloadCallback" are
/// required; the callback pops this box itself and starts the download.
/// </summary>
public class ResourceUpdateMessageBox : Scene
{
    private Text m_txtContent;

    public ResourceUpdateMessageBox()
    {
        CacheGroupName = "login";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Common/resource_update_message_box");
        m_txtContent = FindChildObject("txt_content").GetComponent<Text>();
        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);

        float totalSize = (float)data["totalSize"];
        // Two decimals, e.g. 2.5 MB shows "2.50".
        m_txtContent.text = string.Format(TextData.Instance["resource_update_size"], totalSize.ToString("F2"));

        AddButtonAction("btn_confirm", (UnityAction)data["downloadCallback"]);
    }

    public override void Exit()
    {
        act.SetTrigger("out");
    }
}
