/*
 * Keeps the client's chat history and friend list, and drives automatic purchase of equipped
 * items. Incoming chat and voice events are queued as unviewed messages and re-broadcast as
 * eventReciveMsg. Callers then file messages into the public list with addCommonMsg, or into
 * per-player histories with addP2PMsg, which also keeps conversation partners in most-recent-first
 * order. Friend events rebuild or update friendInfoList, and a full rebuild drops private
 * histories with players no longer on it. The auto-buy methods share two things: a colon-separated
 * PlayerPrefs string keyed by the player's DBID, and the position-to-item map gameUseItems read
 * from the player's package property.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using KBEngine;
using Event = KBEngine.Event;

public class ChatFriendManager : MonoBehaviour
{
    /// <summary>
    /// Set in Start, so it can only be used after this component has started.
    /// </summary>
    public static ChatFriendManager instance;
    /// <summary>
    /// Public chat is trimmed in blocks of 100 once it exceeds this limit plus 100, so it peaks at
    /// 401 entries.
    /// </summary>
    const uint commonMaxLength = 300;
    /// <summary>
    /// Each private history is trimmed by 50 once it exceeds this limit plus 50, so it peaks at 351
    /// entries.
    /// </summary>
    const uint p2pMaxLength = 300;

    /// <summary>
    /// Filled by both chat event handlers and emptied only through removeUnviewMsg, so entries stay
    /// until the UI removes them.
    /// </summary>
    private List<chatDataInfo> chatUnviewList = new List<chatDataInfo>();   //未接收的聊天消息
    private List<chatDataInfo> chatCommonList = new List<chatDataInfo>();   //公共聊天数据
    /// <summary>
    /// Keyed by the other player's DBID, which is the keyID passed to addP2PMsg.
    /// </summary>
    private Dictionary<ulong, List<chatDataInfo>> chatP2PList = new Dictionary<ulong, List<chatDataInfo>>();  //私聊数据 

    /// <summary>
    /// Holds each partner DBID at most once, with the newest at index 0. addP2PMsg and
    /// checkFriendChat keep it in step with chatP2PList.
    /// </summary>
    private List<ulong> p2PMsgOrderList = new List<ulong>();                                                    //最新收到私信的玩家排序

    /// <summary>
    /// Per-player input mode; a player never set reads as 0.
    /// </summary>
    private Dictionary<ulong, int> InputTypeP2P = new Dictionary<ulong, int>();   //编辑框的输入类型
    private const string keyWord_autobuy = "autobuy";//缓存自动购买标记的key值
    private bool bItemUseEnable = false; 

    /// <summary>
    /// Stays 0 until resetInGameStart runs; getNameColor fills it on demand if it is still 0.
    /// </summary>
    private ulong myPlayerDBID = 0;//保存自己的DBID，比较频繁的用到

    public ulong curChatFriendID { private get; set; }

    /// <summary>
    /// Read from the player's showid property after game start and left unchanged once it has a
    /// value.
    /// </summary>
    public ulong? myShowID { get; set; }

    /// <summary>
    /// Maps a zero-based equipment position to an item ID parsed from the package JSON.
    /// delGameUseItems sets a slot to 0 instead of removing it.
    /// </summary>
    private Dictionary<uint, uint> gameUseItems = new Dictionary<uint, uint>();

    private void Start()
    {
        instance = this;
        // Each handler is bound by method name, so renaming these public methods breaks the
        // subscription.
        Event.registerOut("onReciveChat", this, "onReciveChat");
        Event.registerOut("onVoiceReceived", this, "onVoiceReceived");
        Event.registerOut("eventFriendInfoList", this, "onFriendInfoFlush");
        Event.registerOut("eventFriendState", this, "onFriendState");
        Event.registerOut("eventFriendStateChange", this, "onFriendStateChange");
        Event.registerOut("eventPackOperRst", this, "onPackOperRst");
    }

    void OnDestroy()
    {
        // Histories are cleared before all event subscriptions of this object are dropped.
        clearData();
        Event.deregisterOut(this);
    }

    public void clearData()
    {
        removeUnviewMsg(EnumChatType.EnumChatType_p2p, 0);
        chatCommonList.Clear();
        foreach (KeyValuePair<ulong, List<chatDataInfo>> pair in chatP2PList)
        {
            pair.Value.Clear();
        }
        chatP2PList.Clear();
        InputTypeP2P.Clear();
        gameUseItems.Clear();
    }

    public void gameStart()
    {
        // Runs as a coroutine so the player entity is read one second later rather than
        // immediately.
        StartCoroutine(resetInGameStart());
    }

    IEnumerator resetInGameStart()
    {
       
        // WaitForSeconds counts scaled game time, so the reads below wait one second of it.
        yield return new WaitForSeconds(1f);

        myPlayerDBID = KBEngineApp.app.player().playerDBID;

        // showid is fetched only while myShowID is null. If the property is missing, it stays null
        // and the next gameStart tries again.
        if (!myShowID.HasValue && KBEngineApp.app != null)
        {
            Entity player = KBEngineApp.app.player();
            if (player != null)
            {
                object showid = player.getDefinedPropterty("showid");
                if (showid != null)
                {
                    // This is an unboxing cast, so the property must be stored as a ulong or it
                    // throws InvalidCastException.
                    myShowID = (ulong)showid;
                }
            }
        }
    }

    //不是每条消息都从entity去取DBID，否则太费性能，且Chat频繁的时候有闪退风险
    public ulong getMyPlayerDBID()
    {
        return myPlayerDBID;
    }

    public bool isSelf(ulong dbid)
    {
        return dbid == getMyPlayerDBID();
    }

    /// <summary>
    /// Builds a chatDataInfo from the server arguments, queues it as unviewed and re-fires the same
    /// data as eventReciveMsg. It does not add the message to chatCommonList or chatP2PList.
    /// </summary>
    public void onReciveChat(uint chatType, uint sendID, ulong sendDBID, string sender, string content, string audioStr)
    {
        chatDataInfo info = new chatDataInfo();
        info.sendID = sendID;
        info.sendDBID = sendDBID;
        info.chatType = (EnumChatType)chatType;
        info.sender = sender;
        info.content = content;
        info.audioData = audioStr;
        chatUnviewList.Add(info);
        Event.fireOut("eventReciveMsg", (EnumChatType)chatType, sendID, sendDBID, sender, content, info.audioData);
    }

    /// <summary>
    /// Works like onReciveChat but takes the arguments in a different order: the text argument
    /// becomes content and the audio string goes into audioData.
    /// </summary>
    public void onVoiceReceived(uint chatType, uint sendID, ulong sendDBID, string sender, string audioStr, string text)
    {
        chatDataInfo info = new chatDataInfo();
        info.sendID = sendID;
        info.sendDBID = sendDBID;
        info.chatType = (EnumChatType)chatType;
        info.sender = sender;
        info.content = text;          
        info.audioData = audioStr;
        chatUnviewList.Add(info);
        Event.fireOut("eventReciveMsg", info.chatType, info.sendID, info.sendDBID, sender, text, audioStr);
    }

    /// <summary>
    /// For p2p, only messages from the given sender are removed, and DBID 0 removes nothing. For
    /// any other chat type, every unviewed message of that type is dropped and DBID is ignored.
    /// </summary>
    public void removeUnviewMsg(EnumChatType chatType, ulong DBID = 0)
    {
        if (chatType == EnumChatType.EnumChatType_p2p)
        {
            if (DBID > 0)
            {
                chatUnviewList.RemoveAll(a => a.chatType == chatType && a.sendDBID == DBID);
            }      
        }
        else
        {
            chatUnviewList.RemoveAll(a => a.chatType == chatType);
        }
    }

    public void addCommonMsg(EnumChatType chatType, uint sendID, ulong sendDBID, string sender, string content, string audioStr)
    {
        int removeLen = 100;
        // Example: with 401 stored messages, the oldest 100 are removed, leaving 301, and the
        // append gives 302.
        if (chatCommonList.Count > commonMaxLength + removeLen)
        {
            chatCommonList.RemoveRange(0, removeLen);
        }
        chatDataInfo info = new chatDataInfo();
        info.sendID = sendID;
        info.sendDBID = sendDBID;
        info.chatType = chatType;
        info.sender = sender;
        info.content = content;
        info.audioData = audioStr;
        chatCommonList.Add(info);
    }

    public void addP2PMsg(ulong keyID, EnumChatType chatType, uint sendID, ulong sendDBID, string sender, string content
        , string audioStr, bool isFriendOfflineTip = false)
    {
        // Non-p2p messages are dropped silently, so public chat has to go through addCommonMsg.
        if (chatType != EnumChatType.EnumChatType_p2p)
        {
            return;
        }
        chatDataInfo info = new chatDataInfo();
        info.sendID = sendID;
        info.sendDBID = sendDBID;
        info.chatType = chatType;
        info.sender = sender;
        info.content = content;
        info.audioData = audioStr;
        info.isFriendOfflineTip = isFriendOfflineTip;
        if (!chatP2PList.ContainsKey(keyID))
        {
            chatP2PList[keyID] = new List<chatDataInfo>();
        }
        int removeLen = 50;
        // Example: at 351 entries the oldest 50 are removed, leaving 301 before the append.
        if (chatP2PList[keyID].Count > p2pMaxLength + removeLen)
        {
            chatP2PList[keyID].RemoveRange(0, removeLen);
        }
        chatP2PList[keyID].Add(info);

        if (p2PMsgOrderList.Count > 0)
        {
            // Removing and then inserting at index 0 moves an existing partner to the front
            // instead of duplicating it. For example, order [7, 9] plus a message keyed 9 gives
            // [9, 7].
            p2PMsgOrderList.RemoveAll(id => id == keyID);
        }          
        p2PMsgOrderList.Insert(0, keyID);
    }

    public List<chatDataInfo> getUnviewMsg(EnumChatType chatType)
    {
        // Returns a new filtered list, so changing it does not affect the unviewed queue.
        return chatUnviewList.Where(a => a.chatType == chatType).ToList();
    }

    public bool hasUnviewMsg(EnumChatType chatType, ulong DBID)
    {
        // Matches both sender and type, so a p2p query does not see public messages from the same
        // player.
        foreach(chatDataInfo info in chatUnviewList)
        {
            if (info.sendDBID == DBID && chatType == info.chatType)
            {
                return true;
            }
        }
        return false;
    }

    public ulong getLastUnviewMsg()
    {
        ulong sendDBID = 0;
        // When the queue is empty the lookup below uses DBID 0.
        if (chatUnviewList.Count > 0)
        {
            sendDBID = chatUnviewList[chatUnviewList.Count - 1].sendDBID;
        }
        // The last queued sender is returned only if they appear in friendInfoList, which also
        // holds pending applications; otherwise the result is 0.
        if (friendInfoList.Any(a => a.friendID == sendDBID))
        {
            return sendDBID;
        }
        return 0;
    }

    public List<chatDataInfo> getCommonMsgList(EnumChatType chatType)
    {
        return chatCommonList.Where(a => a.chatType == chatType).ToList();
    }

    public Dictionary<ulong, List<chatDataInfo>> getP2PMsgAll()
    {
        // Returns the live dictionary, not a copy, so callers that modify it change the stored
        // histories.
        return chatP2PList;
    }

    public List<ulong> getP2PMsgPlayers()
    {
        // Returns the live order list; changing it changes what later callers see.
        return p2PMsgOrderList;
    }

    public List<chatDataInfo> getP2PMsg(ulong playerID)
    {
        if (chatP2PList.ContainsKey(playerID))
        {
            return chatP2PList[playerID];
        }
        // null means no message with this player has been stored yet.
        return null;
    }

    public chatDataInfo? getP2PMsgData(ulong playerID,int idx)
    {
        // A negative index, an index past the end or an unknown player all return null instead of
        // throwing.
        if (idx < 0)
        {
            return null;
        }
        List<chatDataInfo> data = getP2PMsg(playerID);
        if (data != null)
        {
            if (data.Count > idx)
            {
                return data[idx];
            }
        }
        return null;
    }
    
    private void checkFriendChat()
    {
        // Runs after a full friend list refresh. IDs are collected first because removing from a
        // Dictionary while enumerating it throws InvalidOperationException, and each removed ID
        // also leaves the partner order.
        List<ulong> needRemoveList = new List<ulong>();
        foreach (KeyValuePair<ulong, List<chatDataInfo>> pair in chatP2PList)
        {
            if (!friendInfoList.Exists(friend => pair.Key == friend.friendID))
            {
                needRemoveList.Add(pair.Key);
            }
        }
        foreach (ulong dbid in needRemoveList)
        {
            chatP2PList.Remove(dbid);
            p2PMsgOrderList.Remove(dbid);
        }
    }

    public void setInputTypeP2P(ulong playerID,int iType)
    {
        InputTypeP2P[playerID] = iType;
    }

    public int getInputTypeP2P(ulong playerID)
    {
        if (InputTypeP2P.ContainsKey(playerID))
        {
            return InputTypeP2P[playerID];
        }
        return 0;
    }

    /// <summary>
    /// 获取聊天信息中好友名字颜色
    /// </summary>
    /// <param name="playerDBID"></param>
    /// <returns></returns>
    public string getNameColor(ulong playerDBID)
    {
        // Fills the cached DBID on demand when resetInGameStart has not run yet.
        if (myPlayerDBID <= 0)
        {
            myPlayerDBID = KBEngineApp.app.player().playerDBID;
        }
        if (myPlayerDBID == playerDBID)
        {
            return "<color=#8BD6FE>"; //自己的名字颜色
        }
        // Pending applications do not count as friends here; see isFriend.
        if (isFriend(playerDBID))
        {
            return "<color=#8CFF4A>";  //好友名字颜色
        }
        return "<color=#FFFFFF>"; //普通名字颜色
    }

    /* 好友列表 */
    private List<friendDataInfo> friendInfoList = new List<friendDataInfo>();

    /// <summary>
    /// 数据信息完全更新
    /// </summary>
    /// <param name="infos"></param>
    public void onFriendInfoFlush(Dictionary<string, object> infos)
    {
        // The server sends the whole list, so the old one is discarded before rebuilding.
        friendInfoList.Clear();
        // infos must hold a values list of dictionaries; a missing key or another type throws and
        // leaves the list already cleared.
        List<object> values = (List<object>)infos["values"];
        for (int i = 0; i < values.Count; i++)
        {
            Dictionary<string, object> info = (Dictionary<string, object>)values[i];
            friendDataInfo fInfo = new friendDataInfo();
            // Real states arrive separately through onFriendState and onFriendStateChange.
            fInfo.state = EnumFriendState.EnumFriendState_off;   //意外情况，先默认处理成离线状态
            // isApply marks a pending friend request; any nonzero value counts as true.
            fInfo.isApply = ((uint)info["isApply"]) != 0;
            // Each boxed value must be exactly uint, or string for the name, for these casts to
            // succeed.
            fInfo.applyTime = (uint)info["applyTime"];
            fInfo.name = (string)info["friendName"];
            fInfo.friendID = (uint)info["friendID"];
            if (string.IsNullOrEmpty(fInfo.name))
            {
                fInfo.name = LocalUtil.getText("Friend.NewPlayer");
            }
            friendInfoList.Add(fInfo);
        }
        // Runs after the rebuild so private histories with players no longer listed are dropped.
        checkFriendChat();
        Event.fireOut("friendInfoFlush");
    }

    /// <summary>
    /// 客户端删除好友
    /// </summary>
    /// <param name="id"></param>
    public void deleteFriend(ulong id)
    {
        // Only the friend list changes here. Chat history with the player stays until the next
        // full refresh prunes it.
        friendInfoList.RemoveAll(a => a.friendID == id);
    }

    /// <summary>
    /// 好友状态,在线/离线/勿扰
    /// </summary>
    /// <param name="states"></param>
    public void onFriendState(string states)
    {
        // states is a JSON object keyed by friend DBID strings, each value holding a numeric
        // state. A parse error returns without firing friendStateChange.
        JsonData jsonData = JsonMapper.ToObject(states);
        if (JsonMapper.HasInterpretError())
        {
            return;           
        }
        Dictionary<string, JsonData> jsonObject = (Dictionary<string, JsonData>)jsonData.ValueAsObject();
        foreach (var pair in jsonObject)
        {
            for (int i = 0; i < friendInfoList.Count; i++)
            {
                // IDs not in the list are ignored. For example, key 42 with state 1 sets friend 42
                // to EnumFriendState value 1.
                if (friendInfoList[i].friendID == UInt64.Parse(pair.Key))
                {
                    // The entry is read out, changed and written back by index so the list holds
                    // the new state.
                    friendDataInfo info = friendInfoList[i];
                    info.state = (EnumFriendState)(int)pair.Value["state"];
                    friendInfoList[i] = info;
                    break;
                }               
            }
        }
        Event.fireOut("friendStateChange");
    }

    /// <summary>
    /// 其中一个好友状态，在线/离线/勿扰
    /// </summary>
    /// <param name="DBID"></param>
    /// <param name="state"></param>
    public void onFriendStateChange(ulong DBID, uint state)
    {
        // Only the first matching entry is updated, and friendStateChange fires even when no
        // friend matches.
        for (int i = 0; i < friendInfoList.Count; i++)
        {
            if (friendInfoList[i].friendID == DBID)
            {
                friendDataInfo info = friendInfoList[i];
                info.state = (EnumFriendState)state;
                friendInfoList[i] = info;
                break;
            }
        }
        Event.fireOut("friendStateChange");
    }

    public List<friendDataInfo> getFriendInfo()
    {
        return friendInfoList;
    }

    public bool isFriend(ulong DBID)
    {
        // Entries still marked isApply are excluded.
        return friendInfoList.Any(a => a.friendID == DBID && !a.isApply);
    }

    public void updateAutoBuy()
    {
        // Order matters: slots are refreshed first so checkNeedAutoBuy compares against the
        // current package. checkAutobuy then both reads the enable flag and blocks the purchase
        // when money falls short.
        updateGameUseItems();
        bool bNeedAutoBuy = checkNeedAutoBuy();
        if (checkAutobuy(bNeedAutoBuy))
        {
            onAutoBuyItems();
        }
    }

    // 检查并自动购买
    public bool checkAutobuy(bool needAutoBuy = false)
    {
        bool ret = false;
        ulong myDBID = KBEngineApp.app.player().playerDBID;
        // The stored string has the form enabled:money:item0:item1 and so on, as written by
        // setAutobuyEnable. A missing key yields an empty string, and auto-buy then counts as off.
        string autobuy = PlayerPrefs.GetString(keyWord_autobuy + myDBID.ToString());
        if (autobuy.Length > 0)
        {
            string[] fields = autobuy.Split(':');
            ret = bool.Parse(fields[0]);
        }

        // 大厅换房不能自动购买
        if (ret && needAutoBuy)
        {
            // The price is checked only when a purchase is needed. If the player's money is below
            // it, a message box is shown and auto-buy is switched off in storage.
            uint price = getAutobuyMoney();
            // Unboxing cast: the money property must be stored as a ulong.
            ulong myMoney = (ulong)KBEngineApp.app.player().getDefinedPropterty("money");
            if (myMoney < price)
            {
                string prompt = LocalUtil.getText("Shop.GoldLackBuyItem");
                MsgboxManager.instance.setMsgboxInfo(LocalUtil.getText("Common.Sure"), LocalUtil.getText("Shop.NeedMoreGold"), prompt);
                setAutobuyEnable(false);
                ret = false;
            }
        }
        return ret;
    }

    private object getItemInfo(uint itemType, uint itemID)
    {
        // Looks the ID up in ItemDataTable and returns null when it is absent.
        Dictionary<int, object> itemTable = TableDataManager.instance.getTableData("ItemDataTable");
        if (itemTable.ContainsKey((int)itemID))
        {
            return itemTable[(int)itemID];
        }
        return null;
    }

    private uint getAutobuyMoney()
    {
        ulong myDBID = KBEngineApp.app.player().playerDBID;
        string autobuy = PlayerPrefs.GetString(keyWord_autobuy + myDBID.ToString());
        uint iItemCount = 0;

        uint ret = 0;
        if (autobuy.Length > 0)
        {
            string[] fields = autobuy.Split(':');
            // Sums the prices of the stored item IDs from field 2 on, stopping after as many
            // priced items as gameUseItems has positions. IDs missing from the table add nothing
            // and are not counted.
            for (int i = 2; i < fields.Length; i++)
            {
                if (iItemCount >= gameUseItems.Count)
                {
                    break;
                }
                uint type = 0;
                uint id = uint.Parse(fields[i]);
                object itemData = getItemInfo(type, id);
                if (itemData != null)
                {
                    ItemDataInfo info = (ItemDataInfo)itemData;
                    ret += info.itemPrice;
                    ++iItemCount;
                }
            }
        }

        return ret;
    }

    public void setAutobuyEnable(bool enable)
    {
        ulong myDBID = KBEngineApp.app.player().playerDBID;
        string autobuy = PlayerPrefs.GetString(keyWord_autobuy + myDBID.ToString());
        // The money field is carried over from the previous string, or set to 0 if there is none.
        int money = 0;
        if (autobuy.Length > 0)
        {
            string[] fields = autobuy.Split(':');
            if (fields.Length > 1)
            {
                money = int.Parse(fields[1]);
            }
        }

        string str = enable.ToString();
        str += ":" + money.ToString();

        if (enable)
        {
            // One field is written per position from 0 to Count-1, with 0 for positions missing
            // from the map. For example, {0:11, 2:13} has Count 2 and gives True:0:11:0.
            for (uint i = 0; i < gameUseItems.Count; i++)
            {
                if (gameUseItems.ContainsKey(i))
                {
                    str += ":" + gameUseItems[i];
                }
                else
                {
                    str += ":0";
                }
            }
        }
        else
        {
            // Four empty item fields are written so the string still splits into six fields.
            str += "::::";
        }

        PlayerPrefs.SetString(keyWord_autobuy + myDBID.ToString(), str);
    }

    private void onAutoBuyItems()
    {
        ulong myDBID = KBEngineApp.app.player().playerDBID;
        string autobuy = PlayerPrefs.GetString(keyWord_autobuy + myDBID.ToString());

        if (autobuy.Length > 0)
        {
            string[] fields = autobuy.Split(':');
            // At least six fields are needed because the request always sends fields 2 to 5.
            if (fields.Length >= 6)
            {
                Dictionary<uint, uint> items = gameUseItems;
                bool bBuyItem = false;

                // A stored nonzero item already sitting in its slot is zeroed in the local copy so
                // it is not bought again; any other stored nonzero item triggers a purchase. For
                // example, stored True:0:11:12:0:0 with slots {0:11, 1:0} sends 0:12:0:0.
                for (uint i = 0; i < items.Count; i++)
                {
                    uint uValue;
                    if (!uint.TryParse(fields[i + 2], out uValue) || uValue == 0)
                    {
                        continue;
                    }

                    if (items.ContainsKey(i) && items[i] == uValue)
                    {
                        fields[i + 2] = "0";
                    }
                    else
                    {
                        bBuyItem = true;
                    }
                }

                if (bBuyItem)
                {
                    string szParam = string.Format("{0}:{1}:{2}:{3}", fields[2], fields[3], fields[4], fields[5]);
                    // Sent as a single colon-separated parameter.
                    KBEngine.Event.fireIn("buyItemForAuto", szParam);
                }
            }
        }
    }

    /// <summary>
    /// Does the same comparison as onAutoBuyItems without buying. The writes to fields only change the
    /// local copy.
    /// </summary>
    private bool checkNeedAutoBuy()
    {
        // The DBID is appended directly, which gives the same key as the ToString-based lookups
        // elsewhere.
        string autobuy = PlayerPrefs.GetString(keyWord_autobuy +
            KBEngineApp.app.player().playerDBID);

        if (string.IsNullOrEmpty(autobuy))
        {
            return false;
        }

        string[] fields = autobuy.Split(':');
        if (fields.Length < 6)
        {
            return false;
        }

        Dictionary<uint, uint> items = gameUseItems;
        bool bBuyItem = false;
        for (uint i = 0; i < items.Count; i++)
        {
            uint uValue;
            if (!uint.TryParse(fields[i + 2], out uValue) || uValue == 0)
            {
                continue;
            }

            if (items.ContainsKey(i) && items[i] == uValue)
            {
                fields[i + 2] = "0";
            }
            else
            {
                bBuyItem = true;
            }
        }

        return bBuyItem;
    }

    public void updateGameUseItems()
    {
        // Returns without changes when the package is missing or is not valid JSON, leaving the
        // previous slots in place.
        string packInfo = (string)KBEngineApp.app.player().getDefinedPropterty("package");
        if (packInfo == null)
        {
            return;
        }

        JsonData jsonData = JsonMapper.ToObject(packInfo);
        if (JsonMapper.HasInterpretError())
        {
            return;
        }

        Dictionary<string, JsonData> jsonObject = (Dictionary<string, JsonData>)jsonData.ValueAsObject();

        Dictionary<uint, uint> items = new Dictionary<uint, uint>();
        if (jsonObject != null)
        {
            foreach (var pair in jsonObject)
            {
                // Keys are one-based positions, so key 1 with item 11 becomes entry 0 mapped to
                // 11.
                uint pos = uint.Parse(pair.Key) - 1;
                uint itemId = (uint)(int)pair.Value["item"];
                items[pos] = itemId;
            }
        }
        // A new dictionary replaces the old one, so a map returned earlier by getGameUseItems
        // keeps the old contents.
        setGameUseItems(items);
    }

    private void setGameUseItems(Dictionary<uint, uint> items)
    {
        gameUseItems = items;
    }

    public Dictionary<uint, uint> getGameUseItems()
    {
        // Loads the slots lazily when none are known yet.
        if (gameUseItems.Count == 0)
        {
            updateGameUseItems();
        }
        return gameUseItems;
    }

    public void delGameUseItems(uint pos)
    {
        // The slot is set to 0 rather than removed, so Count and the position loops in the
        // auto-buy methods stay the same.
        if (gameUseItems.ContainsKey(pos))
        {
            gameUseItems[pos] = 0;
        }
    }

    public void onPackOperRst(uint opType, uint opResult)
    {
        // After a successful load or change, the slots are refreshed and the stored auto-buy
        // string is rewritten with its current enable flag, so its item fields match the new
        // package.
        if (opType == (int)PackOperType.PackOperType_load
            || opType == (int)PackOperType.PackOperType_change)
        {
            if (opResult == 0)
            {
                updateGameUseItems();
                ulong myDBID = KBEngineApp.app.player().playerDBID;
                string autobuy = PlayerPrefs.GetString(keyWord_autobuy + myDBID.ToString());
                if (autobuy.Length > 0)
                {
                    string[] fields = autobuy.Split(':');
                    bool bEnable = bool.Parse(fields[0]);
                    setAutobuyEnable(bEnable);
                }
            }
        }

        // eventPackChange fires for every operation, including failures and other operation types.
        Event.fireOut("eventPackChange", opType, opResult);

    }

    public void setItemUseEnable(bool enable)
    {
        bItemUseEnable = enable;
    }

    public bool getItemUseEnable()
    {
        return bItemUseEnable;
    }

}
