/*
 * Holds a wing position id and its ordered list of fighter ids read from JSON.
 */
using System;
using System.Collections.Generic;
using LitJson;
using Britero.Core;
using Britero;

/// <summary>
/// 机翼位置数据
/// </summary>
public class PlayerWingPosition
{
    public PlayerWingPosition()
    {
        Id = string.Empty;
        // Stays null until Parse runs, so GetFighterIdByIndex needs Parse to have run first.
        FighterIdList = null;
    }

    //ID
    public string Id { get; set; }

    //战训ID的列表
    public List<string> FighterIdList { get; set; }

    //解析数据
    public void Parse(JsonData data)
    {
        Id = (string)data["id"];

        // Parse creates a new list each time, so references taken earlier keep the old contents.
        FighterIdList = new List<string>();
        {
            JsonData fighterList = data["fighterIdList"];
            for (int i = 0; i < fighterList.Count; i++)
            {
                FighterIdList.Add((string)fighterList[i]);
            }
        }
    }

    //根据索引取得fighterId
    public string GetFighterIdByIndex(int index)
    {
        // Indices past the end return null; e.g. with three ids, index 3 gives null.
        if (index >= FighterIdList.Count)
        {
            return null;
        }
        return FighterIdList[index];
    }
}
