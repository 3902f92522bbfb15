/*
 * Shows a popup for the player in one room seat, with their name, tank animation, score and camp
 * icons and an owner marker, plus add-friend and kick buttons, placed over that seat's cell in a
 * four-column grid. setPlayerInfo stores the seat index, and Start or a later setPlayerInfo fills
 * the popup through updateAddFriend, which also rebinds both buttons to that seat. checkPlayerInfo
 * re-reads RoomInfoMgr.roomSeats and hides the popup once the seat is empty or holds someone else.
 * checkAddFriend and checkDelPlayer read lastSeatIndex, so updateAddFriend must set it before
 * calling them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SelectSeatPlayerCtrl : MonoBehaviour
{
    /// <summary>
    /// Instantiated as the animation when tankID is 0; its name is also the child name that marks
    /// that animation as already placed.
    /// </summary>
    public GameObject randomTankObj;
    public Color colorNormal;
    /// <summary>
    /// Used for the local player's own name, compared by entity_id rather than by room ownership.
    /// </summary>
    public Color colorMaster;

    Text playerName;
    Image imgTank;
    Image imgScore;
    Image imgCamp;
    GameObject masterObj;
    GameObject playerBGObj;
    Button addBtn;
    Button delBtn;
    Sprite spDisable;
    Sprite spNormal;
    Sprite kickoutNormalSprite;

    /// <summary>
    /// -1 means nothing chosen yet; updateAddFriend returns early while curRoomIndex is negative.
    /// </summary>
    int curPlayerID = -1;
    int curRoomIndex = -1;
    int lastSeatIndex = -1;
    /// <summary>
    /// Needs a GridLayoutGroup for positioning; while null, the popup is not moved.
    /// </summary>
    GameObject playerListObj;
    // The tank animation the popup shows last; a load that finishes for another one is dropped.
    string curAnimStr;

    void Start()
    { 
        // Controls must be looked up first, because updateAddFriend writes to them.
        initControl();
        updateAddFriend(curRoomIndex);
    }

    void initControl()
    {
        playerBGObj = transform.Find("img_selectbg").gameObject;
        playerName = playerBGObj.transform.Find("img_playerbg/txt_name").GetComponent<Text>();
        imgTank = playerBGObj.transform.Find("img_playerbg/img_tank").GetComponent<Image>();
        imgScore = playerBGObj.transform.Find("img_playerbg/img_score").GetComponent<Image>();
        imgCamp = playerBGObj.transform.Find("img_playerbg/img_camp").GetComponent<Image>();
        masterObj = playerBGObj.transform.Find("img_playerbg/img_master").gameObject;
        addBtn = playerBGObj.transform.Find("bt_addfriend").GetComponent<Button>();
        delBtn = playerBGObj.transform.Find("bt_kickout").GetComponent<Button>();

        playerBGObj.transform.localPosition = Vector3.zero;
        playerBGObj.transform.localScale = Vector3.one;

        // 按钮默认图片
        spNormal = playerBGObj.transform.Find("bt_addfriend").GetComponent<Image>().sprite;
        // The kick button's disabled sprite is reused as the greyed look for the add-friend button
        // too.
        spDisable = delBtn.spriteState.disabledSprite;
        kickoutNormalSprite = delBtn.image.sprite;

        // A click on this object's own Button, outside the inner panel, closes the popup.
        transform.GetComponent<Button>().onClick.AddListener(onBtnPlayerHide);
    }

    void OnDestroy()
    {
    }

    public void checkPlayerInfo()
    {
        List<int> seats = RoomInfoMgr.Instance.roomSeats;
        // Example: with seats [5, 0, 7] and curRoomIndex 1, playerID is 0 and the popup hides; if
        // seat 2 now holds 9 while curPlayerID is 7, it hides as well.
        int playerID = curRoomIndex >= 0 && curRoomIndex < seats.Count ? seats[curRoomIndex] : 0;
        if (playerID <= 0 || curPlayerID != playerID)
        {
            onBtnPlayerHide();
        }
        else
        {
            updateAddFriend(curRoomIndex);
        }
    }

    public void setPlayerInfo(int roomIndex, GameObject playerListObj)
    {
        this.curRoomIndex = roomIndex;
        this.playerListObj = playerListObj;


        // A null playerBGObj means Start has not run yet; Start then refreshes with the stored
        // index.
        if (playerBGObj != null)
        {
            updateAddFriend(curRoomIndex);
        }
    }

    // 更新好友按钮状态
    void updateAddFriend(int roomIndex)
    {
        if (roomIndex < 0)
        {
            return;
        }

        //更新playerID
        List<int> seats = RoomInfoMgr.Instance.roomSeats;
        // An index past the end counts as an empty seat, and an empty seat returns without hiding
        // a popup already shown.
        int playerID = roomIndex < seats.Count ? seats[roomIndex] : 0;
        if (playerID <= 0)
        {
            return;
        }

        // Set before the two checks below, since both read the seat from this field.
        lastSeatIndex = roomIndex;

        curPlayerID = playerID;
        
        bool canKick = checkDelPlayer();
        bool canAddFriend = checkAddFriend();
        
        gameObject.SetActive(true);
        // Moves the popup to the end of its siblings so it draws over the other seat entries.
        gameObject.transform.SetAsLastSibling();
        // 为选择的玩家赋值
        setSelectPlayerInfo(playerID);

        // 更新桌位显示
        Sprite sp = canAddFriend ? spNormal : spDisable;
        playerBGObj.transform.Find("bt_addfriend").GetComponent<Image>().sprite = sp;
        SpriteState state = addBtn.spriteState;
        // Highlighted and pressed states get the same sprite so hover or press never shows the
        // enabled look on a greyed button.
        state.highlightedSprite = sp;
        state.pressedSprite = sp;
        addBtn.spriteState = state;

        // Only the image changes; the button stays clickable, and onBtnSeatDel repeats the check.
        delBtn.image.sprite = canKick ? kickoutNormalSprite : spDisable;

        //切换按钮点击回调方法
        addBtn.onClick.RemoveAllListeners();
        delBtn.onClick.RemoveAllListeners();
        addBtn.onClick.AddListener(() => { onBtnAddFriend (playerID); });
        delBtn.onClick.AddListener(() => { onBtnSeatDel(roomIndex); });

        updateSeatTipsPostion(roomIndex);
    }

    // 获取玩家信息
    void setSelectPlayerInfo(int playerID)
    {
        if (playerID <= 0)
        {
            return;
        }
        List<roomPlayerData> playerInfos = RoomInfoMgr.Instance.roomPlayerList;
        roomInfoData roomInfo = RoomInfoMgr.Instance.curRoomInfo;
        int currentPlayerID = KBEngine.KBEngineApp.app.entity_id;

        roomPlayerData player = playerInfos.Find((roomPlayerData info) => { return info.id == playerID; });

        playerName.text = player.name;

        playerName.color = player.id == currentPlayerID ? colorMaster : colorNormal;

        updatePlayerAnim(imgTank.transform, player.tankID);
        // The Image itself draws only for a random tank (tankID 0); other tanks show just the
        // child animation.
        imgTank.enabled = player.tankID == 0;

        // Icons arrive through callbacks, so they may be set after this method returns.
        ResourceHelper.instance.getScoreIcon(player.score, (Sprite sp) =>
        {
            imgScore.sprite = sp;
        });
        ResourceHelper.instance.getCampIcon(player.camp, true, (Sprite sp) =>
        {
            imgCamp.sprite = sp;
        });

        masterObj.SetActive(player.id == roomInfo.ownerID ? true : false);
    }

    void updatePlayerAnim(Transform playerTrans, int tankID)
    {
        if (playerTrans == null)
        {
            return;
        }

        // 获取动画名
        string animStr = null;
        if (tankID > 0)
        {
            // A tankID missing from the table leaves animStr null, so the method returns and the
            // previous animation stays.
            Dictionary<int, object> tankDic = TableDataManager.instance.getTableData("TankDataInfoTable");
            if (tankDic.ContainsKey(tankID))
            {
                TankDataInfo tankInfo = (TankDataInfo)tankDic[tankID];
                animStr = tankInfo.tankAnimotion;
            }
        }
        else
        {   // 随机坦
            animStr = randomTankObj.name; 
        }

        if (string.IsNullOrEmpty(animStr))
        {
            return;
        }
        curAnimStr = animStr;

        // 判断是否下载过
        if (playerTrans.transform.FindChild(animStr) != null)
        {
            return;
        }

        // DestroyImmediate is needed here: Destroy waits for the end of the frame, so childCount
        // would never drop and the loop would not end.
        while (playerTrans.transform.childCount > 0)
        {
            GameObject.DestroyImmediate(playerTrans.transform.GetChild(0).gameObject);
        }

        // 播放随机坦动画
        if (tankID == 0)
        {
            GameObject go = GameObject.Instantiate(randomTankObj);
            go.transform.SetParent(playerTrans);
            go.transform.localPosition = new Vector3(0, -60, -0.01f);
            go.transform.localScale = Vector3.one * 0.9f;
            go.transform.name = animStr;
            // UI layer plus the "Tip" sorting layer make the renderers draw with the popup rather
            // than under it.
            go.layer = LayerMask.NameToLayer("UI");

            Renderer[] renders = go.GetComponents<Renderer>();
            foreach (var render in renders)
            {
                render.sortingLayerName = "Tip";
            }
        }
        // 从bundle 下载坦动画
        else
        {
            // Loaded asynchronously. If the popup switches tank before the callback runs, or the same
            // tank is already placed, the loaded one is dropped.
            ResourceHelper.instance.getTankAnim(animStr, (go) =>
            {
                if (animStr != curAnimStr || playerTrans.FindChild(animStr) != null)
                {
                    GameObject.Destroy(go);
                    return;
                }
                go.transform.SetParent(playerTrans);
                go.transform.localPosition = new Vector3(0, -50, -0.01f);
                go.transform.localScale = new Vector3(80, 80, 1);
                go.transform.name = animStr;
                go.layer = LayerMask.NameToLayer("UI");

                Renderer[] renders = go.GetComponents<Renderer>();
                foreach (var render in renders)
                {
                    render.sortingLayerName = "Tip";
                }
            });
        }
    }
	
    void updateSeatTipsPostion(int roomIndex)
    {
        if (playerListObj == null)
        {
            return;
        }

        GridLayoutGroup grid = playerListObj.transform.GetComponent<GridLayoutGroup>();
        // Assumes four seats per row; seat 6 is column 2, row 1.
        int col = roomIndex % 4;
        int row = roomIndex / 4;

        RectTransform parent = playerListObj.transform.GetComponent<RectTransform>();
        Vector3 parentPos = playerListObj.transform.parent.transform.TransformPoint(0, 0, 0);
        RectTransform ui = playerBGObj.transform as RectTransform;

        // 获取grid的左上角位置
        float posX = parent.anchoredPosition.x - parent.pivot.x * parent.sizeDelta.x;
        float posY = parent.anchoredPosition.y + parent.pivot.y * parent.sizeDelta.y;

        // 位移单元格位置
        posX += (grid.cellSize.x + grid.spacing.x) * col;
        posY -= (grid.cellSize.y + grid.spacing.y) * row;

        // 靠左对齐
        posX -= ui.rect.x;
        posY += ui.rect.y;

        // 自定义偏移值
        posX -= 8;
        posY += 10;

        playerBGObj.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(posX, posY);
    }

    // 点击玩家头像隐藏
    public void onBtnPlayerHide()
    {
        gameObject.SetActive(false);
    }

    bool checkAddFriend()
    {
        List<int> seats = RoomInfoMgr.Instance.roomSeats;

        // get player entityID
        int entityID = KBEngine.KBEngineApp.app.entity_id;
        // lastSeatIndex comes from the last refresh; the seat's current occupant is read again
        // here.
        int playerID = lastSeatIndex < seats.Count ? seats[lastSeatIndex] : 0;
        if (playerID <= 0)
        {
            return false;
        }

        // get roomPlayerData
        List<roomPlayerData> playerInfos = RoomInfoMgr.Instance.roomPlayerList;
        roomPlayerData player = playerInfos.Find((roomPlayerData info) => { return info.id == playerID; });

        // get is friend
        bool isFriend = ChatFriendManager.instance.isFriend(player.DBID);
        // False for an empty seat, the local player's own seat, or someone already a friend by
        // DBID.
        return playerID != entityID && !isFriend;
    }

    bool checkDelPlayer()
    {
        List<int> seats = RoomInfoMgr.Instance.roomSeats;
        roomInfoData roomInfo = RoomInfoMgr.Instance.curRoomInfo;

        // get PlayerID && entityID
        int entityID = KBEngine.KBEngineApp.app.entity_id;
        int playerID = lastSeatIndex < seats.Count ? seats[lastSeatIndex] : 0;
        if (playerID <= 0)
        {
            return false;
        }

        // Depends only on the seat being taken and the local entity owning the room.
        return roomInfo.ownerID == entityID;
    }

    //发送好友验证请求
    public void onBtnAddFriend(int playerID)
    {
        // Checked again at click time, since the seat or friend list may have changed since the
        // button was drawn.
        if (checkAddFriend())
        {
            List<roomPlayerData> roomPlayers = RoomInfoMgr.Instance.roomPlayerList;
            roomPlayerData player = roomPlayers.Find((roomPlayerData info) => { return info.id == playerID; });

            if (player.id > 0)
            {
                // Sends the player's DBID, not the entity id, with 0u as the second argument, then
                // shows a notice that the request is being sent.
                KBEngine.Event.fireIn("addFriend", player.DBID, 0u);
                MsgboxManager.instance.setMsgboxInfo(LocalUtil.getText("Common.Sure"), LocalUtil.getText("Common.Tip"), LocalUtil.getText("Firend.ReadySend"), null, null);
            }
        }

        onBtnPlayerHide();
    }

    // 踢人
    public void onBtnSeatDel(int roomIndex)
    {
        if (checkDelPlayer())
        {
            roomInfoData roomInfo = RoomInfoMgr.Instance.curRoomInfo;

            // get playerID
            List<int> seats = RoomInfoMgr.Instance.roomSeats;
            // The occupant is read when the button is clicked, not when it was bound.
            int playerID = roomIndex < seats.Count ? seats[roomIndex] : 0;

            // remove player
            KBEngine.Event.fireIn("removeSeatPlayer", roomInfo.roomID, roomIndex, playerID);
        }

        onBtnPlayerHide();
    }
}
