/// <summary>
/// Currency of a price; PriceType_none is 0, the default value.
/// </summary>
public enum PriceType
{
    PriceType_none,
    PriceType_gold,
    PriceType_diamond,
    PriceType_rmb,
}
