/// <summary>
/// Holds a camp ID with its small and large icon strings.
/// </summary>
public struct CampDataInfo
{
    public int campID;
    public string iconSmall;
    public string iconLarge;
}
