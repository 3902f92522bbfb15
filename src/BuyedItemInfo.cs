/*
 * Pairs a bought item's type and ID with a Unity GameObject.
 */
using UnityEngine;

struct BuyedItemInfo
{
    public uint itemType;
    public uint itemID;
    public GameObject go;
}
