/// <summary>
/// Package (inventory) operation reported back by the server in onPackOperRst.
/// </summary>
public enum PackOperType
{
    PackOperType_load = 0,
    PackOperType_change = 1,
}
