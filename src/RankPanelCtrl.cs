/*
 * Shows a two-tab leaderboard (personal and friends) in a recycled scroll list, and pins the
 * player's own row when it scrolls out of view. Awake subscribes to rank and friend refresh
 * events, wires the tabs and prepares the pinned row; Start opens the personal tab. updateRankInfo
 * switches the tab, requests data through requestRankData and redraws with updateCurRank, which
 * feeds rows to the list through onUpdateItem. The eventRankFlush event calls updateCurRank again
 * to redraw from PlayerInfoMgr.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using LuaFramework;
using DG.Tweening;
using KBEngine;

public class RankPanelCtrl : MonoBehaviour 
{
    public GameObject rankItemPrefab;
	private GameObject itemSelfObj;
	/// <summary>
	/// Cell size for the list; the pinned row uses the same height and 4 more width.
	/// </summary>
	public Vector2 rankItemSize = new Vector2(1156,66);
	public Sprite spriteItemBG1;
	public Sprite spriteItemBG2;
	public Sprite spriteSelfBG;
    
	public Sprite spriteOrder1;
	public Sprite spriteOrder2;
	public Sprite spriteOrder3;
	public Sprite spriteTrunUp;
	public Sprite spriteTrunDown;
	public Sprite spriteTrunNormal;
	/// <summary>
	/// Null until the first updateRankInfo; several methods read .Value and expect it to be set.
	/// </summary>
	private RankType? curRankType = null;
	private Sprite spriteTabNormal = null;
	public Sprite spriteTabSelect = null;
    public ScrollListMgr scrollList;
	/// <summary>
	/// Zero-based list index of the player's row, set from the self rank in updateSelfItem and from
	/// a matching dbid in onUpdateItem; onScrollHandle uses it to locate the row.
	/// </summary>
	private int selfIndex;
	/// <summary>
	/// Time.time of the last request for each tab; 0 means never requested, which bypasses the
	/// throttle.
	/// </summary>
	private float lastUpdatePersonTime=0;
	private float lastUpdateFriendTime = 0;
	/// <summary>
	/// Friend count seen last; onRefresFriendInfo fetches again only when it changes.
	/// </summary>
	private int lastFriendsNum=0;

	private Button allBtn;
	private Button friendBtn;

	void Awake(){
		KBEngine.Event.registerOut("eventRankFlush" ,this, "updateCurRank");
		KBEngine.Event.registerOut("friendInfoFlush" ,this, "onRefresFriendInfo");
		initControl ();
		initSelfItem ();
	}

	void Start()
	{
		updateRankInfo (RankType.RankType_Person);
	}

    void OnEnable()
    {
        this.StopAllCoroutines();
    }

	void initControl(){
		allBtn = TransformUtil.findChild<Button> (this.transform, "bg_rank/bt_page1");
		allBtn.onClick.AddListener (delegate {
			onBtnTabChange(RankType.RankType_Person);
		});
		friendBtn = TransformUtil.findChild<Button> (this.transform, "bg_rank/bt_page2");
		friendBtn.onClick.AddListener (delegate {
			onBtnTabChange(RankType.RankType_Friend);
		});
		// The tab's look before any selection becomes the unselected sprite for both tabs.
		spriteTabNormal = allBtn.image.sprite;
	}

	//初始化本身信息
	void initSelfItem(){
		// The self row sits inside the viewport, with anchors and pivot at the bottom-left, so
		// onScrollHandle can place it through anchoredPosition.
		itemSelfObj = transform.FindChild ("bg_rank/ScrollView/Viewport/rank_item").gameObject;
		itemSelfObj.SetActive (false);
		RectTransform rt = itemSelfObj.transform as RectTransform;
		rt.localPosition = Vector3.zero;
		rt.anchorMax = Vector2.zero;
		rt.anchorMin = Vector2.zero;
		rt.sizeDelta = rankItemSize+new Vector2(4,0);
		rt.pivot = Vector3.zero;
	}

    void OnDestroy()
    {
        KBEngine.Event.deregisterOut(this);
        scrollList.removeAllFromFreed();
        scrollList.removeAllFromUsed();
    }

	public void onRefresFriendInfo(){
		int length = ChatFriendManager.instance.getFriendInfo ().Count;
		// Unchanged counts are ignored; a change clears both timers so the next request is not
		// throttled.
		if (lastFriendsNum == length)
			return;
		resetUpdateTime ();
		lastFriendsNum = length;
		requestRankData ();
	}

	//强制好友信息重刷
	public void resetUpdateTime(){
		lastUpdatePersonTime = 0;
		lastUpdateFriendTime = 0;

	}

	private void requestRankData(){
		float fTime = Time.time;
		if (curRankType == null) {
			curRankType = RankType.RankType_Person;
		}
		// The throttle applies only when cached data exists: a tab with a non-empty list is not
		// requested again within 300 seconds of its last request. Example: requested at 100s,
		// switching back at 250s skips the request, and at 401s sends it.
		if (PlayerInfoMgr.Instance.getRankList (curRankType.Value).Count > 0) {
			if (curRankType == RankType.RankType_Person && lastUpdatePersonTime > 0 &&
				fTime - lastUpdatePersonTime < 300f) {
				return;
			}
			
			if (curRankType == RankType.RankType_Friend && lastUpdateFriendTime > 0 &&
				fTime - lastUpdateFriendTime < 300f) {
				return;
			}
		}
		
		if (curRankType == RankType.RankType_Person) {
			lastUpdatePersonTime = fTime;
		} else {
			lastUpdateFriendTime = fTime;
		}

		KBEngine.Event.fireIn ("requestRank", (int)curRankType.Value);
		// If friends were never requested, also requests them once along with the current tab;
		// after a timer reset on the personal tab, this sends both requests.
		if (lastUpdateFriendTime == 0) {
			KBEngine.Event.fireIn("requestRank", (int)RankType.RankType_Friend);
			lastUpdateFriendTime = fTime;
		}
	}

	public void toggleRankInfo(){
        // Falls back to the personal tab when none is set yet.
        RankType queryType = curRankType.HasValue ? curRankType.Value : RankType.RankType_Person;
        updateRankInfo(queryType);
	}

	#region 界面事件处理
	public void onBtnTabChange(RankType rType){
		// Clicking the tab that is already selected does nothing.
		if (curRankType.HasValue && curRankType.Value == rType)
			return;
        // Guards against use before Awake has set up the self row.
        if(itemSelfObj == null)
            return;
		updateRankInfo (rType);
    }

	//rType:表示个人与好友头type
	private void updateRankInfo(RankType rType){
        if(itemSelfObj == null)
            return;
        curRankType = rType;
		requestRankData ();
		if (curRankType == RankType.RankType_Person) {
			allBtn.image.sprite = spriteTabSelect;
			friendBtn.image.sprite = spriteTabNormal;
		} else {
			allBtn.image.sprite = spriteTabNormal;
			friendBtn.image.sprite = spriteTabSelect;
		}
		updateCurRank();
	}
	#endregion

    public void updateCurRank()
    {
        // Inactive panels skip the redraw entirely.
        if (gameObject.activeInHierarchy == false)
            return;

        List<RankInfo> listData = PlayerInfoMgr.Instance.getRankList(curRankType.Value);
        updateSelfItem();

        scrollList.cellsSize = rankItemSize;
        int oldCellCount = scrollList.cellsCount;
        scrollList.cellsCount = listData.Count;
        // The adapter is installed once; when the list passes a null cell, it gets a fresh
        // instance of the template.
        if (scrollList.onDataSourceAdapterHandler == null)
        {
            scrollList.cellTemplate.node = rankItemPrefab;
            scrollList.eventContentMove = onScrollHandle;
            scrollList.onDataSourceAdapterHandler = (cell, idx) =>
            {
                if (cell == null)
                {
                    cell = new ScrollListCell();
                    cell.node = Instantiate<GameObject>(scrollList.cellTemplate.node);
                }

                onUpdateItem(cell.node, idx);
                return cell;
            };
        }

        // A changed row count reloads the list; otherwise the visible cells are refreshed in
        // place.
        if (oldCellCount != scrollList.cellsCount)
        {
            scrollList.reloadData();
        }
        scrollList.forceUpdateUsecell();
    }

	/// <summary>
	/// Fills one recycled row from the current tab's list. Rows alternate backgrounds by index
	/// parity; the player's row, matched by dbid, gets its own background and updates selfIndex.
	/// The change column shows the absolute value with an up, down or flat arrow, only on the
	/// personal tab.
	/// </summary>
	void onUpdateItem(GameObject node, int idx){
        if (node == null)
            return;
        List<RankInfo> listData = PlayerInfoMgr.Instance.getRankList(curRankType.Value);
		ulong selfUid = KBEngineApp.app.player().playerDBID;
		if (idx >= listData.Count)
			return;
		RankInfo iRankInfo = listData [idx];
		node.transform.FindChild ("txt_ordertrun").gameObject.SetActive (curRankType==RankType.RankType_Person);
		node.transform.FindChild ("img_trunflag").gameObject.SetActive (curRankType==RankType.RankType_Person);
		//背景颜色
		Sprite spriteBg = (idx & 1) == 0 ? spriteItemBG1 : spriteItemBG2;
		if (iRankInfo.dbid == selfUid) {
			selfIndex = idx;
			spriteBg = spriteSelfBG;
		}
		node.transform.FindChild ("bg_rank_item").GetComponent<Image> ().sprite = spriteBg;
		GameObject bgRandking = node.transform.FindChild ("bg_ranking").gameObject;
		int order = iRankInfo.order;
		bgRandking.SetActive (order<4);
		if (order < 4) {
			bgRandking.GetComponent<Image> ().sprite = getOrderFlag (order);
		}
        
		node.transform.FindChild("txt_order").GetComponent<Text>().text = order.ToString();
		node.transform.FindChild ("txt_ordertrun").GetComponent<Text> ().text = Math.Abs (iRankInfo.trunNum).ToString ();
		Image imgTrunFlag = node.transform.FindChild ("img_trunflag").GetComponent<Image> ();
		Sprite spFlag = getTrunFlag (iRankInfo.trunNum);
		if (imgTrunFlag.sprite == null || imgTrunFlag.sprite.name != spFlag.name)
			imgTrunFlag.sprite = spFlag;
		node.transform.FindChild("txt_name").GetComponent<Text>().text = iRankInfo.name;
		node.transform.FindChild ("img_level/txt_level").GetComponent<Text>().text = iRankInfo.level.ToString();
        Image imgScore = node.transform.FindChild("bg_score/img_score").GetComponent<Image>();
        string assetName = ResourceHelper.instance.getNameByScoreNum(iRankInfo.score);
        // Fetches the score icon asynchronously, only when its asset name differs from the current
        // sprite.
        if (imgScore.sprite == null || imgScore.sprite.name != assetName)
        {
            ResourceHelper.instance.getScoreIcon(iRankInfo.score, delegate (Sprite sp)
            {
                imgScore.sprite = sp;
            });
        }
        node.transform.FindChild("bg_score/txt_score").GetComponent<Text>().text = iRankInfo.score.ToString();
    }

	void updateSelfItem(){
		RankInfo iRankInfo = PlayerInfoMgr.Instance.getRankSelf (curRankType.Value);
		GameObject bgRandking = itemSelfObj.transform.FindChild ("bg_ranking").gameObject;
		int order = iRankInfo.order;
		// Order 0 means no place, so no medal either.
		bgRandking.SetActive (order > 0 && order<4);
		if (order < 4) {
			bgRandking.GetComponent<Image> ().sprite = getOrderFlag (order);
		}
        // Turns the one-based order into a list index. Example: order 5 gives 4; order 0 gives -1.
        selfIndex = order - 1;
		itemSelfObj.transform.FindChild ("txt_ordertrun").gameObject.SetActive (curRankType==RankType.RankType_Person);
		itemSelfObj.transform.FindChild ("img_trunflag").gameObject.SetActive (curRankType==RankType.RankType_Person);
		itemSelfObj.transform.FindChild("txt_order").GetComponent<Text>().text = iRankInfo.order.ToString();
		itemSelfObj.transform.FindChild ("txt_ordertrun").GetComponent<Text> ().text = Math.Abs (iRankInfo.trunNum).ToString ();
		itemSelfObj.transform.FindChild ("img_trunflag").GetComponent<Image> ().sprite = getTrunFlag (iRankInfo.trunNum);
		itemSelfObj.transform.FindChild("txt_name").GetComponent<Text>().text = iRankInfo.name;
		itemSelfObj.transform.FindChild ("img_level/txt_level").GetComponent<Text>().text = iRankInfo.level.ToString();
		Image img = itemSelfObj.transform.FindChild ("bg_score/img_score").GetComponent<Image>();
        string assetName = ResourceHelper.instance.getNameByScoreNum(iRankInfo.score);
        if (img.sprite == null || !assetName.Equals(img.sprite.name))
        {
            ResourceHelper.instance.getScoreIcon(iRankInfo.score, delegate (Sprite sp)
            {
                img.sprite = sp;
            });
        }
        itemSelfObj.transform.FindChild ("bg_score/txt_score").GetComponent<Text> ().text = iRankInfo.score.ToString ();
    }


	private Sprite getOrderFlag(int order){
		// Any order other than 1 to 3 yields null.
		if (order == 1)
			return spriteOrder1;
		else if (order == 2)
			return spriteOrder2;
		else if (order == 3)
			return spriteOrder3;
		return null;
	}

	private Sprite getTrunFlag(int trun){
		// A positive change is up, a negative change is down, and zero is flat.
		if (trun > 0)
			return spriteTrunUp;
		else if (trun < 0)
			return spriteTrunDown;
		return spriteTrunNormal;
	}

	//本身条目跟随列表
	public void onScrollHandle(Vector2 pos){
		if (scrollList.cellsCount <= 0) {
			itemSelfObj.SetActive(false);
			return;
		}
		bool bSelfActive = false;
		Vector3 pSelf=Vector3.zero;
		RectTransform contentRect = scrollList.transform.parent.transform as RectTransform;
        Vector2 cellPos = scrollList.cellPositionFromIndex(selfIndex);
        Vector2 anchoredPos = scrollList.Transform.GetComponent<RectTransform>().anchoredPosition;
        float selfCellY = (anchoredPos.y+cellPos.y);
		// A y under one row height, or an index past the list, pins the row at y 1. A y above the
		// parent height pins it one row below that height. Example: a parent 600 high with rows 66
		// high gives y 533.
		if (selfCellY < rankItemSize.y || selfIndex >= scrollList.cellsCount)
        {
			//在上面
			pSelf.Set(0,1,0);
			bSelfActive = true;
		}else if(selfCellY > contentRect.rect.height){
			//在下面
			pSelf.Set(0,contentRect.rect.height-rankItemSize.y-1,0);
			bSelfActive = true;
		}else{
			bSelfActive=false;
		}
		// Calls SetActive only when the state actually changes.
		if (bSelfActive != itemSelfObj.activeSelf)
			itemSelfObj.SetActive (bSelfActive);
		if (bSelfActive) {
			(itemSelfObj.transform as RectTransform).anchoredPosition = pSelf;
		}
	}
}
