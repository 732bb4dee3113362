/*
 * Holds the player's missiles in server order, with an id-to-index lookup kept in step with the
 * list. Every change to the list (refresh, new entry, removal, sort) rebuilds the lookup at once,
 * so index lookups stay correct even within one batch. Queries by type key scan the list instead
 * of using the lookup.
 */
using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// 玩家的导弹们
/// </summary>
public class PlayerMissiles
{
    public PlayerMissiles()
    {
        Missiles = new List<Missile>();
        MissileLookupMap = new Dictionary<string, int>();
    }

    // 导弹的列表
    public List<Missile> Missiles { get; private set; }

    // 导弹的查找表
    public Dictionary<string, int> MissileLookupMap { get; private set; }

    /// <summary>
    /// 刷新导弹列表
    /// </summary>
    /// <param name="playerMissiles"></param>
    public void RefreshMissiles(JsonData playerMissiles)
    {
        Missiles.Clear();
        for (int i = 0; i < playerMissiles.Count; i++)
        {
            JsonData missileData = playerMissiles[i];
            Missile missile = new Missile();
            missile.Parse(missileData);
            Missiles.Add(missile);
        }
        // Refresh keeps the array order; the list is sorted only when Sort is called.
        RebuildLookupMap();
    }

    /// <summary>
    /// 更新导弹列表
    /// </summary>
    /// <param name="updatedMissiles"></param>
    public void UpdateMissiles(JsonData updatedMissiles)
    {
        for (int i = 0; i < updatedMissiles.Count; i++)
        {
            JsonData missileData = updatedMissiles[i];
            string missileId = (string)missileData["id"];
            Missile missile = GetMissileByObjectId(missileId);
            if (missile != null)
            {
                missile.Parse(missileData);
            }
            else
            {
                missile = new Missile();
                missile.Parse(missileData);
                Missiles.Add(missile);
                // Rebuilt after each new missile, so a later item in the same batch with this id
                // finds it instead of being added twice.
                RebuildLookupMap();
            }
        }
    }

    /// <summary>
    /// 删除导弹列表
    /// </summary>
    /// <param name="deletedMissiles"></param>
    public void DeleteMissiles(JsonData deletedMissiles)
    {
        for (int i = 0; i < deletedMissiles.Count; i++)
        {
            JsonData missileData = deletedMissiles[i];
            string missileId = (string)missileData["id"];
            int index = GetMissileIndexByObjectId(missileId);
            if (index >= 0)
            {
                // Removing an item shifts later missiles down; e.g. deleting A from [A, B, C]
                // moves B to 0 and C to 1, so the lookup is rebuilt before the next id is
                // resolved. Ids that aren't found are skipped.
                Missiles.RemoveAt(index);
                RebuildLookupMap();
            }
        }
    }

    /// <summary>
    /// 根据给出的比较器对Missiles列表排序
    /// </summary>
    /// <param name="comparison"></param>
    public void Sort(Comparison<Missile> comparison)
    {
        Missiles.Sort(comparison);
        // Sorting moves items to new positions, so the lookup has to be rebuilt.
        RebuildLookupMap();
    }

    /// <summary>
    /// 根据ObjectID获得Missile
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public Missile GetMissileByObjectId(string id)
    {
        int index = GetMissileIndexByObjectId(id);
        if (index >= 0) return Missiles[index];
        return null;
    }

    /// <summary>
    /// 根据导弹的TypeKey来取得数据中第一个符合的导弹
    /// </summary>
    /// <param name="typeKey"></param>
    /// <returns></returns>
    public Missile GetMissileByTypeKey(string typeKey)
    {
        for (int i = 0; i < Missiles.Count; i++)
        {
            // Linear scan that returns the earliest match in the current list order, which depends
            // on the last Sort.
            if (Missiles[i].MissileKey == typeKey) return Missiles[i];
        }
        return null;
    }

    /// <summary>
    /// 根据导弹的TypeKey来取得数据中符合的导弹列表
    /// </summary>
    /// <param name="typeKey"></param>
    /// <returns></returns>
    public List<Missile> GetMissileListByTypeKey(string typeKey)
    {
        // Returns a new list on every call; changing it leaves Missiles as it is, but the missile
        // objects are shared.
        List<Missile> list = new List<Missile>();
        for (int i = 0; i < Missiles.Count; i++)
        {
            if (Missiles[i].MissileKey == typeKey) list.Add(Missiles[i]);
        }
        return list;
    }

    // 建立查找表
    private void RebuildLookupMap()
    {
        MissileLookupMap.Clear();
        for (int i = 0; i < Missiles.Count; i++)
        {
            // Duplicate ids keep the last index.
            MissileLookupMap[Missiles[i].Id] = i;
        }
    }

    // 根据objectId获得导弹索引
    private int GetMissileIndexByObjectId(string id)
    {
        if (MissileLookupMap.ContainsKey(id)) return MissileLookupMap[id];
        return -1;
    }
}
