/*
 * Keeps the player's chapter records as a list plus an id-to-index map, both built from LitJson
 * arrays. RefreshChapterDatas replaces the whole list, and UpdateChapterDatas merges changed or
 * new entries by their "id" field. Both keep the map in step with list positions, so
 * GetChapterDataByObjectId can find a record without scanning the list.
 */
using LitJson;
using Britero.Core;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 保存玩家闯关信息
/// </summary>
public class PlayerChapterData
{
    public PlayerChapterData()
    {
        ChapterDatas = new List<ChapterData>();
        ChapterDataLookupMap = new Dictionary<string, int>();
    }

    public List<ChapterData> ChapterDatas { get; private set; }
    public Dictionary<string, int> ChapterDataLookupMap { get; private set; }

    /// <summary>
    /// 刷新玩家所有闯关信息
    /// </summary>
    /// <param name="playerChapterDatas">玩家所有关卡数据</param>
    public void RefreshChapterDatas(JsonData playerChapterDatas)
    {
        // A full refresh drops every existing record first; the map is rebuilt afterwards so no
        // old index points past the new list.
        ChapterDatas.Clear();

        for (int i = 0; i < playerChapterDatas.Count; ++i)
        {
            JsonData chapterData = playerChapterDatas[i];
            ChapterData data = new ChapterData();
            data.Parse(chapterData);

            ChapterDatas.Add(data);
        }

        RebuildLookupMap();
    }

    /// <summary>
    /// 更新玩家关卡数据
    /// </summary>
    /// <param name="updatedChapterDatas">更新的关卡数据</param>
    public void UpdateChapterDatas(JsonData updatedChapterDatas)
    {
        for (int i = 0; i < updatedChapterDatas.Count; ++i)
        {
            JsonData updateChapterData = updatedChapterDatas[i];
            string id = (string)updateChapterData["id"];
            ChapterData chapterData = GetChapterDataByObjectId(id);

            // A known id is re-parsed into the same ChapterData object, so any other reference to
            // that object sees the new values.
            if (chapterData != null)
            {
                chapterData.Parse(updateChapterData);
            }
            else
            {
                chapterData = new ChapterData();
                chapterData.Parse(updateChapterData);
                ChapterDatas.Add(chapterData);

                // The map is rebuilt right after each append, so a later entry in the same batch
                // with this id updates this record instead of adding a second one.
                RebuildLookupMap();
            }
        }
    }

    public ChapterData GetChapterDataByObjectId(string id)
    {
        int idx = GetChapterDataIndexByObjectId(id);

        if (idx >= 0) return ChapterDatas[idx];

        return null;
    }

    /// <summary>
    /// Maps each record's Id to its list position; with duplicate Ids the last position wins
    /// because later writes overwrite earlier ones.
    /// </summary>
    private void RebuildLookupMap()
    {
        ChapterDataLookupMap.Clear();

        for (int i = 0; i < ChapterDatas.Count; ++i)
        {
            ChapterDataLookupMap[ChapterDatas[i].Id] = i;
        }
    }

    /// <summary>
    /// Returns -1 for an unknown id, which GetChapterDataByObjectId turns into null.
    /// </summary>
    private int GetChapterDataIndexByObjectId(string id)
    {
        if (ChapterDataLookupMap.ContainsKey(id))
        {
            return ChapterDataLookupMap[id];
        }

        return -1;
    }
}
