/// <summary>
/// Shop entry: resource ID, buy type, price, get type and count, name and icon.
/// </summary>
public struct resDataBuyInfo
{
    public int resID;
    public uint buyType;
    public float price;
    public uint getType;
    public uint getNum;
    public string name;
    public string icon;
}
