using UnityEngine;

/// <summary>
/// 房间玩家信息
/// </summary>
public struct roomPlayerData
{
    public int id;                /// 座位号
    public ulong DBID;            /// 玩家ID
    public int tankID;            /// 坦克ID
    /// <summary>
    /// state is a raw int here, while friendDataInfo uses EnumFriendState.
    /// </summary>
    public int state;             /// 房间玩家的状态
    public bool isReady;          /// 是否已准备
    public int camp;              /// 阵营

    public int score;             /// 积分
    public string name;           /// 名字
}
