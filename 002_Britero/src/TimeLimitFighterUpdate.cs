/*
 * Runs every frame on its UI object to redraw two hh:mm:ss countdowns: the time until the next
 * free search and the time until the time-limited fighter activity ends. Start caches both text
 * fields, so Update depends on it having run. Both values are recomputed from the shared clock on
 * each frame.
 */
using System;
using UnityEngine;
using Britero.Core;
using UnityEngine.UI;

public class TimeLimitFighterUpdate : MonoBehaviour
{
    private Text m_txtNextFreeSearchTime;
    private Text m_txtActivityCountdown;

    private void Start()
    {
        m_txtNextFreeSearchTime = Britero.Scene.FindChildObject(gameObject, "txt_next_free_search_time").GetComponent<Text>();
        m_txtActivityCountdown = Britero.Scene.FindChildObject(gameObject, "txt_activity_countdown").GetComponent<Text>();
    }

    private void Update()
    {
        var limitFighterInfo = GameData.Instance.CurrentPlayerData.mPlayerLimitFighter;
        // Once the target time has passed, the label is pinned at 00:00:00 instead of formatting a
        // negative span.
        if (limitFighterInfo.NextFreeTime >= Watch.Instance.Now)
        {
            TimeSpan ts = limitFighterInfo.NextFreeTime - Watch.Instance.Now;
            // Uses ts.Hours, so whole days are dropped: 1 day 2 h 3 min shows as 02:03:00.
            m_txtNextFreeSearchTime.text = string.Format("{0:d2}:{1:d2}:{2:d2}", ts.Hours, ts.Minutes, ts.Seconds); ;
        }
        else
        {
            m_txtNextFreeSearchTime.text = string.Format("{0:d2}:{1:d2}:{2:d2}", 0, 0, 0);
        }

        var actOverviewInfo = GameData.Instance.CurrentPlayerData.mActOverviewDataList.GetActOverviewDataByType(DataMgr.ActivityType.TimeLimitFighter);
        if (actOverviewInfo.EndTime >= Watch.Instance.Now)
        {
            TimeSpan ts = actOverviewInfo.EndTime - Watch.Instance.Now;
            // Uses TotalHours truncated to int, so spans over a day keep counting up: 1 day 2 h
            // shows as 26:00:00.
            m_txtActivityCountdown.text = string.Format("{0:d2}:{1:d2}:{2:d2}", (int)ts.TotalHours, ts.Minutes, ts.Seconds); ;
        }
        else
        {
            m_txtActivityCountdown.text = string.Format("{0:d2}:{1:d2}:{2:d2}", 0, 0, 0);
        }
    }
}
