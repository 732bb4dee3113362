/*
 * Holds the player's research entries with an id-to-index lookup. RefreshResearches replaces the
 * list from a JSON array, while UpdateResearches merges changes by id, reparsing existing entries
 * in place and appending new ones. The lookup is rebuilt whenever an entry is added, so it always
 * matches the list positions.
 */
using System.Collections.Generic;
using LitJson;

/// <summary>
/// 玩家的科研们
/// </summary>
public class PlayerResearches
{
    public PlayerResearches()
    {
        Researches = new List<Research>();
        ResearchLookupMap = new Dictionary<string, int>();
    }
    
    // 科研的列表
    public List<Research> Researches { get; private set; }

    // 科研的查找表
    public Dictionary<string, int> ResearchLookupMap { get; private set; }

    /// <summary>
    /// 刷新科研列表
    /// </summary>
    /// <param name="playerResearches"></param>
    public void RefreshResearches(JsonData playerResearches)
    {
        Researches.Clear();
        for (int i = 0; i < playerResearches.Count; i++)
        {
            JsonData researchData = playerResearches[i];
            Research research = new Research();
            research.Parse(researchData);
            Researches.Add(research);
        }
        // Built after the whole array has been read; the list keeps the array order.
        RebuildLookupMap();
    }

    /// <summary>
    /// 更新科研列表
    /// </summary>
    /// <param name="updatedResearches"></param>
    public void UpdateResearches(JsonData updatedResearches)
    {
        for (int i = 0; i < updatedResearches.Count; i++)
        {
            JsonData researchData = updatedResearches[i];
            string researchId = (string)researchData["id"];
            Research research = GetResearchByObjectId(researchId);
            if (research != null)
            {
                research.Parse(researchData);
            }
            else
            {
                research = new Research();
                research.Parse(researchData);
                Researches.Add(research);
                // Rebuilt after each addition, so if this id appears again later in the same batch
                // it updates this object rather than adding another.
                RebuildLookupMap();
            }
        }
    }

    /// <summary>
    /// 根据ObjectID获得科研
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public Research GetResearchByObjectId(string id)
    {
        int index = GetResearchIndexByObjectId(id);
        // An unknown id returns null.
        if (index >= 0) return Researches[index];
        return null;
    }

    // 建立查找表
    private void RebuildLookupMap()
    {
        ResearchLookupMap.Clear();
        for (int i = 0; i < Researches.Count; i++)
        {
            // Duplicate ids keep the last index.
            ResearchLookupMap[Researches[i].Id] = i;
        }
    }

    // 根据objectId获得科研索引
    private int GetResearchIndexByObjectId(string id)
    {
        if (ResearchLookupMap.ContainsKey(id)) return ResearchLookupMap[id];
        return -1;
    }

}
