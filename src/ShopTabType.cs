public enum ShopTabType
{
    ShopTabType_tank,           //坦克
    ShopTabType_item,           //道具
    ShopTabType_gold,           //金币

    /// <summary>
    /// Sentinel after the three tabs; with implicit numbering it equals 3.
    /// </summary>
    ShopTabType_max,
}
