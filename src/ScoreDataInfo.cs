/// <summary>
/// Pairs a score and a scoreHigh value with an icon string.
/// </summary>
public struct ScoreDataInfo
{
    public int score;
    public int scoreHigh;
    public string  icon;
}
