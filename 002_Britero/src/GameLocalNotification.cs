using System;

/// <summary>
/// The phone's local notifications. This machine has none: each call is logged and goes no
/// further.
/// </summary>
public static class GameLocalNotification
{
    public static void NotificationMessage(int id, string title, string text, DateTime time, bool loop)
    {
        GameUtils.Log(string.Format("LocalNotification: id={0}, title={1}, text={2}, time={3}, loop={4}", id, title, text, time, loop));
    }

    public static void CleanNotification(int id)
    {
        GameUtils.Log("LocalNotification clean: id=" + id);
    }
}
