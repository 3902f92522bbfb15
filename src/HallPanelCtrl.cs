/*
 * Runs the lobby hall. It asks the server for the table list, parses the reply into roomListData,
 * and shows up to six rooms that are not in a game using pooled RoomItem views. Visible items live
 * in curRoomItemList, hidden spares live in cacheRoomItemQueue, and missing items are loaded
 * asynchronously. refreshSerial tags each refresh so a load that finishes late is cached instead
 * of shown, and updatePanelInfoComplete fires once the visible count matches. Room clicks, search
 * and quick join end in KBEngine fireIn calls, while onUpdateTableInfo and onQuitTable swap
 * between the hall and the room info panel.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using ProtoMsg;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// One room entry as parsed by onRefreshTableList. num is the current player count, sumNum is the
/// capacity, and scoreLow to scoreHigh is the score range allowed in.
/// </summary>
public struct roomListData
{
    public int id;
    public int state;
    public string name;
    public bool hasPwd;
    public uint num;
    public uint sumNum;
    public uint scoreLow;
    public uint scoreHigh;
    public uint createTime;

    public bool isInGame{
        get{return state == (int)EnumGameState.EnumGameState_gameing;}
    }

    public bool isInRange(uint score)
    {
        // Both ends are inclusive: with a range of 100 to 500, scores of 100 and 500 pass and 501
        // fails.
        return score >= scoreLow && score <= scoreHigh;
    }

    public bool isFull
    {
        // A capacity of 0 also counts as full.
        get { return num >= sumNum; }
    }
}
public class HallPanelCtrl : MonoBehaviour
{
    public GameObject createRoomPerfab;
    public GameObject roomPanelPerfab;
    public GameObject roomItemPerfab;
    public GameObject inputPerfab;

    public Sprite iconLock;
    public Sprite iconUnlock;

    /// <summary>
    /// Panel instances that are found or created on first use and kept for later calls.
    /// </summary>
    GameObject createRoomObj;
    GameObject roomInfoObj;
    GameObject roomListObj;

    /// <summary>
    /// The full parsed list, searched by id when a room item is clicked.
    /// </summary>
    List<roomListData> roomInfoList = new List<roomListData>();
    /// <summary>
    /// Inactive spare items; curRoomItemList holds the active ones in display order.
    /// </summary>
    Queue<RoomItem> cacheRoomItemQueue = new Queue<RoomItem>();
    List<RoomItem> curRoomItemList = new List<RoomItem>();

    //当前房间数量
    int roomCount = 0;
    // Counts the list refreshes, so a load that finishes after a later refresh is known.
    int refreshSerial = 0;
    /// <summary>
    /// Each time the hall becomes active, including through onQuitTable, its chat component is
    /// switched back on.
    /// </summary>
    void OnEnable()
    {
        //聊天组件
        ChatCtrlBase chatCtrl = GetComponentInChildren<ChatCtrlBase>();
        if (chatCtrl)
        {
            chatCtrl.enabled = true;
        }
    }

    // Use this for initialization
    void initControl()
    {
        roomListObj = transform.Find("bg_room/room_list").gameObject;
        transform.Find("bg_room/bt_createroom").GetComponent<Button>().onClick.AddListener(createRoom);
        transform.Find("bg_room/bt_refresh").GetComponent<Button>().onClick.AddListener(requestTableList);
        transform.Find("bg_room/bt_search").GetComponent<Button>().onClick.AddListener(searchRoom);
        transform.Find("bg_room/bt_quickenter").GetComponent<Button>().onClick.AddListener(quickEnterRoom);
    }

    void Start()
    {
        // Handlers are registered before the first requests below are fired.
        KBEngine.Event.registerOut("onRefreshTableList", this, "onRefreshTableList");
        KBEngine.Event.registerOut("onQuitTable", this, "onQuitTable");
        KBEngine.Event.registerOut("onJoinTableFailed", this, "onJoinTableFailed");
        KBEngine.Event.registerOut("eventSearchTableRst", this, "onSearchTableRst");

        initControl();

        requestTableList();
        requestTableInfo();
        // Moves the hall first among its siblings so other panels draw over it.
        transform.SetAsFirstSibling();

        //更新聊天列表物品
        ChatFriendManager.instance.updateGameUseItems();
    }
    void OnDestroy()
    {
        KBEngine.Event.deregisterOut(this);
    }
    

    //请求房间列表
    void requestTableList()
    {
        // Also bound to the refresh button and called after failed joins, failed searches and
        // quits.
        KBEngine.Event.fireIn("refreshTableList");
    }

    //请求房间信息
    void requestTableInfo()
    {
        KBEngine.Event.fireIn("refreshTableInfo");
    }
    public void onRefreshTableList(Dictionary<string, System.Object> roomsInfo)
    {
        roomInfoList.Clear();

        // Expects a "values" list of dictionaries. Numeric fields are unboxed as int before the
        // uint cast. createTime is unboxed straight to uint, so it must arrive boxed as uint or
        // the cast throws.
        List<System.Object> serverDataList = (List<System.Object>)roomsInfo["values"];
        foreach(System.Object item in serverDataList){
            Dictionary<string, System.Object> dataInfo = (Dictionary<string, System.Object>)item;
            roomListData roomInfo = new roomListData();
            roomInfo.id = (int)dataInfo["id"]; 
            roomInfo.name = (string)dataInfo["name"];
            roomInfo.state = (int)dataInfo["state"];
            roomInfo.num = (uint)((int)dataInfo["playerNum"]);
            roomInfo.sumNum = (uint)((int)dataInfo["maxPlayerNum"]);
            // Any needPwd above 0 marks a password room.
            roomInfo.hasPwd = (int)dataInfo["needPwd"] > 0;
            roomInfo.scoreLow = (uint)((int)dataInfo["minpoint"]);
            roomInfo.scoreHigh = (uint)((int)dataInfo["maxpoint"]);
            roomInfo.createTime = (uint)(dataInfo["createTime"]);
            roomInfoList.Add(roomInfo);           
        }

        //取已经生成的6个
        List<roomListData> curRoomList =  roomInfoList.Where( (a) => {  return !a.isInGame; }).Take( 6 ).OrderBy( (a) => { return a.createTime; }).ToList();
        updateRooms( curRoomList );
    }

    void updateRooms(List<roomListData> roomList)
    {
        roomCount = roomList.Count;
        int curRoomCount = curRoomItemList.Count;
        // Every refresh gets a new serial, which the asynchronous loads below compare against.
        int serial = ++refreshSerial;
        // Surplus items from index roomCount onward are hidden, cached and removed, and completion
        // fires at once because the count already matches. An equal count also completes at once,
        // while a list with too few items completes later in addRoomItem.
        if(curRoomCount > roomCount)
        {
            for(int i=roomCount; i<curRoomCount; ++i)
            {
                RoomItem item = curRoomItemList[i];
                item.gameObject.SetActive(false);
                cacheRoomItemQueue.Enqueue(item);
            }
            curRoomItemList.RemoveRange(roomCount, curRoomCount - roomCount);
            updateRoomComplete();
        }else if(curRoomCount == roomCount)
        {
            updateRoomComplete();
        }

        for(int i=0;i<roomCount;++i)
        {
            roomListData data = roomList[i];
            // Slots that already exist are refilled in place.
            if(i<curRoomCount)
            {
                RoomItem item = curRoomItemList[i];
                item.UpdateInfo(data);
            }else if(cacheRoomItemQueue.Count > 0)
            {
                // Cached items were created by the load branch below, so they keep the click
                // handler added there.
                RoomItem item = cacheRoomItemQueue.Dequeue();
                item.gameObject.SetActive(true);
                item.UpdateInfo(data);
                addRoomItem(item);
            }
            else
            {
                // The view is loaded asynchronously. Because data is declared inside the loop,
                // each callback keeps its own room.
                ResourceLoader.loadUIResource("room_item", (go) =>
                {
                    RoomItem item = go.AddComponent<RoomItem>();
                    item.transform.SetParent(roomListObj.transform);
                    item.transform.localScale = Vector3.one;
                    item.UpdateInfo(data);
                    item.clickEvent += (id)=>
                        {
                            // The entry is looked up again by id in the current list. The cast to
                            // a nullable lets FirstOrDefault return null when the id is no longer
                            // present.
                            roomListData? enterRommData = roomInfoList.Cast<roomListData?>().FirstOrDefault((a) => { return a.Value.id == id; });
                            if (enterRommData == null)
                            {
                                MonoBehaviour.print("enterRommData is null");
                                return;
                            }
                            bool canEnter = true;
                            // The player's score property is unboxed as int, then cast to uint.
                            uint score = (uint)(int)KBEngine.KBEngineApp.app.player().getDefinedPropterty("score");
                            if (enterRommData.Value.isInGame)
                            {
                                MonoBehaviour.print("在游戏中");
                                canEnter = false;
                            }
                            if (!enterRommData.Value.isInRange(score))
                            {
                                MonoBehaviour.print("分数不在范围内");
                                canEnter = false;
                            }
                            if (enterRommData.Value.isFull)
                            {
                                MonoBehaviour.print("人员满了");
                                canEnter = false;
                            }
                            // All three checks run; if any fails, the failure box is shown and the
                            // list is refreshed instead of joining.
                            if (canEnter)
                            {
                                if (enterRommData.Value.hasPwd)
                                {
                                    // The room id is passed as args. The input panel's OK returns
                                    // it together with the typed password to onRealyJoinTable.
                                    activeInputPanel(LocalUtil.getText("Hall.EnterPassword"), InputField.ContentType.Custom, LocalUtil.getText("Hall.InputRoomPwd"), id.ToString(), (p1, p2) => { onRealyJoinTable(p1, p2); });
                                }
                                else
                                {
                                    onRealyJoinTable(id.ToString(), string.Empty);
                                }
                            }
                            else
                            {
                                MsgboxManager.instance.setMsgboxInfo(LocalUtil.getText("Common.Yes"), LocalUtil.getText("Common.Tip"), LocalUtil.getText("Hall.EnterRoomFail"));
                                requestTableList();
                            }
                        };
                    // A load from an earlier refresh goes to the cache; the latest refresh loads its
                    // own items.
                    if (serial != refreshSerial)
                    {
                        item.gameObject.SetActive(false);
                        cacheRoomItemQueue.Enqueue(item);
                        return;
                    }
                    addRoomItem(item);
                });
            }
        }
    }

    void addRoomItem(RoomItem item)
    {
        curRoomItemList.Add(item);
        // Completion fires once the active list reaches roomCount, so when several loads are
        // pending it waits for the last one.
        if(checkUpdateRoomIsComplete())
        {
            updateRoomComplete();
        }
    }

    bool checkUpdateRoomIsComplete()
    {
        // Loads from an older refresh are cached, not added, so only this refresh's items count.
        return curRoomItemList.Count >= roomCount;
    }

    void updateRoomComplete()
    {
        // Fired from updateRooms or addRoomItem once the visible items match the list.
        KBEngine.Event.fireOut("updatePanelInfoComplete", "updateRoom");
    }

    void loadRoomPanel()
    {
        // Fired on every call, even when the panel already exists.
        KBEngine.Event.fireOut("onRefreshRoom", true);

        if (roomInfoObj)
        {
            return;
        }

        // An existing room info panel under the base root is reused. Otherwise one is created next
        // to the hall and stretched to fill its parent.
        RoomInfoPanelCtrl ctrl = UIManager.instance.getPanelInBase<RoomInfoPanelCtrl>();
        if (ctrl != null)
        {
            roomInfoObj = ctrl.gameObject;
            return;
        }
        roomInfoObj = GameObject.Instantiate(roomPanelPerfab);
        roomInfoObj.name = roomPanelPerfab.name;
        roomInfoObj.transform.SetParent(transform.parent);
        RectTransform rectTrans = roomInfoObj.transform as RectTransform;
        rectTrans.offsetMin = Vector2.zero;
        rectTrans.offsetMax = Vector2.zero;

        rectTrans.localScale = Vector3.one;
    }

    public void onUpdateTableInfo()
    {
        // Only an active hall switches. It hides itself, shows the room panel and enters it, hides
        // the create panel, and tells the main panel.
        if( !gameObject.activeInHierarchy )
        {
            return;
        }
        gameObject.SetActive(false);

        loadRoomPanel();
        roomInfoObj.SetActive(true);

        RoomInfoPanelCtrl ctrl = roomInfoObj.GetComponent<RoomInfoPanelCtrl>();
        if (ctrl != null)
        {
            ctrl.enabled = true;
            ctrl.onEnterRoom();
        }

        if (createRoomObj != null)
        {
            createRoomObj.SetActive(false);
        }
        MainPanelCtrl main = UIManager.instance.getPanelInMain<MainPanelCtrl>();
        if (main != null)
        {
            main.enterMainPanel(roomInfoObj, false);
        }
    }

    //退出桌子
    public void onQuitTable()
    {
        // Reverses onUpdateTableInfo. The room panel leaves the room and hides, and the hall shows
        // again. The friend panel is hidden, room data is cleared, and the list is requested
        // again.
        if (roomInfoObj != null)
        {
            RoomInfoPanelCtrl ctrl = roomInfoObj.GetComponent<RoomInfoPanelCtrl>();
            if (ctrl != null)
            {
                ctrl.onLeaveRoom();
            }
            roomInfoObj.SetActive(false);
        }

        gameObject.SetActive(true);
        FriendPanelCtrl friendPanel = UIManager.instance.getPanelInTip<FriendPanelCtrl>();
        if (friendPanel != null)
        {
            friendPanel.gameObject.SetActive(false);
        }
        MainPanelCtrl main = UIManager.instance.getPanelInMain<MainPanelCtrl>();
        //清空房间的相关信息
        RoomInfoMgr.Instance.onQuitRoom(); 
        requestTableList();
        if (main != null)
        {
            main.enterMainPanel(gameObject, true);
        }


    }

    public void onJoinTableFailed()
    {
        MsgboxManager.instance.setMsgboxInfo(LocalUtil.getText("Common.Yes")
            , LocalUtil.getText("Common.Tip")
            , LocalUtil.getText("Hall.EnterRoomFail"));

        requestTableList();
    }

    void onJoinTable(int tableID, int needPwd)
    {
    }

    public void onRealyJoinTable(string roomID, string password)
    {
        // An empty id is ignored. Any other text goes to int.Parse, which throws if it is not a
        // number within int range.
        if (roomID.Length == 0)
        {
            return;
        }
        int id = int.Parse(roomID);

        KBEngine.Event.fireIn("joinTable", id, password);
    }

    void createRoom()
    {
        if (createRoomObj == null)
        {
            // Found or created once; a newly created instance gets CreateRoomPanelCtrl added.
            // Every call reinitializes the panel through onInitRoomInfo.
            CreateRoomPanelCtrl ctrl = UIManager.instance.getPanelInTip<CreateRoomPanelCtrl>();
            if (ctrl != null)
            {
                createRoomObj = ctrl.gameObject;
            }
            else
            {
                createRoomObj = GameObject.Instantiate(createRoomPerfab);
                createRoomObj.name = createRoomPerfab.name;
                createRoomObj.transform.SetParent(UIManager.instance.getTipUIRoot());
                createRoomObj.transform.localPosition = Vector3.zero;
                createRoomObj.transform.localScale = Vector3.one;
                RectTransform rectTrans = createRoomObj.transform as RectTransform;
                rectTrans.offsetMax = Vector2.zero;
                rectTrans.offsetMin = Vector2.zero;
           
                createRoomObj.AddComponent<CreateRoomPanelCtrl>();
            }
        }
        createRoomObj.SetActive(true);
        createRoomObj.transform.GetComponent<CreateRoomPanelCtrl>().onInitRoomInfo();
    }

    //搜索房间
    void searchRoom()
    {
        activeInputPanel(LocalUtil.getText("Hall.EnterRoomNum"),
            InputField.ContentType.IntegerNumber,
            LocalUtil.getText("Hall.InputRoomID"),string.Empty, (p1,p2)=>{ onSearchInputOK(p1,p2); });
    }
    //搜索房间
    public void onSearchInputOK(string args, string roomID)
    {
        if (roomID.Length == 0)
        {
            return;
        }
        // The id is the second argument, the typed text; the first is the empty args passed by
        // searchRoom. Integer input keeps it to digits, but int.Parse still throws for values
        // beyond int range.
        int id = int.Parse(roomID);
        KBEngine.Event.fireIn("searchTable", id);
    }

    //快速加入
    void quickEnterRoom()
    {
        KBEngine.Event.fireIn("quickJoinTable");
    }

    public void onSearchTableRst(uint tableID, uint rst)
    {
        //pkt.rst = 0:成功；1:需要密码；2:人数已满;3:没有找到房间 
        if (rst == 0)
        {

        }
        else if (rst == 1)
        {
            // Code 1 asks for the password with the table id as args, the same way a room click
            // does.
            activeInputPanel(LocalUtil.getText("Hall.EnterPassword"),
                InputField.ContentType.Custom,
                LocalUtil.getText("Hall.InputRoomPwd"),
                tableID.ToString(), (p1, p2) => { onRealyJoinTable(p1, p2); });
        }
        else if (rst == 2)
        {
            // Codes 2 and 3 both show the same message and refresh the list; code 0 does nothing
            // here.
            MsgboxManager.instance.setMsgboxInfo(LocalUtil.getText("Common.Yes"),
                        LocalUtil.getText("Common.Tip"),
                        LocalUtil.getText("Hall.CantFindRoom"));
            requestTableList();
        }
        else if ( rst == 3)
        {
            MsgboxManager.instance.setMsgboxInfo(LocalUtil.getText("Common.Yes"),
                        LocalUtil.getText("Common.Tip"),
                        LocalUtil.getText("Hall.CantFindRoom"));
            requestTableList();
        }
    }



    void activeInputPanel(string desc,InputField.ContentType inType,string placeHold, string args ,UnityAction<string,string> callOK = null, UnityAction callCancle = null)
    {
        // callOK and callCancle may be null and are passed on unchanged.
        GameObject inputObj = onBtnCreateInput();
        if (inputObj != null)
        {
            inputObj.GetComponent<RoomInputCtrl>().onInitDataInfo(desc,
            inType,
                placeHold,args, callOK, callCancle);
        }
    }


    public GameObject onBtnCreateInput()
    {
        GameObject inputObj = null;
        // Reuses an input panel under the tip root if one exists; otherwise it instantiates the
        // prefab there. activeInputPanel then reads RoomInputCtrl from the object.
        RoomInputCtrl ctrl = UIManager.instance.getPanelInTip<RoomInputCtrl>();
        if (ctrl != null)
        {
            inputObj = ctrl.gameObject;
        }
        else
        {
            inputObj = GameObject.Instantiate(inputPerfab);
            inputObj.name = inputPerfab.name;
            inputObj.transform.SetParent(UIManager.instance.getTipUIRoot());
            inputObj.transform.localPosition = Vector3.zero;
            inputObj.transform.localScale = Vector3.one;
        }
        return inputObj;
    }
}
