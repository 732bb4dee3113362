/// <summary>
/// Holds one chapter's progress as read from a JSON object. Parse overwrites all five properties
/// from the keys id, chapterKey, currentChapterStarCount, chapterStarCountMax and
/// energyRewardState, and the constructor fills them with empty strings and zeros so that an
/// unparsed instance has no null strings.
/// </summary>
public class ChapterData
{
    public ChapterData()
    {
        Id = string.Empty;
        ChapterKey = string.Empty;
        CurrentChapterStarCount = 0;
        ChapterStarCountMax = 0;
        EnergyRewardState = 0;
    }

    public void Parse(LitJson.JsonData data)
    {
        Id                      = (string)data["id"];
        ChapterKey              = (string)data["chapterKey"];
        CurrentChapterStarCount = (int)data["currentChapterStarCount"];
        ChapterStarCountMax     = (int)data["chapterStarCountMax"];
        EnergyRewardState       = (int)data["energyRewardState"];
    }

    public string Id { get; set; }
    public string ChapterKey  { get; set; }
    public int CurrentChapterStarCount { get; set; }
    public int ChapterStarCountMax { get; set; }
    public int EnergyRewardState { get; set; }
}
