/// <summary>
/// Shop entry for a tank: ID, price, name, and its image and animation strings.
/// </summary>
public struct tankDataBuyInfo
{
    public int tankID;
    public uint price;
    public string name;
    public string  activeBG;
    public string deactBG;
    public string imgName;
    public string anim;
    public string iconDisable;
}
