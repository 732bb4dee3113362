/*
 * Turns a JSON array of activity announcements into ActOverviewData entries. It then derives the
 * URLs whose notice window contains the current time, using Watch.Instance.Now. Each entry's Parse
 * converts the raw timestamps through Watch.LongToDateTime. Callers can then fetch one entry by
 * activity type. Parse must run before the URL list or the lookup holds anything.
 */
using UnityEngine;
using System.Collections.Generic;
using Britero.Core;
using LitJson;

public class ActOverviewDataList
{
    /// <summary>
    /// Holds one entry per array element, in the order of the JSON array.
    /// </summary>
    public List<ActOverviewData> mActOverviewDataList;    
    /// <summary>
    /// Stays null until the first Parse and is rebuilt from scratch on each call.
    /// </summary>
    public List<string> mAvaliabelUrls;

    public ActOverviewDataList()
    {
        mActOverviewDataList = new List<ActOverviewData>();
    }

    public void Parse(LitJson.JsonData data)
    {
        mActOverviewDataList.Clear();
        for (int i = 0; i < data.Count; i++)
        {
            ActOverviewData actOverviewData = new ActOverviewData();
            actOverviewData.Parse(data[i]);
            mActOverviewDataList.Add(actOverviewData);
        }

        mAvaliabelUrls = new List<string>();
        for (int i = 0; i < mActOverviewDataList.Count; i++)
        {
            ActOverviewData overviewData = mActOverviewDataList[i];
            // An entry is kept only when its URL is not empty and not "-1" and start <= now < end.
            // With a notice window from 10:00 to 12:00, a Parse at 11:59 keeps the URL, while one
            // at exactly 12:00 drops it because the end is exclusive.
            if (overviewData.Url != string.Empty && overviewData.Url != "-1"
                && overviewData.StartNoticeTime <= Watch.Instance.Now && overviewData.EndNoticeTime > Watch.Instance.Now)
            {
                mAvaliabelUrls.Add(overviewData.Url);
            }
        }
    }

    /// <summary>
    /// Does a linear scan that returns the first entry whose Type equals the enum's integer value.
    /// It returns null when no entry matches, so callers must check the result.
    /// </summary>
    public ActOverviewData GetActOverviewDataByType(DataMgr.ActivityType activityType)
    {
        for (int i = 0; i < mActOverviewDataList.Count; i++)
        {
            ActOverviewData data = mActOverviewDataList[i];
            if (data.Type == (int)activityType)
            {
                return data;
            }
        }
        return null;
    }
}

public class ActOverviewData
{
    public ActOverviewData()
    {
        // All six times default to the local clock at construction and keep that value until Parse
        // overwrites them.
        StartNoticeTime = System.DateTime.Now;
        EndNoticeTime = System.DateTime.Now;
        StartShowTime = System.DateTime.Now;
        EndShowTime = System.DateTime.Now;
        StartTime = System.DateTime.Now;
        EndTime = System.DateTime.Now;
        Title = null;
        Content = null;
        Image = null;
        Url = null;
        Type = 0;
    }

    public System.DateTime StartNoticeTime { get; set; }
    public System.DateTime EndNoticeTime { get; set; }
    public System.DateTime StartShowTime { get; set; }
    public System.DateTime EndShowTime { get; set; }
    public System.DateTime StartTime { get; set; }
    public System.DateTime EndTime { get; set; }

    public string Title { get; set; }
    public string Content { get; set; }
    public string Image { get; set; }
    public string Url { get; set; }
    public int Type { get; set; }

    public void Parse(LitJson.JsonData data)
    {
        StartNoticeTime = Watch.LongToDateTime((long)data["startNoticeTime"]);
        EndNoticeTime = Watch.LongToDateTime((long)data["endNoticeTime"]);
        StartShowTime = Watch.LongToDateTime((long)data["startShowTime"]);
        EndShowTime = Watch.LongToDateTime((long)data["endShowTime"]);
        StartTime = Watch.LongToDateTime((long)data["startTime"]);
        EndTime = Watch.LongToDateTime((long)data["endTime"]);

        Title = (string)data["title"];
        Content = (string)data["content"];
        Image = (string)data["image"];
        Url = (string)data["url"];
        // Type is compared against the integer value of DataMgr.ActivityType in
        // GetActOverviewDataByType.
        Type = (int)data["type"];
    }
}
