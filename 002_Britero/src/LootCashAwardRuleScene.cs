/*
 * Popup that lists the cash boss bonus tiers. Create builds it on the popup canvas, records the
 * scroll content's original height and makes the confirm button pop the scene. Enter calls
 * RefreshData, which clears the content and rebuilds it from DataMgr.Instance.CashBossBonus by
 * stacking separator, award cell, separator and so on downward with a running negative offset,
 * then sizes the content to the stack.
 */
using LitJson;
using Britero;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;

public class LootCashAwardRuleScene : Scene
{
    public LootCashAwardRuleScene()
    {
        CacheGroupName = "challenge";
    }

    private ScrollRect m_scrollRect;
    private GameObject m_panDownIconDown;
    private Button m_btnConfirm;
    private float m_contentHeiht;


    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/LootCash/lootcash_award_rule");

        m_scrollRect = FindChildObject("scroll_rect").GetComponent<ScrollRect>();
        m_panDownIconDown = FindChildObject("pan_down_icon_down");
        m_btnConfirm = FindChildObject("btn_confirm").GetComponent<Button>();

        // Minimum content height; RefreshData never shrinks the content below it.
        m_contentHeiht = m_scrollRect.content.rect.height;

        //buttonAction
        AddButtonAction(m_btnConfirm, () => { SceneManager.Instance.PopScene(); });

        return RootObject;
    }
    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);

        RefreshData();
    }

    public override void Exit()
    {
        act.SetTrigger("out");
    }

    public void RefreshData()
    {
        RemoveAllChildren(m_scrollRect.content.gameObject);

        JsonData cashBossBonusDetailDataList = DataMgr.Instance.CashBossBonus;
        float offset = 0;
        for (int i = 0; i < cashBossBonusDetailDataList.Count; i++)
        {

            // A separator goes before each cell and one more after the last, so N tiers give N + 1
            // separators.
            offset = AddSeparate(offset);

            JsonData cashBossBonusDetailData = cashBossBonusDetailDataList[i];
            int damage = (int)cashBossBonusDetailData["damage"];
            int bonus = (int)cashBossBonusDetailData["bonus"];

            LootCashAwardCell cell = new LootCashAwardCell();
            GameObject cellInstance = cell.Create(this, m_scrollRect.content.gameObject);
            cellInstance.transform.localPosition = new Vector3(cellInstance.transform.localPosition.x, offset, cellInstance.transform.localPosition.z);
            offset = offset - ((RectTransform)cellInstance.transform).rect.height;
            cell.RefreshData(damage, bonus);
        }

        offset = AddSeparate(offset);

        // The offset is negative, so its magnitude is the stacked height, floored at the original
        // height: a stack of 300 inside an original 500 keeps 500.
        offset = -offset > m_contentHeiht ? -offset : m_contentHeiht;

        m_scrollRect.content.sizeDelta = new Vector2(m_scrollRect.content.sizeDelta.x, offset);
        UIUtils.SetScrollRrectListener(m_scrollRect, null, m_panDownIconDown);
    }

    private float AddSeparate(float totalHeight)
    {
        GameObject separate = InstantiatePrefab(m_scrollRect.content.gameObject, "UI/Bloodwar/bloodwar_separate");
        float separateHeight = ((RectTransform)separate.transform).rect.height;
        // Puts the separator's centre half its height below the current offset, then returns the
        // offset moved down by its full height.
        separate.transform.localPosition = new Vector3(0, totalHeight - separateHeight / 2, 0);
        return totalHeight - separateHeight;
    }
}
