/// <summary>
/// One award entry: an item type id and its count.
/// </summary>
public class AwardData
{
    public AwardData(string id, int count)
    {
        this.id = id;
        this.count = count;
    }

    public string id;
    public int count;
}
