using System.Collections.Generic;
using LitJson;

/// <summary>
/// 玩家的道具们, kept in Item.SortFunc order. The server sends no deleted list: an item whose
/// count reaches 0 is removed.
/// </summary>
public class PlayerItems
{
    public PlayerItems()
    {
        Items = new List<Item>();
    }

    public List<Item> Items { get; private set; }

    // Owned refit metal, 0 when none.
    public int RefitMetalNum
    {
        get
        {
            Item item = GetItemByTypeId(Item.kRefitMetalId);
            return item == null ? 0 : item.Count;
        }
    }

    public void RefreshItems(JsonData playerItems)
    {
        Items.Clear();
        for (int i = 0; i < playerItems.Count; i++)
        {
            Item item = new Item();
            item.Parse(playerItems[i]);
            Items.Add(item);
        }
        Tidy();
    }

    /// <summary>
    /// Known ids are parsed again in place, new ids are appended.
    /// </summary>
    public void UpdateItems(JsonData updatedItems)
    {
        for (int i = 0; i < updatedItems.Count; i++)
        {
            JsonData itemData = updatedItems[i];
            Item item = GetItemByObjId((string)itemData["id"]);
            if (item != null)
            {
                item.Parse(itemData);
            }
            else
            {
                item = new Item();
                item.Parse(itemData);
                Items.Add(item);
                RebuildLookupMap();
            }
        }
        Tidy();
    }

    // The first owned item of the type, or null.
    public Item GetItemByTypeId(string typeId)
    {
        for (int i = 0; i < Items.Count; i++)
        {
            if (Items[i].ItemKey == typeId) return Items[i];
        }
        return null;
    }

    /// <summary>
    /// A box opens with the key of its kind (gold, silver, bronze, iron), one of each per use.
    /// False, with the message in content, when the item or its partner is short.
    /// </summary>
    public bool IsChestOrKeyEnough(Item chestOrKeyItem, int type, out string content)
    {
        int need = (type == (int)UseItemType.UseTen) ? 10 : 1;
        string partnerKey = GetChestOrKeyPartner(chestOrKeyItem.ItemKey);
        Item partner = GetItemByTypeId(partnerKey);

        content = string.Empty;
        if (chestOrKeyItem.Count < need)
        {
            content = string.Format(TextData.Instance["chest_or_key_not_enough"], chestOrKeyItem.GetName(), need);
            return false;
        }
        if (partner == null || partner.Count < need)
        {
            content = string.Format(TextData.Instance["chest_or_key_not_enough"], GameUtils.GetNameByTypeId(partnerKey), need);
            return false;
        }
        return true;
    }

    private static string GetChestOrKeyPartner(string typeId)
    {
        switch (typeId)
        {
            case Item.kGoldBox: return Item.kGoldKey;
            case Item.kSilverBox: return Item.kSilverKey;
            case Item.kBronzeBox: return Item.kBronzeKey;
            case Item.kIronBox: return Item.kIronKey;
            case Item.kGoldKey: return Item.kGoldBox;
            case Item.kSilverKey: return Item.kSilverBox;
            case Item.kBronzeKey: return Item.kBronzeBox;
            default: return Item.kIronBox;
        }
    }

    private Item GetItemByObjId(string id)
    {
        int index;
        if (m_lookupMap.TryGetValue(id, out index)) return Items[index];
        return null;
    }

    private void Tidy()
    {
        Items.RemoveAll(item => item.Count <= 0);
        Items.Sort(Item.SortFunc);
        RebuildLookupMap();
    }

    private void RebuildLookupMap()
    {
        m_lookupMap.Clear();
        for (int i = 0; i < Items.Count; i++)
        {
            m_lookupMap[Items[i].Id] = i;
        }
    }

    private Dictionary<string, int> m_lookupMap = new Dictionary<string, int>();
}
