/*
 * Shows a list of oil field battle reports with a confirm button that closes the popup. Create
 * caches the scroll view, the arrow icons and the button, and records the scroll rect's own
 * height. Enter rebuilds the list from "oilFieldReportList", newest index first, with separators
 * between entries. It then sizes the content, jumps to the top and attaches the arrow listener.
 */
using Britero;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System.Collections.Generic;

public class LootOilFieldBattleProgressScene : Scene
{
    private ScrollRect m_scrollRect;

    private GameObject m_panTopArrowIcon;

    private GameObject m_panDownArrowIcon;

    private Button m_btnConfirm;

    private float m_contentHeight;

    public LootOilFieldBattleProgressScene() : base()
    {
        CacheGroupName = "lootOilField";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/LootOilField/loot_oil_field_battle_progress");
        m_scrollRect = this.FindChildObject("scroll_rect").GetComponent<ScrollRect>();
        m_panTopArrowIcon = this.FindChildObject("pan_top_arrow_icon");
        m_panDownArrowIcon = this.FindChildObject("pan_down_arrow_icon");
        m_btnConfirm = this.FindChildObject("btn_confirm").GetComponent<Button>();
        AddButtonAction(m_btnConfirm, () => {
            SceneManager.Instance.PopScene(false);
        }, true);
        // This is the height of the scroll rect itself, not of its content. It serves as the
        // content's minimum height.
        m_contentHeight = ((RectTransform)m_scrollRect.transform).rect.height;

        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);
        JsonData oilFieldReportList = data["oilFieldReportList"] as JsonData;

        RemoveAllChildren(m_scrollRect.content.gameObject);
        float contentHeight = 0;
        // Walks the array from last to first, so the last report is shown at the top. A separator
        // follows every panel except the one for index 0. With three reports the order is panel 2,
        // separator, panel 1, separator, panel 0.
        for (int index = oilFieldReportList.Count - 1; index >= 0; index--)
        {
            LootOilFieldProgressBarPan uiPan = new LootOilFieldProgressBarPan();
            GameObject instance = uiPan.Create(this, m_scrollRect.content.gameObject);
            instance.transform.localPosition = new Vector3(0f, contentHeight, 0f);
            uiPan.RefreshData(oilFieldReportList[index]);
            contentHeight -= ((RectTransform)instance.transform).rect.height;

            if (index > 0)
            {
                contentHeight = AddSeparate(contentHeight);
            }
        }
        // The content is never shorter than the view: stacking 300 into a 500-high view keeps 500.
        contentHeight = -contentHeight > m_contentHeight ? -contentHeight : m_contentHeight;
        m_scrollRect.content.sizeDelta = new Vector2(m_scrollRect.content.sizeDelta.x, contentHeight);
        // A normalized vertical position of 1 is the top of a Unity ScrollRect.
        m_scrollRect.verticalNormalizedPosition = 1;

        UIUtils.SetScrollRrectListener(m_scrollRect, m_panTopArrowIcon, m_panDownArrowIcon, true);
    }

    public override void Exit()
    {
        act.SetTrigger("out");
    }

    /// <summary>
    /// Places a separator at the given offset and returns the offset lowered by its height, so the
    /// caller keeps stacking below it.
    /// </summary>
    private float AddSeparate(float totalHeight)
    {
        GameObject instance = InstantiatePrefab(m_scrollRect.content.gameObject, "UI/LootOilField/loot_oil_field_progress_separate", true);
        float height = ((RectTransform)instance.transform).rect.height;
        instance.transform.localPosition = new Vector3(0f, totalHeight, 0f);

        return totalHeight - height;
    }
}
