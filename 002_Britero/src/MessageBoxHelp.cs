/*
 * Scrollable help popup. Enter looks up data["content"] as a key in TextData, shows that text,
 * sizes the scroll content to it and scrolls to the top. Confirm pops the popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Britero;

public class MessageBoxHelp : Scene
{
    private ScrollRect m_scrollRect;
    private Text m_txtContent;
    private Button m_btnConfirm;

    public MessageBoxHelp()
    {
        this.CacheGroupName = "global";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Common/message_box_help");
        this.m_scrollRect = this.FindChildObject("scroll_rect").GetComponent<ScrollRect>();
        this.m_txtContent = this.FindChildObject("txt_content").GetComponent<Text>();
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

        this.m_txtContent.text = TextData.Instance[(string)data["content"]];

        // Content height is the text's preferred height, raised to the viewport height when
        // shorter. Text needing 300 units in a 500-unit viewport gets 500 and does not scroll,
        // while text needing 800 gets 800.
        var heigth = this.m_txtContent.preferredHeight;
        var panHeight = ((RectTransform)this.m_scrollRect.transform).rect.height;
        heigth = heigth < panHeight ? panHeight : heigth;
        var contentTransform = (RectTransform)this.m_scrollRect.content.transform;
        contentTransform.sizeDelta = new Vector2(contentTransform.sizeDelta.x, heigth);
        // 1 is the top of a vertical ScrollRect, so each showing starts at the first line.
        this.m_scrollRect.verticalNormalizedPosition = 1;
    }

    public override void Exit()
    {
        this.act.SetTrigger("out");
    }
}
