/*
 * Wraps analytics calls behind a singleton. Umeng starts in Awake, using the channel type's enum
 * name as the channel. AppsFlyer starts in Start, with an app id that depends on the AnySDK
 * channel. Most public methods pass their arguments straight to Umeng.GA. StartLevel remembers its
 * level so endLevel can report that level as finished or failed, and the item overload of Pay also
 * sends an AppsFlyer purchase event. OnDestroy signs the Umeng profile off.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class StatisticsManager : MonoBehaviour
{
    private static StatisticsManager m_instance;
    private string userID;
    private string channelID;
    /// <summary>
    /// The level from the last StartLevel; endLevel reports against it, and it stays null until
    /// StartLevel runs.
    /// </summary>
    private string startLevel;

    public static StatisticsManager Instance { get { return m_instance; } }

    void Awake()
    {
        m_instance = this;
        initUmeng();
    }
    // Use this for initialization
    void Start()
    {
        initAppsFlyer();
    }

    private void initUmeng()
    {
        // Enum.GetName returns the member name, or null if channelType is not a defined member.
        string channelName = Enum.GetName(typeof(GameChannelType), GlobalConfig.instance.channelType);

        Umeng.Analytics.StartWithAppKeyAndChannelId("YOUR_UMENG_APP_KEY", channelName);
        Umeng.Analytics.SetLogEnabled(false);
    }

    /// <summary>
    /// AppsFlyer初始化
    /// </summary>
    private void initAppsFlyer()
    {
        //初始化AppsFlyer账号
        AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY");

        string appID = "com.norravel.tank";
        string channelID = anysdk.AnySDK.getInstance().getChannelId();
        // When the AnySDK channel id equals this one value, .google is appended to the app id
        // before it is set.
        if (channelID == "600001")
        {
            appID += ".google";
        }
        Debug.Log("设置应用包名： " + appID);

        //设置应用包名
        AppsFlyer.setAppID(appID);

        //获取归因分析数据
        AppsFlyer.loadConversionData("AppsFlyerTrackerCallbacks", "didReceiveConversionData", "didReceiveConversionDataWithError");
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnDestroy()
    {
        // Ends the Umeng profile session that profileSignIn opened.
        onSignOff();
    }

    public void onSignOff()
    {
        Umeng.GA.ProfileSignOff();
    }

    public void profileSignIn(string userid, string channelid)
    {
        userID = userid;
        channelID = channelid;
        Umeng.GA.ProfileSignIn(userID, channelID);
    }

    /// <summary>
    /// 设置角色等级
    /// </summary>
    /// <param name="level">等级</param>
    public void SetUserLevel(int level)
    {
        Umeng.GA.SetUserLevel(level);
    }

    /// <summary>
    /// 开始关卡
    /// </summary>
    /// <param name="level">起始关</param>
    public void StartLevel(string level)
    {
        // Stored so that endLevel needs only the outcome.
        startLevel = level;
        Umeng.GA.StartLevel(level);
    }

    public void endLevel(bool bWin)
    {
        // Reports on the level stored by StartLevel; before any StartLevel, null is passed.
        if (bWin)
        {
            Umeng.GA.FinishLevel(startLevel);
        }
        else
        {
            Umeng.GA.FailLevel(startLevel);
        }
    }

    /// <summary>
    /// 完成关卡
    /// </summary>
    /// <param name="level">关卡</param>
    public void FinishLevel(string level)
    {
        Umeng.GA.FinishLevel(level);
    }

    /// <summary>
    /// 关卡失败
    /// </summary>
    /// <param name="level">关卡</param>
    public void FailLevel(string level)
    {
        Umeng.GA.FailLevel(level);
    }

    /// <summary>
    /// 代充
    /// </summary>
    /// <param name="cash">代充数目</param>
    /// <param name="sourceType">数据源类型</param>
    /// <param name="coin">代充兑换虚拟币数目</param>
    public void Pay(double cash, int sourceType, double coin)
    {
        // Here the int sourceType is passed as is, while the item overload casts it to PaySource.
        Umeng.GA.Pay(cash, sourceType, coin);
    }

    /// <summary>
    /// 购买道具消费
    /// </summary>
    /// <param name="cash">消费现金数</param>
    /// <param name="sourceType">购买渠道类型</param>
    /// <param name="item">道具名</param>
    /// <param name="amount">道具数量</param>
    /// <param name="price">道具单价</param>
    public void Pay(double cash, int sourceType, string item, int amount, double price)
    {
        // sourceType is cast to Umeng's PaySource, so its value must be a member of that enum. The
        // AppsFlyer event carries cash as revenue, with a fixed content id and USD as currency,
        // whatever the amount or price.
        Umeng.GA.Pay(cash, (Umeng.GA.PaySource)sourceType, item, amount, price);
        Dictionary<string, string> eventValue = new Dictionary<string, string>();
        eventValue.Add("af_revenue", cash.ToString());
        eventValue.Add("af_content_type", item);
        eventValue.Add("af_content_id", "10001");
        eventValue.Add("af_currency", "USD");
        AppsFlyer.trackRichEvent("af_purchase", eventValue);
    }

    /// <summary>
    /// 游戏内购买道具消费
    /// </summary>
    /// <param name="item">道具名</param>
    /// <param name="amount">道具数量</param>
    /// <param name="buyType">购买道具类型（shopTabtype）</param>
    public void Buy(uint item, int amount, ShopTabType buyType)
    {
        // The price comes from the shop table of the given tab; an unknown tab or id gives 0.
        double price = getItemPrice(buyType, (int)item);
        Umeng.GA.Buy(item.ToString(), amount, price);
    }

    /// <summary>
    /// 道具使用
    /// </summary>
    /// <param name="item">道具名</param>
    /// <param name="amount">道具数量</param>
    /// <param name="price">道具单价</param>
    public void Use(string item, int amount, double price)
    {
        Umeng.GA.Use(item, amount, price);
    }

    /// <summary>
    /// 『游戏-』支付币赠送
    /// </summary>
    /// <param name="coin">赠送的虚拟币数量</param>
    /// <param name="bonusSource">赠送渠道类型</param>
    public void Bonus(double coin, int bonusSource)
    {
        // bonusSource is cast to Umeng's BonusSource enum.
        Umeng.GA.Bonus(coin, (Umeng.GA.BonusSource)bonusSource);
    }

    /// <summary>
    /// 『游戏-』游戏中奖励道具赠送
    /// </summary>
    /// <param name="item">道具名</param>
    /// <param name="amount">道具数量</param>
    /// <param name="price">道具单价</param>
    /// <param name="bonusSource">赠送渠道类型</param>
    public void Bonus(string item, int amount, double price, int bonusSource)
    {
        Umeng.GA.Bonus(item, amount, price, (Umeng.GA.BonusSource)bonusSource);
    }

    /// <summary>
    /// Each tab reads its own table and field: tank uses TankDataBuyTable.price, item uses
    /// ItemDataTable.itemPrice, gold uses ResDataBuyTable.price.
    /// </summary>
    private double getItemPrice(ShopTabType itemType, int itemID)
    {
        // Returns 0 when the tab is none of these three or the id is absent from its table.
        if (itemType == ShopTabType.ShopTabType_tank)
        {
            Dictionary<int, object> shopDataInfoDic = TableDataManager.instance.getTableData("TankDataBuyTable");
            if (shopDataInfoDic.ContainsKey(itemID))
            {
                tankDataBuyInfo tankInfo = (tankDataBuyInfo)shopDataInfoDic[itemID];
                return tankInfo.price;

            }
        }
        else if (itemType == ShopTabType.ShopTabType_item)
        {
            Dictionary<int, object> shopDataInfoDic = TableDataManager.instance.getTableData("ItemDataTable");
            if (shopDataInfoDic.ContainsKey(itemID))
            {
                ItemDataInfo itemInfo = (ItemDataInfo)shopDataInfoDic[itemID];
                return itemInfo.itemPrice;
            }
        }
        else if (itemType == ShopTabType.ShopTabType_gold)
        {
            Dictionary<int, object> shopDataInfoDic = TableDataManager.instance.getTableData("ResDataBuyTable");
            if (shopDataInfoDic.ContainsKey(itemID))
            {
                resDataBuyInfo resInfo = (resDataBuyInfo)shopDataInfoDic[itemID];
                return resInfo.price;
            }
        }

        return 0.0f;
    }
}
