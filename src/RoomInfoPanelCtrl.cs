/*
 * Runs the room lobby panel and its tank-select sub-view. The room view shows seats, room settings
 * and the start/ready button, all built from RoomInfoMgr data. Awake caches the controls and
 * subscribes to out-events. updateRoomInfo runs on enable and on eventRefreshTableInfo, and
 * rebuilds seats, settings and the friend list. Owner-only buttons check amIMaster and send fireIn
 * requests to change the room. Opening the tank view copies the server's tank and camp into
 * selectTankID/selectCamp, which are edited locally and sent as changePlayerInfo only on OK, and
 * only if they changed. In guide mode, guide events and local simulation replace those requests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using KBEngine;
using Event = KBEngine.Event;

public class RoomInfoPanelCtrl: MonoBehaviour {
    /// <summary>
    /// Seat codes as stored in RoomInfoMgr.roomSeats. Values above zero are player entity ids,
    /// because onBtnClickPlayer matches them against roomPlayerList ids.
    /// </summary>
    const int seatStateNull = 0;    // 座位为空
    const int seatStateClose = -1;  // 座位不存在
    const int seatStateWaitFriend = -2;    // 等待好友

    /// <summary>
    /// Row template for player_list. It is instantiated only when roomSeats has more entries than
    /// player_list already has children.
    /// </summary>
    public GameObject playerInfoItemPrefab;
    public GameObject playerSelectPrefab;
    public GameObject tankItemObj;
    [HideInInspector]
    public GameObject shopPanelPrefab;
    /// <summary>
    /// Instantiated at most once under the tip root and given the prefab's name. onBtnSelectScore
    /// finds the copy again by the name "SelectScorePanel".
    /// </summary>
    public GameObject selectScorePrefab;
    /// <summary>
    /// Same pattern as the score panel. onBtnModifyPwd looks the copy up by the name
    /// "DelRoompwdPanel".
    /// </summary>
    public GameObject delpwdPrefab;

    /// <summary>
    /// initSelectTankControl looks up tank_item0 through tank_item12, which gives 13 slots. Slot 0
    /// is the random tank and slots 1 to 12 are filled from the tank table. Table entries beyond
    /// slot 12 are not shown.
    /// </summary>
    uint tankTypeMax = 12;
    List<GameObject> tankObjList = new List<GameObject>();
    List<GameObject> campObjList = new List<GameObject>();
    List<GameObject> itemObjList = new List<GameObject>();

    GameObject playerListObj;
    GameObject tankListObj;

    GameObject selectedMapObj;
    GameObject scoreObj;
    GameObject gameSpeedObj;
    GameObject itemSwitchObj;
    GameObject passwordObj;

    Text txtRoomID;
    Text txtRoomName;

    /// <summary>
    /// Loaded asynchronously in loadLocalImage. Each completed load calls updateLoadSeatBG so seat
    /// rows can re-check their backgrounds.
    /// </summary>
    [HideInInspector]
    public Sprite spritePlayerNull;
    [HideInInspector]
    public Sprite spritePlayerDisable;
    [HideInInspector]
    public Sprite spriteStateReady;
    [HideInInspector]
    public Sprite spriteStateGameing;

    /// <summary>
    /// Enable/disable sprite pairs for the setting buttons. updateRoomOther uses the Enable variant
    /// only when the local player owns the room.
    /// </summary>
    public Sprite spriteSpeedEnable;
    public Sprite spriteSpeedDisable;
    public Sprite spriteItemEnable;
    public Sprite spriteItemDisable;
    public Sprite spritePwdEnable;
    public Sprite spritePwdDisable;
    public Sprite spriteScoreEnable;
    public Sprite spriteScoreDisable;
    public Sprite spriteMapEnable;
    public Sprite spriteMapDisable;

    /// <summary>
    /// Model shown for tank id 0. Its name marks the child under img_tankselect, which
    /// updateTankAnimotion uses to detect that the model is already shown.
    /// </summary>
    public GameObject randomTankObj;

    /// <summary>
    /// spriteRandomMap is shown when sceneID is 0. spriteRandomName's name is the fallback
    /// tank-name image in updateTankAttr.
    /// </summary>
    Sprite spriteRandomMap;
    Sprite spriteRandomName;

    /// <summary>
    /// The local player's tank and camp as the server currently has them, filled by getTankID in
    /// updateRoomInfo. onWillSelectTank copies them into the local selection fields.
    /// </summary>
    int tankID;
    int camp;

    /// <summary>
    /// Maps tank database id to tank type id for each tank the player owns. Several database ids
    /// may map to the same type id. updateOwnerTank rebuilds it from the player entity.
    /// </summary>
    Dictionary<ulong, int> ownerTankDict = new Dictionary<ulong, int>();


    /// <summary>
    /// The selection being edited in the tank view. A tank id of 0 means the random tank. Camp is
    /// 1-based, and 0 marks no camp selected.
    /// </summary>
    int selectTankID = 0;
    int selectCamp = 0;
    /// <summary>
    /// Set by onGameReady. Once it is true, updateRoomInfo returns at once, so refreshes arriving
    /// during loading leave the panel untouched.
    /// </summary>
    bool bEnterGame = false;
    /// <summary>
    /// Time.time stamps used for throttling: 0.5 s between empty-seat operations and 0.3 s between
    /// tank picks.
    /// </summary>
    double opNullSeatTime = 0;
    double selectTankTime = 0;

    ChatCtrlBase chatCtrl;
    Transform roomTrans;
    FriendPanelCtrl friendPanelCtrl;

    /// <summary>
    /// On the first activation, Awake runs before this, so tankListObj is already assigned. Tank
    /// data is refreshed only while the select view is open.
    /// </summary>
    void OnEnable() {
        if (chatCtrl != null) {
            chatCtrl.enabled = true;
        }

        updateRoomInfo();

        if (tankListObj.activeSelf) {
            updateTankInfo();
        }
    }

    void OnDisable() {
        // Cancels the pending guide-event and pack-change coroutines, so they never run against a
        // hidden panel.
        StopAllCoroutines();
    }

    void Awake() {
        // The image loads start before initControl. A callback that completes at once would find
        // playerListObj still null, which is why updateLoadSeatBG checks for null.
        loadLocalImage();

        initControl();

        // Briefly activates select_tank so components beneath it get their first activation, then
        // leaves the view hidden.
        tankListObj.SetActive(true);
        tankListObj.SetActive(false);

        transform.Find("bg_room_pew/bt_ready").GetComponent<Button>().onClick.AddListener(() => {
            onPlayerReady();
        });

        transform.Find("bg_room_pew/bt_close").GetComponent<Button>().onClick.AddListener(onPlayerQuit);

        // Binds event names to public methods of this object by name. OnDestroy removes every
        // binding for this object.
        Event.registerOut("onGameReady", this, "onGameReady");
        Event.registerOut("eventPackChange", this, "onPackChange");
        Event.registerOut("eventRefreshTableInfo", this, "updateRoomInfo");
    }

    // 加载图片
    void loadLocalImage() {
        // Each localized key resolves to a file name under Art/UI. An empty name skips the load,
        // and the sprite stays null.
        string name = LocalImgUtil.getText("Room.seatNull");
        if (!string.IsNullOrEmpty(name)) {
            ResourceLoader.loadResource("Art/UI/" + name + ".png", typeof(Sprite), (object go) => {
                spritePlayerNull = go as Sprite;
                updateLoadSeatBG();
            });
        }

        name = LocalImgUtil.getText("Room.seatDisable");
        if (!string.IsNullOrEmpty(name)) {
            ResourceLoader.loadResource("Art/UI/" + name + ".png", typeof(Sprite), (object go) => {
                spritePlayerDisable = go as Sprite;
                updateLoadSeatBG();
            });
        }

        name = LocalImgUtil.getText("Room.stateReady");
        if (!string.IsNullOrEmpty(name)) {
            ResourceLoader.loadResource("Art/UI/" + name + ".png", typeof(Sprite), (object go) => {
                spriteStateReady = go as Sprite;
                updateLoadSeatBG();
            });
        }

        name = LocalImgUtil.getText("Room.stateGameing");
        if (!string.IsNullOrEmpty(name)) {
            ResourceLoader.loadResource("Art/UI/" + name + ".png", typeof(Sprite), (object go) => {
                spriteStateGameing = go as Sprite;
                updateLoadSeatBG();
            });
        }

        name = LocalImgUtil.getText("Room.randomMap");
        if (!string.IsNullOrEmpty(name)) {
            ResourceLoader.loadResource("Art/UI/" + name + ".png", typeof(Sprite), (object go) => {
                spriteRandomMap = go as Sprite;
                // 刷新地图图标
                Transform trans = transform.Find("bg_room_pew/bt_map_item/img_mapicon");
                if (trans != null) {
                    Image image = trans.GetComponent<Image>();
                    if (image != null) {
                        // Reassigns only when the sprite name differs, so an identical sprite is
                        // not set again.
                        if (image.sprite == null || image.sprite.name != spriteRandomMap.name) {
                            image.sprite = spriteRandomMap;
                        }
                    }
                }
            });
        }

        name = LocalImgUtil.getText("Room.randomName");
        if (!string.IsNullOrEmpty(name)) {
            ResourceLoader.loadResource("Art/UI/" + name + ".png", typeof(Sprite), (object go) => {
                spriteRandomName = go as Sprite;
            });
        }
    }

    void initControl() {
        // chatCtrl may be null if the panel has no chat child. Most callers check it before use.
        chatCtrl = GetComponentInChildren<ChatCtrlBase>();

        roomTrans = transform.Find("bg_room_pew");
        txtRoomID = roomTrans.Find("txt_roomID").GetComponent<Text>();
        txtRoomName = roomTrans.Find("bg_room_name/txt_roomname").GetComponent<Text>();

        selectedMapObj = roomTrans.Find("bt_map_item").gameObject;
        gameSpeedObj = roomTrans.Find("bt_game_speed").gameObject;
        scoreObj = roomTrans.Find("bt_score").gameObject;
        itemSwitchObj = roomTrans.Find("bt_itemswitch").gameObject;
        passwordObj = roomTrans.Find("bt_modifypwd").gameObject;

        playerListObj = roomTrans.Find("player_list").gameObject;
        tankListObj = transform.Find("select_tank").gameObject;

        selectedMapObj.transform.GetComponent<Button>().onClick.AddListener(onBtnSelectMap);
        gameSpeedObj.transform.GetComponent<Button>().onClick.AddListener(onBtnGameSpeed);
        scoreObj.transform.GetComponent<Button>().onClick.AddListener(onBtnSelectScore);
        roomTrans.Find("bt_inviteFriend").GetComponent<Button>().onClick.AddListener(onBtnInviteFriend);
        itemSwitchObj.transform.GetComponent<Button>().onClick.AddListener(onBtnSwitchItem);
        passwordObj.transform.GetComponent<Button>().onClick.AddListener(onBtnModifyPwd);

        initSelectTankControl();
    }

    void initSelectTankControl() {
        // tank 
        for (uint i = 0; i < tankTypeMax + 1; ++i) {
            GameObject tankObj = transform.Find("select_tank/tank_item" + i).gameObject;
            tankObjList.Add(tankObj);
        }

        // camp 
        for (uint i = 0; i < 8; ++i) {
            GameObject campObj = transform.Find("select_tank/img_camp" + i).gameObject;
            campObj.transform.GetComponent<Button>().onClick.AddListener(() => {
                onSelectCamp(campObj);
            });
            campObjList.Add(campObj);
        }

        // item 
        for (uint i = 0; i < 4; ++i) {
            GameObject itemObj = transform.Find("select_tank/bt_store/img_item" + i).gameObject;
            itemObjList.Add(itemObj);
        }

        transform.Find("select_tank/bt_ok").GetComponent<Button>().onClick.AddListener(onSelectTankFinish);
        transform.Find("select_tank/bt_store").GetComponent<Button>().onClick.AddListener(onBtnStore);
    }

    void OnDestroy() {
        Event.deregisterOut(this);
    }

    public void onGameReady() {
        // Blocks further room refreshes and cancels pending coroutines before the loading screen
        // appears. The scene id is reported as the level name.
        bEnterGame = true;
        StopAllCoroutines();

        UIManager.instance.showLoading();
        roomInfoData curRoomInfo = RoomInfoMgr.Instance.curRoomInfo;
        StatisticsManager.Instance.StartLevel(curRoomInfo.sceneID.ToString());
    }

    // 进入房间
    public void onEnterRoom() {
        // 刷新房间UI
        if (roomTrans != null) {
            // Null checks cover calls made before Awake has cached these objects. Entering a room
            // always returns to the room view with the tank view closed.
            roomTrans.gameObject.SetActive(true);
            if (chatCtrl != null) {
                chatCtrl.gameObject.SetActive(true);
            }
        }

        if (tankListObj != null) {
            tankListObj.gameObject.SetActive(false);
        }
    }

    // 退出房间
    public void onLeaveRoom() {
        // Only hides the seat-player popup if it already exists. Nothing is created here.
        SelectSeatPlayerCtrl panel = UIManager.instance.getPanelInTip<SelectSeatPlayerCtrl>();
        if (panel != null) {
            panel.gameObject.SetActive(false);
        }
    }

    // 判断我是不是房主
    bool amIMaster() {
        // Ownership is decided solely by comparing the room's ownerID with the local KBEngine
        // entity id.
        int entity_id = RoomInfoMgr.Instance.curRoomInfo.ownerID;
        if (entity_id == KBEngineApp.app.entity_id) {
            return true;
        }
        return false;
    }

    // 更新界面信息
    public void updateRoomInfo() {
        // The refresh is skipped once the game is entering, while the panel is inactive, or before
        // initControl has run.
        if (bEnterGame) return;

        if (!gameObject.activeInHierarchy) return;

        if (playerListObj == null) return;

        // Pulls the server's current tank and camp first, so a later opening of the tank view
        // starts from fresh values.
        RoomInfoMgr.Instance.getTankID(out tankID, out camp);

        // Cancels any pending guide coroutine before updateRoomPlayer may start a new one, so one
        // refresh leaves at most one pending guide event.
        StopAllCoroutines();

        updateRoomPlayer();
        updateRoomOther();
        updateFriendPanel();

        // Tells listeners that the room view has been rebuilt, with "updatePlayer" as the
        // argument.
        Event.fireOut("updatePanelInfoComplete", "updatePlayer");
    }

    void updateFriendPanel() {
        // The friend panel is looked up lazily and cached. The list is refreshed only while that
        // panel is visible.
        if (friendPanelCtrl == null) {
            friendPanelCtrl = UIManager.instance.getPanelInTip<FriendPanelCtrl>();

            if (friendPanelCtrl == null) return;
        }

        if (!friendPanelCtrl.gameObject.activeInHierarchy) return;

        friendPanelCtrl.updateFriendList();
    }

    // 显示房间用户信息
    void updateRoomPlayer() {
        // Seat i is drawn by child i of player_list: existing children are reused and missing ones
        // are instantiated. For example, 4 seats and 2 children create rows named after the prefab
        // with suffixes 2 and 3. Extra children are left as they are.
        List<int> roomSeats = RoomInfoMgr.Instance.roomSeats;
        int count = roomSeats.Count;

        for (int i = 0; i < count; ++i) {
            int roomSeat = roomSeats[i];
            roomPlayerData seatPlayer = RoomInfoMgr.Instance.getRoomPlayerData(roomSeat);
            Transform itemTrans = null;
            if (i < playerListObj.transform.childCount) {
                itemTrans = playerListObj.transform.GetChild(i);
            }
            else {
                itemTrans = Instantiate(playerInfoItemPrefab).transform;
                itemTrans.SetParent(playerListObj.transform);
                itemTrans.name = playerInfoItemPrefab.name + i;
                itemTrans.localScale = Vector3.one;
            }

            Button btn = itemTrans.transform.FindChild("img_bg").GetComponent<Button>();
            // Rows are reused on every refresh, so old listeners must be removed. Otherwise one
            // click would run the handlers of every earlier refresh.
            btn.onClick.RemoveAllListeners();
            // Copying i gives each closure its own index rather than the loop variable's final
            // value.
            int roomIndex = i;
            btn.onClick.AddListener(() => {
                onBtnClickPlayer(roomIndex, roomSeat);
            });

            itemTrans.GetComponent<playerInfoItem>().setSeatInfo(seatPlayer, roomSeat, roomIndex);
        }

        // 刷新好友面板
        SelectSeatPlayerCtrl panel = UIManager.instance.getPanelInTip<SelectSeatPlayerCtrl>();
        // Lets an open seat-player popup re-check its target after the seats changed.
        if (panel != null && panel.gameObject.activeSelf) {
            panel.checkPlayerInfo();
        }

        // In guide mode, the join-room guide event fires 0.2 s after each seat refresh.
        if (RoomManager.instance.isGuideMode()) {
            StartCoroutine(guideJoinRoom());
        }
    }

    // 刷新背景图片
    void updateLoadSeatBG() {
        // Called from the sprite-load callbacks, which can finish before initControl or while no
        // rows exist yet.
        if (playerListObj == null) {
            return;
        }

        for (int i = 0; i < playerListObj.transform.childCount; ++i) {
            playerInfoItem item = playerListObj.transform.GetChild(i).GetComponent<playerInfoItem>();
            if (item != null) {
                item.checkItemBG();
            }
        }
    }

    IEnumerator guideJoinRoom() {
        yield return new WaitForSeconds(0.2f);
        string eventName = "guide_event_join_room";
        GuideSectionManager.instance.fireOutGuideEvent(eventName);
    }

    // 显示房间其他信息
    void updateRoomOther() {
        if (txtRoomID == null) {
            return;
        }

        roomInfoData curRoomInfo = RoomInfoMgr.Instance.curRoomInfo;

        int entity_id = KBEngineApp.app.entity_id;

        // True only for the room owner. It selects the enabled sprites, shows the invite button
        // and turns the setting buttons on.
        bool bCanChange = curRoomInfo.ownerID == entity_id;

        // 房间ID
        txtRoomID.text = curRoomInfo.roomID.ToString();

        // 房间名字
        txtRoomName.text = curRoomInfo.name;

        // 密码
        if (curRoomInfo.needPwd > 0) {
            Sprite sprite = spritePwdDisable;
            string desStr = LocalUtil.getText(curRoomInfo.needPwd > 0 ? "Room.HasPassword" : "Room.NoPassword");
            if (bCanChange) {
                sprite = curRoomInfo.needPwd > 0 ? spritePwdEnable : spritePwdDisable;
                desStr = LocalUtil.getText(curRoomInfo.needPwd > 0 ? "Room.RemovePassword" : "Room.NoPassword");
            }

            var imgPwd = passwordObj.transform.GetComponent<Image>();
            if (imgPwd.sprite == null || imgPwd.sprite.name != sprite.name) {
                imgPwd.sprite = sprite;
            }

            passwordObj.transform.Find("Text").GetComponent<Text>().text = desStr;
        }
        passwordObj.SetActive(curRoomInfo.needPwd > 0);

        // 炮弹范围
        System.Action<Sprite> action = (Sprite sp) => {
            scoreObj.transform.FindChild("img_low").GetComponent<Image>().sprite = sp;
        };
        ResourceHelper.instance.getScoreIcon(curRoomInfo.scoreLow, action);

        action = (Sprite sp) => {
            scoreObj.transform.FindChild("img_high").GetComponent<Image>().sprite = sp;
        };
        ResourceHelper.instance.getScoreIcon(curRoomInfo.scoreHigh, action);

        var imgScoreSp= scoreObj.transform.GetComponent<Image>();
        Sprite scoreEnableSp = bCanChange ? spriteScoreEnable : spriteScoreDisable;
        // The same name comparison as elsewhere, which avoids resetting a sprite that is already
        // in place.
        if (imgScoreSp.sprite == null || imgScoreSp.sprite.name != scoreEnableSp.name) {
            imgScoreSp.sprite = scoreEnableSp;
        }

        // 地图
        Image imgMap = selectedMapObj.transform.Find("img_mapicon").GetComponent<Image>();
        // Scene id 0 shows the random-map sprite. If that sprite has not loaded yet, the
        // loadLocalImage callback sets it when it arrives.
        if (curRoomInfo.sceneID == 0) {
            imgMap.sprite = spriteRandomMap;
        }
        else {
            ResourceHelper.instance.getSceneIcon(curRoomInfo.sceneID, (Sprite sp) => {
                imgMap.sprite = sp;
            });
        }

        selectedMapObj.transform.Find("txt_mapname").GetComponent<Text>().text = ResourceHelper.instance.getSceneName(curRoomInfo.sceneID);

        var imgMapSp = selectedMapObj.transform.GetComponent<Image>();
        Sprite mapEnableSp = bCanChange ? spriteMapEnable : spriteMapDisable;
        if (imgMapSp.sprite == null || imgMapSp.sprite.name != mapEnableSp.name) {
            imgMapSp.sprite = mapEnableSp;
        }

        // 游戏加速
        gameSpeedObj.transform.Find("Text").GetComponent<Text>().text = LocalUtil.getText(curRoomInfo.roundSpeed == 0 ? "Room.Slow" : "Room.Fast");

        var imgSpeedSp = gameSpeedObj.transform.GetComponent<Image>();
        Sprite speedEnableSp = bCanChange ? spriteSpeedEnable : spriteSpeedDisable;
        if (imgSpeedSp.sprite == null || imgSpeedSp.sprite.name != speedEnableSp.name) {
            imgSpeedSp.sprite = speedEnableSp;
        }

        // 道具
        itemSwitchObj.transform.Find("Text").GetComponent<Text>().text = LocalUtil.getText(!curRoomInfo.itemEnable ? "Room.TurnOff" : "Room.TurnOn");

        var imgItemSp = itemSwitchObj.GetComponent<Image>();
        Sprite itemEnableSp = bCanChange ? spriteItemEnable : spriteItemDisable;
        if (imgItemSp.sprite == null || imgItemSp.sprite.name != itemEnableSp.name) {
            imgItemSp.sprite = itemEnableSp;
        }

        // 邀请好友
        roomTrans.Find("bt_inviteFriend").gameObject.SetActive(bCanChange);

        // Must run on every refresh, since ownership can move to or away from the local player.
        roomOperationEnable(bCanChange);

        // 更新开始按钮状态
        updateStartBtn();
    }

    // 刷新房主操作状态
    void roomOperationEnable(bool enable) {
        // The owner gets a 1.1 press-expand scale and active buttons. For others, Button.enabled
        // is false, so clicks are ignored while the sprites stay visible.
        float scale = enable ? 1.1f : 1f;

        scoreObj.GetComponent<PushExpend>().scale = scale;
        passwordObj.GetComponent<PushExpend>().scale = scale;
        selectedMapObj.GetComponent<PushExpend>().scale = scale;
        gameSpeedObj.GetComponent<PushExpend>().scale = scale;
        itemSwitchObj.GetComponent<PushExpend>().scale = scale;

        scoreObj.GetComponent<Button>().enabled = enable;
        passwordObj.GetComponent<Button>().enabled = enable;
        selectedMapObj.GetComponent<Button>().enabled = enable;
        gameSpeedObj.GetComponent<Button>().enabled = enable;
        itemSwitchObj.GetComponent<Button>().enabled = enable;
    }

    // 刷新坦克界面信息
    void updateTankInfo() {
        // tank
        updateOwnerTank();

        // Collects the distinct tankGroup values and sorts them, so slots fill group by group in
        // ascending order. For example, groups 3, 1, 3, 2 give the order 1, 2, 3.
        List<int> tankGroupList = new List<int>();
        Dictionary<int, System.Object> tankInfoTable = TableDataManager.instance.getTableData("TankDataInfoTable");
        foreach (var item in tankInfoTable) {
            TankDataInfo tDataInfo = ((TankDataInfo)item.Value);
            bool haveThis = tankGroupList.Exists((int id) => {
                return id == tDataInfo.tankGroup;
            });
            if (!haveThis) {
                tankGroupList.Add(tDataInfo.tankGroup);
            }
        }

        tankGroupList.Sort();

        // Slot 0 is always the random tank. It is marked selected when selectTankID is 0.
        tankObjList[0].transform.Find("img_select").gameObject.SetActive(selectTankID == 0 ? true : false);        // 随机坦克显示

        tankObjList[0].transform.GetComponent<Button>().onClick.RemoveAllListeners();
        tankObjList[0].transform.GetComponent<Button>().onClick.AddListener(() => {
            onSelectTankOK(0);
        });

        // Slots from 1 onward take table entries in group order, and within a group in dictionary
        // order. Once all 13 slots are used, the remaining entries are skipped.
        int showIndex = 1;
        foreach (var type in tankGroupList) {
            foreach (var item in tankInfoTable) {
                if (showIndex >= tankObjList.Count) continue;

                TankDataInfo tDataInfo = ((TankDataInfo)item.Value);
                if (type != tDataInfo.tankGroup) continue;

                // A tank type counts as usable if any owned tank database id maps to it. Its icon
                // is then the select icon rather than the disabled one.
                bool canUse = false;
                foreach (var tank in ownerTankDict) {
                    if (tank.Value == tDataInfo.tankID) {
                        canUse = true;
                        break;
                    }
                }

                string imgName = canUse ? tDataInfo.tankSelectIcon : tDataInfo.tankDisableIcon;
                // imgTank and the slot index are captured per entry for the asynchronous icon
                // callback.
                int curIndex = showIndex;
                Image imgTank = tankObjList[curIndex].transform.GetComponent<Image>();
                // The icon is reloaded only when the current sprite's name differs. Either path
                // leaves the Image enabled.
                if (imgTank.sprite == null || imgTank.sprite.name != imgName) {
                    ResourceHelper.instance.getTankIcon(imgName, (Sprite sp) => {
                        imgTank.sprite = sp;
                        imgTank.enabled = true;
                    });
                }
                else {
                    if (!imgTank.enabled) {
                        imgTank.enabled = true;
                    }
                }

                tankObjList[showIndex].transform.Find("img_select").gameObject.SetActive(selectTankID == tDataInfo.tankID ? true : false);

                tankObjList[showIndex].transform.GetComponent<Button>().onClick.RemoveAllListeners();
                tankObjList[showIndex].transform.GetComponent<Button>().onClick.AddListener(() => {
                    // tDataInfo is declared inside the loop, so each slot's listener keeps its own
                    // tank id.
                    onSelectTankOK(tDataInfo.tankID);
                });

                showIndex++;
            }
        }

        // tank icon
        bool bLockTank = selectTankID == 0 ? false : true;
        foreach (var tank in ownerTankDict) {
            if (tank.Value == selectTankID) {
                bLockTank = false;
                break;
            }
        }
        tankListObj.transform.FindChild("GameObject/img_tank_lock").gameObject.SetActive(bLockTank);

        updateUseItem();
    }

    void updateUseItem() {
        // slotItemIDs[i] stays 0 for slots with no item. Such slots are cleared and hidden in the
        // second pass below.
        uint[] slotItemIDs = new uint[itemObjList.Count];
        // Keys are slot indices and values are item ids. Entries with an out-of-range slot or an
        // item id of 0 are ignored, so their slots end up cleared in the pass below.
        var items = ChatFriendManager.instance.getGameUseItems();
        foreach (var item in items) {
            if (item.Key < itemObjList.Count && item.Value > 0) {
                int index = (int)item.Key;
                slotItemIDs[index] = item.Value;

                Image img = itemObjList[index].transform.Find("img_props_icon").GetComponent<Image>();
                // The icon arrives asynchronously, and the callback assigns it only when the name
                // differs.
                ResourceHelper.instance.getItemIcon((int)item.Value, (Sprite sp) => {
                    if (img.sprite == null || img.sprite.name != sp.name) {
                        img.sprite = sp;
                    }
                });

                itemObjList[index].transform.Find("img_props_icon").gameObject.SetActive(true);
            }
        }

        for (int i = 0; i < slotItemIDs.Length; ++i) {
            if (slotItemIDs[i] == 0) {
                itemObjList[i].transform.Find("img_props_icon").GetComponent<Image>().sprite = null;
                itemObjList[i].transform.Find("img_props_icon").gameObject.SetActive(false);
            }
        }
    }

    void updateOwnerTank() {
        // The map is rebuilt from scratch on every call. If the local player entity is not
        // present, it stays empty and every tank shows as unusable.
        ownerTankDict.Clear();

        if (KBEngineApp.app.entities.ContainsKey(KBEngineApp.app.entity_id)) {
            KBEngine.Player player = (KBEngine.Player)KBEngineApp.app.entities[KBEngineApp.app.entity_id];
            foreach (var tank in player.tanks.Values) {
                // Tank entries are property maps. tankID is unboxed as UInt32 before the cast to
                // int, and tankDBID as ulong, so the boxed types must match exactly.
                int tankID = (int)((UInt32)tank["tankID"]);
                ulong tankDBID = (ulong)tank["tankDBID"];
                ownerTankDict[tankDBID] = tankID;
            }
        }
    }

    void updateCampInfo() {
        for (int i = 0; i < campObjList.Count; ++i) {
            // Camp object i is marked when selectCamp equals i + 1, so a selectCamp of 0 marks
            // none.
            campObjList[i].transform.Find("img_select").gameObject.SetActive(selectCamp == i + 1);
        }
    }

    void updateTankAttr() {
        Dictionary<int, object> tankInfoTable = TableDataManager.instance.getTableData("TankDataInfoTable");
        Dictionary<int, object> tankMaxTable = TableDataManager.instance.getTableData("TankDataMaxInfoTable");

        // An id missing from the table, such as the random tank's 0, falls back to a fresh
        // TankDataInfo.
        TankDataInfo tankInfo = new TankDataInfo();
        if (tankInfoTable.ContainsKey(selectTankID)) {
            var item = tankInfoTable[selectTankID];
            tankInfo = (TankDataInfo)item;
        }

        TankDataMaxInfo tankMaxInfo = new TankDataMaxInfo();
        // Maximum values are read from the max table's row with key 1 when the table has any rows.
        if (tankMaxTable.Count > 0) {
            tankMaxInfo = (TankDataMaxInfo)tankMaxTable[1];
        }
        // Any maximum that is zero is replaced by a fixed fallback, so the slider divisions below
        // never use a zero divisor.
        tankMaxInfo.hpMax = tankMaxInfo.hpMax == 0 ? 1200 : tankMaxInfo.hpMax;
        tankMaxInfo.moveDistMax = tankMaxInfo.moveDistMax == 0 ? 2.5f : tankMaxInfo.moveDistMax;
        tankMaxInfo.maxPowerMax = tankMaxInfo.maxPowerMax == 0 ? 25 : tankMaxInfo.maxPowerMax;
        tankMaxInfo.gunAngleMax = tankMaxInfo.gunAngleMax == 0 ? 90 : tankMaxInfo.gunAngleMax;
        tankMaxInfo.mainGunHurtMax = tankMaxInfo.mainGunHurtMax == 0 ? 450 : tankMaxInfo.mainGunHurtMax;
        tankMaxInfo.vicGunHurtMax = tankMaxInfo.vicGunHurtMax == 0 ? 450 : tankMaxInfo.vicGunHurtMax;

        var slider = tankListObj.transform.Find("slider0").GetComponent<Slider>();
        // The sliders only display stats, so user input is turned off on each.
        slider.interactable = false;
        slider.value = (tankInfo.hp) / (tankMaxInfo.hpMax);

        slider = tankListObj.transform.Find("slider1").GetComponent<Slider>();
        slider.interactable = false;
        slider.value = (tankInfo.moveDist) / (tankMaxInfo.moveDistMax);

        slider = tankListObj.transform.Find("slider2").GetComponent<Slider>();
        slider.interactable = false;
        // Gun range is shown as the span between the minimum and maximum gun angle, taken against
        // gunAngleMax.
        slider.value = (tankInfo.maxGunAngle - tankInfo.minGunAngle) / (tankMaxInfo.gunAngleMax);

        slider = tankListObj.transform.Find("slider3").GetComponent<Slider>();
        slider.interactable = false;
        slider.value = (tankInfo.mainGunHurt) / (tankMaxInfo.mainGunHurtMax);

        slider = tankListObj.transform.Find("slider4").GetComponent<Slider>();
        slider.interactable = false;
        slider.value = (tankInfo.vicGunHurt) / (tankMaxInfo.vicGunHurtMax);

        slider = tankListObj.transform.Find("slider5").GetComponent<Slider>();
        slider.interactable = false;
        slider.value = (tankInfo.maxPower) / (tankMaxInfo.maxPowerMax);

        Dictionary<int, object> buyDataTable = TableDataManager.instance.getTableData("TankDataBuyTable");
        // The random tank's name image is used unless the buy table has an entry for the selected
        // id.
        string tankImgName = spriteRandomName.name;
        if (buyDataTable.ContainsKey(selectTankID)) {
            tankDataBuyInfo curBuyInfo = (tankDataBuyInfo)buyDataTable[selectTankID];
            tankImgName = curBuyInfo.imgName;
        }

        Image imgName = tankListObj.transform.FindChild("GameObject/img_tank_name_s").GetComponent<Image>();
        if (imgName.sprite == null || imgName.sprite.name != tankImgName) {
            ResourceHelper.instance.getTankNameImg(tankImgName, (Sprite sp) => {
                imgName.sprite = sp;
            });
        }

        updateTankAnimotion(selectTankID);
    }

    void updateTankAnimotion(int tankid) {
        GameObject parentGo = tankListObj.transform.Find("img_tankselect").gameObject;
        // The tank's animation prefab name, or randomTankObj's name for id 0, identifies the child
        // currently shown.
        string strPrefab = tankid > 0 ? ResourceHelper.instance.getTankAnimotion(tankid) : randomTankObj.name;

        // If the wanted model is already the shown child, nothing is rebuilt.
        if (parentGo.transform.FindChild(strPrefab) != null) {
            return;
        }

        // DestroyImmediate removes the child at once, so childCount drops on each pass. A deferred
        // Destroy would leave the count unchanged and the loop would never end.
        for (; parentGo.transform.childCount > 0; ) {
            DestroyImmediate(parentGo.transform.GetChild(0).gameObject);
        }
        
        if (tankid == 0) {
            // The random model is created synchronously. Its scale of 1.2 differs from the 130
            // used for loaded tank models below.
            GameObject go = Instantiate(randomTankObj);
            go.transform.SetParent(parentGo.transform);
            go.transform.localPosition = new Vector3(0, -50, -0.01f);
            go.transform.localScale = Vector3.one * 1.2f;
            go.transform.name = strPrefab;
            go.layer = LayerMask.NameToLayer("UI");
        }
        else {
            // A tank model loads asynchronously, so the state may have changed by the time the
            // callback runs.
            ResourceHelper.instance.getTankAnim(strPrefab, (GameObject subGo) => {
                // 已经实例化过了。 Also dropped when another tank was picked while it loaded.
                if (tankid != selectTankID || parentGo.transform.FindChild(strPrefab) != null) {
                    Destroy(subGo);
                    return;
                }

                // Clears again because another model, such as the random one, may have been placed
                // while this one loaded.
                for (; parentGo.transform.childCount > 0; ) {
                    DestroyImmediate(parentGo.transform.GetChild(0).gameObject);
                }

                subGo.transform.SetParent(parentGo.transform);
                subGo.transform.localPosition = new Vector3(0f, -50, -0.01f);
                subGo.transform.localScale = new Vector3(130, 130, 1);
                subGo.transform.name = strPrefab;
                subGo.layer = LayerMask.NameToLayer("UI");
            });
        }
    }

    /// <summary>
    /// Reuses the seat-player popup if it exists, or loads it under the tip root. Either way it
    /// receives the seat index and the player list.
    /// </summary>
    void updateAddFriend(int roomIndex) {
        SelectSeatPlayerCtrl panel = UIManager.instance.getPanelInTip<SelectSeatPlayerCtrl>();
        if (panel == null) {
            ResourceLoader.loadResource("Prefabs/UI/player_infoselect.prefab", typeof(GameObject), (object obj) => {
                GameObject go = obj as GameObject;
                go.transform.SetParent(UIManager.instance.getTipUIRoot());
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;
                go.SetActive(true);
                go.GetComponentInChildren<SelectSeatPlayerCtrl>().setPlayerInfo(roomIndex, playerListObj);
            });
        }
        else {
            panel.setPlayerInfo(roomIndex, playerListObj);
        }
    }

    // 刷新开始按钮状态
    void updateStartBtn() {
        // A non-owner's button is always clickable, and its text toggles between Ready and
        // CancelReady. The owner's Start button is enabled only when all other players are ready
        // and at least two distinct camps exist.
        bool isEnable = true;
        string readStateStr = LocalUtil.getText("Room.Ready");
        roomInfoData curRoomInfo = RoomInfoMgr.Instance.curRoomInfo;
        List<roomPlayerData> roomPlayerList = RoomInfoMgr.Instance.roomPlayerList;
        int entityID = KBEngineApp.app.entity_id;

        if (curRoomInfo.ownerID != entityID) {
            isEnable = true;
            foreach (var item in roomPlayerList) {
                if (item.id != entityID) continue;

                readStateStr = LocalUtil.getText(item.isReady ? "Room.CancelReady" : "Room.Ready");
                break;
            }
        }
        else {
            // Camps include the owner's own camp. For example, the owner in camp 1 with two ready
            // players in camps 1 and 2 gives readyCount 2 == 3 - 1 and campSet {1, 2}, so Start is
            // enabled. Had both others been in camp 1, it would be disabled.
            HashSet<int> campSet = new HashSet<int>();
            int readyCount = 0;
            foreach (var item in roomPlayerList) {
                campSet.Add(item.camp);
                if (item.id == entityID) continue;

                if (item.isReady) {
                    readyCount++;
                }
            }

            bool enable = (readyCount == roomPlayerList.Count - 1);
            if (campSet.Count <= 1) {
                enable = false;
            }

            isEnable = enable;

            readStateStr = LocalUtil.getText("Room.Start");
        }

        roomTrans.Find("bt_ready/Text").GetComponent<Text>().text = readStateStr;
        roomTrans.Find("bt_ready").GetComponent<Button>().interactable = isEnable;
    }

    void onBtnClickPlayer(int roomIndex, int playerID) {
        // The guide event fires before any seat check, so it fires even for ignored clicks.
        if (RoomManager.instance.isGuideMode()) {
            string eventName = "guide_event_open_select_tank_ui";
            GuideSectionManager.instance.fireOutGuideEvent(eventName);
        }

        List<roomPlayerData> roomPlayerList = RoomInfoMgr.Instance.roomPlayerList;
        roomInfoData curRoomInfo = RoomInfoMgr.Instance.curRoomInfo;
        int entityID = KBEngineApp.app.entity_id;

        // Seats waiting for a friend ignore clicks from everyone.
        if (playerID == seatStateWaitFriend) {
            return;
        }

        // Owner: clicking your own seat opens the tank view, and another player's seat opens the
        // popup. Clicking an empty or closed seat sends operSeat, throttled to one per 0.5 s. Its
        // flag is true only for a closed seat, because waiting seats returned above.
        if (curRoomInfo.ownerID == entityID) {
            if (playerID > 0) {
                foreach (var item in roomPlayerList) {
                    if (item.id != playerID) continue;

                    if (playerID == entityID) {
                        onWillSelectTank();
                    }
                    else {
                        updateAddFriend(roomIndex);
                    }

                    break;
                }

                return;
            }

            if (Time.time - opNullSeatTime < 0.5) return;
            opNullSeatTime = Time.time;
            Event.fireIn("operSeat", curRoomInfo.roomID, roomIndex, playerID < 0);
        }
        else {
            // Non-owners ignore empty and closed seats. Their own seat opens the tank view only
            // while they are not ready.
            if (playerID <= 0) {
                return;
            }

            foreach (var item in roomPlayerList) {
                if (item.id != playerID) continue;

                if (playerID == entityID) {
                    if (!item.isReady) {
                        onWillSelectTank();
                    }
                }
                else {
                    updateAddFriend(roomIndex);
                }

                break;
            }
        }
    }

    /// <summary>
    /// The camp index is the last character of the object name. For example, "img_camp5" gives 5,
    /// so selectCamp becomes 6. Only single-digit suffixes parse correctly.
    /// </summary>
    void onSelectCamp(GameObject go) {
        string name = go.name;
        string suffix = name.Substring(name.Length - 1, 1);
        int index = int.Parse(suffix);

        if (index < 0 || index >= campObjList.Count) {
            return;
        }

        selectCamp = (index + 1);
        updateCampInfo();

        if (RoomManager.instance.isGuideMode()) {
            string eventName = "guide_event_select_camp";
            GuideSectionManager.instance.fireOutGuideEvent(eventName);
        }
    }

    void onWillSelectTank() {
        // 隐藏聊天窗口
        if (chatCtrl != null) {
            chatCtrl.gameObject.SetActive(false);
        }

        roomTrans.gameObject.SetActive(false);
        tankListObj.SetActive(true);

        // Seeds the local selection from the server values before the refreshes below read
        // selectTankID and selectCamp.
        selectTankID = tankID;
        selectCamp = camp;

        // 刷新界面
        updateTankInfo();
        updateCampInfo();
        updateTankAttr();
    }

    // 更换地图
    void onBtnSelectMap() {
        if (!amIMaster()) {
            return;
        }

        SelectMapCtrl panel = UIManager.instance.getPanelInTip<SelectMapCtrl>();
        if (panel) {
            panel.gameObject.SetActive(true);
        }
        else {
            UIManager.instance.showUI("SelectMapPanel", UIManager.instance.getTipUIRoot());
        }
    }

    // 游戏加速
    void onBtnGameSpeed() {
        if (!amIMaster()) {
            return;
        }

        // The modulo toggles between 0 and 1. For example, 1 becomes (1 + 1) % 2 = 0. The room
        // shows the new value only after a server refresh.
        int roundSpeed = (RoomInfoMgr.Instance.curRoomInfo.roundSpeed + 1) % 2;     // 0慢速 1加速
        Event.fireIn("changeRoundSpeed", roundSpeed);
    }

    // 炮弹范围
    void onBtnSelectScore() {
        if (!amIMaster()) {
            return;
        }

        Transform tipUIRoot = UIManager.instance.getTipUIRoot();

        // If the score panel is already present, it gets onSelectFinish instead of a second copy
        // being created.
        Transform scorePanel = tipUIRoot.Find("SelectScorePanel");
        if (scorePanel != null) {
            GameObject go = scorePanel.gameObject;
            go.GetComponent<SelectScoreCtrl>().onSelectFinish();
        }
        else {
            GameObject go = Instantiate(selectScorePrefab);
            go.name = selectScorePrefab.name;
            go.transform.SetParent(tipUIRoot);
            RectTransform rectTrans = go.transform.GetComponent<RectTransform>();
            rectTrans.localPosition = Vector3.zero;
            rectTrans.localScale = Vector3.one;
            go.transform.SetAsLastSibling();
            go.SetActive(true);
        }
    }

    // 道具开关
    void onBtnSwitchItem() {
        if (!amIMaster()) {
            return;
        }

        // Sends the opposite of the current item setting. The room info changes only when the
        // server replies.
        int itemOnOff = RoomInfoMgr.Instance.curRoomInfo.itemEnable ? 0 : 1;     // 0关 1开
        Event.fireIn("changeItemOnOff", itemOnOff);
    }

    // 房间密码
    void onBtnModifyPwd() {
        roomInfoData curRoomInfo = RoomInfoMgr.Instance.curRoomInfo;
        // The button acts only when the room has a password. It opens the delete-password panel,
        // reusing it if one was created before.
        if (curRoomInfo.needPwd == 0) {
            return;
        }

        if (!amIMaster()) {
            return;
        }

        Transform tipUIRoot = UIManager.instance.getTipUIRoot();
        Transform roompwdPanel = tipUIRoot.Find("DelRoompwdPanel");
        if (roompwdPanel != null) {
            GameObject go = roompwdPanel.gameObject;
            go.SetActive(true);
        }
        else {
            GameObject go = Instantiate(delpwdPrefab);
            go.name = delpwdPrefab.name;
            go.transform.SetParent(tipUIRoot);
            RectTransform rectTrans = go.transform.GetComponent<RectTransform>();
            rectTrans.localPosition = Vector3.zero;
            rectTrans.localScale = Vector3.one;
            go.transform.SetAsLastSibling();
            go.SetActive(true);
        }
    }

    // 邀请好友
    void onBtnInviteFriend() {
        if (!amIMaster()) {
            return;
        }

        // Only seats equal to seatStateNull count as empty. Waiting or closed seats do not allow
        // invites.
        int count = 0;
        List<int> seatList = RoomInfoMgr.Instance.roomSeats;
        for (int i = 0; i < seatList.Count; ++i) {
            // Invites are allowed only if some seat is empty.
            if (seatList[i] == seatStateNull) {
                count++;
            }
        }
        if (count == 0) {
            return;
        }

        loadFriendPanel();
    }

    void loadFriendPanel() {
        // Reuses the cached or existing friend panel. Otherwise it loads the panel, stretches it
        // to fill the tip root and caches its controller once loaded.
        if (friendPanelCtrl == null) {
            friendPanelCtrl = UIManager.instance.getPanelInTip<FriendPanelCtrl>();
        }

        if (friendPanelCtrl != null) {
            friendPanelCtrl.gameObject.SetActive(true);
            friendPanelCtrl.transform.SetAsLastSibling();
        }
        else {
            ResourceLoader.loadUIResource("FriendPanel", (GameObject go) => {
                go.transform.SetParent(UIManager.instance.getTipUIRoot());
                go.transform.localScale = Vector3.one;
                RectTransform rTransform = go.transform as RectTransform;
                rTransform.offsetMin = Vector2.zero;
                rTransform.offsetMax = Vector2.zero;
                friendPanelCtrl = go.GetComponent<FriendPanelCtrl>();
            });
        }
    }

    // 选择坦克
    void onSelectTankOK(int tank) {
        // Picking the current tank again, or picking within 0.3 s of the last pick, is ignored.
        // The change stays local until OK.
        if (selectTankID == tank) {
            return;
        }

        if (Time.time - selectTankTime < 0.3f) {
            return;
        }
        selectTankTime = Time.time;

        selectTankID = tank;    // 本地刷新状态
        updateTankInfo();
        updateTankAttr();

        // OK is clickable only for the random tank or a tank type the player owns.
        bool isEnable = selectTankID == 0 ? true : false;
        foreach (var item in ownerTankDict) {
            if (item.Value == selectTankID) {
                isEnable = true;
            }
        }
        transform.Find("select_tank/bt_ok").GetComponent<Button>().interactable = isEnable;

        if (RoomManager.instance.isGuideMode()) {
            string eventName = "guide_event_select_tank";
            GuideSectionManager.instance.fireOutGuideEvent(eventName);
        }
    }

    // 选择完毕
    public void onSelectTankFinish() {
        // Always returns to the room view. A request is sent only when the tank or camp differs
        // from the local player's current record.
        tankListObj.SetActive(false);

        // 显示聊天窗口
        chatCtrl.gameObject.SetActive(true);
        roomTrans.gameObject.SetActive(true);

        List<roomPlayerData> roomPlayerList = RoomInfoMgr.Instance.roomPlayerList;
        int entity_id = KBEngineApp.app.entity_id;
        foreach (var item in roomPlayerList) {
            if (item.id == entity_id) {
                if (item.tankID == selectTankID && selectCamp == item.camp) {
                    return;
                }

                break;
            }
        }

        // Uses the first owned database id whose type matches. It stays 0 for the random tank.
        long tankDBID = 0;
        foreach (var item in ownerTankDict) {
            if (item.Value == selectTankID) {
                tankDBID = (long)item.Key;
                break;
            }
        }

        onPlayerInfoChanged(selectTankID, tankDBID, selectCamp);
    }

    void onBtnStore() {
        MainPanelCtrl panel = UIManager.instance.getPanelInMain<MainPanelCtrl>();
        if (panel != null) {
            panel.onBtnRoomPropClick();
        }
    }

    // 改变房间信息
    void onPlayerInfoChanged(int tankID, long tankDBID, int camp) {
        // In guide mode, the guide is notified and the room data is changed locally with no server
        // request.
        if (RoomManager.instance.isGuideMode()) {  // 新手引导
            string eventName = "guide_event_finish_select_tank";
            GuideSectionManager.instance.fireOutGuideEvent(eventName);

            // 这里改变为本地设置
            RoomInfoMgr.Instance.simulateGuidePlayerData(tankID, camp);
        }
        else {
            Event.fireIn("changePlayerInfo", tankDBID, tankID, camp);
        }
    }

    // 准备按钮
    void onPlayerReady() {
        if (RoomManager.instance.isGuideMode()) {
            string eventName = "guide_event_ready_to_enter_scene";
            GuideSectionManager.instance.fireOutGuideEvent(eventName);
        }
        else {
            // Reads the player's current ready state and requests the opposite. If the player is
            // not found, it defaults to false, so true is sent.
            bool isReady = false;
            List<roomPlayerData> roomPlayerList = RoomInfoMgr.Instance.roomPlayerList;
            int entity_id = KBEngineApp.app.entity_id;
            foreach (var item in roomPlayerList) {
                if (item.id != entity_id) continue;

                isReady = item.isReady;
                break;
            }

            Event.fireIn("changeReady", !isReady);
        }
    }

    // 退出房间
    void onPlayerQuit() {
        // Notifies listeners first, then asks the server to leave the table.
        Event.fireOut("onRefreshRoom", false);
        Event.fireIn("quitTable");
    }

    public void onPackChange(uint opType, uint opResult) {
        // Refreshes only while the tank view is actually visible. The 0.1 s delay comes before the
        // refresh, and the coroutine is cancelled by updateRoomInfo and OnDisable.
        if (tankListObj.activeSelf && tankListObj.activeInHierarchy) {
            StartCoroutine(updateByPackChange());
        }
    }

    IEnumerator updateByPackChange() {
        yield return new WaitForSeconds(0.1f);
        updateTankInfo();
    }

    public bool isSelectTank() {
        // True while the tank-select view is open.
        return tankListObj.activeSelf;
    }

    public bool enableInviteFriend() {
        // True only when the panel is active, the local player owns the room and at least one seat
        // is empty.
        if (!gameObject.activeInHierarchy) {
            return false;
        }

        int entity_id = KBEngineApp.app.entity_id;
        if (entity_id != RoomInfoMgr.Instance.curRoomInfo.ownerID) {
            return false;
        }

        return RoomInfoMgr.Instance.roomSeats.Any(a => a == seatStateNull);
    }
}
