/*
 * One friend or friend request entry: state, ID, apply flag and time, and name.
 */
using UnityEngine;

public struct friendDataInfo 
{
    public EnumFriendState state;
    public ulong friendID;
    public bool isApply;
    public uint applyTime;
    public string name;
}
