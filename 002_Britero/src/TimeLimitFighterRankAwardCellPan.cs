/*
 * Builds one row of a time-limited ranking award list from a prefab and fills it with a condition
 * line and a comma-joined list of reward names. Create must run before RefreshData or
 * GetAwardDescHeight, because both use the text references it caches.
 */
using System;
using UnityEngine;
using Britero;
using UnityEngine.UI;

public class TimeLimitFighterRankAwardCellPan
{
    public GameObject ObjectInstance { get; set; }

    private Text m_txtAwardCondition;
    private Text m_txtAwardDesc;

    public GameObject Create(Britero.Scene scene, GameObject parent)
    {
        ObjectInstance = scene.InstantiatePrefab(parent, "UI/TimeLimitFighter/time_limit_fighter_rank_award_cell");
        m_txtAwardCondition = Britero.Scene.FindChildObject(ObjectInstance, "txt_award_condition").GetComponent<Text>();
        m_txtAwardDesc = Britero.Scene.FindChildObject(ObjectInstance, "txt_award_desc").GetComponent<Text>();
        return ObjectInstance;
    }


    public void RefreshData(string levels, string items, int score)
    {
        // A score of zero marks a rank-band award, and any other score is shown as a points
        // threshold. levels must hold two integers joined by '-': "4-10" gives from=4 and to=10
        // and the range text, while "3-3" gives the single-rank text.
        if (score == 0)
        {
            string[] levelArray = levels.Split('-');
            int from = int.Parse(levelArray[0]);
            int to = int.Parse(levelArray[1]);
            if (from == to)
            {
                m_txtAwardCondition.text = string.Format(TextData.Instance["activity_rank_award"], from);
            }
            else
            {
                m_txtAwardCondition.text = string.Format(TextData.Instance["activity_rank_award_range"], from, to);
            }
        }
        else
        {
            m_txtAwardCondition.text = string.Format(TextData.Instance["activity_point_award"], score);
        }   

        string desc = string.Empty;
        // Each comma-separated entry is cut at its first ':' and only the part before it is used
        // as the type id. For example, "a:5,b:2" yields two names joined by one comma, with no
        // trailing comma.
        string[] itemArray = items.Split(',');
        for (int i = 0; i < itemArray.Length; ++i)
        {
            desc += GameUtils.GetNameByTypeId(itemArray[i].Split(':')[0]);
            if (i != itemArray.Length - 1)
            {
                desc += ",";
            }
        }
        m_txtAwardDesc.text = desc;
    }

    /// <summary>
    /// Returns the laid-out height of the description, so it reflects the text set by the last
    /// RefreshData call.
    /// </summary>
    public float GetAwardDescHeight()
    {
        return m_txtAwardDesc.preferredHeight;  
    }
}
