using LitJson;

/// <summary>
/// One mail of the player, as the server sends it.
/// </summary>
public class Mail
{
    public Mail()
    {
        Id = string.Empty;
        Type = 0;
        State = 0;
        SendTime = 0;
    }

    public string Id { get; set; }

    // 0 system mail, 1 award mail
    public int Type { get; set; }

    // 0 unread, 1 read, 2 award received
    public int State { get; set; }

    // Milliseconds since 1970
    public long SendTime { get; set; }

    public void Parse(JsonData data)
    {
        Id = (string)data["id"];
        Type = (int)data["type"];
        State = (int)data["state"];
        SendTime = (long)data["sendTime"];
    }

    /// <summary>
    /// Newest mail first.
    /// </summary>
    public static int SortFunc(Mail a, Mail b)
    {
        if (a.SendTime > b.SendTime) return -1;
        if (a.SendTime < b.SendTime) return 1;
        return 0;
    }
}
