/*
 * Holds one chat message's data; isSelf compares the sender ID with the local entity ID.
 */
using UnityEngine;
using System;

public struct chatDataInfo
{
    public EnumChatType chatType;
    public uint sendID;
    public UInt64 sendDBID;
    public string sender;
    public string content;
    public string audioData;
    public bool isFriendOfflineTip;
    public bool isSelf {
        get{
            return KBEngine.KBEngineApp.app.entity_id == (long)sendID;
        }
    }
}
