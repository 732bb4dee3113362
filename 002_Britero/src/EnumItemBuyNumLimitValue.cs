/// <summary>
/// Special values in the per-VIP buy limit lists of item_type (-1 there means no limit).
/// </summary>
public enum EnumItemBuyNumLimitValue
{
    CanNotBuy = 0,
}
