/*
 * Shows a shop pop-up for one tank: six read-only sliders give its stats as fractions of table
 * maxima, a model of the tank is loaded, and a buy/confirm button is shown. The caller must call
 * showTankAttr before Start runs, because Start is the only place that reads curTankID and fills
 * the panel. A buy on a tank the player doesn't own is passed back to the shop panel for
 * confirmation.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using System;

public class ShoptankAttrPanelCtrl : MonoBehaviour
{
    private GameObject bgObj;
	void Awake()
	{
		// Adds DisableEasytouch in Awake, so it is on the object before Start or any clicks.
		gameObject.AddComponent<DisableEasytouch>();
	}
	private ShopPanelCtrl shopPanelCtrl;
	// Use this for initialization
	void Start ()
    {
        bgObj = gameObject.transform.FindChild("img_bg").gameObject;
        bgObj.transform.Find("bt_ok").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(onBtnBuy);
        bgObj.transform.Find("bt_close").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(onBtnClose);
        // The root object's own Button also closes the panel, so a click outside img_bg closes it.
        gameObject.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(onBtnClose);
        initShopPanel();
        if (curTankID > 0)
        {
        	updateTankAttr(curTankID);
        }
    }

    private int curTankID = 0;
    /// <summary>
    /// Only stores the ID; the panel is filled later in Start. An ID of 0 is ignored, and so is a
    /// second call after Start.
    /// </summary>
    public void showTankAttr(int tankID)
    {
    
        if (tankID == 0)
        {
            return;
        }
        curTankID = tankID;
      
    }

    private void updateTankAttr(int tankID)
    {
    	// The panel is only drawn if tankID is in TankDataInfoTable; otherwise the method returns
    	// and the sliders, button and model stay as they are.
    	Dictionary<int, object> tankAttrTable = TableDataManager.instance.getTableData("TankDataInfoTable");
    	Dictionary<int, object> tankAttrMaxTable = TableDataManager.instance.getTableData("TankDataMaxInfoTable");
    	TankDataInfo tankAttr = new TankDataInfo();
    	TankDataMaxInfo maxAttr = new TankDataMaxInfo();
    	if (tankAttrTable.ContainsKey(tankID))
    	{
    		object attrInfo;
    		if (tankAttrTable.TryGetValue(tankID, out attrInfo))
    		{
    			tankAttr = (TankDataInfo)attrInfo;
    		}
    	}
    	else
    	{
    		return;
    	}
    	if (tankAttrMaxTable.Count > 0)
    	{
    		// The maxima come from the row with key 1 of TankDataMaxInfoTable.
    		maxAttr = (TankDataMaxInfo)tankAttrMaxTable[1];
    	}
    	// A maximum of 0, whether from the table or from an empty table, is replaced by a default
    	// so the divisions below never divide by zero.
    	maxAttr.hpMax = maxAttr.hpMax == 0 ? 1200f : maxAttr.hpMax;
		maxAttr.moveDistMax = maxAttr.moveDistMax == 0 ? 2.5f : maxAttr.moveDistMax;
		maxAttr.maxPowerMax = maxAttr.maxPowerMax == 0 ? 25f : maxAttr.maxPowerMax;
		maxAttr.gunAngleMax = maxAttr.gunAngleMax == 0 ? 90f : maxAttr.gunAngleMax;
		maxAttr.mainGunHurtMax = maxAttr.mainGunHurtMax == 0 ? 450f : maxAttr.mainGunHurtMax;
		maxAttr.vicGunHurtMax = maxAttr.vicGunHurtMax == 0 ? 450f : maxAttr.vicGunHurtMax;
    	Slider attrSlider = bgObj.transform.Find("slider0").GetComponent<Slider>();
    	attrSlider.interactable = false;
    	// Each slider value is stat / max, for example hp 600 with hpMax 1200 gives 0.5.
    	attrSlider.value = tankAttr.hp / maxAttr.hpMax;
    	
    	attrSlider = bgObj.transform.Find("slider1").GetComponent<Slider>();
    	attrSlider.interactable = false;
    	attrSlider.value = tankAttr.moveDist / maxAttr.moveDistMax;
    	
    	attrSlider = bgObj.transform.Find("slider2").GetComponent<Slider>();
    	attrSlider.interactable = false;
    	// Gun angle uses the range of the barrel, for example min 10 and max 55 give 45 / 90 =
    	// 0.5.
    	attrSlider.value = (tankAttr.maxGunAngle - tankAttr.minGunAngle) / maxAttr.gunAngleMax;
    	
    	attrSlider = bgObj.transform.Find("slider3").GetComponent<Slider>();
    	attrSlider.interactable = false;
    	attrSlider.value = tankAttr.mainGunHurt / maxAttr.mainGunHurtMax;

		attrSlider = bgObj.transform.Find("slider4").GetComponent<Slider>();
		attrSlider.interactable = false;
		attrSlider.value = tankAttr.vicGunHurt / maxAttr.vicGunHurtMax;
    	
    	attrSlider = bgObj.transform.Find("slider5").GetComponent<Slider>();
    	attrSlider.interactable = false;
    	attrSlider.value = tankAttr.maxPower / maxAttr.maxPowerMax;
		
		updateBtnInfo();
		updateTankAnimotion(tankID);
    }
    private void updateTankAnimotion(int tankid)
    {
		// The tank model is kept as a child named after its prefab, and the placeholder Image is
		// hidden.
		GameObject tankrender = bgObj.transform.Find("img_tankselect").gameObject;
		tankrender.GetComponent<Image>().enabled = false;
		string strPrefab = getTankAnimotion(tankid);
		GameObject shownTank = tankrender.transform.FindChild(strPrefab)==null?null:tankrender.transform.FindChild(strPrefab).gameObject;
		// If that model is already a child, it is reused.
		if (shownTank != null)
		{
			return;
		}
		while (tankrender.transform.childCount > 0)
		{
			// DestroyImmediate is needed here: Destroy is deferred, so childCount would never drop
			// and the loop would never end.
			GameObject.DestroyImmediate(tankrender.transform.GetChild(0).gameObject);
		}
		ResourceHelper.instance.getTankAnim(strPrefab, (goTank) => 
		                                    {
			goTank.transform.SetParent(tankrender.transform);
			// Naming the instance after the prefab lets the lookup above find it next time.
			goTank.transform.name = strPrefab;
			goTank.transform.localPosition = new Vector3(0, -50, -0.01f);
			goTank.transform.localScale = new Vector3(95, 95, 1);
			goTank.layer = LayerMask.NameToLayer("UI");
			Renderer[] renderers = goTank.GetComponents<Renderer>();
			foreach(Renderer tankRenderer in renderers)
			{
				// The sorting layer lets the sprite renderers draw among the UI in the "Tip"
				// layer.
				tankRenderer.sortingLayerName = "Tip";
			}
		});

    }
    private string getTankAnimotion(int tankID)
    {
    	Dictionary<int, object> tankAttrTable = TableDataManager.instance.getTableData("TankDataInfoTable");
    	
    	if (!tankAttrTable.ContainsKey(tankID))
    	{
    		Debug.LogError("错误的坦克编号");
    		// An ID missing from the table gives an empty prefab name.
    		return string.Empty;
    	}
    	object info;
    	if (tankAttrTable.TryGetValue(tankID, out info))
    	{
    		return ((TankDataInfo)info).tankAnimotion;
    	}
    	return string.Empty;
    }
    private void initShopPanel()
    {
    	if (shopPanelCtrl == null)
    	{
			// The shop panel is looked up once and cached; without it, updateBtnInfo and onBtnBuy
			// do nothing.
			shopPanelCtrl = UIManager.instance.getPanelInBase<ShopPanelCtrl>();
    	}
    }
    private void updateBtnInfo()
    {
    	if (shopPanelCtrl == null)
    	{
    		return;
    	}
    	bool owner = shopPanelCtrl.isOwnerTank(curTankID);
		Dictionary<int, object> tankBuyTable = TableDataManager.instance.getTableData("TankDataBuyTable");
		// With no buy row for the tank, a default tankDataBuyInfo is used for the price and the
		// name image.
		tankDataBuyInfo buyinfo = new tankDataBuyInfo();
			if (tankBuyTable.ContainsKey(curTankID))
			{
				buyinfo = (tankDataBuyInfo)tankBuyTable[curTankID];
			}
		GameObject okTextObj = bgObj.transform.FindChild("bt_ok/tx_ok").gameObject;
		GameObject priceTextObj = bgObj.transform.FindChild("txt_price").gameObject;
		GameObject haveTextObj = bgObj.transform.FindChild("txt_have").gameObject;
    	// An owned tank shows a confirm label and the "have" text; otherwise a buy label and the
    	// diamond price are shown.
    	if(owner)
    	{
	    	okTextObj.GetComponent<UnityEngine.UI.Text>().text = LocalUtil.getText("Common.Sure");
			haveTextObj.SetActive(true);
			priceTextObj.SetActive(false);
		
    	}
    	else
    	{
    		okTextObj.GetComponent<UnityEngine.UI.Text>().text = LocalUtil.getText("Shop.strBuy");
    		haveTextObj.SetActive(false);
    		priceTextObj.SetActive(true);
    		
    		priceTextObj.GetComponent<UnityEngine.UI.Text>().text = shopPanelCtrl.getPriceText(buyinfo.price, PriceType.PriceType_diamond);
    	}
		Action<Sprite> nameImgCallback = (sp) => {
			bgObj.transform.Find("img_name").GetComponent<Image>().sprite = sp;
		};
		ResourceHelper.instance.getTankNameImg(buyinfo.imgName, nameImgCallback);

    }
    
    public void onBtnBuy()
    {
    	// Destroy is deferred, so the rest of this method still runs after the panel is closed.
    	onBtnClose();
        if (shopPanelCtrl == null)
        {
            return;
        }
        bool owner = shopPanelCtrl.isOwnerTank(curTankID);
        // For an owned tank, the button only closes the panel.
        if(!owner)
        {
        	shopPanelCtrl.onUpdateBuyEnsure(ShopTabType.ShopTabType_tank, curTankID);
        }
    }
    
    public void onBtnClose()
    {
        // The object is deactivated at once, because Destroy only removes it at the end of the
        // frame.
        gameObject.SetActive(false);
        GameObject.Destroy(gameObject);
    }
}
