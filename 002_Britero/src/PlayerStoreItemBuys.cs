/*
 * Holds purchased store-item records with a TypeKey-to-index lookup; RefreshStoreItemBuys replaces
 * the list and rebuilds the lookup in one call.
 */
using System.Collections.Generic;
using LitJson;

/// <summary>
/// 玩家的已经购买的信息
/// </summary>
public class PlayerStoreItemBuys
{
    public PlayerStoreItemBuys()
    {
        StoreItemBuys = new List<StoreItemBuy>();
        StoreItemBuyLookupMap = new Dictionary<string, int>();
    }

    public List<StoreItemBuy> StoreItemBuys { get; private set; }
    public Dictionary<string, int> StoreItemBuyLookupMap { get; private set; }

    /// <summary>
    /// 刷新StoreItemBuy列表
    /// </summary>
    /// <param name="storeItemBuys"></param>
    public void RefreshStoreItemBuys(JsonData storeItemBuys)
    {
        StoreItemBuys.Clear();
        for (int i = 0; i < storeItemBuys.Count; i++)
        {
            JsonData storeItemBuyData = storeItemBuys[i];
            StoreItemBuy StoreItemBuy = new StoreItemBuy();
            StoreItemBuy.Parse(storeItemBuyData);
            StoreItemBuys.Add(StoreItemBuy);
        }
        // The lookup is valid only after this rebuild; the list is not sorted, so indices follow
        // the order of the JSON array.
        RebuildLookupMap();
    }


    /// <summary>
    /// 根据ObjectID获得StoreItemBuy数据
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public StoreItemBuy GetStoreItemBuyhByObjectId(string id)
    {
        // The id passed here is compared with TypeKey values; null means no record of that type
        // exists.
        int index = GetStoreItemBuyIndexByObjectId(id);
        if (index >= 0) return StoreItemBuys[index];
        return null;
    }


    // 建立查找表
    private void RebuildLookupMap()
    {
        StoreItemBuyLookupMap.Clear();
        for (int i = 0; i < StoreItemBuys.Count; i++)
        {
            // Duplicate TypeKeys keep the last index.
            StoreItemBuyLookupMap[StoreItemBuys[i].TypeKey] = i;
        }
    }

    // 根据id获得StoreItemBuy索引
    private int GetStoreItemBuyIndexByObjectId(string id)
    {
        if (StoreItemBuyLookupMap.ContainsKey(id)) return StoreItemBuyLookupMap[id];
        return -1;
    }
}
