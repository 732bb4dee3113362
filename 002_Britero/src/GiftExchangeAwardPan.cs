/*
 * Builds a scrollable list of award cells inside a host scene. Create instantiates the pane under
 * the scene's root and finds its parts, and either RefreshData overload then rebuilds the list.
 * The string overload parses "id:count" pairs separated by commas into AwardData and passes them
 * to the list overload. That overload stacks separators and BlackmarketGiftCellPan cells downward
 * from the top of the scroll content. m_scene is kept from Create because cells and separators are
 * instantiated through it, so Create must run before any RefreshData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Britero;

public class GiftExchangeAwardPan
{
    private Text m_txtGiftInformation;
    private ScrollRect m_scrollRect;
    private GameObject m_panDownIconDown;
    private Scene m_scene;

    public GameObject ObjectInstance { get; set; }

    public GiftExchangeAwardPan()
    {
    }

    public GameObject Create(Scene scene)
    {
        this.m_scene = scene;

        ObjectInstance = scene.InstantiatePrefab(scene.RootObject, "UI/Blackmarket/blackmarket_gift_info_pan");
        m_txtGiftInformation = Scene.FindChildObject(ObjectInstance, "txt_gift_information").GetComponent<Text>();
        m_scrollRect = Scene.FindChildObject(ObjectInstance, "scroll_rect").GetComponent<ScrollRect>();
        m_panDownIconDown = Scene.FindChildObject(ObjectInstance, "pan_downIcon_down");

        return ObjectInstance;
    }

    public void RefreshData(string award)
    {
        List<AwardData> awardDataList = new List<AwardData>();
        // "x:3,y:5" yields AwardData("x", 3) and AwardData("y", 5). An empty string gives one
        // piece with no ':' part, so itemInfo[1] throws, and a non-numeric count makes int.Parse
        // throw.
        string[] awardParams = award.Split(',');
        for (int i = 0; i < awardParams.Length; i++)
        {
            string[] itemInfo = awardParams[i].Split(':');
            awardDataList.Add(new AwardData(itemInfo[0], int.Parse(itemInfo[1])));
        }

        RefreshData(awardDataList);

        this.m_txtGiftInformation.text = TextData.Instance["bloodwar_reward_information"];
    }

    public void RefreshData(List<AwardData> awardDataList)
    {
        // Old cells are removed first, so calling RefreshData again replaces the list rather than
        // appending to it.
        Scene.RemoveAllChildren(m_scrollRect.content.gameObject);

        m_scrollRect.horizontalNormalizedPosition = 0;
        m_scrollRect.verticalNormalizedPosition = 1;

        float totalHeight = 0;

        for (int i = 0; i < awardDataList.Count; i++)
        {
            string itemId = awardDataList[i].id;
            int count = awardDataList[i].count;
            // Layout runs downward from y = 0 with totalHeight going negative. With 10-unit
            // separators and 80-unit cells, the first separator sits at -5, the first cell at -50,
            // and totalHeight reaches -90 before the next separator.
            totalHeight = AddSeparate(totalHeight);

            BlackmarketGiftCellPan cellPan = new BlackmarketGiftCellPan();
            GameObject cellObj = cellPan.Create(m_scene, m_scrollRect.content.gameObject);
            cellPan.RefreshData(itemId, count);
            float height = ((RectTransform)cellObj.transform).rect.height;
            cellObj.transform.localPosition = new Vector3(0, totalHeight - height / 2, 0);

            totalHeight = totalHeight - height;
        }

        // A closing separator follows the last cell; an empty list still gets this one separator.
        totalHeight = AddSeparate(totalHeight);

        float panHeight = ((RectTransform)m_scrollRect.transform).rect.height;
        // Content height is the stacked height or the viewport height, whichever is larger, so a
        // short list fills the pane instead of collapsing.
        totalHeight = -totalHeight > panHeight ? -totalHeight : panHeight;
        m_scrollRect.content.sizeDelta = new Vector2(m_scrollRect.content.sizeDelta.x, totalHeight);
        UIUtils.SetScrollRrectListener(m_scrollRect, null, m_panDownIconDown, true);
        this.m_txtGiftInformation.text = TextData.Instance["bloodwar_reward_information"];
    }
    
    private float AddSeparate(float totalHeight)
    {
        GameObject separate = m_scene.InstantiatePrefab(m_scrollRect.content.gameObject, "UI/Blackmarket/blackmarket_gift_info_separate");
        float height = ((RectTransform)separate.transform).rect.height;
        separate.transform.localPosition = new Vector3(0, totalHeight - height / 2, 0);
        return totalHeight - height;
    }
}
