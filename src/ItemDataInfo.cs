using UnityEngine;


/// <summary>
/// itemType and itemID together name an item, as in BuyedItemInfo; skillID links the skill or buff
/// behind it.
/// </summary>
public struct ItemDataInfo
{
    /// <summary>
    /// 物品类型
    /// </summary>
    public uint itemType;

    /// <summary>
    /// 物品ID
    /// </summary>
    public uint itemID;

    /// <summary>
    /// 技能ID, 技能驱动或者Buff驱动道具
    /// </summary>
    public uint skillID;

    /// <summary>
    /// 道具售价
    /// </summary>
    public uint itemPrice;

    /// <summary>
    /// 名字
    /// </summary>
    public string name;

    /// <summary>
    /// 图标
    /// </summary>
    public string strIcon;

    /// <summary>
    /// 描述
    /// </summary>
    public string desc;
}
