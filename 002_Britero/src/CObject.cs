/// <summary>
/// Names of objects inside prefabs.
/// </summary>
public static class CObject
{
    // activity_new_server_award_list_cell
    public const string ACT_NSA_PAN_BONUS1 = "pan_bonus1";
    /// <summary>
    /// The four bonus panel names follow one pattern, pan_bonus1 to pan_bonus4, and differ only in
    /// the trailing number.
    /// </summary>
    public const string ACT_NSA_PAN_BONUS2 = "pan_bonus2";
    public const string ACT_NSA_PAN_BONUS3 = "pan_bonus3";
    public const string ACT_NSA_PAN_BONUS4 = "pan_bonus4";
    /// <summary>
    /// These name the day-claim text, the claim button and the received-string object in the same
    /// list cell.
    /// </summary>
    public const string ACT_NSA_TXT_DAY_GET = "txt_day_get";
    public const string ACT_NSA_BTN_GET = "btn_get";
    public const string ACT_NSA_STR_AWARD_RECEIVE = "str_award_receive";
}
