using System.Collections.Generic;
using LitJson;

/// <summary>
/// 玩家的关卡数据 (one LevelData per level the player has reached).
/// </summary>
public class PlayerLevelDatas
{
    public PlayerLevelDatas()
    {
        LevelDatas = new List<LevelData>();
    }

    public List<LevelData> LevelDatas { get; private set; }

    public void RefreshLevelDatas(JsonData playerLevelDatas)
    {
        LevelDatas.Clear();
        for (int i = 0; i < playerLevelDatas.Count; i++)
        {
            LevelData levelData = new LevelData();
            levelData.Parse(playerLevelDatas[i]);
            LevelDatas.Add(levelData);
        }
        RebuildLookupMap();
    }

    /// <summary>
    /// Known ids are parsed again in place, new ids are appended.
    /// </summary>
    public void UpdateLevelDatas(JsonData updatedLevelDatas)
    {
        for (int i = 0; i < updatedLevelDatas.Count; i++)
        {
            JsonData data = updatedLevelDatas[i];
            LevelData levelData = GetLevelDataByObjectId((string)data["id"]);
            if (levelData != null)
            {
                levelData.Parse(data);
            }
            else
            {
                levelData = new LevelData();
                levelData.Parse(data);
                LevelDatas.Add(levelData);
                RebuildLookupMap();
            }
        }
    }

    private LevelData GetLevelDataByObjectId(string id)
    {
        int index;
        if (m_lookupMap.TryGetValue(id, out index)) return LevelDatas[index];
        return null;
    }

    /// <summary>
    /// The player's data for a level of the level table, or null when the level was never reached.
    /// </summary>
    public LevelData GetLevelDataByTypeKey(string levelKey)
    {
        for (int i = 0; i < LevelDatas.Count; i++)
        {
            if (LevelDatas[i].LevelKey == levelKey) return LevelDatas[i];
        }
        return null;
    }

    private void RebuildLookupMap()
    {
        m_lookupMap.Clear();
        for (int i = 0; i < LevelDatas.Count; i++)
        {
            m_lookupMap[LevelDatas[i].Id] = i;
        }
    }

    private Dictionary<string, int> m_lookupMap = new Dictionary<string, int>();
}
