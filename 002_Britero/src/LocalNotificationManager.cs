/*
 * Collects local notifications keyed by id and later schedules or cancels them all together
 * through GameLocalNotification. AddLocalPush fills the collection, SendLocalPush schedules each
 * entry, and CleanLocalPush cancels each entry by id.
 */
using System;
using System.Collections.Generic;

public class LocalNotificationData
{
    public LocalNotificationData()
    {

    }
    public int Id { get; set; }
    public string Title { get; set; }
    public string Text { get; set; }
    public DateTime Time { get; set; }
    public bool Loop { get; set; }
}
public class LocalNotificationManager
{
    private Dictionary<string,LocalNotificationData> m_localPushData;
    private static LocalNotificationManager s_instance;

    private LocalNotificationManager()
    {
        m_localPushData = new Dictionary<string, LocalNotificationData>();
    }

    public static LocalNotificationManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new LocalNotificationManager();
            }
            return s_instance;
        }
    }

    /// <summary>
    /// A time already past moves forward one day only once, so a time over a day old stays in the
    /// past. Adding an existing id replaces the earlier entry.
    /// </summary>
    public void AddLocalPush(int id,string text, DateTime time, bool loop = false)
    {
        if (time < DateTime.Now)
        {
            time = time.AddHours(24);
        }
        LocalNotificationData data = new LocalNotificationData();
        data.Id = id;
        data.Title = SDKTools.GetGameName();
        data.Text = text;
        data.Time = time;
        data.Loop = loop;
        if (m_localPushData.ContainsKey(id.ToString()))
        {
            m_localPushData.Remove(id.ToString());
        }
        m_localPushData.Add(id.ToString(), data);
    }

    public void SendLocalPush()
    {
        // Nothing is scheduled until the player info has an id. Entries remain stored after
        // sending or cleaning, so repeated calls act on the same set.
        if (GameData.Instance.MyPlayerData.mPlayerInfo.id != null)
        {
            foreach (var item in m_localPushData)
            {
                GameLocalNotification.NotificationMessage(item.Value.Id, item.Value.Title, item.Value.Text, item.Value.Time, item.Value.Loop);
            }
        }
    }

    public void CleanLocalPush()
    {
        foreach (var item in m_localPushData)
        {
            GameLocalNotification.CleanNotification(item.Value.Id);
        }
    }
}
