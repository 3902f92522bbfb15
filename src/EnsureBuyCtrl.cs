/*
 * Shows a confirmation panel for one gold-tab shop item and forwards the purchase to the shop
 * panel when it is confirmed. Start wires the close controls, finds the buy button, and then
 * replays the last values passed to onUpdateBuyEnsure. Values passed before Start are therefore
 * kept and shown once the button exists. onUpdateBuyEnsure fills the texts from the
 * ResDataBuyTable row and binds the buy button. Confirming or closing destroys the panel's
 * GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnsureBuyCtrl : MonoBehaviour
{
    private GameObject btBuyObj;
    private ShopTabType curBuyType;
    private int curItemID;
    /// <summary>
    /// initControl must run before the replay, because onUpdateBuyEnsure stops early while btBuyObj
    /// is still null.
    /// </summary>
    private void Start()
    {
        initControl();
        onUpdateBuyEnsure(curBuyType, curItemID);
    }
    private void initControl()
    {
        // The root Button lets a tap anywhere on the panel's own area close it, just like
        // bt_close.
        transform.GetComponent<Button>().onClick.AddListener(onPanelClose);
        transform.FindChild("img_bg/bt_close").GetComponent<Button>().onClick.AddListener(onPanelClose);
        btBuyObj = transform.FindChild("img_bg/bt_buy").gameObject;
    }

    /// <summary>
    /// Any tab other than the gold tab returns before anything is stored, so the panel keeps its
    /// previous item. For the gold tab, the arguments are stored first, which lets Start redraw the
    /// item if this ran before initControl.
    /// </summary>
    public void onUpdateBuyEnsure(ShopTabType buyType, int itemID)
    {
        if (buyType != ShopTabType.ShopTabType_gold)
        {
            return;
        }
        curBuyType = buyType;
        curItemID = itemID;
        if (btBuyObj == null)
        {
            return;
        }
        // Stays 0 when itemID has no row in the table. In that case the description and amount
        // labels are left untouched, the price label shows 0, and the button is still bound.
        uint needMoney = 0;

        var shopCtrl = UIManager.instance.getPanelInBase<ShopPanelCtrl>();
        if (shopCtrl == null)
        {
            return;
        }
        var resBuyTable = TableDataManager.instance.getTableData("ResDataBuyTable");
        if (resBuyTable.ContainsKey(itemID))
        {
            resDataBuyInfo info = (resDataBuyInfo)resBuyTable[itemID];
            // A row whose buyType is 1 returns before the button is bound or the price label is
            // set.
            if (info.buyType == 1)
            {
                return;
            }
            // The currency label follows getType: 1 gives the diamond text and any other value
            // gives the gold text.
            string currencyName = LocalUtil.getText(info.getType == 1 ? "Common.Diamond" : "Common.Gold");
            transform.FindChild("img_bg/txt_desc").GetComponent<Text>().text = info.name;
            string amountText = shopCtrl.getPriceText(info.getNum, PriceType.PriceType_none);
            transform.FindChild("img_bg/txt_buyGold").GetComponent<Text>().text = amountText + " " + currencyName;
            needMoney = (uint)info.price;
        }
        // Old listeners are cleared first, so repeated updates leave only one purchase handler,
        // bound to the latest buyType and itemID.
        btBuyObj.GetComponent<Button>().onClick.RemoveAllListeners();
        btBuyObj.GetComponent<Button>().onClick.AddListener(() => { onBtnBuyGoldItem(buyType, itemID); });
        string showPrice = needMoney.ToString();
        if (shopCtrl)
        {
            // The price is always formatted as a diamond amount, whatever the currency of the
            // bought amount.
            showPrice = shopCtrl.getPriceText(needMoney ,PriceType.PriceType_diamond);
        }
        transform.FindChild("img_bg/txt_money").GetComponent<Text>().text = showPrice;
    }

    /// <summary>
    /// The panel closes whether or not the shop panel was found to take the purchase.
    /// </summary>
    public void onBtnBuyGoldItem(ShopTabType buyType, int itemID)
    {
        var shopCtrl = UIManager.instance.getPanelInBase<ShopPanelCtrl>();
        if (shopCtrl != null)
        {
            shopCtrl.onBtnBuyItem(buyType, itemID);
        }
        onPanelClose();
    }

    public void onPanelClose()
    {
        Destroy(gameObject);
    }
}
