/*
 * Represents one kind of player item with its count and purchase history. Parse loads it from a
 * server record, and MakeDummyItem builds an empty one; both read the item's type row for its type
 * and buy limits. Each limit is a comma-separated string split into an array indexed by VIP level,
 * and the limit helpers parse entries on each call. String constants name specific item type ids,
 * eight of which IsKeyOrBox matches.
 */
using System;
using LitJson;

public class Item
{ 
    public const string kRefitMetalId = "210012";
    public const string kSuperFuseSparId = "210013";
    public const string kCommonFuseSparId = "210014";
	public const string kPveEnergyItem = "210015";
	public const string kPveEnergyItemSmall = "210016";
	public const string kPvpEnergyItem = "210017";
	public const string kPvpEnergyItemSmall = "210018";
	
	public const string kGoldBox = "210019";
	public const string kSilverBox = "210020";
	public const string kBronzeBox = "210021";
	public const string kIronBox = "210022";
	
	public const string kGoldKey = "210023";
	public const string kSilverKey = "210024";
	public const string kBronzeKey = "210025";
	public const string kIronKey = "210026";
	
	public const string kRenameItem = "210027";
	public const string kPvpBadge = "210028";
	
	public const string kTiMetalId = "210029";
	public const string kMgMetalId = "210030";
	public const string kAlMetalId = "210031";
	public const string kFighterExpItemId = "210032";
	
	public const string kGoldId = "880001";
	public const string kGoldVIPId = "850001";
	
	public const int kRefitMetalNeedNum = 5;
	
	public Item()
    {
		Id = null;
		ItemKey = null;
 		IsNeedRemove = false;
    }

	/// <summary>
	/// These setters are private, so only the constructor, Parse and MakeDummyItem assign them.
	/// </summary>
	public string Id { get; private set; }					// 玩家道具的ID
	public int Type { get; private set; }					// 玩家道具的类型
	public string ItemKey { get; private set; }				// 道具的种类ID，在数据库中的外键ID
	public int Count { get; set; }							// 道具的数量
	public int TotalBuy { get; private set; }				// 总共购买的数量
	public int DailyBuy { get; private set; }				// 每日购买的数量
	public long NextDailyBuyResetTime { get; private set; }	// 下一次每日购买重置的时间
	public JsonData StaticData { get; private set; }		// 道具的静态数据

    /// <summary>
    /// Entry i is the limit read for VIP level i by the limit helpers below.
    /// </summary>
    public string[] DailyBuyList { get; set; }              // 每日购买的限制数量
    public string[] TotalBuyList { get; set; }              // 总共购买的限制数量
	// 不序列化的属性
	public bool IsNeedRemove;
	
	/// <summary>
	/// A dummy has an empty Id and zero counts but real type data and limits, so its name, type and
	/// limits can still be read.
	/// </summary>
	public static Item MakeDummyItem(string itemTypeId)
	{
		Item item = new Item();
		item.Id = string.Empty;
		item.ItemKey = itemTypeId;
		item.Count = 0;
		item.TotalBuy = 0;
		item.DailyBuy = 0;
		item.NextDailyBuyResetTime = 0;
		item.StaticData = DataMgr.Instance.ItemType[itemTypeId];
        item.DailyBuyList = ((string)item.StaticData["vip_buy_num_daily_limit"]).Split(',');
        item.TotalBuyList = ((string)item.StaticData["vip_buy_num_total_limit"]).Split(',');
		item.Type = (int)item.StaticData["type"];
		return item;
	}
	
    public void Parse(JsonData data)
    {
        Id = (string)data["id"];
        ItemKey = (string)data["itemKey"];
        Count = (int)data["count"];
        TotalBuy = (int)data["totalBuy"];
        DailyBuy = (int)data["dailyBuy"];
        NextDailyBuyResetTime = (long)data["nextDailyBuyResetTime"];
        StaticData = DataMgr.Instance.ItemType[ItemKey];
        
        DailyBuyList = ((string)StaticData["vip_buy_num_daily_limit"]).Split(',');
        TotalBuyList = ((string)StaticData["vip_buy_num_total_limit"]).Split(',');
        
        Type = (int)StaticData["type"];
		
		if (StaticData == null)
		{
			GameUtils.LogError("Error! Can not get item type data for id:" + ItemKey);
		}
    }
	
    /// <summary>
    /// Keys are compared as numbers, so "99" sorts before "100" where plain string order would
    /// reverse them; a non-numeric key makes long.Parse throw.
    /// </summary>
    public static int SortFunc(Item a, Item b)
    {
		long aKey = long.Parse(a.ItemKey);
		long bKey = long.Parse(b.ItemKey);
        if (aKey > bKey)
        {
            return 1;
        }
        else if (aKey < bKey)
        {
            return -1;
        }
        return 0;
    }
	
	public string GetName()
	{
		return GameUtils.GetNameByTypeId((string)StaticData["id"]);
	}
	
	public string GetDescription()
	{
		return GameUtils.GetDescriptionByTypeId((string)StaticData["id"]);
	}
	
    /// <summary>
    /// Only the last entry decides: a final value of -1 reports no limit.
    /// </summary>
    public bool HaveDailyBuyLimit()
    {
        return (int.Parse(DailyBuyList[DailyBuyList.Length - 1]) != -1);
    }

    public bool HaveTotalBuyLimit()
    {
        return (int.Parse(TotalBuyList[TotalBuyList.Length - 1]) != -1);
    }

    /// <summary>
    /// Returns the first index whose entry isn't CanNotBuy, the lowest VIP level able to buy, or -1
    /// when no level can.
    /// </summary>
    public int GetDailyBuyVipMinLevel()
    {
        for (int i = 0; i < DailyBuyList.Length; i++)
        {
            if (int.Parse(DailyBuyList[i]) != (int)EnumItemBuyNumLimitValue.CanNotBuy)
            {
                return i;
            }
        }
        return -1;
    }

    public int GetTotalBuyVipMinLevel()
    {
        for (int i = 0; i < TotalBuyList.Length; i++)
        {
            if (int.Parse(TotalBuyList[i]) != (int)EnumItemBuyNumLimitValue.CanNotBuy)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// vip indexes the list directly; a vip past its end uses the last entry.
    /// </summary>
    public int GetDailyLimitValueByVip(int vip)
    {
        return int.Parse(DailyBuyList[Math.Min(vip, DailyBuyList.Length - 1)]);
    }

    /// <summary>
    /// Same clamping as the daily version: with limits "0,5,10" and vip 7 the index is min(7, 2) =
    /// 2, giving 10.
    /// </summary>
    public int GetTotalLimitValueByVip(int vip)
    {
        return int.Parse(TotalBuyList[Math.Min(vip, TotalBuyList.Length - 1)]);
    }
	
	/// <summary>
	/// True only for the four key ids and the four box ids.
	/// </summary>
	public static bool IsKeyOrBox(string typeId)
	{
		switch (typeId)
		{
			case kGoldKey :
			case kSilverKey :
			case kBronzeKey :
			case kIronKey :
			case kGoldBox :
			case kSilverBox :
			case kBronzeBox :
			case kIronBox :
				return true;
			default :
				return false;
		}
	}
    
}
