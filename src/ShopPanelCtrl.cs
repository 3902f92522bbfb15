/*
 * Runs a three-tab shop (tanks, items, currency packs), each tab backed by a ScrollGridMgr whose
 * adapter callbacks fill reused cells from table data and the local player entity. Start must call
 * initShopCtrl before the other init methods, because they index the panel and tab arrays it
 * fills. After that, every refresh goes through toggleShopInfo and updateCurShop. Purchases pass a
 * local check on slots and balance, then go out as KBEngine "buyItem" events or to the payment
 * plugin. Server events for pack, gold and diamond changes trigger either a delayed full refresh
 * or a price-colour refresh of the visible cells.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using KBEngine;
using LitJson;
using System.Text;

/// <summary>
/// Holds per-tab caches of sorted IDs and the four bag slots. The grid views read these through the
/// adapter closures installed in the init methods.
/// </summary>
public class ShopPanelCtrl : MonoBehaviour
{

    //隐藏购买坦克
    private const string keyWord_hidebuy = "hidebuy";
    // 背包最大个数
    private const int buyItemMax = 4;

    // 坦克Prefab
    public GameObject tankPrefab;
    // 道具Prefab
    public GameObject itemPrefab;
    // 金币Prefab
    public GameObject goldPrefab;

    // 道具详情
    public GameObject ItemDetailPrefab;

    /// <summary>
    /// Localized "selected" tab sprites, loaded asynchronously in Awake. They stay null until their
    /// load callback runs or when no localized name exists, and updateCurShop then leaves the
    /// selected tab on its normal sprite.
    /// </summary>
    private Sprite spriteItemSelect = null;
    private Sprite spriteTankSelect = null;
    private Sprite spriteGoldSelect = null;

    /// <summary>
    /// 按钮置灰的资源
    /// </summary>
    public Material taskMaterial;

    //当前打开的页面index
    private ShopTabType currentTab;
    //storeTypeObj[0]:tank,[1]:item,[2]:gold
    private GameObject[] storeTypeObj = new GameObject[(int)ShopTabType.ShopTabType_max];
    //typeTabObj[0]:tank,[1]:item,[2]:gold
    private GameObject[] typeTabObj = new GameObject[(int)ShopTabType.ShopTabType_max];
    // active大小图位置下的图片
    private Sprite[] spriteNormal = new Sprite[(int)ShopTabType.ShopTabType_max];

    #region 坦克处理 变量
    //隐藏已购坦克
    private Toggle toggleHideTank;
    //坦克节点内容
    private GameObject tankScrollContent = null;
    /// <summary>
    /// Tank grid. Its adapter maps a cell index to a tank through updateTankCell, so its cellsCount
    /// must match the number of tanks shown in the current hide mode.
    /// </summary>
    public ScrollGridMgr scrollTankView;
    //已购坦克列表
    private List<int> ownerTankList = new List<int>();
    //坦克ID列表
    private List<int> tankIDList = new List<int>();

    //坦克的Prefab
    private GameObject tankAttrObj = null;
    /// <summary>
    /// Instantiated once by onBtnTankDetail when no "shop_tank_attr" panel already exists under the
    /// tip root.
    /// </summary>
    public GameObject tankAttrPrefab;
    // 隐藏已购坦克
    private bool bHideBuyTank = false;
    #endregion

    #region 道具处理 变量
    //道具栏上的道具信息
    private BuyedItemInfo[] listBuyedItem = new BuyedItemInfo[buyItemMax];
    //道具列表
    private Dictionary<int, object> itemDataObj = new Dictionary<int, object>();
    /// <summary>
    /// Item grid. Its cell count equals itemIDList.Count, and onUpdateItem reads itemIDList by the
    /// same index.
    /// </summary>
    public ScrollGridMgr scrollItemView;

    /// <summary>
    /// Item IDs sorted ascending. Filled together with itemDataObj by loadItemData.
    /// </summary>
    private List<int> itemIDList = new List<int>();

    //是否自动购买
    private Toggle toggleAutoBuy;
    // session缓存
    private bool isCheckAutoBuy = false;
    #endregion

    #region 金币处理 变量
    // 金币ScrollView
    private GameObject goldScrollContent = null;
    // 金币GridScrollView控件
    public ScrollGridMgr scrollGoldView;
    // 金币列表
    private List<int> goldIDList = new List<int>();
    #endregion

    /// <summary>
    /// Starts the localized sprite loads early so they have the most time to finish before the
    /// first tab is shown.
    /// </summary>
    void Awake()
    {
        loadLocalImage();
    }

    void Start()
    {
        // KBEngine looks these handlers up by method name. Renaming onPackChange, onRefreshDiamond
        // or onRefreshGold without updating these strings stops the events from arriving.
        KBEngine.Event.registerOut("eventPackChange", this, "onPackChange");
        KBEngine.Event.registerOut("onRefreshDiamond", this, "onRefreshDiamond");
        KBEngine.Event.registerOut("onRefreshGold", this, "onRefreshGold");


        // Order matters: initShopCtrl fills storeTypeObj and typeTabObj, and the tank, item and
        // gold init methods read storeTypeObj by index.
        initShopCtrl();
        initTankCtrl();
        initItemCtrl();
        initGoldCtrl();

        // Shows whichever tab was last requested. A caller may set currentTab through
        // toggleShopInfo before Start runs, and that early call returns at its guard without
        // drawing anything.
        toggleShopInfo(currentTab);
    }

    void OnEnable()
    {
        // Cancels any delayed refresh or delayed message box left over from an earlier activation.
        StopAllCoroutines();
    }

    /** 打开商城
     * iType:选中的状态
     */
    public void toggleShopInfo(ShopTabType iType, float verticalNormalizedPosition = 1)
    {
        // The tab is recorded even when the guard below returns, so a request made before
        // initialization takes effect when Start calls this method again.
        currentTab = iType;
        // storeTypeObj is allocated at field initialization, so its length is never zero. In
        // practice this checks whether initShopCtrl has run yet.
        if (storeTypeObj.Length == 0 || storeTypeObj[0] == null)
        {
            return;
        }

        // 1 is the top of a Unity ScrollRect and 0 is the bottom. onDelayFlush passes the previous
        // position to keep the view in place.
        setScrollRectVerticalPosition(iType, verticalNormalizedPosition);

        updateCurShop();
    }

    /// <summary>
    /// Tab-button handler. Unlike toggleShopInfo, it ignores a click on the tab that is already
    /// open, so the list does not jump back to the top.
    /// </summary>
    public void onBtnShopItem(ShopTabType iType)
    {
        if (storeTypeObj.Length == 0 || storeTypeObj[0] == null)
        {
            return;
        }
        if (currentTab == iType)
        {
            return;
        }

        currentTab = iType;
        setScrollRectVerticalPosition(iType, 1f);
        updateCurShop();
    }

    /** 更新 当前标签页
    */
    private void updateCurShop()
    {
        // Shows only the current tab's panel and resets every other tab button to the sprite
        // captured in initShopCtrl. The tab-specific branch below then applies the selected sprite
        // and refreshes that tab's list.
        for (ShopTabType iType = ShopTabType.ShopTabType_tank; iType < ShopTabType.ShopTabType_max; iType++)
        {
            if ((int)iType >= storeTypeObj.Length)
            {
                break;
            }
            storeTypeObj[(int)iType].SetActive(iType == currentTab);
            if (iType != currentTab)
            {
                typeTabObj[(int)iType].GetComponent<Image>().sprite = spriteNormal[(int)iType];
            }
        }
        if (currentTab == ShopTabType.ShopTabType_tank)
        {
            if (spriteTankSelect != null)
            {
                typeTabObj[(int)currentTab].GetComponent<Image>().sprite = spriteTankSelect;
            }

            updateTankList();
        }
        else if (currentTab == ShopTabType.ShopTabType_item)
        {
            if (spriteItemSelect != null)
            {
                typeTabObj[(int)currentTab].GetComponent<Image>().sprite = spriteItemSelect;
            }
            updateItemPanel();
        }
        else if (currentTab == ShopTabType.ShopTabType_gold)
        {
            if (spriteGoldSelect != null)
            {
                typeTabObj[(int)currentTab].GetComponent<Image>().sprite = spriteGoldSelect;
            }
            updateGoldList();
        }
    }

    /// <summary>
    /// Includes inactive children, so the position can be set on a panel that updateCurShop has not
    /// yet activated.
    /// </summary>
    private void setScrollRectVerticalPosition(ShopTabType type, float verticalNormalizedPosition)
    {
        ScrollRect scrollRect = storeTypeObj[(int)type].GetComponentInChildren<ScrollRect>(true);
        if (scrollRect != null)
        {
            scrollRect.verticalNormalizedPosition = verticalNormalizedPosition;
        }
    }

    /** 隐藏已购买坦克
    */
    public void onToggleHideTank(bool isOn)
    {
        // Stored as "1" or "0" under keyWord_hidebuy. initTankCtrl parses it back with int.Parse
        // on the next start.
        bHideBuyTank = isOn;
        string strFlag = bHideBuyTank ? "1" : "0";
        PlayerPrefs.SetString(keyWord_hidebuy, strFlag);
        updateTankList();
        // The number of cells changes when the filter flips, so the old scroll offset would point
        // into a different list.
        setScrollRectVerticalPosition(ShopTabType.ShopTabType_tank, 1f);
    }

    /** 读取坦克数据
    */
    private void loadTankData()
    {
        // Built once per component. Later calls reuse the cached list even if the tables change.
        if (tankIDList.Count > 0)
        {
            return;
        }
        tankIDList.Clear();

        // Collects the distinct tankGroup values and sorts them ascending. Tanks are then appended
        // group by group. For example, groups {3, 1} give all group-1 tanks first, then all
        // group-3 tanks. Within a group the order follows the table dictionary's enumeration, and
        // tanks with no TankDataBuyTable entry are left out.
        List<int> tankGroupList = new List<int>();
        Dictionary<int, object> tankDatas = TableDataManager.instance.getTableData("TankDataInfoTable");
        foreach (KeyValuePair<int, System.Object> pair in tankDatas)
        {
            TankDataInfo tankInfo = (TankDataInfo)pair.Value;
            if (!tankGroupList.Exists(id => { return id == tankInfo.tankGroup; }))
            {
                tankGroupList.Add(tankInfo.tankGroup);
            }
        }
        tankGroupList.Sort();

        Dictionary<int, object> tankBuyDatas = TableDataManager.instance.getTableData("TankDataBuyTable");
        foreach (int group in tankGroupList)
        {
            foreach (KeyValuePair<int, object> pair in tankDatas)
            {
                TankDataInfo tankInfo = (TankDataInfo)pair.Value;
                if (group != tankInfo.tankGroup)
                {
                    continue;
                }
                if (tankBuyDatas.ContainsKey(tankInfo.tankID))
                {
                    tankIDList.Add(tankInfo.tankID);
                }
            }
        }
    }

    /** 更新已拥有坦克列表
    */
    private void updateOwnerTank()
    {
        // Rebuilt from scratch each time. When the local player entity is not yet in the entity
        // map, the list stays empty and every tank is treated as not owned.
        ownerTankList.Clear();
        if (KBEngineApp.app.entities.ContainsKey(KBEngineApp.app.entity_id))
        {
            KBEngine.Player player = (KBEngine.Player)KBEngineApp.app.entities[KBEngineApp.app.entity_id];
            foreach (Dictionary<string, System.Object> tankInfo in player.tanks.Values)
            {
                // The boxed value is a UInt32, and unboxing must name that exact type before it is
                // converted to int.
                int iTankID = (int)(System.UInt32)tankInfo["tankID"];
                ownerTankList.Add(iTankID);
            }
        }
    }

    /** 判断坦克是否已拥有
    */
    public bool isOwnerTank(int tankID)
    {
        bool isOwner = ownerTankList.Exists(id => { return id == tankID; });
        return isOwner;
    }

    /** 更新坦克列表
    */
    private void updateTankList()
    {
        loadTankData();
        // The owned count is compared before and after the refresh. When nothing is hidden, buying
        // a tank keeps the same cell count but changes what each cell shows, so the grid still has
        // to reload.
        int iOldCount = ownerTankList.Count;
        updateOwnerTank();
        bool bReload = iOldCount != ownerTankList.Count;

        // When hiding owned tanks, the cell count is the listed tanks the player does not own; owned
        // tanks that are not for sale (no buy entry) are not in tankIDList and do not count.
        int iTankCount = bHideBuyTank ? tankIDList.FindAll(id => !isOwnerTank(id)).Count : tankIDList.Count;
        if (iTankCount < 0)
        {
            iTankCount = 0;
        }

        // reloadData runs only when the owned count or the cell count changed. updateCellGrids
        // runs on every call.
        int cellsCount = scrollTankView.cellsCount;
        scrollTankView.cellsCount = iTankCount;
        bReload |= cellsCount != scrollTankView.cellsCount;
        if (bReload)
        {
            scrollTankView.reloadData();
        }
        scrollTankView.updateCellGrids();
    }

    /** 更新坦克Cell
    */
    private void updateTankCell(GameObject node, int idx)
    {
        // Cells are reused. This fills a cell for whichever tank currently maps to idx and returns
        // early, leaving the cell as it was, when no tank maps to it.
        if (node == null || idx < 0)
        {
            return;
        }

        int iTankID = 0;
        if (bHideBuyTank)
        {
            // In hide mode, idx counts only unowned tanks. For example, with tankIDList [101, 102,
            // 103] and 102 owned, idx 0 maps to 101 and idx 1 maps to 103. An idx past the last
            // unowned tank leaves iTankID at 0.
            int cellIdx = 0;
            for (int i = 0; i < tankIDList.Count; i++)
            {
                if (ownerTankList.Exists(id => { return id == tankIDList[i]; }))
                {
                    continue;
                }

                if (idx == cellIdx)
                {
                    iTankID = tankIDList[i];
                    break;
                }
                cellIdx++;
            }
        }
        else
        {
            iTankID = idx < tankIDList.Count ? tankIDList[idx] : 0;
        }
        if (iTankID == 0)
        {
            return;
        }

        Dictionary<int, System.Object> tankBuyDatas = TableDataManager.instance.getTableData("TankDataBuyTable");
        bool isOwner = isOwnerTank(iTankID);
        if (bHideBuyTank && isOwner)
        {
            return;
        }
        if (!tankBuyDatas.ContainsKey(iTankID))
        {
            return;
        }

        tankDataBuyInfo info = (tankDataBuyInfo)tankBuyDatas[iTankID];

        Image imgName = node.transform.FindChild("img_name").GetComponent<Image>();
        // Sprites load asynchronously. A load is skipped when the cell already shows a sprite with
        // the wanted name, which avoids reloading while the list scrolls.
        if (imgName.sprite == null || imgName.sprite.name != info.imgName)
        {
            ResourceHelper.instance.getTankNameImg(info.imgName, (Sprite sp) =>
            {
                imgName.sprite = sp;
            });
        }

        Image imgBGName = node.transform.FindChild("img_iconBG").GetComponent<Image>();
        // Owned tanks use activeBG and unowned tanks use deactBG.
        string sBGName = isOwner ? info.activeBG : info.deactBG;
        if (imgBGName.sprite == null || imgBGName.sprite.name != sBGName)
        {
            ResourceHelper.instance.getTankBG(isOwner ? info.activeBG : info.deactBG, (Sprite sp) =>
            {
                imgBGName.sprite = sp;
            });
        }

        // 显示坦克
        GameObject goTank = node.transform.FindChild("img_tank").gameObject;
        Image tankImage = goTank.GetComponent<Image>();
        // The static icon starts hidden. Owned tanks show the animation child instead, and unowned
        // tanks re-enable the icon once the disabled-state sprite is ready.
        tankImage.enabled = false;
        if (isOwner)
        {
            updateTankAnim(goTank, info.anim);
        }
        else
        {
            // Removes any animation left from an owned tank that this reused cell showed earlier.
            while (goTank.transform.childCount > 0)
            {
                DestroyImmediate(goTank.transform.GetChild(0).gameObject);
            }

            if (tankImage.sprite == null || tankImage.sprite.name != info.iconDisable)
            {
                ResourceHelper.instance.getTankIcon(info.iconDisable, (Sprite sp) =>
                {
                    tankImage.sprite = sp;
                    tankImage.enabled = true;
                });
            }
            else if (!tankImage.enabled)
            {
                tankImage.enabled = true;
            }

            // 显示价格
            GameObject goPrice = node.transform.FindChild("img_price_bg/txt_price").gameObject;
            // Priced in diamonds, so the text turns red when the player's "cash" is below the
            // price.
            goPrice.GetComponent<Text>().text = getPriceText(info.price, PriceType.PriceType_diamond);
        }

        // 点击事件
        node.GetComponent<Button>().onClick.RemoveAllListeners();
        node.GetComponent<Button>().onClick.AddListener(() =>
        {
            onBtnTankDetail(info.tankID);
        });

        // 未拥有时显示价格
        node.transform.FindChild("img_price_bg").gameObject.SetActive(!isOwner);

        // 显示界面
        node.SetActive(true);
    }

    /// <summary>
    /// Puts a tank animation object, named after strAnim, as the only child of go. The static Image
    /// is cleared so only the animation shows.
    /// </summary>
    private void updateTankAnim(GameObject go, string strAnim)
    {
        if (go == null || strAnim.Length == 0)
        {
            return;
        }

        go.GetComponent<Image>().enabled = false;
        go.GetComponent<Image>().sprite = null;

        // An existing child with this name means the animation is already in place, so nothing is
        // reloaded or destroyed.
        Transform goFindAnim = go.transform.FindChild(strAnim);
        if (goFindAnim != null)
        {
            return;
        }
        while (go.transform.childCount > 0)
        {
            DestroyImmediate(go.transform.GetChild(0).gameObject);
        }

        ResourceHelper.instance.getTankAnim(strAnim, (GameObject goTank) =>
        {
            // Checked again inside the callback because the cell may have received the same
            // animation from another load while this one was pending. Any other children are then
            // cleared so only one animation remains.
            Transform goFindAnimOnLoad = go.transform.FindChild(strAnim);
            if (goFindAnimOnLoad != null)
            {
                return;
            }
            while (go.transform.childCount > 0)
            {
                DestroyImmediate(go.transform.GetChild(0).gameObject);
            }

            goTank.transform.SetParent(go.transform);
            // Naming the child after strAnim lets the early-return checks above recognize it on
            // the next refresh.
            goTank.transform.name = strAnim;
            goTank.transform.localPosition = new Vector3(0f, -50f, -0.01f);
            goTank.transform.localScale = new Vector3(95, 95, 1);
            goTank.layer = LayerMask.NameToLayer("UI");
            SpriteRenderer sr = goTank.GetComponentInChildren<SpriteRenderer>();
            sr.sharedMaterial = taskMaterial;
        });
    }

    /** 点击坦克详情
    */
    public void onBtnTankDetail(int tankID)
    {
        // The first call finds an existing "shop_tank_attr" panel under the tip root or
        // instantiates the prefab, then shows it. Later calls flip the cached panel's active state
        // and pass the new tank ID either way.
        if (this.tankAttrObj == null)
        {
            Transform transTipUIRoot = UIManager.instance.getTipUIRoot();
            if (transTipUIRoot.Find("shop_tank_attr") != null)
            {
                this.tankAttrObj = transTipUIRoot.Find("shop_tank_attr").gameObject;
            }
            else
            {
                this.tankAttrObj = GameObject.Instantiate(tankAttrPrefab);
                this.tankAttrObj.name = tankAttrPrefab.name;
            }

            this.tankAttrObj.transform.SetParent(transTipUIRoot);
            this.tankAttrObj.transform.localPosition = new Vector3(0, 0f, -1.03f);
            this.tankAttrObj.transform.localScale = Vector3.one;
            this.tankAttrObj.SetActive(true);
            this.tankAttrObj.GetComponent<ShoptankAttrPanelCtrl>().showTankAttr(tankID);
        }
        else
        {
            bool isActive = this.tankAttrObj.activeSelf;
            this.tankAttrObj.SetActive(!isActive);
            this.tankAttrObj.GetComponent<ShoptankAttrPanelCtrl>().showTankAttr(tankID);
        }
    }

    /** 读取道具数据
    */
    private void loadItemData()
    {
        // Loads once. After that, both the item dictionary and the sorted ID list are served from
        // cache.
        if (itemDataObj.Count > 0 && itemIDList.Count > 0)
        {
            return;
        }
        itemDataObj.Clear();
        itemIDList.Clear();
        // itemDataObj becomes the dictionary returned by the table manager for "ItemDataTable".
        // itemIDList holds its keys sorted ascending.
        itemDataObj = TableDataManager.instance.getTableData("ItemDataTable");
        foreach (KeyValuePair<int, System.Object> pair in itemDataObj)
        {
            itemIDList.Add(pair.Key);
        }
        itemIDList.Sort();
    }

    /** 更新道具面板
    */
    public void updateItemPanel()
    {
        // Loads on first use. The cell count is then synced, with a full reload only when it
        // changed.
        if (itemIDList.Count == 0)
        {
            loadItemData();
        }

        int cellsCount = this.scrollItemView.cellsCount;
        this.scrollItemView.cellsCount = this.itemIDList.Count;
        if (this.scrollItemView.cellsCount != cellsCount)
        {
            this.scrollItemView.reloadData();
        }
        this.scrollItemView.updateCellGrids();

        // Updates the four bag slots from the player's current in-game items whenever the item tab
        // is refreshed.
        updatePackItem();

        // The auto-buy toggle is synced from ChatFriendManager only on the first item-tab refresh
        // in this component's lifetime.
        if (!isCheckAutoBuy)
        {
            isCheckAutoBuy = true;
            this.checkAutobuy();
        }
    }

    /** 刷新道具条目
    */
    private void onUpdateItem(GameObject item, int idx)
    {
        // Called by the item grid's adapter for each visible cell. An index outside itemIDList, or
        // an ID missing from the data, leaves the cell unchanged.
        if (idx < 0 || idx >= itemIDList.Count)
        {
            return;
        }

        int iItemID = itemIDList[idx];
        if (!itemDataObj.ContainsKey(iItemID))
        {
            return;
        }
        ItemDataInfo info = (ItemDataInfo)itemDataObj[iItemID];

        // 设置价格
        GameObject goPrice = item.transform.FindChild("txt_price").gameObject;
        // Gold price, shown in red when the player's "money" is below it.
        goPrice.GetComponent<Text>().text = getPriceText(info.itemPrice, PriceType.PriceType_gold);

        // 设置信息按钮
        item.transform.FindChild("bt_info").GetComponent<Button>().onClick.RemoveAllListeners();
        item.transform.FindChild("bt_info").GetComponent<Button>().onClick.AddListener(() =>
        {
            onBtnItemDetail(info.itemID);
        });

        item.GetComponent<Button>().onClick.RemoveAllListeners();
        item.GetComponent<Button>().onClick.AddListener(() =>
        {
            onBtnBuyItem(info.itemID);
        });

        // Added only once per cell object, so reused cells do not stack scale components.
        if (item.GetComponent<ButtonScale>() == null)
        {
            item.AddComponent<ButtonScale>();
        }

        Image img = item.transform.FindChild("icon_props").GetComponent<Image>();
        if (img.sprite == null || img.sprite.name != info.strIcon)
        {
            // Hidden until the new icon arrives, so a reused cell never shows the previous item's
            // icon.
            img.enabled = false;
            ResourceHelper.instance.getItemIcon(info.strIcon, (Sprite sp) =>
            {
                img.sprite = sp;
                img.enabled = true;
            });
        }
    }

    /** 判断玩家钱是否足够
    */
    public string getPriceText(double money, PriceType moneyType = PriceType.PriceType_gold)
    {
        // N0 rounds to a whole number and inserts group separators for the current culture.
        string sText = string.Format("{0:N0}", money);
        if (moneyType == PriceType.PriceType_none)
        {
            // Plain quantity with no currency and no colour, as used for the gold tab's amount
            // received.
            return sText.Replace(",", "<color=#00000000>'</color>");
        }
        else if (moneyType == PriceType.PriceType_rmb)
        {
            // Real-money prices use two decimals and a currency symbol chosen by the language
            // setting. Affordability is not checked.
            sText = string.Format("{0:N2}", money);
            string sRMB = GlobalConfig.instance.Language == LanguageType.en_US ? "$" : "￥";
            return sRMB + sText.Replace(",", "<color=#00000000>'</color>");
        }

        ulong curMoney = 0;
        if (moneyType == PriceType.PriceType_gold)
        {
            curMoney = (ulong)KBEngineApp.app.player().getDefinedPropterty("money");
        }
        else
        {
            curMoney = (ulong)KBEngineApp.app.player().getDefinedPropterty("cash");
        }
        if (curMoney >= money)
        {
            return "<color=#FFFFFFFF>" + sText.Replace(",", "<color=#00000000>'</color>") + "</color>";
        }
        return "<color=#FF0000FF>" + sText.Replace(",", "<color=#00000000>'</color>") + "</color>";
    }

    //同步背包道具显示
    private void updatePackItem()
    {
        // The returned map runs from slot index to item ID. Slots outside 0..buyItemMax-1 and
        // entries with item ID 0 are ignored.
        Dictionary<uint, uint> mapItem = ChatFriendManager.instance.getGameUseItems();
        for (int i = 0; i < listBuyedItem.Length; i++)
        {
            // Every slot is cleared first, so a slot missing from the map ends up empty in the
            // final loop below.
            listBuyedItem[i].itemID = 0;
        }
        foreach (KeyValuePair<uint, uint> pair in mapItem)
        {
            if (pair.Key < listBuyedItem.Length && pair.Value > 0)
            {
                uint iItemID = pair.Value;
                uint keyID = pair.Key;
                if (listBuyedItem[keyID].itemID == iItemID)
                {
                    continue;
                }

                if (itemDataObj.ContainsKey((int)iItemID))
                {
                    System.Object itemData = itemDataObj[(int)iItemID];
                    if (itemData == null)
                    {
                        continue;
                    }
                    ItemDataInfo info = (ItemDataInfo)itemData;

                    Image img = listBuyedItem[keyID].go.GetComponent<Image>();
                    if (img.sprite == null || img.sprite.name != info.strIcon)
                    {
                        // The slot becomes visible only once its icon has loaded.
                        System.Action<Sprite> cb = (Sprite sp) =>
                        {
                            img.sprite = sp;
                            listBuyedItem[keyID].go.SetActive(true);
                        };
                        ResourceHelper.instance.getItemIcon(info.strIcon, cb);
                    }
                    listBuyedItem[keyID].itemID = iItemID;
                }
            }
        }
        // Empty slots lose their sprite and are hidden. Their itemID of 0 is also what
        // checkBuyItem counts as a free slot.
        for (int i = 0; i < listBuyedItem.Length; i++)
        {
            if (listBuyedItem[i].itemID == 0)
            {
                listBuyedItem[i].go.GetComponent<Image>().sprite = null;
                listBuyedItem[i].go.SetActive(false);
            }
        }
    }

    /** 打开道具预览
    */
    public void onBtnItemDetail(uint itemID)
    {
        updateItemDetail(itemID);
    }

    /** 打开背包道具预览
    */
    public void onBtnItemBuyedDetail(uint btnID)
    {
        if (btnID < 0 || btnID >= buyItemMax)
        {
            return;
        }
        updateItemDetail(listBuyedItem[btnID].itemID);
    }

    /// <summary>
    /// Reuses an ItemDetailCtrl already under the tip UI, or instantiates one there.
    /// SetAsLastSibling makes Unity UI draw it after its siblings, on top of them.
    /// </summary>
    private void updateItemDetail(uint itemID)
    {
        GameObject goDetail = null;
        ItemDetailCtrl ctrl = UIManager.instance.getPanelInTip<ItemDetailCtrl>();
        if (ctrl != null)
        {
            goDetail = ctrl.gameObject;
        }
        else
        {
            goDetail = GameObject.Instantiate(ItemDetailPrefab);
            goDetail.name = ItemDetailPrefab.name;
            goDetail.transform.SetParent(UIManager.instance.getTipUIRoot());
            goDetail.transform.localPosition = Vector3.zero;
            goDetail.transform.localScale = Vector3.one;
            goDetail.transform.SetAsLastSibling();
        }

        goDetail.GetComponent<ItemDetailCtrl>().setCurItem(itemID);
    }

    /** 获取道具信息
    */
    private System.Object getItemInfo(ShopTabType itemType, int itemID)
    {
        if (itemType == ShopTabType.ShopTabType_tank)
        {
            Dictionary<int, object> tanks = TableDataManager.instance.getTableData("TankDataBuyTable");
            if (tanks.ContainsKey(itemID))
            {
                return tanks[itemID];
            }
        }
        else if (itemType == ShopTabType.ShopTabType_item)
        {
            if (itemDataObj.Count == 0)
            {
                itemDataObj = TableDataManager.instance.getTableData("ItemDataTable");
            }
            if (itemDataObj.ContainsKey(itemID))
            {
                return itemDataObj[itemID];
            }
        }
        else if (itemType == ShopTabType.ShopTabType_gold)
        {
            Dictionary<int, object> golds = TableDataManager.instance.getTableData("ResDataBuyTable");
            if (golds.ContainsKey(itemID))
            {
                return golds[itemID];
            }
        }
        return null;
    }

    /** 点击购买道具
    */
    public void onBtnBuyItem(uint itemID)
    {
        // A purchase goes out only when a bag slot is free and the balance covers the price.
        // checkBuyItem shows the relevant message box when it does not.
        if (!this.checkBuyItem(itemID))
        {
            return;
        }
        onReallyBuyItem(itemID);
    }

    /** 真正购买道具
    * itemID:道具ID
    * useCash:是否使用钻购买
    */
    public bool onReallyBuyItem(uint itemID, uint useCash = 0, ShopTabType buyType = ShopTabType.ShopTabType_item)
    {
        //buyItem (道具ID，是否用钻购买， 道具购买类型)
        KBEngine.Event.fireIn("buyItem", itemID, useCash, (uint)buyType);

        // Only gold-tab and tank purchases are recorded for statistics.
        if (buyType == ShopTabType.ShopTabType_gold || buyType == ShopTabType.ShopTabType_tank)
        {
            //统计引导购买的数据
            StatisticsManager.Instance.Buy(itemID, 1, buyType);
        }
        return true;
    }

    #region 处理已购买道具详情
    /** 售卖道具
    * btnID:选中背包第几个道具
    */
    public void onBtnSellItem(uint btnID)
    {
        // The server event takes a 1-based slot number, so UI slot 0 is sent as 1. Nothing is sent
        // for an empty slot.
        uint iItemIdx = btnID + 1;
        if (listBuyedItem[btnID].itemID > 0)
        {
            KBEngine.Event.fireIn("sellItem", iItemIdx);
        }
    }
    #endregion

    /** 检查购买道具
    */
    private bool checkBuyItem(uint itemID)
    {
        // Counts occupied slots. With all buyItemMax (4) slots filled, a "bag full" message is
        // shown and the purchase stops.
        int iOnwItemCount = 0;
        for (int i = 0; i < listBuyedItem.Length; i++)
        {
            if (listBuyedItem[i].itemID > 0)
            {
                iOnwItemCount++;
            }
        }

        if (iOnwItemCount >= listBuyedItem.Length)
        {
            MsgboxManager.instance
                .setMsgboxInfo(LocalUtil.getText("Common.Sure"), LocalUtil.getText("Shop.ItemFull")
                , LocalUtil.getText("Shop.BuyItem", listBuyedItem.Length));

            return false;
        }


        return checkBuyMoney(ShopTabType.ShopTabType_item, (int)itemID);
    }

    /** 检查购买金额
    */
    private bool checkBuyMoney(ShopTabType itemType, int itemID)
    {
        System.Object obj = getItemInfo(itemType, itemID);
        if (obj == null)
        {
            return false;
        }

        uint itemPrice = 0;
        PriceType moneyType = PriceType.PriceType_gold;
        if (itemType == ShopTabType.ShopTabType_item)
        {
            ItemDataInfo info = (ItemDataInfo)obj;
            itemPrice = info.itemPrice;
        }
        else if (itemType == ShopTabType.ShopTabType_tank)
        {
            tankDataBuyInfo info = (tankDataBuyInfo)obj;
            itemPrice = info.price;
            moneyType = PriceType.PriceType_diamond;
        }
        else if (itemType == ShopTabType.ShopTabType_gold)
        {
            resDataBuyInfo info = (resDataBuyInfo)obj;
            itemPrice = (uint)info.price;
            moneyType = (PriceType)(info.buyType == 1 ? PriceType.PriceType_rmb : PriceType.PriceType_diamond);
        }

        ulong curMoney = 0;
        if (moneyType == PriceType.PriceType_rmb)
        {
            // Real-money purchases skip the balance check. The payment flow itself handles the
            // charge.
            return true;
        }
        else if (moneyType == PriceType.PriceType_gold)
        {
            curMoney = (ulong)KBEngineApp.app.player().getDefinedPropterty("money");
        }
        else
        {
            curMoney = (ulong)KBEngineApp.app.player().getDefinedPropterty("cash");
        }
        if (itemPrice > curMoney)
        {
            // For items, the missing gold is offered as a diamond purchase. For example, with a
            // price of 1000 and a balance of 750, the 250 missing gold cost goldToDiamond(250) =
            // 30 diamonds, and confirming calls onCallBackBuyDiamond.
            ulong iNeedGold = itemPrice - curMoney;
            ulong diamondNum = 0;
            if (itemType == ShopTabType.ShopTabType_item)
            {
                diamondNum = goldToDiamond(iNeedGold);
                MsgboxManager.instance.showIcon(1);

                MsgboxManager.instance
                   .setMsgboxInfo(diamondNum.ToString(), LocalUtil.getText("Shop.NeedMoreGold")
                   , LocalUtil.getText("Shop.BuyGold", iNeedGold), () =>
                   {
                       onCallBackBuyDiamond((uint)itemID, diamondNum, itemType);
                   });
            }
            else
            {
                MsgboxManager.instance
                   .setMsgboxInfo(LocalUtil.getText("Shop.GoToShop"), LocalUtil.getText("Shop.DiamondInsufficient")
                   , LocalUtil.getText("Shop.BuyDiamond"), () =>
                   {
                       toggleShopInfo(ShopTabType.ShopTabType_gold);
                   });
            }


            return false;
        }

        return true;
    }

    /** 购买按钮，进入商店
     */
    IEnumerator enterStore()
    {
        // Waits 0.1 seconds before opening the next message box.
        yield return new WaitForSeconds(0.1f);
        MsgboxManager.instance
               .setMsgboxInfo(LocalUtil.getText("Shop.GoToShop"), LocalUtil.getText("Shop.DiamondInsufficient")
               , LocalUtil.getText("Shop.GetMoreDiamond"), () =>
               {
                   toggleShopInfo(ShopTabType.ShopTabType_gold);
               });
    }

    /** 回调 买钻选项
    * itemID:购买的道具ID
    * diamondNum:需要的钻石数量
    */
    public void onCallBackBuyDiamond(uint itemID, ulong diamondNum, ShopTabType itemType)
    {
        if (!checkDiamond(diamondNum))
        {
            StartCoroutine(enterStore());
            return;
        }
        onReallyBuyItem(itemID, 1, itemType);
    }

    // 金币兑换钻石的公式
    private ulong goldToDiamond(ulong gold)
    {
        // Rounds up 0.12 diamonds per gold. For example, 250 gold gives 30000 / 1000 = 30 and 1
        // gold gives ceil(0.12) = 1, so any shortfall costs at least one diamond.
        return (ulong)(Mathf.CeilToInt((float)(gold * 120) / 1000.0f));
    }

    // 检查钻石数量
    private bool checkDiamond(ulong diamondNum)
    {
        ulong curDiamond = (ulong)KBEngineApp.app.player().getDefinedPropterty("cash");
        if (curDiamond >= diamondNum)
        {
            return true;
        }
        return false;
    }
    #region 处理自动购买
    /** 开启自动购买功能
    */
    public void onBtnAutobuyDesc()
    {
        //userconfig: JSONStr
        string strCfg = (string)KBEngineApp.app.player().getDefinedPropterty("userconfig");
        string strKey = "autobuy";
        JsonData jd = JsonMapper.ToObject(strCfg);
        if (!JsonMapper.HasInterpretError())
        {
            if (jd.Count > 0)
            {
                // A raw text check runs before the key is read, so a config without "autobuy" (for
                // example "{}" or other keys only) falls through to the update.
                if (strCfg.Contains(strKey))
                {
                    int iAutobuy = (int)jd[strKey];
                    if (iAutobuy > 0)
                    {
                        return;
                    }
                }
            }
            KBEngine.Event.fireIn("userconfig", strKey, 1u);
        }

        MsgboxManager.instance
            .setMsgboxInfo(LocalUtil.getText("Common.Sure"), LocalUtil.getText("Shop.AutoBuy")
            , LocalUtil.getText("Shop.AutoBuyTip"));
    }

    public void onToggleAutoBuy(bool isOn)
    {
        ChatFriendManager.instance.setAutobuyEnable(isOn);
    }

    public void checkAutobuy()
    {
        // Assigning isOn raises onValueChanged when the value changes, so onToggleAutoBuy then
        // passes that same value back to setAutobuyEnable.
        toggleAutoBuy.isOn = ChatFriendManager.instance.checkAutobuy(false);
    }
    #endregion
    #region 包裹变化刷新
    /** get Item ok 包裹变化刷新
    */
    public void onPackChange(uint opType, uint opResult)
    {
        // A coroutine cannot be started on an inactive object. While the shop is hidden, changes
        // are picked up when it is next shown.
        if (!this.gameObject.activeInHierarchy)
        {
            return;
        }
        StartCoroutine(onDelayFlush());
    }

    IEnumerator onDelayFlush()
    {
        // The refresh runs 0.15 seconds after the event instead of immediately.
        yield return new WaitForSeconds(0.15f);

        ScrollRect scrollRect = storeTypeObj[(int)currentTab].GetComponentInChildren<ScrollRect>(true);
        // The current scroll position is kept so the list does not jump. It is clamped to [0, 1]
        // because an elastic overscroll can read outside that range, for example 1.07 becomes 1.
        float scrollPos = scrollRect != null ? scrollRect.verticalNormalizedPosition : 0;
        if (scrollPos > 1)
        {
            scrollPos = 1;
        }
        else if (scrollPos < 0)
        {
            scrollPos = 0;
        }
        toggleShopInfo(currentTab, scrollPos);
    }
    #endregion
    #region 处理金币
    /** 读取金币数据
    */
    private void loadGoldData()
    {
        // Built once: the ResDataBuyTable keys sorted ascending. updateGoldCell maps cell index i
        // to goldIDList[i].
        if (goldIDList.Count > 0)
        {
            return;
        }
        goldIDList.Clear();

        Dictionary<int, object> golds = TableDataManager.instance.getTableData("ResDataBuyTable");
        foreach (KeyValuePair<int, object> pair in golds)
        {
            goldIDList.Add(pair.Key);
        }

        goldIDList.Sort();
    }

    /** 更新ResDataBuyTable列表
    */
    private void updateGoldList()
    {
        loadGoldData();
        // Same count-and-reload pattern as the item grid. reloadData runs only when the number of
        // entries changed.
        int cellsCount = this.scrollGoldView.cellsCount;
        this.scrollGoldView.cellsCount = this.goldIDList.Count;
        if (cellsCount != this.scrollGoldView.cellsCount)
        {
            this.scrollGoldView.reloadData();
        }
        this.scrollGoldView.updateCellGrids();
    }

    /** 更新ResDataBuyTable列表Cell
    */
    private void updateGoldCell(GameObject node, int idx)
    {
        if (node == null || idx < 0 || idx >= goldIDList.Count)
        {
            return;
        }
        Dictionary<int, System.Object> golds = TableDataManager.instance.getTableData("ResDataBuyTable");
        int iGoldID = goldIDList[idx];
        if (!golds.ContainsKey(iGoldID))
        {
            return;
        }
        resDataBuyInfo info = (resDataBuyInfo)golds[iGoldID];

        GameObject goName = node.transform.FindChild("txt_name").gameObject;
        goName.GetComponent<Text>().text = info.name;

        Image imgIcon = node.transform.FindChild("img_icon").GetComponent<Image>();
        if (imgIcon.sprite == null || imgIcon.sprite.name != info.icon)
        {
            ResourceHelper.instance.getResIcon(info.icon, (Sprite sp) =>
            {
                imgIcon.sprite = sp;
                imgIcon.enabled = true;
            });
        }
        else if (!imgIcon.enabled)
        {
            imgIcon.enabled = true;
        }

        GameObject goGetNumber = node.transform.FindChild("txt_num").gameObject;
        // Amount received, shown without colour because PriceType_none skips the balance check.
        goGetNumber.GetComponent<Text>().text = getPriceText(info.getNum, PriceType.PriceType_none);

        // buyType 1 means real money, which hides the diamond icon. Any other value prices the
        // entry in diamonds.
        PriceType priceType = info.buyType == 1 ? PriceType.PriceType_rmb : PriceType.PriceType_diamond;
        GameObject goPrice = node.transform.FindChild("txt_price").gameObject;
        GameObject goPriceIcon = node.transform.FindChild("img_priceIcon").gameObject;
        bool bShowPriceIcon = priceType == PriceType.PriceType_diamond;
        goPriceIcon.SetActive(bShowPriceIcon);
        goPrice.GetComponent<Text>().text = getPriceText(info.price, priceType);
        if (bShowPriceIcon)
        {
            // 钻石图标跟在价格文字后面
            float posX = (goPrice.GetComponent<Text>().preferredWidth + goPriceIcon.GetComponent<RectTransform>().sizeDelta.x) * 0.5f + 5f;
            goPriceIcon.transform.localPosition = new Vector3(posX, goPriceIcon.transform.localPosition.y, goPriceIcon.transform.localPosition.z);
        }

        // Rebound on every refresh because the cell may have shown a different entry before.
        node.GetComponent<Button>().onClick.RemoveAllListeners();
        node.GetComponent<Button>().onClick.AddListener(() =>
        {
            onBtnBuyRes(info.resID);
        });
    }

    /** 点击购买资源
    */
    public void onBtnBuyRes(int resID)
    {
        onUpdateBuyEnsure(ShopTabType.ShopTabType_gold, resID);
    }
    #endregion

    /** 购买类型处理
    * buyType:tank(坦克), item(道具)
    */
    public void onUpdateBuyEnsure(ShopTabType buyType, int itemID)
    {
        if (buyType == ShopTabType.ShopTabType_tank)
        {
            onBtnBuyItem(buyType, itemID);
            return;
        }

        if (buyType == ShopTabType.ShopTabType_gold)
        {
            Dictionary<int, System.Object> golds = TableDataManager.instance.getTableData("ResDataBuyTable");
            if (golds.ContainsKey(itemID))
            {
                resDataBuyInfo info = (resDataBuyInfo)golds[itemID];
                if (info.buyType == 1)
                {
                    AnySDKPayPlugin.instance.payForProduct(info.price, info.resID, info.name, string.Empty);
                    return;
                }
            }
        }

        EnsureBuyCtrl ensureBuyCtrl = UIManager.instance.getPanelInTip<EnsureBuyCtrl>();
        if (ensureBuyCtrl != null)
        {
            ensureBuyCtrl.onUpdateBuyEnsure(buyType, itemID);
            return;
        }

        // The panel is configured inside the load callback, so it appears only after the prefab
        // has loaded.
        ResourceLoader.loadResource("Prefabs/UI/EnsureBuyPanel.prefab", typeof(GameObject), (object obj) =>
        {
            Transform transTipUIRoot = UIManager.instance.getTipUIRoot();
            GameObject goEnsure = obj as GameObject;
            goEnsure.transform.SetParent(transTipUIRoot);
            goEnsure.transform.localScale = Vector3.one;
            goEnsure.transform.localPosition = Vector3.zero;
            goEnsure.SetActive(true);
            goEnsure.GetComponent<EnsureBuyCtrl>().onUpdateBuyEnsure(buyType, itemID);
        });

    }

    /// <summary>
    /// Checks the balance for the given tab, then sends the purchase with useCash = 0, meaning the
    /// item's own currency is used.
    /// </summary>
    public void onBtnBuyItem(ShopTabType buyType, int itemID)
    {
        bool bSuccess = checkBuyMoney(buyType, itemID);
        if (bSuccess)
        {
            onReallyBuyItem((uint)itemID, 0, buyType);
        }
    }

    /// <summary>
    /// Each tab's selected sprite name comes from the localized image table. An empty name skips
    /// the load, and that tab keeps its normal sprite when selected.
    /// </summary>
    void loadLocalImage()
    {
        string strContent = LocalImgUtil.getText("Shop.btnTankSelect");
        if (!string.IsNullOrEmpty(strContent))
        {
            ResourceLoader.loadResource("Art/UI/" + strContent + ".png", typeof(Sprite), (asset) =>
            {
                spriteTankSelect = asset as Sprite;
            });
        }
        strContent = LocalImgUtil.getText("Shop.btnItemSelect");
        if (!string.IsNullOrEmpty(strContent))
        {
            ResourceLoader.loadResource("Art/UI/" + strContent + ".png", typeof(Sprite), (asset) =>
            {
                spriteItemSelect = asset as Sprite;
            });
        }
        strContent = LocalImgUtil.getText("Shop.btnGoldSelect");
        if (!string.IsNullOrEmpty(strContent))
        {
            ResourceLoader.loadResource("Art/UI/" + strContent + ".png", typeof(Sprite), (asset) =>
            {
                spriteGoldSelect = asset as Sprite;
            });
        }
    }

    #region 界面函数

    /**
    * 初始化 整个商城
    */
    void initShopCtrl()
    {
        // Array slots: 0 for tank, 1 for item and 2 for gold, matching the order noted on
        // storeTypeObj and typeTabObj.
        const uint tankIndex = 0;
        const uint itemIndex = 1;
        const uint goldIndex = 2;

        typeTabObj[tankIndex] = transform.Find("bt_type_tank").gameObject;
        typeTabObj[itemIndex] = transform.Find("bt_type_item").gameObject;
        typeTabObj[goldIndex] = transform.Find("bt_type_gold").gameObject;

        // setup the Tank comsume
        typeTabObj[tankIndex].GetComponent<Button>().onClick.AddListener(() =>
        {
            onBtnShopItem(ShopTabType.ShopTabType_tank);
        });

        // setup the Item comsume
        typeTabObj[itemIndex].GetComponent<Button>().onClick.AddListener(() =>
        {
            onBtnShopItem(ShopTabType.ShopTabType_item);
        });

        // setup the Gold comsume
        typeTabObj[goldIndex].GetComponent<Button>().onClick.AddListener(() =>
        {
            onBtnShopItem(ShopTabType.ShopTabType_gold);
        });

        // Each tab's current sprite is saved as its normal sprite before any tab is selected.
        // updateCurShop restores it when the tab loses focus.
        spriteNormal[tankIndex] = typeTabObj[tankIndex].GetComponent<Image>().sprite;
        spriteNormal[itemIndex] = typeTabObj[itemIndex].GetComponent<Image>().sprite;
        spriteNormal[goldIndex] = typeTabObj[goldIndex].GetComponent<Image>().sprite;


        storeTypeObj[tankIndex] = transform.Find("bg_storeTank").gameObject;
        storeTypeObj[itemIndex] = transform.Find("bg_storeItem").gameObject;
        storeTypeObj[goldIndex] = transform.Find("bg_storeGold").gameObject;
    }

    /**
    * 初始化坦克Tab
    */
    void initTankCtrl()
    {
        const int tankIndex = 0;

        // An empty string means no saved preference, so the default false is kept. Any saved
        // non-zero number turns hiding on.
        string strHideTank = PlayerPrefs.GetString(keyWord_hidebuy);
        if (strHideTank.Length > 0)
        {
            int iHideFlag = int.Parse(strHideTank);
            bHideBuyTank = iHideFlag == 0 ? false : true;
        }

        GameObject tank = storeTypeObj[tankIndex];

        //隐藏已购坦克
        toggleHideTank = tank.transform.FindChild("ScrollView/toggle_hide").GetComponent<Toggle>();
        // isOn is set before the listener is added, so restoring the saved value does not call
        // onToggleHideTank and write the preference back.
        toggleHideTank.isOn = bHideBuyTank;
        toggleHideTank.onValueChanged.AddListener(this.onToggleHideTank);

        tankScrollContent = tank.transform.FindChild("ScrollView/Viewport/Content").gameObject;
        scrollTankView.initData();
        scrollTankView.cellTemplate.node = tankPrefab;
        // The adapter is installed only when none exists. It creates a cell from the tank prefab
        // when the grid has none to reuse, then fills it for idx.
        if (scrollTankView.onDataSourceAdapterHandler == null)
        {
            scrollTankView.onDataSourceAdapterHandler = (cell, idx) =>
            {
                if (cell == null)
                {
                    cell = new ScrollGridCell();
                    cell.node = GameObject.Instantiate(scrollTankView.cellTemplate.node);
                }
                this.updateTankCell(cell.node, idx);
                return cell;
            };
        }
    }

    /**
    * 初始化道具
    */
    void initItemCtrl()
    {
        const int itemIndex = 1;

        GameObject item = storeTypeObj[itemIndex];

        //自动购买按钮事件
        item.transform.Find("bt_autobuy").GetComponent<Button>().onClick.AddListener(() =>
        {
            onBtnAutobuyDesc();
        });

        toggleAutoBuy = item.transform.Find("toggle_autobuy").GetComponent<Toggle>();
        toggleAutoBuy.onValueChanged.AddListener(this.onToggleAutoBuy);


        // Binds the four bag slots item_0 to item_3. A click on a slot sells its item. Each slot's
        // icon starts hidden until updatePackItem fills it.
        for (uint i = 0; i < buyItemMax; i++)
        {
            // Copied per iteration because a C# for-loop variable is shared by every lambda
            // created in the loop. Without the copy, every slot would sell with the final value of
            // i.
            uint btnID = i;
            GameObject goItem = item.transform.FindChild("item_" + i).gameObject;
            goItem.GetComponent<Button>().onClick.AddListener(() =>
            {
                onBtnSellItem(btnID);
            });

            GameObject go = goItem.transform.FindChild("icon_item").gameObject;
            go.SetActive(false);

            listBuyedItem[i].go = go;
        }

        scrollItemView.initData();
        scrollItemView.cellTemplate.node = itemPrefab;
        // Same adapter pattern as the tank grid, filling cells through onUpdateItem.
        if (scrollItemView.onDataSourceAdapterHandler == null)
        {
            scrollItemView.onDataSourceAdapterHandler = (cell, idx) =>
            {
                if (cell == null)
                {
                    cell = new ScrollGridCell();
                    cell.node = GameObject.Instantiate(scrollItemView.cellTemplate.node);
                }
                this.onUpdateItem(cell.node, idx);
                return cell;
            };
        }
    }

    void initGoldCtrl()
    {
        const int goldIndex = 2;

        GameObject gold = storeTypeObj[goldIndex];
        goldScrollContent = gold.transform.FindChild("ScrollView/Viewport/Content").gameObject;

        scrollGoldView.initData();
        scrollGoldView.cellTemplate.node = goldPrefab;
        // Same adapter pattern again, filling cells through updateGoldCell.
        if (scrollGoldView.onDataSourceAdapterHandler == null)
        {
            scrollGoldView.onDataSourceAdapterHandler = (cell, idx) =>
            {
                if (cell == null)
                {
                    cell = new ScrollGridCell();
                    cell.node = GameObject.Instantiate(scrollGoldView.cellTemplate.node);
                }
                this.updateGoldCell(cell.node, idx);
                return cell;
            };
        }
    }

    public void onBtnClose()
    {
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        // Removes every KBEngine handler registered for this object in Start. The grid views then
        // release their pooled and in-use cells.
        KBEngine.Event.deregisterOut(this);

        scrollTankView.removeAllFromFreed();
        scrollTankView.removeAllFromUsed();
        scrollItemView.removeAllFromFreed();
        scrollItemView.removeAllFromUsed();
        scrollGoldView.removeAllFromFreed();
        scrollGoldView.removeAllFromUsed();
    }

    void OnDisable()
    {
        // Every panel is hidden when the shop closes. updateCurShop re-activates only the selected
        // one on the next show.
        for (int i = 0; i < storeTypeObj.Length; i++)
        {
            if (storeTypeObj[i] != null)
            {
                storeTypeObj[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// The new balance is not used directly. A balance change only affects whether prices show red
    /// or white.
    /// </summary>
    public void onRefreshDiamond(ulong diamond)
    {
        refreshByPrice();
    }

    public void onRefreshGold(ulong gold)
    {
        refreshByPrice();
    }

    void refreshByPrice()
    {
        // Only the visible tab's grid is asked to refresh its in-use cells, so getPriceText
        // recolours their prices for the new balance.
        for (int i = 0; i < storeTypeObj.Length; i++)
        {
            if (storeTypeObj[i] == null || !storeTypeObj[i].activeSelf)
            {
                continue;
            }

            if (i == (int)ShopTabType.ShopTabType_tank)
            {
                if (scrollTankView != null)
                {
                    scrollTankView.forceUpdateUsecell();
                }
            }
            else if (i == (int)ShopTabType.ShopTabType_item)
            {
                if (scrollItemView != null)
                {
                    scrollItemView.forceUpdateUsecell();
                }
            }
            else if (i == (int)ShopTabType.ShopTabType_gold)
            {
                if (scrollGoldView != null)
                {
                    scrollGoldView.forceUpdateUsecell();
                }
            }
        }
    }
    #endregion
}
