/*
 * Represents one player task together with the player's progress on it. Parse accepts two JSON
 * shapes. A full definition, recognised by a "priority" key, sets every field. A progress-only
 * object leaves the definition fields as they were and updates just the progress fields.
 * SortByDefaultFunc orders tasks first by list and then by priority for use with List.Sort.
 */
using System;
using System.Collections;
using Britero.Core;

public class ActTask
{
    /// <summary>
    /// The integer values of these lists feed the sort weighting in SortByDefaultFunc.
    /// </summary>
    public enum TaskLists
    {
        Everyday = 0,
        Permanent = 1,
        Activity = 2
    }
    public enum TaskTypes
    {
        None = 0,
        ChargeSum = 1,
        ContinuousLogin = 2,
        Exchange = 3,
        ChapterTotalStar = 4,
        ChapterPass = 5,
        PvpRank = 6,
        FighterGallery = 7,
        MissileGallery = 8,
        EquipmentGallery = 9,
        PlayerLevel = 10,
        MonthlyCard = 11
    }

    public ActTask()
    {
        Id = string.Empty;
        Priority = 0;
        TaskList = TaskLists.Everyday;
        TaskType = TaskTypes.None;
        Vip = string.Empty;
        Title = string.Empty;
        Content = string.Empty;
        StartTime = System.DateTime.Now;
        EndTime = System.DateTime.Now;
        LimitTimes = 0;
        Goal = string.Empty;
        Cost = string.Empty;
        Reward = string.Empty;
        Process = string.Empty;
        FinishTime = 0;
        CardEndTime = System.DateTime.Now;
    }

    public string Id { get; set; }
    public int Priority { get; set; }
    public TaskLists TaskList { get; set; }
    public TaskTypes TaskType { get; set; }
    public string Vip { get; set; }
    public string Title { get; set; }
    public string Content { get; set; }
    public DateTime StartTime { get; set; }
    public DateTime EndTime { get; set; }
    public int LimitTimes { get; set; }
    public string Goal { get; set; }
    public string Cost { get; set; }
    public string Reward { get; set; }

    // 玩家进度
    public string Process { get; set; }
    public int FinishTime { get; set; }
    public DateTime CardEndTime { get; set; }

    public void Parse(LitJson.JsonData data)
    {
        Id = (string)data["id"];

        // Only objects carrying "priority" are read as a full definition. A progress-only object
        // keeps the definition read earlier, or the constructor defaults if none was read.
        if (((IDictionary)data).Contains("priority"))
        {
            Priority = (int)data["priority"];
            TaskList = (TaskLists)(int)data["taskList"];
            TaskType = (TaskTypes)(int)data["taskType"];
            Vip = (string)data["vip"];
            Title = (string)data["title"];
            Content = (string)data["content"];
            StartTime = Watch.LongToDateTime((long)data["startTime"]);
            EndTime = Watch.LongToDateTime((long)data["endTime"]);
            LimitTimes = (int)data["limitTimes"];
            Goal = (string)data["goal"];
            Cost = (string)data["cost"];
            Reward = (string)data["reward"];
        }
        
        // The three progress keys are read on every call, so they must be present in both JSON
        // shapes.
        Process = (string)data["process"];
        FinishTime = (int)data["finishTime"];
        CardEndTime = Watch.LongToDateTime((long)data["cardEndTime"]);
    }

    /// <summary>
    /// Each task gets the key -TaskList*10000 + Priority, and tasks are sorted by that key in
    /// descending order. Everyday with priority 5 gives 5, and Permanent with priority 50 gives
    /// -9950, so the Everyday task comes first. Within one list the higher Priority comes first.
    /// Lists stay grouped only while priorities span less than 10000.
    /// </summary>
    public static int SortByDefaultFunc(ActTask a, ActTask b)
    {
        int sortKeyA = -(int)a.TaskList * 10000;
        int sortKeyB = -(int)b.TaskList * 10000;
        sortKeyA += a.Priority;
        sortKeyB += b.Priority;
        if (sortKeyA < sortKeyB) return 1;
        if (sortKeyA > sortKeyB) return -1;
        return 0;
    }
}
