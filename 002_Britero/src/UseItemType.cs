/// <summary>
/// How many chests to open at once; the value is the count.
/// </summary>
public enum UseItemType
{
    UseOne = 1,
    UseTen = 10,
}
