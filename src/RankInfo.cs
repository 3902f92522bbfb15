/// <summary>
/// One ranking row: order, trunNum, player dbid, name, level and score.
/// </summary>
public struct RankInfo
{
    public int order;
    public int trunNum;
    public ulong dbid;
    public string name;
    public int level;
    public int score;
}
