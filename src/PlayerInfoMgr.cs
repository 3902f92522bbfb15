/*
 * Keeps leaderboard data and a server clock for the player. KBEngine events feed it: eventSyncTime
 * sets the clock, and onRequestRank delivers a ranking as a text string. updateRankList parses
 * that string into either the person or friend list and rebuilds the player's own entries from the
 * player entity. It then fires eventRankFlush so listeners can read the lists through getRankList
 * and getRankSelf.
 */
using UnityEngine;
using System;
using KBEngine;
using System.Collections.Generic;

public class PlayerInfoMgr : MonoBehaviour
{
    private static PlayerInfoMgr m_instance;
    public static PlayerInfoMgr Instance
    {
        get
        {
            return m_instance;
        }
    }

    List<RankInfo> rankPersonList = new List<RankInfo>();
    List<RankInfo> rankFriendList = new List<RankInfo>();

    RankInfo m_rankSelfPerson = new RankInfo();
    RankInfo m_rankSelfFriend = new RankInfo();

    private uint _serverTime;
    private DateTime _lastUpdateTime;
    public  uint ServerTime
    {
        // Extrapolates from the last sync: a sync of 1000 read 5.7 seconds later gives 1005, the
        // fraction truncated by the cast.
        get { return _serverTime + (uint)(DateTime.Now - this._lastUpdateTime).TotalSeconds; }
        // Setting the time also stamps the local moment of the sync, which the getter measures
        // from.
        private set { this._lastUpdateTime = DateTime.Now; this._serverTime = value; }
    }

    void Awake()
    {
        m_instance = this;
        // Registration happens in Awake, before Start clears the rank lists.
        installEvent();
    }

    void Start()
    {
        clearData();
    }

    void installEvent()
    {
        KBEngine.Event.registerOut("onRequestRank", this, "updateRankList");
        KBEngine.Event.registerOut("eventSyncTime", this, "onEventSyncTime");
    }

    void OnDestroy()
    {
        KBEngine.Event.deregisterOut(this);
    }

    public void onEventSyncTime(uint serverTime)
    {
        ServerTime = serverTime;
    }

    public void clearData()
    {
        clearRankInfo();
    }

    void clearRankInfo()
    {
        rankPersonList.Clear();
        rankFriendList.Clear();
    }

    public List<RankInfo> getRankList(RankType rType)
    {
        return rType == RankType.RankType_Person ? rankPersonList : rankFriendList;
    }

    public RankInfo getRankSelf(RankType rType)
    {
        return rType == RankType.RankType_Person ? m_rankSelfPerson : m_rankSelfFriend;
    }


    public void updateRankList(int rankType, UInt32 myOrder, UInt32 lastOrder, string data)
    {
        // An empty string leaves both lists and the self entries unchanged.
        if (data.Length == 0)
        {
            return;
        }

        RankType rType = (RankType)rankType;

        if (rType == RankType.RankType_Person)
        {
            rankPersonList.Clear();
        }
        else
        {
            rankFriendList.Clear();
        }

        Dictionary<int, RankInfo> filter = new Dictionary<int, RankInfo>();
        List<int> keyList = new List<int>();
        // Records are separated by semicolons and fields by colons: order, dbid, score, level,
        // name, then a sixth number from which order is subtracted; "3:77:500:10:Ann:5" gives
        // order 3 and trunNum 2.
        string[] records = data.Split(';');
        for (int i = 0; i < records.Length; i++)
        {
            if (records[i].Length == 0)
            {
                continue;
            }
            string[] fields = records[i].Split(':');
            RankInfo rank = new RankInfo();
            rank.order = int.Parse(fields[0]);
            rank.dbid = UInt64.Parse(fields[1]);
            rank.score = int.Parse(fields[2]);
            rank.level = int.Parse(fields[3]);
            rank.name = fields[4];
            rank.trunNum = int.Parse(fields[5]) - rank.order;

            if (rType == RankType.RankType_Person)
            {
                rankPersonList.Add(rank);
            }
            else
            {
                // Any type other than Person goes through this filter; a later record with the
                // same order replaces an earlier one.
                filter[rank.order] = rank;
                if (!keyList.Contains(rank.order))
                {
                    keyList.Add(rank.order);
                }
            }
        }

        KBEngine.Player player = (KBEngine.Player)KBEngineApp.app.player();

        m_rankSelfPerson.dbid = player.playerDBID;
        m_rankSelfPerson.name = (string)player.getDefinedPropterty("name");
        m_rankSelfPerson.level = (int)(UInt32)player.getDefinedPropterty("level");
        m_rankSelfPerson.score = (int)player.getDefinedPropterty("score");;
        m_rankSelfFriend.dbid = m_rankSelfPerson.dbid;
        m_rankSelfFriend.name = m_rankSelfPerson.name;
        m_rankSelfFriend.level = m_rankSelfPerson.level;
        m_rankSelfFriend.score = m_rankSelfPerson.score;

        if (rType == RankType.RankType_Person)
        {
             m_rankSelfPerson.order = (int)myOrder;
             // With no previous order, trunNum comes out 0; otherwise myOrder 4 and lastOrder 7
             // give 3.
             if (lastOrder == 0)
             {
                 lastOrder = myOrder;
             }
             m_rankSelfPerson.trunNum = (int)lastOrder - (int)myOrder;
        }
        else if(rType == RankType.RankType_Friend)
        {
            // Friend entries are sorted by order and then renumbered from 1, so gaps in the
            // received orders close up; only the Friend type reaches this step.
            keyList.Sort();
            foreach (var item in keyList)
            {
                if (filter.ContainsKey(item))
                {
                    var val = filter[item];
                    val.order = rankFriendList.Count + 1;
                    rankFriendList.Add(val);

                    // The player's own entry, if present, replaces the self entry built above.
                    if (val.dbid == player.playerDBID)
                    {
                        m_rankSelfFriend = val;
                    }
                }
            }
            
        }

        KBEngine.Event.fireOut("eventRankFlush");

    }

}
