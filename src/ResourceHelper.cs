/*
 * Caches sprites and tank prefabs loaded by path, and loads or releases them as game states are
 * entered and left. Each getter first looks in its own dictionary and calls back at once on a hit.
 * On a miss it starts a ResourceLoader load and caches the result when that load completes, so
 * callers must accept a callback that may come later. onSceneEnter and onSceneLeave drive bulk
 * preloading from data tables and clearing of the per-state caches. Rank (score) data is sorted
 * lazily once and shared by the rank lookups and the rank icon preload.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ResourceHelper : MonoBehaviour {

    /// <summary>
    /// Set in Start, so it is null until this component's first Start; callers running earlier must
    /// not use it.
    /// </summary>
    public static ResourceHelper instance;
    /// <summary>
    /// Score tiers ordered by ascending lower bound. It is filled once by initScoreData and never
    /// cleared here.
    /// </summary>
    List<ScoreDataInfo> scoreSortData = new List<ScoreDataInfo>();
    /// <summary>
    /// Friend sprites are not cleared by clearStartRes or clearGameingRes, so they persist across
    /// state changes.
    /// </summary>
    Dictionary<string, Sprite> dictFriendSprite = new Dictionary<string, Sprite>();
    Dictionary<string, Sprite> dictScoreSprite = new Dictionary<string, Sprite>();
    /// <summary>
    /// Holds inactive template objects parented under this component. Callers receive clones, never
    /// these entries.
    /// </summary>
    Dictionary<string, GameObject> dictTankObj = new Dictionary<string, GameObject>();
    Dictionary<string, Sprite> dictTankSprite = new Dictionary<string, Sprite>();
    Dictionary<string, Sprite> dictCampSprite = new Dictionary<string, Sprite>();
    Dictionary<string, Sprite> dictItemSprite = new Dictionary<string, Sprite>();
    Dictionary<string, Sprite> dictSceneSprite = new Dictionary<string, Sprite>();
    Dictionary<string, Sprite> dictTankNameSprite = new Dictionary<string, Sprite>();
    Dictionary<string, Sprite> dictShopTankBGSprite = new Dictionary<string, Sprite>();
    Dictionary<string, Sprite> dictResIconSprite = new Dictionary<string, Sprite>();
    Dictionary<string, Sprite> dictFightSprite = new Dictionary<string, Sprite>();

    void Start()
    {
        instance = this;
    }

    void OnDestroy()
    {
        KBEngine.Event.deregisterOut(this);
    }

    /// <summary>
    /// Builds scoreSortData by sorting the tiers' score values and then looking each one up as a
    /// table key. A row is kept only if its table key equals its own score field. Equal scores make
    /// the same row appear twice. Returns immediately if the list is already filled.
    /// </summary>
    void initScoreData()
    {
        if (scoreSortData.Count != 0)
            return;

        Dictionary<int, object> scoreData = TableDataManager.instance.getTableData("ScoreDataTable");
        List<int> keylist = new List<int>();
        foreach (object info in scoreData.Values)
        {
            ScoreDataInfo scoreInfo = (ScoreDataInfo)info;
            keylist.Add(scoreInfo.score);
        }
        keylist.Sort();
        for(int i = 0;i<keylist.Count;i++)
        {
            if(scoreData.ContainsKey(keylist[i]))
                scoreSortData.Add((ScoreDataInfo)scoreData[keylist[i]]);
        }
    }

    /// <summary>
    /// Enter hooks for other managers run before resource loading. Only Start and Gaming trigger
    /// preloads, and both also ensure rank icons are loaded.
    /// </summary>
    public void onSceneEnter(GameState gamestate)
    {
        updateOtherEnter(gamestate);
        if(gamestate == GameState.Start)
        {
            loadStartRes();
            tryLoadGlobalData();
        }
        else if(gamestate == GameState.Gaming)
        {
            loadGameingRes();
            tryLoadGlobalData();
        }
    }

    /// <summary>
    /// Mirrors onSceneEnter. Manager hooks run first, then the cache for the state being left is
    /// released.
    /// </summary>
    public void onSceneLeave(GameState gamestate)
    {
        updateOtherLeave(gamestate);
        if(gamestate == GameState.Start)
        {
            clearStartRes();
        }
        else if(gamestate == GameState.Gaming)
        {
            clearGameingRes();
        }
    }

    void updateOtherEnter(GameState gamestate)
    {
        if(gamestate == GameState.Login)
        {
            // On return to Login, the chat, task and player managers drop their per-account data.
            ChatFriendManager.instance.clearData();
            TaskInfoMgr.Instance.clearData();
            PlayerInfoMgr.Instance.clearData();
        }
        else if(gamestate == GameState.Start)
        {
            ChatFriendManager.instance.gameStart();
        }
        else if(gamestate == GameState.Gaming)
        {
            RoomManager.instance.enterGaming();
        }
    }

    void updateOtherLeave(GameState gamestate)
    {
        if (gamestate == GameState.Start)
        {
        }
        else if(gamestate == GameState.Gaming)
        {
            RoomManager.instance.leaveGameing();
        }
    }

    /// <summary>
    /// Destroys the template tank objects before clearing their dictionary, since clearing alone
    /// would leave them in the scene under this component. Rank sprites are cleared here too, so
    /// the next tryLoadGlobalData reloads them.
    /// </summary>
    void clearStartRes()
    {
        foreach(GameObject go in dictTankObj.Values)
        {
            Destroy(go);
        }
        dictShopTankBGSprite.Clear();
        dictTankNameSprite.Clear();
        dictSceneSprite.Clear();
        dictItemSprite.Clear();
        dictCampSprite.Clear();
        dictTankSprite.Clear();
        dictResIconSprite.Clear();
        dictScoreSprite.Clear();
        dictTankObj.Clear();
    }

    void clearGameingRes()
    {
        dictFightSprite.Clear();
    }

    /// <summary>
    /// Uses an empty rank sprite cache as the signal to preload every tier's icon. Passing null
    /// callbacks means the icons are only cached.
    /// </summary>
    void tryLoadGlobalData()
    {
        if(dictScoreSprite.Count == 0)
        {
            getScoreData();
            foreach(ScoreDataInfo info in scoreSortData)
            {
                getScoreIcon(info.icon, null);
            }
        }
    }

    /// <summary>
    /// Preloads with null callbacks, so each call only fills a cache: tank select icons and
    /// animations, shop tank name images and backgrounds, and item icons, one request per table
    /// row.
    /// </summary>
    void loadStartRes()
    {
        // 主界面要用的资源
        Dictionary<int, object> dataInfo = TableDataManager.instance.getTableData("TankDataInfoTable");
        foreach (object info in dataInfo.Values)
        {
            TankDataInfo tankinfo = (TankDataInfo)info;
            getTankIcon(tankinfo.tankSelectIcon, null);
            getTankAnim(tankinfo.tankAnimotion, null);
        }

        Dictionary<int, object> buyInfo = TableDataManager.instance.getTableData("TankDataBuyTable");
        foreach (object info in buyInfo.Values)
        {
            tankDataBuyInfo tankinfo = (tankDataBuyInfo)info;
            getTankNameImg(tankinfo.imgName, null);
            getTankBG(tankinfo.activeBG, null);
        }

        Dictionary<int, object> itemDataInfo = TableDataManager.instance.getTableData("ItemDataTable");
        foreach (object info in itemDataInfo.Values)
        {
            ItemDataInfo itemInfo = (ItemDataInfo)info;
            getItemIcon(itemInfo.strIcon, null);
        }

    }

    /// <summary>
    /// The Gaming state currently preloads nothing. Fight sprites are filled on demand through
    /// getFightImg.
    /// </summary>
    void loadGameingRes()
    {

    }

    // 积分数据
    public List<ScoreDataInfo> getScoreData()
    {
        if (scoreSortData.Count == 0)
            initScoreData();
        return scoreSortData;
    }

    // 获取坦克动画
    public void getTankAnim(int tank,Action<GameObject> action)
    {
        string strTankName = getTankAnimotion(tank);
        getTankAnim(strTankName, action);
    }
    public void getTankAnim(string strTank, Action<GameObject> action)
    {
        // Cache hit: returns a fresh active clone named after the prefab. With a null action
        // nothing is instantiated; that form is only a preload.
        if(dictTankObj.ContainsKey(strTank))
        {
            if(action != null)
            {
                GameObject go = GameObject.Instantiate(dictTankObj[strTank]) as GameObject;
                go.transform.name = strTank;
                go.SetActive(true);
                action(go);
            }
            return;
        }

        ResourceLoader.loadResource("Prefabs/UI/UI_Tanks/" + strTank + ".prefab", typeof(GameObject), (go) => {
            GameObject objTankAnim = go as GameObject;
            if (objTankAnim == null)
                return;

            // Two loads can be in flight for the same name. The first to finish becomes the
            // template, and any later loaded copy is destroyed so only one template exists.
            if (!dictTankObj.ContainsKey(strTank))
            {
                objTankAnim.transform.SetParent(this.transform);
                // The template is stored inactive under this component with its SpriteRenderer
                // enabled, so every clone activated for a caller renders straight away.
                SpriteRenderer sr = objTankAnim.GetComponentInChildren<SpriteRenderer>();
                if (sr != null)
                    sr.enabled = true;
                objTankAnim.SetActive(false);
                dictTankObj.Add(strTank, objTankAnim);
            }
            else
                Destroy(objTankAnim);
            if(action != null)
            {
                GameObject clone = GameObject.Instantiate(dictTankObj[strTank]) as GameObject;
                clone.transform.name = strTank;
                clone.SetActive(true);
                action(clone);
            }
        });
    }

    // 获取坦克头像
    public void getTankIcon(int tank,Action<Sprite> action)
    {
        // Looks up the tank row and forwards its tankIcon name to the string overload; the
        // callback receives the cached or loaded sprite.
        TankDataInfo info = getTankDataInfo(tank);
        getTankIcon(info.tankIcon, action);
    }

    /// <summary>
    /// Returns a new default TankDataInfo for number 0 or for a number missing from
    /// TankDataInfoTable, logging an error only in the missing case, so callers always get a
    /// non-null object.
    /// </summary>
    public TankDataInfo getTankDataInfo(int tank)
    {
        TankDataInfo info = new TankDataInfo();
        if (tank == 0)
            return info;
        Dictionary<int, object> dicTankData = TableDataManager.instance.getTableData("TankDataInfoTable");
        if (!dicTankData.ContainsKey(tank))
        {
            Debug.LogError("错误的坦克编号");
            return info;
        }
        object row;
        if (dicTankData.TryGetValue(tank, out row))
        {
            return (TankDataInfo)row;
        }
        return info;
    }

    public void getTankIcon(string strPath,Action<Sprite> action)
    {
        
        if (dictTankSprite.ContainsKey(strPath))
        {
            if(action != null)
                action(dictTankSprite[strPath]);
            return;
        }

        ResourceLoader.loadResource("Art/UI/Icons/" + strPath + ".png", typeof(Sprite), (go) => {
            // Re-checks the key because a concurrent request for the same path may have cached it
            // first; both callers then receive the same cached sprite.
            if (!dictTankSprite.ContainsKey(strPath))
                dictTankSprite.Add(strPath, go as Sprite);
            if (action != null)
                action(dictTankSprite[strPath]);
        });
    }

    // 获取坦克动画
    public string getTankAnimotion(int tank)
    {
        TankDataInfo info = getTankDataInfo(tank);
        return info.tankAnimotion;
    }

    // 根据分数获取段位名
    public string getNameByScoreNum(int score)
    {
        // Scans every tier and keeps the last one whose [score, scoreHigh] range contains the
        // value. If none matches, index stays 0 and the first tier's icon is returned. Example:
        // with tiers 0–99 and 100–199, a score of 150 gives index 1, while -5 gives index 0.
        initScoreData();
        if (scoreSortData.Count == 0)
            return string.Empty;
        int index = 0;
        for (int i = 0; i < scoreSortData.Count; i++)
        {
            if (scoreSortData[i].score <= score)
            {
                if (score <= scoreSortData[i].scoreHigh)
                    index = i;
            }
        }
        return scoreSortData[index].icon;
    }

    public void getScoreIcon(int score, Action<Sprite> action)
    {
        // An empty tier list yields an empty name, and then the callback is never called.
        string strIcon = getNameByScoreNum(score);
        if (string.IsNullOrEmpty(strIcon))
            return;
        getScoreIcon(strIcon, action);
    }

    public void getScoreIcon(string scoreName, Action<Sprite> action)
    {
        if (dictScoreSprite.ContainsKey(scoreName))
        {
            if (action != null)
                action(dictScoreSprite[scoreName]);
            return;
        }
        ResourceLoader.loadResource("Art/UI/Icons/" + scoreName + ".png", typeof(Sprite), (go) => {
            if(!dictScoreSprite.ContainsKey(scoreName))
                dictScoreSprite.Add(scoreName, go as Sprite);
            if (action != null)
                action(dictScoreSprite[scoreName]);
        });
    }

    // 加载 [scorename] 资源名
    public void loadSpriteIcon(string path, Action<Sprite> action = null)
    {
        // Loads from the exact path given, with no prefix, extension or caching, so each call
        // issues a new load.
        ResourceLoader.loadResource(path, typeof(Sprite), (go) => {
            if (action != null)
                action(go as Sprite);
        });
    }

    /// <summary>
    /// The bSmall flag chooses between the tier's small and large icon names. Camp sprites live
    /// under Art/UI/ rather than the Icons folder, and an unknown camp logs an error without
    /// calling back.
    /// </summary>
    public void getCampIcon(int camp, bool bSmall, Action<Sprite> action)
    {
        Dictionary<int, object> dataInfo = TableDataManager.instance.getTableData("CampDataTable");
        if (!dataInfo.ContainsKey(camp))
        {
            Debug.LogError("错误的队伍编号");
            return;
        }
        object row;
        if (dataInfo.TryGetValue(camp, out row))
        {
            CampDataInfo campInfo = (CampDataInfo)row;
            string icon = bSmall ? campInfo.iconSmall : campInfo.iconLarge;

            if (dictCampSprite.ContainsKey(icon))
            {
                if(action != null)
                    action(dictCampSprite[icon]);
                return;
            }
            ResourceLoader.loadResource("Art/UI/" + icon + ".png", typeof(Sprite), (go) => {
                if (!dictCampSprite.ContainsKey(icon))
                    dictCampSprite.Add(icon, go as Sprite);
                if (action != null)
                    action(dictCampSprite[icon]);
            });
        }
    }

    public void getItemIcon(int itemID, Action<Sprite> action)
    {
        Dictionary<int, object> dataInfo = TableDataManager.instance.getTableData("ItemDataTable");
        // Unknown item IDs or null rows return silently without calling the callback.
        if (dataInfo.ContainsKey(itemID))
        {
            object row = dataInfo[itemID];
            if (row != null)
            {
                ItemDataInfo itemInfo = (ItemDataInfo)row;
                getItemIcon(itemInfo.strIcon, action);
            }
        }
    }

    public void getItemIcon(string strItem, Action<Sprite> action)
    {
        if (dictItemSprite.ContainsKey(strItem))
        {
            if (action != null)
                action(dictItemSprite[strItem]);
            return;
        }

        ResourceLoader.loadResource("Art/UI/Icons/" + strItem + ".png", typeof(Sprite), (go) => {
            if (!dictItemSprite.ContainsKey(strItem))
                dictItemSprite.Add(strItem, go as Sprite);
            if (action != null)
                action(dictItemSprite[strItem]);
        });
    }

    /// <summary>
    /// Scene 0 stands for a random map and returns localized text. Otherwise rows are matched by
    /// their sceneID field, not the table key, and an unmatched ID returns an empty string.
    /// </summary>
    public string getSceneName(int sceneID)
    {
        if(sceneID == 0)
        {
            return LocalUtil.getText("Map.Random");
        }
        Dictionary<int, object> dataInfo = TableDataManager.instance.getTableData("ScenesTable");
        foreach (KeyValuePair<int, object> pair in dataInfo)
        {
            SceneDataInfo sceneInfo = (SceneDataInfo)pair.Value;
            if (sceneInfo.sceneID == sceneID)
                return sceneInfo.name;   
        }
        return string.Empty;
    }

    /// <summary>
    /// Scene 0 (random map) has no icon and returns without calling back, as does an ID found in no
    /// row.
    /// </summary>
    public void getSceneIcon(int sceneID, Action<Sprite> action)
    {
        if (sceneID == 0)
        {
            return;
        }
        Dictionary<int, object> dataInfo = TableDataManager.instance.getTableData("ScenesTable");
        foreach (KeyValuePair<int, object> pair in dataInfo)
        {
            SceneDataInfo sceneInfo = (SceneDataInfo)pair.Value;
            if (sceneInfo.sceneID == sceneID)
            {
                getSceneIcon(sceneInfo.icon, action);
                return;
            }
        }
    }

    public void getSceneIcon(string strScene, Action<Sprite> action)
    {
        
        if (dictSceneSprite.ContainsKey(strScene))
        {
            if (action != null)
                action(dictSceneSprite[strScene]);
            return;
        }
        ResourceLoader.loadResource("Art/UI/Icons/" + strScene + ".png", typeof(Sprite), (go) => {
            if (!dictSceneSprite.ContainsKey(strScene))
                dictSceneSprite.Add(strScene, go as Sprite);
            if (action != null)
                action(dictSceneSprite[strScene]);
        });
    }

    public void getTankNameImg(string tankName, Action<Sprite> action)
    {
        if (dictTankNameSprite.ContainsKey(tankName))
        {
            if(action != null)
                action(dictTankNameSprite[tankName]);
            return;
        }

        ResourceLoader.loadResource("Art/UI/Icons/" + tankName + ".png", typeof(Sprite), (go) => {
            if (!dictTankNameSprite.ContainsKey(tankName))
                dictTankNameSprite.Add(tankName, go as Sprite);
            if (action != null)
                action(dictTankNameSprite[tankName]);
        });
    }

    public void getTankBG(string tankBG, Action<Sprite> action)
    {
        if (dictShopTankBGSprite.ContainsKey(tankBG))
        {
            if(action != null)
                action(dictShopTankBGSprite[tankBG]);
            return;
        }

        // Shop backgrounds load from Art/UI/Shop/ and are cleared with the other main screen
        // caches.
        ResourceLoader.loadResource("Art/UI/Shop/" + tankBG + ".png", typeof(Sprite), (go) => {
            if (!dictShopTankBGSprite.ContainsKey(tankBG))
                dictShopTankBGSprite.Add(tankBG, go as Sprite);
            if (action != null)
                action(dictShopTankBGSprite[tankBG]);
        });
    }

    public void getResIcon(string iconName,Action<Sprite> action)
    {
        if (dictResIconSprite.ContainsKey(iconName))
        {
            if(action != null)
                action(dictResIconSprite[iconName]);
            return;
        }

        ResourceLoader.loadResource("Art/UI/Icons/" + iconName + ".png", typeof(Sprite), (go) => {
            if (!dictResIconSprite.ContainsKey(iconName))
                dictResIconSprite.Add(iconName, go as Sprite);
            if (action != null)
                action(dictResIconSprite[iconName]);
        });
    }

    // 读取战斗界面图片资源
    public void getFightImg(string imgName,Action<Sprite> action)
    {
        if (dictFightSprite.ContainsKey(imgName))
        {
            if(action != null)
                action(dictFightSprite[imgName]);
            return;
        }

        // Fight sprites form the only cache cleared when leaving the Gaming state.
        ResourceLoader.loadResource("Art/UI/Fight/" + imgName + ".png", typeof(Sprite), (go) => {
            if (!dictFightSprite.ContainsKey(imgName))
                dictFightSprite.Add(imgName, go as Sprite);
            if (action != null)
                action(dictFightSprite[imgName]);
        });
    }

    // 读取好友图片资源
    public void getFriendImg(string imgName, Action<Sprite> action)
    {
        if (dictFriendSprite.ContainsKey(imgName))
        {
            if (action != null)
                action(dictFriendSprite[imgName]);
            return;
        }

        ResourceLoader.loadResource("Art/UI/Friend/" + imgName + ".png", typeof(Sprite), (go) => {
            if (!dictFriendSprite.ContainsKey(imgName))
                dictFriendSprite.Add(imgName, go as Sprite);
            if (action != null)
                action(dictFriendSprite[imgName]);
        });
    }

}
