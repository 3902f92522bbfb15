/// <summary>
/// 打开的面板-个人、好友
/// </summary>
public enum RankType
{
    /// <summary>
    /// Person is 0, so a default value opens the personal panel.
    /// </summary>
    RankType_Person,                  //个人
    RankType_Friend,                 //好友
}
