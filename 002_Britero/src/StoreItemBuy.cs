/*
 * Holds one store purchase record: type key, current and undiscounted price, daily and total
 * purchase counts, and display order, all read from a single JSON object.
 */
using LitJson;
using Britero.Core;

public class StoreItemBuy
{
    public StoreItemBuy()
    {
        TypeKey = string.Empty;
        Coins = 0;
        OriginalCoins = 0;
        DailyBuy = 0;
        TotalBuy = 0;
        SortIndex = 0;
    }

    //来源类型
    public string TypeKey { get; set; }

    //指定类型的当前价值
    public int Coins { get; set; }

    //不打折情况下的原始价值
    public int OriginalCoins { get; set; }

    //指定类型每天已经购买的数量
    public int DailyBuy { get; set; }

    //指定类型本次强化段位已经购买的数量
    public int TotalBuy { get; set; }

    //前端显示的时候用到的Index
    public int SortIndex { get; set; }

    //解析数据
    public void Parse(JsonData data)
    {
        // Each key is read by direct cast, so the JSON must carry all six with matching types.
        TypeKey = (string)data["typeKey"];
        Coins = (int)data["coins"];
        OriginalCoins = (int)data["originalCoins"];
        DailyBuy = (int)data["dailyBuy"];
        TotalBuy = (int)data["totalBuy"];
        SortIndex = (int)data["sortIndex"];
    }
}
