using UnityEngine;


/// <summary>
/// 房间邀请
/// </summary>
public struct roomInviteInfo
{
    /// <summary>
    /// inviteTime is a uint, the same type as applyTime in friendDataInfo.
    /// </summary>
    public int id;//房间座位号
    public int seatPos;////inviterSeatId
    public uint inviteTime; //邀请时间
    public ulong playerDBID;//玩家dbid
}
