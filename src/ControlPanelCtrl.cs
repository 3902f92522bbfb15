/*
 * Runs the in-battle control panel for the local player's tank. Start finds the UI children, hooks
 * press and release handlers on the movement, gun, power and quit buttons, and subscribes to
 * KBEngine events. Update keeps retrying onInit until the main role's PlayerController exists,
 * then refreshes the sliders, wind bars and the minimap player list every frame. Turn events
 * enable or disable input. Holding the power button charges the power slider, and releasing it, or
 * reaching full charge, fires. hasFired, powerState and the three pressed flags are shared between
 * the handlers and the turn and balance callbacks, which release any held input when control ends.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using KBEngine;

public class ControlPanelCtrl : MonoBehaviour
{
    GameObject[] listUseItem = new GameObject[4]; //暂为4种道具

    const int buyItemMax = 4;
    const float smallMapCameraSize = 8f;

    //左上角的坐标参考
    Slider hpSlider;
    /// <summary>
    /// Despite its name, this slider shows the fraction of move distance left this turn, set in
    /// refreshAngleText.
    /// </summary>
    Slider mpSlider;
    Slider spSlider;
    Slider leftWindSlider;
    Slider rightWindSlider;
    Slider spLastSlider;

    //子弹按钮参考
    Button btMainBullet;
    Sprite spriteMainFlag;
    Button btViceBullet;
    Sprite spriteViceFlag;

    //控制按钮的参考
    Button btPower;
    Button btLeft;
    Button btRight;
    Button btUp;
    Button btDown;
    Button btQuit;
    Button btNextTurn;
    Text txtGunAngle;

    /// <summary>
    /// These four stay null until onInit finds the main role, so every handler that uses them
    /// checks for null or isInTurn first.
    /// </summary>
    PlayerController tankController;
    Movable mover;
    Hurter hurter;
    Player player;

    /// <summary>
    /// 0 means idle and 1 means charging. While it is 1, refreshPowerText raises spSlider each
    /// frame.
    /// </summary>
    int powerState = 0;
    /// <summary>
    /// Shown on spLastSlider so the player can see the power used on the previous shot.
    /// </summary>
    float lastPowerRatio = 0f;//上次的蓄力百分比

    bool isInit = false;

    GameObject[] playerObjList= new GameObject[8];
    GameObject miniRadraObj;
    GameObject miniRawObj;
    bool isInTurn = false;

    /// <summary>
    /// These record a button held down when the turn or battle ends, so turnEnd and onBalanceResult
    /// can send the matching release call.
    /// </summary>
    bool isMovePressed = false;
    bool isGunPressed = false;
    bool isPowerPressed = false;
    /// <summary>
    /// Order matters here: initNormalControl must run first, because the listener hookup,
    /// updateUseItem and setButtonEnable use the buttons it finds. initPlayerInfo needs
    /// miniMapTrans and miniRawObj from initMapControl.
    /// </summary>
    void Start()
    {
        initEvent();
        initNormalControl();
        initMapControl();
        loadGunIconSprite();

        EventTriggerListener.Get(btRight.gameObject).onDown = onMoveRightBtnDown;
        EventTriggerListener.Get(btRight.gameObject).onUp = onMoveRightBtnUp;
        EventTriggerListener.Get(btLeft.gameObject).onDown = onMoveLeftBtnDown;
        EventTriggerListener.Get(btLeft.gameObject).onUp = onMoveLeftBtnUp;
        EventTriggerListener.Get(btUp.gameObject).onDown = onGunUpDown;
        EventTriggerListener.Get(btUp.gameObject).onUp = onGunUpUp;
        EventTriggerListener.Get(btDown.gameObject).onDown = onGunDownDown;
        EventTriggerListener.Get(btDown.gameObject).onUp = onGunDownUp;
        EventTriggerListener.Get(btPower.gameObject).onDown = onPowerBtnDown;
        EventTriggerListener.Get(btPower.gameObject).onUp = onPowerBtnUp;
        EventTriggerListener.Get(btQuit.gameObject).onDown = onQuitBtnDown;
        // Only the main bullet button gets a handler; pressing it cycles the selected bullet type.
        EventTriggerListener.Get(btMainBullet.gameObject).onUp = onBtnBulletChange;

        updateUseItem();

        // Input starts disabled, and only turnStart for our own entity turns it on.
        setButtonEnable(false);

        initPlayerInfo();

        // Zero offsets make the loaded tip fill its anchor rectangle inside this panel.
        ResourceLoader.loadUIResource("FriendTip", (go) =>
        {
            RectTransform rt = go.transform as RectTransform;
            rt.SetParent(transform);
            rt.localScale = Vector3.one;
            rt.offsetMax = Vector2.zero;
            rt.offsetMin = Vector2.zero;
        });
    }

    /// <summary>
    /// Each string after "this" is the name of a handler method on this object, so renaming a
    /// handler means changing its string here. OnDestroy removes all of these registrations.
    /// </summary>
    void initEvent()
    {
        KBEngine.Event.registerOut("onGameStart", this, "onGameStart");
        KBEngine.Event.registerOut("eventUseItemRst", this, "onUseItemRst");

        KBEngine.Event.registerOut("turnStart", this, "turnStart");
        KBEngine.Event.registerOut("turnEnd", this, "turnEnd");
        KBEngine.Event.registerOut("onBalanceResult", this, "onBalanceResult");

        KBEngine.Event.registerOut("cameraPos", this, "cameraPos");
    }

    void initNormalControl()
    {
        //控制条
        hpSlider = transform.Find("sl_hp").GetComponent<Slider>();
        mpSlider = transform.Find("sl_mp").GetComponent<Slider>();
        spSlider = transform.Find("sl_sp/sl_sp").GetComponent<Slider>();
        spLastSlider = transform.Find("sl_sp/sl_lastsp").GetComponent<Slider>();
        leftWindSlider = transform.Find("sl_wind/sl_wind_l").GetComponent<Slider>();
        rightWindSlider = transform.Find("sl_wind/sl_wind_r").GetComponent<Slider>();

        btLeft = transform.Find("bg_remote/bt_left").GetComponent<Button>();
        btRight = transform.Find("bg_remote/bt_right").GetComponent<Button>();
        btUp = transform.Find("bg_remote/bt_up").GetComponent<Button>();
        btDown = transform.Find("bg_remote/bt_down").GetComponent<Button>();
        btPower = transform.Find("bg_power/bt_power").GetComponent<Button>();
        txtGunAngle = transform.Find("bg_remote/tank_angle/txt_angle").GetComponent<Text>();

        btQuit = transform.Find("bt_quit").GetComponent<Button>();
        btMainBullet = transform.Find("bt_maingun").GetComponent<Button>();
        spriteMainFlag = transform.Find("bt_maingun/txt_flag").GetComponent<Image>().sprite;
        btViceBullet = transform.Find("bt_vicegun").GetComponent<Button>();
        spriteViceFlag = transform.Find("bt_vicegun/txt_flag").GetComponent<Image>().sprite;

        radraImg = transform.Find("minimap/radraImg").GetComponent<RawImage>();
        radraImg.gameObject.SetActive(false);

        //小地图画布使用的RawImage
        smallMapImg = transform.Find("minimap/RawImage").GetComponent<RawImage>();
        smallMapCenterPos = smallMapImg.GetComponent<RectTransform>().anchoredPosition;
        smallMapSize = smallMapImg.GetComponent<RectTransform>().sizeDelta;

        //道具使用初始化
        for (int i = 0; i < listUseItem.Length; i++)
        {
            //道具按钮
            listUseItem[i] = transform.Find("bt_useitem" + i).gameObject;
        }

        // When item use is off, the slots show their disabled icon and get no click listeners, so
        // they do nothing.
        bool isOpen = ChatFriendManager.instance.getItemUseEnable();     //道具使用是否开启

        if (!isOpen)
        {
            showItemDiasableImg(true);
        }
        else
        {
            showItemDiasableImg(false);
            for (uint i = 0; i < listUseItem.Length; i++)
            {
                // The loop variable is copied into a new local so that each lambda keeps its own
                // slot number; otherwise every listener would see the final value of i.
                uint itemIndex = i;
                listUseItem[i].transform.GetComponent<Button>().onClick.AddListener(() => onBtnUseItem(itemIndex));
                listUseItem[i].SetActive(isOpen);
            }
        }

        btNextTurn = transform.Find("bg_power/bg_next_turn/bt_next_turn").GetComponent<Button>();
        btNextTurn.onClick.AddListener(onNextTurn);
    }

    /// <summary>
    /// Swaps each item slot between its disabled and enabled icon child; exactly one of the two is
    /// active afterwards.
    /// </summary>
    void showItemDiasableImg(bool show)
    {
        for (uint i = 0; i < listUseItem.Length; i++)
        {
            Transform disable = listUseItem[i].transform.FindChild("bg_icon/icon_item_disable");
            Transform enable = listUseItem[i].transform.FindChild("bg_icon/icon_item");
            if (show)
            {
                disable.gameObject.SetActive(true);
                enable.gameObject.SetActive(false);
            }
            else
            {
                disable.gameObject.SetActive(false);
                enable.gameObject.SetActive(true);
            }
        }
    }

    void initMapControl()
    {
        miniMapTrans = transform.FindChild("minimap");
        miniMapTrans.gameObject.SetActive(false);
        minimapSwitchBtn = TransformUtil.findChild<Button>(miniMapTrans, "Button");
        minimapSwitchBtn.onClick.AddListener(onBtnMapSwitch);
        mimimapBtnSprite = minimapSwitchBtn.image.sprite;
        // The normal sprite and the pressed sprite are kept so updateMinimapSwitchBtnState can
        // swap them when the view changes.
        playerBtnSprite = minimapSwitchBtn.spriteState.pressedSprite;

        miniRadraObj = miniMapTrans.FindChild("radraImg").gameObject;
        miniRawObj = miniMapTrans.FindChild("RawImage").gameObject;
    }

    void initPlayerInfo()
    {
        playerInfoTrans = miniMapTrans.FindChild("player_info");

        for (int i = 0; i < playerObjList.Length; i++)
        {
            playerObjList[i] = playerInfoTrans.FindChild("panl_player_info_" + i).gameObject;
        }

        // Sorting on bools with OrderByDescending puts true first, so the order is: self, then
        // teammates, then everyone else by ascending id. updatePlayerInfo uses the same order so
        // its rows line up with these.
        var players = KBEngine.KBEngineApp.app.entities.Values
            .OrderByDescending(a => RoomManager.instance.isSelf(a.id))
            .ThenByDescending(b => RoomManager.instance.isTeamMember(b.id))
            .ThenBy(c => c.id)
            .ToList();
        int tempPlayerIndex = 0;
        foreach (var a in players)
        {
            // An entity with no nameC or playerScore is skipped without using up a row, so the
            // rows stay packed from index 0.
            var nameC = a.getDefinedPropterty("nameC");
            if (nameC == null)
                continue;
            string nameStr = (string)nameC;

            var playerScore = a.getDefinedPropterty("playerScore");

            if (playerScore == null)
                continue;

            int score = (int)((UInt32)playerScore);

            // Copied because the icon callbacks may run later, after tempPlayerIndex has moved on.
            int tempIndex = tempPlayerIndex;
            playerObjList[tempPlayerIndex].transform.FindChild("Text").GetComponent<Text>().text = string.Format(
            RoomManager.instance.getNameColor(a.id), nameStr);
            ResourceHelper.instance.getScoreIcon(score, (sprite) =>
            {
                playerObjList[tempIndex].transform.FindChild("img_score").GetComponent<Image>().sprite = sprite;
            });

            Slider sliHP = playerObjList[tempPlayerIndex].transform.FindChild("bar_blood_B").GetComponent<Slider>();
            sliHP.interactable = false;

            ResourceHelper.instance.getFightImg(RoomManager.instance.getHPbarNameForUI(a.id), (sprite) =>
            {
                TransformUtil.findChild<Image>(playerObjList[tempIndex].transform, "bar_blood_B/Fill Area/Fill").sprite = sprite;
            });

            playerObjList[tempPlayerIndex].SetActive(true);

            tempPlayerIndex++;
        }

        //隐藏其他玩家UI
        for (; tempPlayerIndex < playerObjList.Length; tempPlayerIndex++)
        {
            playerObjList[tempPlayerIndex].SetActive(false);
        }

        playerCountText = TransformUtil.findChild<Text>(miniMapTrans, "Button/Text");

        //关闭小地图气泡显示
        bool showPlayer = false;
        miniRawObj.gameObject.SetActive(!showPlayer);
        playerInfoTrans.gameObject.SetActive(showPlayer);
        updateMinimapSwitchBtnState(false);
        miniMapTrans.gameObject.SetActive(true);

        // updatePlayerInfo does nothing until this is set.
        isInitPlayerInfo = true;
    }

    /// <summary>
    /// Both icons load at the same time. Whichever finishes after onInit redraws the buttons
    /// itself.
    /// </summary>
    void loadGunIconSprite()
    {
        StartCoroutine(loadGunIconSpriteImp(true));
        StartCoroutine(loadGunIconSpriteImp(false));
    }

    /// <summary>
    /// The path is built from the icon name in the tank table entry for this player's tank.
    /// </summary>
    IEnumerator loadGunIconSpriteImp(bool mainGun)
    {
        string spriteName = "Art/UI/Icons/" + getGunSpriteName(mainGun) + ".png";

        ResourceLoader res = new ResourceLoader(spriteName, typeof(Sprite));
        yield return res;

        if (mainGun)
            mainGunSprite = res.resource as Sprite;
        else
            vicGunSprite = res.resource as Sprite;
        // An icon that loads after the buttons were first drawn is drawn again.
        if (isInit)
            showBulletSprite();
    }

    string getGunSpriteName(bool mainGun)
    {
        // Returns an empty name when the player has no tank id (0) or the tank table has no entry
        // for it.
        var selfTankIDC = KBEngineApp.app.player().getDefinedPropterty("tankIDC");
        UInt32 tankTableId = (UInt32)selfTankIDC;
        if (tankTableId == 0)
            return string.Empty;
        var tdTable = TableDataManager.instance.getTableData("TankDataInfoTable");
        if (!tdTable.ContainsKey((int)tankTableId))
            return string.Empty;
        object tableEntry;
        if (tdTable.TryGetValue((int)tankTableId, out tableEntry))
        {
            TankDataInfo tankDataInfo = (TankDataInfo)tableEntry;
            return mainGun ? tankDataInfo.mainGunIcon : tankDataInfo.vicGunIcon;
        }
        return string.Empty;
    }

    void OnDestroy()
    {
        KBEngine.Event.deregisterOut(this);
    }

    /// <summary>
    /// Returns false until the main role and its PlayerController exist, so Update calls it again
    /// every frame until it succeeds. Once it succeeds, it draws the bullet icons and registers
    /// callbackGunAngle for angle updates.
    /// </summary>
    bool onInit()
    {
        GameObject mainRole = RoomManager.instance.getMainRole();
        if (mainRole == null)
            return false;

        tankController = mainRole.GetComponent<PlayerController>();
        if (tankController == null)
            return false;

        player = tankController.GetComponent<Player>();
        hurter = player.GetComponent<Hurter>();
        mover = player.GetComponent<Movable>();

        showBulletSprite();

        tankController.setGunAngleAction(callbackGunAngle);

        return true;
    }

    /// <summary>
    /// The move handlers refuse input once the player has fired this turn, so the tank cannot move
    /// after a shot.
    /// </summary>
    void onMoveRightBtnDown(GameObject go)
    {
        if (tankController == null || !isInTurn)
            return;

        if (hasFired)
            return;

        isMovePressed = true;
        tankController.MoveRightDown();
    }
    void onMoveRightBtnUp(GameObject go)
    {
        if (tankController == null || !isInTurn)
            return;

        if (hasFired)
            return;

        isMovePressed = false;
        tankController.MoveRightUp();
    }

    void onMoveLeftBtnDown(GameObject go)
    {
        if (tankController == null || !isInTurn)
            return;

        if (hasFired)
            return;

        isMovePressed = true;
        tankController.MoveLeftDown();
    }
    void onMoveLeftBtnUp(GameObject go)
    {
        if (tankController == null || !isInTurn)
            return;

        if (hasFired)
            return;

        isMovePressed = false;
        tankController.MoveLeftUp();
    }
    /// <summary>
    /// The gun handlers check canOperatorTank and the gun-angle lock instead of hasFired, so the
    /// angle can still change after firing if those allow it.
    /// </summary>
    void onGunUpDown(GameObject go)
    {
        if (tankController == null || !isInTurn)
            return;
        if (!tankController.canOperatorTank())
            return;

        if (player.isLockGunAngle())
            return;

        isGunPressed = true;
        tankController.GunUpDown();
    }
    void onGunUpUp(GameObject go)
    {
        if (tankController == null || !isInTurn)
            return;
        if (!tankController.canOperatorTank())
            return;

        if (player.isLockGunAngle())
            return;

        isGunPressed = false;
        tankController.GunUpUp();
    }
    void onGunDownDown(GameObject go)
    {
        if (tankController == null || !isInTurn)
            return;
        if (!tankController.canOperatorTank())
            return;

        if (player.isLockGunAngle())
            return;

        isGunPressed = true;
        tankController.GunDownDown();
    }
    void onGunDownUp(GameObject go)
    {
        if (tankController == null || !isInTurn)
            return;
        if (!tankController.canOperatorTank())
            return;

        if (player.isLockGunAngle())
            return;

        isGunPressed = false;
        tankController.GunDownUp();
    }
    /// <summary>
    /// hasFired is set when the press starts, not on release, so once charging begins, moving and
    /// switching bullets are blocked for the rest of the turn.
    /// </summary>
    void onPowerBtnDown(GameObject go)
    {
        if (hasFired)
            return;

        if (player == null || tankController==null || !isInTurn)
            return;
        if (!tankController.canOperatorTank())
            return;
        if (!player.checkFire())
            return;

        isPowerPressed = true;

        hasFired = true;
        powerState = 1;
        // With the power bonus, charging starts at half power. refreshPowerText also keeps the
        // slider at 0.5 or above while the bonus is active.
        if (player.isAddPower())
        {
            spSlider.value = 0.5f;
        }
        else
        {
            spSlider.value = 0f;
        }
        tankController.FireStart();
        KBEngine.Event.fireOut("powerButtonPressed");
    }
    /// <summary>
    /// If auto-fire at full charge already set powerState back to 0, checkFire fails here. The
    /// release then only plays the idle animation and does not fire a second time.
    /// </summary>
    void onPowerBtnUp(GameObject go)
    {
        if (!checkFire())
        {
            KBEngine.Event.fireIn("playAnim", new object[] { "idle" });
            return;
        }

        isPowerPressed = false;

        hasFired = true;
        powerState = 0;
        // The shot's power is the slider's current value, from 0 to 1.
        tankController.Fire(spSlider.value);
        lastPowerRatio = spSlider.value;

        setButtonEnable(false);
    }
    /// <summary>
    /// Requires a charge in progress (powerState 1) as well as our turn and permission to operate
    /// the tank.
    /// </summary>
    bool checkFire()
    {
        if (tankController == null || !isInTurn)
            return false;
        if (!tankController.canOperatorTank())
            return false;
        if (powerState == 0) return false;

        return true;
    }
    void onQuitBtnDown(GameObject go)
    {
        if (tankController == null)
            return;
        KBEngine.Event.fireIn("giveUp");
    }

    /// <summary>
    /// Cycles the bullet type 1 → 2 → 1. Any value above 2 wraps to 1, and a value of 0 becomes 1.
    /// </summary>
    public void onBtnBulletChange(GameObject go)
    {
        if (player == null || !isInTurn)
            return;

        if (hasFired)
            return;

        int newType = player.GetBulletType() + 1;
        if (newType > 2)
            newType = 1;
        player.SetBulletType(newType);
        showBulletSprite();
    }

    /// <summary>
    /// Clearing player and mover makes refreshAngleText and refreshPowerText return early from then
    /// on.
    /// </summary>
    void OnGameEnd()
    {
        spSlider.value = 0f;

        player = null;
        mover = null;
    }

    /// <summary>
    /// RefreshUI runs every frame, even before onInit succeeds. Each part guards against the
    /// references it needs being null.
    /// </summary>
    void Update()
    {
        if (!isInit)
            isInit = onInit();

        RefreshUI();
    }

    void RefreshUI()
    {
        refreshAngleText();
        refreshPowerText();
        refreshWind();

        updatePlayerInfo();
    }

    /// <summary>
    /// Example: leftMoveDist 30 with a maximum of 60 gives a slider value of 0.5. A maximum of 0 is
    /// replaced by 1 so there is no division by zero.
    /// </summary>
    void refreshAngleText()
    {
        if (mover == null)
            return;
        var maxMoveDist = player.getTankAttribute(EnumTankAttribute.EnMoveDist);
        maxMoveDist = maxMoveDist == 0 ? 1 : maxMoveDist;
        mpSlider.value = mover.leftMoveDist / maxMoveDist;
    }
    void refreshPowerText()
    {
        if (player == null || hurter == null)
            return;
        // This method also updates the HP bar, from the hp and maxHP properties of the local
        // KBEngine player entity.
        spLastSlider.value = lastPowerRatio;

        KBEngine.Entity playerEntity = KBEngine.KBEngineApp.app.player();
        if (playerEntity == null) return;
        var hp = playerEntity.getDefinedPropterty("hp");
        if (hp == null)
            return;
        float curHP = (float)hp;
        var maxHP = playerEntity.getDefinedPropterty("maxHP");
        if (maxHP == null)
            return;
        float selfMaxHP = (float)maxHP;

        hpSlider.value = curHP / selfMaxHP;

        if (player.isAddPower())
        {
            if (spSlider.value < 0.5f)
                spSlider.value = 0.5f;
        }

        // The charge rises by half of deltaTime per frame, so charging from 0 to 1 takes about 2
        // seconds, or about 1 second from the 0.5 bonus start. Going past 1 clamps the value to 1,
        // stops charging and fires at full power without waiting for the button release.
        if (powerState == 1)
        {
            var powerRatio = spSlider.value + (Time.deltaTime * 0.5f);
            if (powerRatio > 1f)
            {
                powerRatio = 1f;
                powerState = 0;
                tankController.Fire(powerRatio);
                lastPowerRatio = powerRatio;
            }
            spSlider.value = powerRatio;
        }
    }
    /// <summary>
    /// Wind is scaled by 2.5 onto one of the two sliders. For example, wind 1.25 sets the right
    /// slider to 0.5 and the left to -1; wind -1.25 sets the right slider to 0 and the left to 0.5
    /// - 1 = -0.5.
    /// </summary>
    void refreshWind()
    {
        if (RoomManager.instance.wind >= 0f)
        {
            leftWindSlider.value = -1f;
            rightWindSlider.value = RoomManager.instance.wind / 2.5f;
        }
        else
        {
            rightWindSlider.value = 0f;
            leftWindSlider.value = Mathf.Abs(RoomManager.instance.wind) / 2.5f - 1f;
        }
    }
    /// <summary>
    /// The main button always shows the selected bullet type. For type 2 the icons and flags are
    /// swapped between the two buttons. Any other type leaves the buttons as they are.
    /// </summary>
    void showBulletSprite()
    {
        if (player.GetBulletType() == 1)
        {
            btMainBullet.transform.FindChild("bullet_icon").GetComponent<Image>().sprite = mainGunSprite;
            btViceBullet.transform.FindChild("bullet_icon").GetComponent<Image>().sprite = vicGunSprite;
            btMainBullet.transform.FindChild("txt_flag").GetComponent<Image>().sprite = spriteMainFlag;
            btViceBullet.transform.FindChild("txt_flag").GetComponent<Image>().sprite = spriteViceFlag;
        }
        else if (player.GetBulletType() == 2)
        {
            btMainBullet.transform.FindChild("bullet_icon").GetComponent<Image>().sprite = vicGunSprite;
            btViceBullet.transform.FindChild("bullet_icon").GetComponent<Image>().sprite = mainGunSprite;
            btMainBullet.transform.FindChild("txt_flag").GetComponent<Image>().sprite = spriteViceFlag;
            btViceBullet.transform.FindChild("txt_flag").GetComponent<Image>().sprite = spriteMainFlag;
        }
    }

    public void onGameStart()
    {
    }

    /// <summary>
    /// 选中道具
    /// </summary>
    /// <param name="itemPos"></param>
    public void onBtnUseItem(uint itemPos)
    {
        if (!isInTurn)
            return;

        if (itemPos >= listUseItem.Length)  //超出道具个数
            return;
        var itemDic = ChatFriendManager.instance.getGameUseItems();
        uint useIndex = itemPos;
        if (!itemDic.ContainsKey(useIndex))
            return;
        uint itemType = itemDic[useIndex];

        var itemTable = TableDataManager.instance.getTableData("ItemDataTable");

        if (itemTable.ContainsKey((int)itemType))
        {
            object tableEntry = itemTable[(int)itemType];
            if (tableEntry != null)
            {
                ItemDataInfo itemInfo = (ItemDataInfo)tableEntry;
                Player shooter = tankController.GetComponent<Player>();
                if (shooter != null)
                {
                    //进入发射流程
                    CastSkill castSkill = shooter.GetComponent<CastSkill>();
                    Vector3 shootPoint = castSkill.shootSpot.transform.position;

                    shooter.GetComponent<PlayerController>().requestFire(itemInfo.skillID, shootPoint,
                        castSkill.releaseDir, castSkill.maxPower);

                    //同步信息
                    string posIndex = (useIndex + 1).ToString();
                    KBEngine.Event.fireAll("useItem", posIndex);

                    StatisticsManager.Instance.Use(itemType.ToString(), 1, itemInfo.itemPrice);
                }
            }
        }
    }

    //更新道具使用面板
    void updateUseItem()
    {
        bool isOpen = ChatFriendManager.instance.getItemUseEnable();
        if (!isOpen)     //道具使用未开启
            return;

        var itemDic = ChatFriendManager.instance.getGameUseItems();
        for (int i = 0; i < listUseItem.Length; i++)
        {
            if (!itemDic.Any(a => a.Key == i && a.Value != 0))
            {
                listUseItem[i].transform.FindChild("bg_icon/icon_item").GetComponent<Image>().enabled = false;
            }
        }
        foreach (var item in itemDic)
        {
            if (item.Key < listUseItem.Length && item.Value > 0)
            {
                int index = (int)item.Key;
                Transform itemTrans = listUseItem[index].transform.FindChild("bg_icon/icon_item");
                Image itemImg = itemTrans.GetComponent<Image>();
                ResourceHelper.instance.getItemIcon((int)item.Value, (sp) =>
                {
                    //不同道具 替换图片
                    if (itemImg.sprite != sp)
                    {
                        itemImg.sprite = sp;
                    }
                });
                itemImg.enabled = true;
            }
        }
    }

    /// <summary>
    /// 放技能是否成功回调
    /// </summary>
    /// <param name="itemPos"></param>
    /// <param name="opResult"></param>
    public void onUseItemRst(string itemPos, int opResult)
    {
        if (itemPos.Length > 0)
        {
            uint useIndex = uint.Parse(itemPos);
            ChatFriendManager.instance.delGameUseItems(useIndex - 1);
            updateUseItem();
        }
    }


    /// <summary>
    /// 该回合轮到自己了
    /// </summary>
    public void turnStart(int id)
    {
        // Turn events arrive for every player; only our own entity id starts our turn and clears
        // hasFired.
        if (id == KBEngineApp.app.entity_id)
        {
            isInTurn = true;
            hasFired = false;
            setButtonEnable(true);
        }
    }

    /// <summary>
    /// 该回合轮到别人了
    /// </summary>
    public void turnEnd(int id)
    {
        // Releases whatever was still held before the buttons are disabled. A held power charge is
        // cancelled without firing.
        if (id == KBEngineApp.app.entity_id)
        {
            isInTurn = false;

            if (isMovePressed)
            {
                tankController.MoveLeftUp();
                isMovePressed = false;
            }

            if (isGunPressed)
            {
                tankController.GunUpUp();
                isGunPressed = false;
            }

            if (isPowerPressed)
            {
                powerState = 0;
                isPowerPressed = false;
            }

            setButtonEnable(false);
        }
    }

    /// <summary>
    /// The bullet and item buttons are not covered here; their handlers check isInTurn themselves.
    /// </summary>
    void setButtonEnable(bool enable)
    {
        btPower.interactable = enable;
        btLeft.interactable = enable;
        btRight.interactable = enable;
        btUp.interactable = enable;
        btDown.interactable = enable;
        btQuit.interactable = enable;
        btNextTurn.interactable = enable;
    }

    void onNextTurn()
    {
        KBEngine.Event.fireIn("nextTurn", 0f);   //结束回合
    }

    /// <summary>
    /// Releases held input and locks the controls when the battle result arrives, in the same way
    /// as turnEnd.
    /// </summary>
    public void onBalanceResult(bool isWin, List<object> result)
    {
        if (isMovePressed)
        {
            tankController.MoveLeftUp();
            isMovePressed = false;
        }

        if (isGunPressed)
        {
            tankController.GunUpUp();
            isGunPressed = false;
        }

        if (isPowerPressed)
        {
            powerState = 0;
            isPowerPressed = false;
        }
        setButtonEnable(false);
    }

    /// <summary>
    /// Snaps the radar marker to the minimap's left or right edge when its outer side is within 4
    /// units of that edge. Example: map center x 0, width 200, marker width 20. x = -87 puts the
    /// marker's left side at -97, 3 from the edge at -100, so x becomes -100 + 10 = -90.
    /// </summary>
    Vector2 adjustRadraPos(float x, float y)
    {
        float radraMyWidth = radraImg.GetComponent<RectTransform>().sizeDelta.x;
        float radraTempX = x - radraMyWidth / 2;
        if (x < 0)  //判断左边
        {
            float leftNormalX = smallMapCenterPos.x - smallMapSize.x / 2; //左边的x坐标
            if (Mathf.Abs(radraTempX - leftNormalX) <= 4f)
            {
                x = smallMapCenterPos.x - smallMapSize.x / 2 + radraMyWidth / 2;
            }
        }
        else//判断右边 
        {
            float rightNormalX = smallMapCenterPos.x + smallMapSize.x / 2; //右边的x坐标
            radraTempX = x + radraMyWidth / 2;
            if (Mathf.Abs(radraTempX - rightNormalX) <= 4f)
            {
                x = smallMapCenterPos.x + smallMapSize.x / 2 - radraMyWidth / 2;
            }
        }

        return new Vector2(x, y);
    }

    private RawImage radraImg;//圆圈处理后的图片
    private RawImage smallMapImg;//小地图RAW image

    private Vector3 smallMapCenterPos;//小地图位置
    private Vector2 smallMapSize;//小地图大小

    private float smallMapAspect = 1.75f;//*目前设置参考的小地图大小/屏幕比例
    public void cameraPos(Vector3 pos, float size, float aspect)
    {
    }

    Sprite mainGunSprite;
    Sprite vicGunSprite;

    bool hasFired = false;  //本回合是否开火了
    /// <summary>
    /// The cast truncates toward zero, so 45.9 is shown as "45°".
    /// </summary>
    public void callbackGunAngle(float angle)
    {
        txtGunAngle.text = ((int)angle).ToString() + "°";
    }

    /// <summary>
    /// Time of the last HP refresh; it keeps updatePlayerInfo to at most one HP pass every 0.1
    /// seconds.
    /// </summary>
    float flushPlayerInfoTime;
    public void onBtnMapSwitch()//小地图操作按钮切换
    {
        // If the map image is showing, the panel switches to the player list, and the other way
        // round.
        bool showPlayer = miniRawObj.activeSelf ? true : false;

        miniRawObj.gameObject.SetActive(!showPlayer);
        playerInfoTrans.gameObject.SetActive(showPlayer);

        updateMinimapSwitchBtnState(showPlayer);
    }

    Button minimapSwitchBtn;
    Sprite mimimapBtnSprite;
    Sprite playerBtnSprite;
    /// <summary>
    /// The switch button shows the sprite of the current view and uses the other view's sprite as
    /// its pressed sprite.
    /// </summary>
    void updateMinimapSwitchBtnState(bool showPlayer)
    {
        if (showPlayer)
        {
            minimapSwitchBtn.image.sprite = playerBtnSprite;
            minimapSwitchBtn.spriteState = new SpriteState() { pressedSprite = mimimapBtnSprite };
        }
        else
        {
            minimapSwitchBtn.image.sprite = mimimapBtnSprite;
            minimapSwitchBtn.spriteState = new SpriteState() { pressedSprite = playerBtnSprite };
        }
    }

    Transform miniMapTrans;
    Transform playerInfoTrans;
    Text playerCountText;
    bool isInitPlayerInfo;

    /// <summary>
    /// The living-player count is updated every frame, even while the list is hidden. The HP bars
    /// are only refreshed while the list is active and at least 0.1 seconds have passed since the
    /// last refresh.
    /// </summary>
    void updatePlayerInfo()
    {
        if (!isInitPlayerInfo)
            return;
        if (RoomManager.instance.players == null)
            return;
        var players = RoomManager.instance.players.Values.OrderByDescending(a => RoomManager.instance.isSelf(a.playerID))
            .ThenByDescending(b => RoomManager.instance.isTeamMember(b.playerID))
            .ThenBy(c => c.playerID)
            .ToList();

        //显示小地图存活玩家数量
        playerCountText.text = string.Format("{0}/{1}", players.Count(a => !a.isDie), players.Count);

        if (!playerInfoTrans || !playerInfoTrans.gameObject.activeInHierarchy)
            return;
        if (Time.time - flushPlayerInfoTime < 0.1)
            return;
        flushPlayerInfoTime = Time.time;
        int tempPlayerIndex = 0;
        int aliveCount = 0;
        // Rows are filled in the same self, teammate, id order as initPlayerInfo. A player whose
        // entity lacks hp or maxHP does not use up a row.
        foreach (var p in players)
        {
            var ent = KBEngine.KBEngineApp.app.findEntity(p.playerID);
            var hp = ent.getDefinedPropterty("hp");
            if (hp == null)
                continue;
            float curHP = (float)hp;
            var maxHP = ent.getDefinedPropterty("maxHP");
            if (maxHP == null)
                continue;
            float playerMaxHP = (float)maxHP;

            if (!p.isDie)
                aliveCount++;

            Slider sliHP = playerObjList[tempPlayerIndex].transform.FindChild("bar_blood_B").GetComponent<Slider>();
            sliHP.interactable = false;
            sliHP.value = curHP / playerMaxHP;

            tempPlayerIndex++;
        }
    }
}
