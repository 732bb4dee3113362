/*
 * Holds purchased gift-package records and a lookup from each record's TypeKey to its list index,
 * rebuilt whenever the list is refreshed.
 */
using System.Collections.Generic;
using LitJson;

/// <summary>
/// 玩家的已经购买的信息
/// </summary>
public class PlayerStoreGiftPackageBuys
{
    public PlayerStoreGiftPackageBuys()
    {
        StoreGiftPackageBuys = new List<StoreItemBuy>();
        StoreGiftPackageBuyLookupMap = new Dictionary<string, int>();
    }

    /// <summary>
    /// Replaced as a whole by RefreshStoreGiftPackageBuys; no method merges single items.
    /// </summary>
    public List<StoreItemBuy> StoreGiftPackageBuys { get; private set; }
    public Dictionary<string, int> StoreGiftPackageBuyLookupMap { get; private set; }

    /// <summary>
    /// 刷新StoreGiftPackageBuy列表
    /// </summary>
    /// <param name="storeItemBuys"></param>
    public void RefreshStoreGiftPackageBuys(JsonData storeItemBuys)
    {
        StoreGiftPackageBuys.Clear();
        for (int i = 0; i < storeItemBuys.Count; i++)
        {
            JsonData storeItemBuyData = storeItemBuys[i];
            StoreItemBuy StoreItemBuy = new StoreItemBuy();
            StoreItemBuy.Parse(storeItemBuyData);
            StoreGiftPackageBuys.Add(StoreItemBuy);
        }
        RebuildLookupMap();
    }


    /// <summary>
    /// 根据ObjectID获得StoreGiftPackageBuy数据
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public StoreItemBuy GetStoreGiftPackageBuyhByObjectId(string id)
    {
        // Whatever the method name says, the argument is matched against TypeKey, since that is
        // the lookup's key; an unknown key returns null.
        int index = GetStoreGiftPackageBuyIndexByObjectId(id);
        if (index >= 0) return StoreGiftPackageBuys[index];
        return null;
    }


    // 建立查找表
    private void RebuildLookupMap()
    {
        StoreGiftPackageBuyLookupMap.Clear();
        for (int i = 0; i < StoreGiftPackageBuys.Count; i++)
        {
            // If two records share a TypeKey, only the later index can be reached.
            StoreGiftPackageBuyLookupMap[StoreGiftPackageBuys[i].TypeKey] = i;
        }
    }

    // 根据id获得StoreGiftPackageBuy索引
    private int GetStoreGiftPackageBuyIndexByObjectId(string id)
    {
        if (StoreGiftPackageBuyLookupMap.ContainsKey(id)) return StoreGiftPackageBuyLookupMap[id];
        return -1;
    }
}
