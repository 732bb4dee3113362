/*
 * Shows the blood war rank reward rules as a scrolling list that is rebuilt on every Enter. Create
 * loads the prefab, wires the back button and records the content's design height. Enter clears
 * the content and reads one entry per rank from BattleDataMgr.Instance.BloodWarRankBonus. It
 * stacks a separator before each BloodWarAwardCell, plus one after the last, working downward from
 * y = 0. The content height is then set from the accumulated offset, but never smaller than the
 * recorded design height.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using Britero;

// 血战排行奖励规则
public class BloodWarAwardRuleScene : Scene
{
    private ScrollRect m_scrollRect;
    private GameObject m_panDownIconDown;
    private Button m_btnBack;

    /// <summary>
    /// Content height as laid out in the prefab, captured once in Create and used as the minimum
    /// scroll height.
    /// </summary>
    private float m_contentHeiht;

    public BloodWarAwardRuleScene()
    {
        CacheGroupName = "bloodwar";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/Bloodwar/bloodwar_award_rule");

        m_scrollRect = this.FindChildObject("scroll_rect").GetComponent<ScrollRect>();
        m_panDownIconDown = this.FindChildObject("pan_down_icon_down");

        m_btnBack = this.FindChildObject("btn_back").GetComponent<Button>();

        Scene.AddButtonAction(m_btnBack, () =>
        {
            SceneManager.Instance.GoBack();
        });

        m_contentHeiht = m_scrollRect.content.rect.height;

        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, System.Object> data)
    {
        base.Enter(option, data);

        SceneManager.Instance.AddSharedScene("BloodwarBg");
        SceneManager.Instance.AddSharedScene("LoginBg");
        SceneManager.Instance.AddSharedScene("TopInfoBar");

        // Old rows and separators are destroyed first, so re-entering the scene does not stack
        // duplicates.
        RemoveAllChildren(m_scrollRect.content.gameObject);

        JsonData bloodWarRankBonus = BattleDataMgr.Instance.BloodWarRankBonus;

        // Running top edge for the next element. It only decreases, and its magnitude is the
        // height stacked so far.
        float totalHeight = 0.0f;

        for (int i = 0; i < bloodWarRankBonus.Count; i++)
        {
            totalHeight = AddSeparate(totalHeight);

            int rank = (int)bloodWarRankBonus[i]["rank"];

            // Each bonus string is split on commas and only the first entry is used, taking the
            // segment after its first colon as the coin count, so "a:120,b:5" yields 120. A
            // missing colon or a non-numeric segment throws.
            string bonus5fightersString = (string)bloodWarRankBonus[i]["bonus_5_fighters"];
            string[] bonus5fightersStrings = bonus5fightersString.Split(',');
            int coins5 = int.Parse(bonus5fightersStrings[0].Split(':')[1]);
            string bonus6fightersString = (string)bloodWarRankBonus[i]["bonus_6_fighters"];
            string[] bonus6fightersStrings = bonus6fightersString.Split(',');
            int coins6 = int.Parse(bonus6fightersStrings[0].Split(':')[1]);
            string bonus7fightersString = (string)bloodWarRankBonus[i]["bonus_7_fighters"];
            string[] bonus7fightersStrings = bonus7fightersString.Split(',');
            int coins7 = int.Parse(bonus7fightersStrings[0].Split(':')[1]);
            string bonus8fightersString = (string)bloodWarRankBonus[i]["bonus_8_fighters"];
            string[] bonus8fightersStrings = bonus8fightersString.Split(',');
            int coins8 = int.Parse(bonus8fightersStrings[0].Split(':')[1]);

            // The cash column is always filled with 0 in this list.
            int cash = 0;

            BloodWarAwardCell bloodWarAwardCell = new BloodWarAwardCell();
            GameObject cellObject = bloodWarAwardCell.Create(this, m_scrollRect.content.gameObject);
            cellObject.transform.localPosition = new Vector3(cellObject.transform.localPosition.x,
                totalHeight,
                cellObject.transform.localPosition.z);
            // A cell's local y is set to the running offset, then the offset moves down by the
            // cell's rect height.
            totalHeight -= ((RectTransform)cellObject.transform).rect.height;

            bloodWarAwardCell.RefreshData(rank, coins5, coins6, coins7, coins8, cash);
        }

        totalHeight = AddSeparate(totalHeight);

        // Worked example with separators 20 high and cells 80 high for two ranks: 0 → -20 → -100 →
        // -120 → -200 → -220. The content becomes 220 high unless the design height is larger.
        totalHeight = -totalHeight > m_contentHeiht ? -totalHeight : m_contentHeiht;
        m_scrollRect.content.sizeDelta = new Vector2(m_scrollRect.content.sizeDelta.x, totalHeight);

        UIUtils.SetScrollRrectListener(m_scrollRect, null, m_panDownIconDown, true);
    }

    public override void Exit()
    {
        act.SetTrigger("out");
    }

    /// <summary>
    /// Instantiates one separator, sets its local x to 0 and its local y to half its height below
    /// the given top edge, and returns the new top edge below it.
    /// </summary>
    private float AddSeparate(float totalHeight)
    {
        GameObject separateObject = InstantiatePrefab(m_scrollRect.content.gameObject, "UI/Bloodwar/bloodwar_separate", true);
        float height = ((RectTransform)separateObject.transform).rect.height;
        separateObject.transform.localPosition = new Vector3(0.0f,
            totalHeight - height / 2,
            0.0f);
        return totalHeight - height;
    }
}
