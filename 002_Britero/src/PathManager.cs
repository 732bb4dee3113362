/// <summary>
/// Prefab paths.
/// </summary>
public static class PathManager
{
    // The new-server award cell; ELEMENT is the same prefab, loaded to measure a cell
    public const string ACTIVITY_NEW_SERVER_AWARD_CELL = "UI/activity/activity_new_server_award_list_cell";
    public const string ACTIVITY_NEW_SERVER_AWARD_ELEMENT = "UI/activity/activity_new_server_award_list_cell";
}
