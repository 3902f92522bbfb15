/*
 * Shows one item's icon, title, description and price, taken from the ItemDataTable row for the
 * current item ID, and destroys its own object when it is closed. The ID can be set before or
 * after Start. Before Start, setCurItem only stores it and Start renders it once the child
 * controls are found. After Start, setCurItem renders it at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/*
 * 功能：道具详情界面
 */

public class ItemDetailCtrl : MonoBehaviour
{
    //商品详情图片
    Image detailItem;
    //商品详情标题
    Text detailTitle;
    //商品详情介绍
    Text detailDesc;
    //商品详情价格
    Text detailPrice;
    //当前商品ID
    uint curItemID;

	// Use this for initialization
	void Start ()
    {
        //关闭按钮回调
        this.transform.FindChild("bg_detail/bt_close").GetComponent<Button>().onClick.AddListener(onBtDetailClose);

        // Clicking the panel's own Button, which covers the area around the detail box, closes the
        // panel just as the close button does.
        this.GetComponent<Button>().onClick.AddListener(onBtDetailClose);

        //得到商品详情图片
        detailItem = this.transform.FindChild("bg_detail/img_item").GetComponent<Image>();
        //得到商品详情标题
        detailTitle = this.transform.FindChild("bg_detail/txt_title").GetComponent<Text>();
        //得到商品详情介绍
        detailDesc = this.transform.FindChild("bg_detail/txt_info").GetComponent<Text>();
        //得到商品详情价格
        detailPrice = this.transform.FindChild("bg_detail/txt_price").GetComponent<Text>();
        //更新商品详情
        updateItemDetail(curItemID);
    }
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    //设置当前商品ID
    public void setCurItem(UInt32 itemID)
    {
        curItemID = itemID;

        // detailItem stays null until Start has looked up the children, so an early call only
        // records the ID and leaves the rendering to Start.
        if(detailItem != null)
        {
            updateItemDetail(curItemID);
        }
    }

    //获取商品信息
    object getItemInfo(int itemID)
    {
        Dictionary<Int32, object> itemDataTable = TableDataManager.instance.getTableData("ItemDataTable");
        // An ID with no table row gives null rather than an exception.
        if (itemDataTable.ContainsKey(itemID))
        {
            return itemDataTable[itemID];
        }
        
        return null;
    }

    //商品详情
    void updateItemDetail(UInt32 itemID)
    {
        object dataInfo = getItemInfo((int)itemID);
        if(dataInfo == null)
        {
            // An unknown ID returns here and leaves whatever the fields showed before unchanged.
            return;
        }

        ItemDataInfo info = (ItemDataInfo)dataInfo;
        //商品详情图片
        ResourceHelper.instance.getItemIcon(info.strIcon, (sp) =>
        {
            // The sprite is assigned whenever ResourceHelper invokes the callback, so the icon may
            // appear after the text fields are filled.
            detailItem.sprite = sp;
        });
        //商品详情标题
        detailTitle.text = info.name;
        //商品详情介绍
        detailDesc.text = info.desc;
        //商品详情价格
        detailPrice.text = LocalUtil.getText("Item.Price", info.itemPrice);
    }

    //点击关闭详情
    public void onBtDetailClose()
    {
        this.gameObject.SetActive(false);
        // The object is destroyed rather than hidden, so each detail view needs a new instance.
        Destroy(this.gameObject);
    }
}
