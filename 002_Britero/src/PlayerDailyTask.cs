/*
 * Holds the player's daily task score and the per-task progress, status and award-status lists
 * parsed from server JSON. Every getter compares the current time with NextUpdateTime. Once that
 * time has passed, the getter returns zero instead of the stored score and all-zero lists instead
 * of the stored ones. The old data therefore reads as reset until the next Parse brings a new
 * NextUpdateTime.
 */
using LitJson;
using Britero.Core;
using System;
using System.Collections.Generic;

public class PlayerDailyTask
{
    private int m_score;
    /// <summary>
    /// Each Zero list holds one 0 per entry of DataMgr.Instance.DailyTaskType and is returned in
    /// place of its real list after the reset time.
    /// </summary>
    private List<int> m_processListZero;
    private List<int> m_processList;
    private List<int> m_statusListZero;
    private List<int> m_statusList;
    private List<int> m_awardStatusListZero;
    private List<int> m_awardStatusList;

    public PlayerDailyTask()
    {
        m_score = 0;
        NextUpdateTime = Watch.LongToDateTime(0);
        m_processList = new List<int>();
        m_statusList = new List<int>();
        m_awardStatusList = new List<int>();

        m_processListZero = new List<int>();
        m_statusListZero = new List<int>();
        m_awardStatusListZero = new List<int>();
    }

    public int Score
    {
        get
        {
            if (Watch.Instance.Now > NextUpdateTime)
                return 0;

            return m_score;
        }
    }

    public DateTime NextUpdateTime
    {
        get;
        set;
    }

    public List<int> ProcessList
    {
        get
        {
            if (Watch.Instance.Now > NextUpdateTime)
                return m_processListZero;

            return m_processList;
        }
    }

    public List<int> StatusList
    {
        get
        {
            if (Watch.Instance.Now > NextUpdateTime)
                return m_statusListZero;

            return m_statusList;
        }
    }

    public List<int> AwardStatusList
    {
        get
        {
            if (Watch.Instance.Now > NextUpdateTime)
                return m_awardStatusListZero;

            return m_awardStatusList;
        }
    }

    public void Parse(JsonData data)
    {
        // The zero lists are filled only on the first Parse, sized by the DailyTaskType count at
        // that moment; before any Parse they are empty.
        if (m_processListZero.Count == 0)
        {
            JsonData dailyTaskType = DataMgr.Instance.DailyTaskType;
            for (int i = 0; i < dailyTaskType.Count; ++i)
            {
                m_processListZero.Add(0);
                m_statusListZero.Add(0);
                m_awardStatusListZero.Add(0);
            }
        }

        // Each list is cleared before it is refilled, so a shorter server array leaves no entries
        // behind from the previous Parse.
        m_score = (int)data["score"];
        NextUpdateTime = Watch.LongToDateTime((long)data["nextUpdateTime"]);

        m_processList.Clear();
        for (int i = 0; i < data["processList"].Count; ++i)
        {
            m_processList.Add((int)data["processList"][i]);
        }

        m_statusList.Clear();
        for (int i = 0; i < data["statusList"].Count; ++i)
        {
            m_statusList.Add((int)data["statusList"][i]);
        }

        m_awardStatusList.Clear();
        for (int i = 0; i < data["awardStatusList"].Count; ++i)
        {
            m_awardStatusList.Add((int)data["awardStatusList"][i]);
        }
    }
}
