/*
 * Keeps the client's copy of the current room: its settings, seat list, players and pending seat
 * invites. The copy is rebuilt from scratch on each onRefreshTableInfo event. A tutorial path
 * builds a local table in the same shape and fires it through the same event, so one parser serves
 * both. Query helpers then answer membership, camp and invite questions for UI code, and a
 * completed refresh is announced with eventRefreshTableInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RoomInfoMgr : MonoBehaviour
{
    private static RoomInfoMgr m_instance;
    //本房间的所有玩家
    [HideInInspector]
    public List<roomPlayerData> roomPlayerList = new List<roomPlayerData>();
    //本房间的信息数据
    [HideInInspector]
    public roomInfoData curRoomInfo = new roomInfoData();
    //所有的座位
    [HideInInspector]
    public List<int> roomSeats = new List<int>();
    //可以邀请的座位信息
    [HideInInspector]
    public List<roomInviteInfo> inviteSeatInfo = new List<roomInviteInfo>();
    
    public static RoomInfoMgr Instance
    {
        get { return m_instance; }
    }

    /// <summary>
    /// Sets the singleton and subscribes to the refresh event in Awake, so the instance exists
    /// before any Start code asks for it.
    /// </summary>
    void Awake()
    {
        m_instance = this;
        installEvent();
    }

    void installEvent()
    {
        KBEngine.Event.registerOut("onRefreshTableInfo", this, "onRefreshTableInfo");
    }

    void OnDestroy()
    {
        KBEngine.Event.deregisterOut(this);
    }

   

    /// <summary>
    /// curRoomInfo is not reset here; each refresh overwrites its fields instead.
    /// </summary>
    void clearRoomInfo()
    {
        roomPlayerList.Clear();
        roomSeats.Clear();
        inviteSeatInfo.Clear();
    }

    /// <summary>
    /// Builds a two-player practice room: a fixed enemy and the local player, who uses the given
    /// tank and camp. The result is fired as a refresh event, so it goes through onRefreshTableInfo
    /// exactly like server data. Values are boxed with the exact types that parser unboxes, for
    /// example dbid as UInt64 and isReady as byte.
    /// </summary>
    public void simulateGuidePlayerData(int tankID, int camp)
    {
        Dictionary<string, object> tableInfo = new Dictionary<string, object>();
        tableInfo.Add("id", 1000);
        tableInfo.Add("state", 1);
        tableInfo.Add("ownerID", 0); 
        tableInfo.Add("createTime", (UInt32)Time.time);
        tableInfo.Add("needPwd", 0);
        tableInfo.Add("minpoint", 100);
        tableInfo.Add("maxpoint", 1000);
        tableInfo.Add("roundSpeed", 1);
        tableInfo.Add("sceneid", 1);
        tableInfo.Add("itemOnOff", 0);
        string roomName = "Practice Room";
        if(GlobalConfig.instance != null && GlobalConfig.instance.Language == LanguageType.zh_CN)
        {
            roomName = "练习房间";
        }
        tableInfo.Add("name", roomName );
        tableInfo.Add("password", string.Empty);
        List<object>  seatList = new List<object>();
        // The seat list gets 8 entries: 1, the local entity id, then six zeros.
        seatList.Add(1);
        seatList.Add(KBEngine.KBEngineApp.app.entity_id);
        for (int i = 0; i < 6; ++i )
            seatList.Add(0);
        tableInfo.Add("seats", seatList);

        List<object>  playerList = new List<object>();
        Dictionary<string, object> enemyInfo = new Dictionary<string, object>();
        enemyInfo.Add("id", 1);
        enemyInfo.Add("dbid", (UInt64)0);
        string name = "Enemy";
        if (GlobalConfig.instance != null && GlobalConfig.instance.Language == LanguageType.zh_CN)
        {
            name = "敌人";
        }
        enemyInfo.Add("name", name);
        enemyInfo.Add("tankID", 12);
        enemyInfo.Add("camp", 1);
        enemyInfo.Add("isReady", (byte)0);
        enemyInfo.Add("state", 1);
        enemyInfo.Add("point",100);
        playerList.Add(enemyInfo);

        Dictionary<string, object> selfInfo = new Dictionary<string, object>();
        selfInfo.Add("id", KBEngine.KBEngineApp.app.entity_id);
        selfInfo.Add("dbid", (UInt64)0);
        string myname = (string)KBEngine.KBEngineApp.app.player().getDefinedPropterty("name");
        selfInfo.Add("name", myname);
        selfInfo.Add("tankID", tankID);
        selfInfo.Add("camp", camp);
        selfInfo.Add("isReady", (byte)0);
        selfInfo.Add("state", 1);
        selfInfo.Add("point", 300);
        playerList.Add(selfInfo);
        tableInfo.Add("players", playerList);
        List<object> inviteList = new List<object>();
        // The invite list stays empty, so the parser's invite loop does nothing for the practice
        // room.
        tableInfo.Add("inviteplayers", inviteList);

        KBEngine.Event.fireOut("onRefreshTableInfo", tableInfo);
    }

     //退出房间
    public void onQuitRoom()
    {
        clearRoomInfo();
    }

    /// <summary>
    /// Every unbox must match the boxed runtime type exactly: Int32 for most fields, UInt32 for
    /// times, UInt64 for player dbid and byte for isReady. Any other type throws
    /// InvalidCastException, as does a missing key (KeyNotFoundException), and in either case the
    /// room is left partly filled.
    /// </summary>
    public void onRefreshTableInfo(Dictionary<string, object> tableInfo)
    {
        clearRoomInfo();

        curRoomInfo.roomID = (Int32)tableInfo["id"];
        curRoomInfo.state = (Int32)tableInfo["state"];
        curRoomInfo.ownerID = (Int32)tableInfo["ownerID"];
        curRoomInfo.createTime = (UInt32)tableInfo["createTime"];
        curRoomInfo.needPwd = (Int32)tableInfo["needPwd"];
        curRoomInfo.scoreLow = (Int32)tableInfo["minpoint"];
        curRoomInfo.scoreHigh = (Int32)tableInfo["maxpoint"];
        curRoomInfo.roundSpeed = (Int32)tableInfo["roundSpeed"];
        curRoomInfo.sceneID = (Int32)tableInfo["sceneid"];
        curRoomInfo.itemEnable = (Int32)tableInfo["itemOnOff"] == 1;
        curRoomInfo.name = (string)tableInfo["name"];
        curRoomInfo.password = (string)tableInfo["password"];

        List<object> seats = (List<object>)tableInfo["seats"];
        foreach (Int32 seat in seats)
        {
            roomSeats.Add(seat);
        }

        List<object> players = (List<object>)tableInfo["players"];
        foreach (Dictionary<string, object> player in players)
        {
            roomPlayerData playerData = new roomPlayerData();

            playerData.id = (Int32)player["id"];
            playerData.DBID = (UInt64)player["dbid"];
            playerData.name = (string)player["name"];
            playerData.tankID = (Int32)player["tankID"];
            playerData.camp = (Int32)player["camp"];
            playerData.isReady = (byte)player["isReady"] == 1;
            playerData.state = (int)player["state"];
            playerData.score = (int)player["point"];

            roomPlayerList.Add(playerData);
        }

        List<object> invites = (List<object>)tableInfo["inviteplayers"];
        foreach (Dictionary<string, object> invite in invites)
        {
            roomInviteInfo roomInvite = new roomInviteInfo();

            roomInvite.id = (Int32)invite["id"];
            roomInvite.seatPos = (Int32)invite["pos"];
            roomInvite.inviteTime = (UInt32)invite["time"];
            // Invite dbids arrive boxed as Int64 and are unboxed as such before converting to
            // UInt64; unboxing directly to UInt64 would throw.
            roomInvite.playerDBID = (UInt64)(Int64)invite["dbid"];

            inviteSeatInfo.Add(roomInvite);
        }

        ChatFriendManager.instance.setItemUseEnable(curRoomInfo.itemEnable);

        // The hall panel is refreshed directly only when it is active. Other listeners rely on the
        // event fired afterwards.
        HallPanelCtrl hPanel = UIManager.instance.getPanelInBase<HallPanelCtrl>();
        if( hPanel!= null && hPanel.gameObject.activeInHierarchy )
            hPanel.onUpdateTableInfo();

        KBEngine.Event.fireOut("eventRefreshTableInfo");
    }

    //检查玩家是否在当前房间中
    public bool playerInRoom(UInt64 playerID)
    {
        // Counts a player as present if they hold a seat or have any invite entry, whatever its
        // time.
        bool ingame = roomPlayerList.Exists(player => { return player.DBID == playerID; });
        bool inviting = inviteSeatInfo.Exists(invite => { return invite.playerDBID == playerID; });
        return ingame || inviting;
    }

    // 获取自己的坦克编号，队伍编号
    public void getTankID(out int tankid, out int camp)
    {
        // Matches on the network entity id rather than DBID. If the local player is absent, it
        // falls back to tank 1 and camp 0.
        Int32 selfID = KBEngine.KBEngineApp.app.entity_id;
        foreach (roomPlayerData rpd in roomPlayerList)
        {
            if (rpd.id == selfID)
            {
                tankid = rpd.tankID;
                camp = rpd.camp;
                return;
            }
        }
        tankid = 1;
        camp = 0;
    }

    public roomPlayerData getRoomPlayerData(int id)
    {
        return roomPlayerList.Find(a => a.id == id);
    }

    public int getPlayerIDByDBID(UInt64 dbid)
    {
        return roomPlayerList.Find(a => a.DBID == dbid).id;
    }

    /// <summary>
    /// Returns a rich text format string for string.Format: one color for the local player, another
    /// for teammates, and a third for anyone else, including players not in the room.
    /// </summary>
    public string getNameColor(UInt64 dbid)
    {
        if(dbid == ChatFriendManager.instance.getMyPlayerDBID())
        {
            return "<color=#8CD8FF>{0}</color>";
        }
        if(checkIsMyCamp(dbid))
        {
            return "<color=#AEFF46>{0}</color>";
        }
        else
        {
            return "<color=#F85151>{0}</color>";
        }
    }

    int getCamp(UInt64 dbid)
    {
        if (roomPlayerList == null)
            return -1;
        // Yields the first matching player's camp, or -1 when no player has that DBID.
        return roomPlayerList.Where(a => a.DBID == dbid).Select(a => a.camp).DefaultIfEmpty(-1).First();
    }

    public bool checkIsMyCamp(UInt64 dbid)
    {
        if (roomPlayerList == null)
            return false;
        // Comparing camps by the local player's DBID; a player absent from the room has camp -1 and
        // is no ally.
        int camp = getCamp(dbid);
        // Also false when the local player is missing from the room, since their camp is then -1.
        return camp != -1 && camp == getCamp(ChatFriendManager.instance.getMyPlayerDBID());
    }

    public bool enableInvite(UInt64 friendDBID)
    {
        if (roomPlayerList != null && roomPlayerList.Any(a => a.DBID == friendDBID))
            return false;
        // An invite with time 0 does not block a new one; only a nonzero invite time counts as
        // pending.
        if (inviteSeatInfo != null && inviteSeatInfo.Any(a => a.playerDBID == friendDBID && a.inviteTime != 0))
            return false;
        return true;
    }

    public void reconnectSucceed()
    {
        // Asks the engine side to rejoin the hall through an inbound event rather than restoring
        // room state here.
        KBEngine.Event.fireIn("reloginHall");
    }
}

// 战斗结算信息
public struct BalanceResultInfo
{
    public bool isWin { get; set; }
    public List<object> result { get; set; }
}
