/// <summary>
/// Holds a level number with exp, diamond and gold values and a task flag.
/// </summary>
public struct LevelRewardDataInfo
{
    public int level;
    public int exp;
    public int diamond;
    public int gold;
    public bool task;
}
