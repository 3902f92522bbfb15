/// <summary>
/// Pairs a starRewardTimes value with a rewardNum value.
/// </summary>
public struct StarRewardDataInfo
{
    public int starRewardTimes;
    public int rewardNum;
}
