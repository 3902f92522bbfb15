/*
 * Drives one seat in a room panel, which shows a player, an empty slot, a closed slot or an invite
 * waiting for a friend, chosen by the sign and value of the player ID it is given. setSeatInfo
 * stores the seat data and refreshes the view, but before Start has found the child widgets it
 * only stores, and Start draws the first refresh. For an invited seat, a coroutine redraws a
 * 20-second countdown from the server clock while a chain of Spine animations plays. Whichever of
 * the two finishes the invite hides the invite widgets and restores the empty background.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Spine.Unity;
using Spine;
public class playerInfoItem : MonoBehaviour {
	//默认为无数据
	const int seatStateNull = 0;
	//默认为关闭状态
	const int seatStateClose = -1;
	//默认为等待好友状态
	const int seatStateWaitFriend = -2;

	public Sprite spritePlayerNormal;
	public Sprite spritePlayerSelf;
	public Sprite spritePlayerWaitFriend;
    public GameObject randomTankObj;
	private Transform tankTrans;
	private Image imgTank;
	private Image imgState;
	private Image imgScore;
	private Image imgCamp;
	private Image imgmaster;
	private GameObject inviteObj;
	private Text txtName;
	private Text txtCountDown;
	/// <summary>
	/// The name, tank, camp and score backgrounds plus the name text, all shown or hidden together
	/// with whether a player sits here.
	/// </summary>
	private GameObject[] objBG = new GameObject[5];

	private bool bInitControl = false;
	private int curPlayerID;
	private int curSeatID;
	/// <summary>
	/// Read only while curPlayerID is positive.
	/// </summary>
	private roomPlayerData curData;
	// The one running invite countdown, and the tank animation this seat shows last.
	private Coroutine inviteCount;
	private string curAnimStr;
	// Use this for initialization
	void Start () {
		initControl();
		// From here on setSeatInfo refreshes at once; values it stored earlier are drawn by the
		// three calls below.
		bInitControl = true;
		updateItemInfo();
		checkItemBG();
        checkInviteState();
        
	}
	//初始化控件
	private void initControl()
	{
		// The child names are fixed, and a missing child makes this lookup chain throw.
		Transform bgTrans = transform.FindChild("img_bg");
		objBG[0] = bgTrans.FindChild("img_name_bg").gameObject;
		objBG[1] = bgTrans.FindChild("img_tank_bg").gameObject;
		objBG[2] = bgTrans.FindChild("img_camp_bg").gameObject;
		objBG[3] = bgTrans.FindChild("img_score_bg").gameObject;
		objBG[4] = bgTrans.FindChild("txt_name").gameObject;
		tankTrans = bgTrans.FindChild("img_tank");
		imgTank = tankTrans.GetComponent<Image>();
		imgState = bgTrans.FindChild("img_state").GetComponent<Image>();
		imgScore = bgTrans.FindChild("img_score").GetComponent<Image>();
		imgCamp = bgTrans.FindChild("img_camp").GetComponent<Image>();
		imgmaster = bgTrans.FindChild("img_master").GetComponent<Image>();
		inviteObj = bgTrans.FindChild("img_invite").gameObject;
		txtName = bgTrans.FindChild("txt_name").GetComponent<Text>();
		txtCountDown = bgTrans.FindChild("txt_countDown").GetComponent<Text>();
	}	
	// Update is called once per frame
	void Update () {
	}
	//设置座位信息
	public void setSeatInfo(roomPlayerData data,int playerID,int seatID)
	{
		curPlayerID = playerID;
		curSeatID = seatID;
		curData = data;
		if(bInitControl == false)
		{
			return;
		}
		updateItemInfo();
		checkItemBG();
        checkInviteState();
	}
	//更新item
	private void updateItemInfo()
	{
		bool hasPlayer = false;
		// Positive IDs are players; 0, -1 and -2 are the empty, closed and wait-friend states
		// matched below.
		if(curPlayerID > 0)
		{
			hasPlayer = true;

		}

		Sprite sp = null;
		if(hasPlayer)
		{
			txtName.text = curData.name;
            updatePlayerAnim(curData.tankID);
			Sprite spState = getStateIcon(curData.isReady,curData.state);
			if(spState)
			{
				// The sprite is swapped only when its name differs, so the same icon is not
				// reassigned on each refresh.
				if(null == imgState.sprite || imgState.sprite.name != spState.name)
				{
					imgState.sprite = spState;
				}
			}
			imgState.gameObject.SetActive(spState != null);

			string strName = ResourceHelper.instance.getNameByScoreNum(curData.score);
			// The score icon is requested only when the current sprite's name differs from the
			// name ResourceHelper gives for this score, and the sprite arrives later through the
			// callback.
			if(null == imgScore.sprite || imgScore.sprite.name != strName)
			{
				ResourceHelper.instance.getScoreIcon(curData.score,delegate(Sprite arg) {
					imgScore.sprite = arg;
				});
			}

			// The camp image is enabled only once its sprite has been delivered.
			ResourceHelper.instance.getCampIcon(curData.camp,true,delegate(Sprite arg) {
				imgCamp.sprite = arg;
				imgCamp.enabled = true;
			});
			imgmaster.gameObject.SetActive(curData.id == RoomInfoMgr.Instance.curRoomInfo.ownerID);
			// The local player's own seat, found by matching the KBEngine entity ID, gets its own
			// background sprite.
			sp = curPlayerID == KBEngine.KBEngineApp.app.entity_id?spritePlayerSelf:spritePlayerNormal;

		}
		else
		{
			imgState.gameObject.SetActive(false);
			imgmaster.gameObject.SetActive(false);
			txtName.text = string.Empty;
			// imgTank sits on tankTrans, so this removes any tank animation left over from a
			// player who has left the seat.
			while(imgTank.transform.childCount > 0)
			{
				DestroyImmediate(imgTank.transform.GetChild(0).gameObject);
			}

			RoomInfoPanelCtrl ctrl = UIManager.instance.getPanelInBase<RoomInfoPanelCtrl>();
		
			// Other negative IDs match no case and leave sp null, as do the first two cases when
			// no RoomInfoPanelCtrl is found.
			switch(curPlayerID)
			{
			case seatStateNull:
				if(ctrl != null)
				{
					sp = ctrl.spritePlayerNull;
				}
				break;
			case seatStateClose:
				if(ctrl != null)
				{
					sp = ctrl.spritePlayerDisable;
				}
				break;
			case seatStateWaitFriend:
				sp = spritePlayerWaitFriend;
				break;
			}
		}

		transform.FindChild("img_bg").GetComponent<Image>().sprite = sp;
		imgScore.gameObject.SetActive(hasPlayer);
		imgCamp.gameObject.SetActive(hasPlayer);
		txtCountDown.gameObject.SetActive(curPlayerID == seatStateWaitFriend);
		

		foreach(GameObject go in objBG)
		{
			go.SetActive(hasPlayer);
		}
	}

	/// <summary>
	/// Repeats only the background and ready-state part of updateItemInfo and leaves the name,
	/// tank, score and camp untouched.
	/// </summary>
	public void checkItemBG()
	{
		bool hasPlayer = false;
		if(curPlayerID > 0)
		{
			hasPlayer = true;

		}
		
		Sprite sp = null;
		if(hasPlayer)
		{
			Sprite spState = getStateIcon(curData.isReady,curData.state);
			if(spState)
			{
				if(null == imgState.sprite || imgState.sprite.name != spState.name)
				{
					imgState.sprite = spState;
				}
			}
			imgState.gameObject.SetActive(spState != null);
		
			sp = curPlayerID == KBEngine.KBEngineApp.app.entity_id?spritePlayerSelf:spritePlayerNormal;		
		}
		else
		{
			RoomInfoPanelCtrl ctrl = UIManager.instance.getPanelInBase<RoomInfoPanelCtrl>();		
			switch(curPlayerID)
			{
			case seatStateNull:
				if(ctrl != null)
				{
					sp = ctrl.spritePlayerNull;
				}
				break;
			case seatStateClose:
				if(ctrl != null)
				{
					sp = ctrl.spritePlayerDisable;
				}
				break;
			case seatStateWaitFriend:
				sp = spritePlayerWaitFriend;
				break;
			}
		}

		Image imgBG = transform.FindChild("img_bg").GetComponent<Image>();
		// Compared by name so that an unchanged sprite is not reassigned.
		if(null == imgBG.sprite || imgBG.sprite.name != sp.name)
		{
			imgBG.sprite = sp;
		}
	}
    /// <summary>
    /// 根据玩家的tankID 创建tank特效
    /// </summary>
    /// <param name="tankID"></param>
    private void updatePlayerAnim(int tankID)
    {
        if (null == tankTrans)
        {
            return;
        }
        string animStr = null;
        // A positive ID takes the animation name from its tank table row; any other ID uses the
        // random-tank prefab's name.
        if (tankID > 0)
        {
            //先获取tankData
            Dictionary<int, object> tankData = TableDataManager.instance.getTableData("TankDataInfoTable");
            if (tankData.ContainsKey(tankID))
            {
                TankDataInfo info = (TankDataInfo)tankData[tankID];
                animStr = info.tankAnimotion;
            }
        }
        else
        {
            animStr = randomTankObj.name;
        }
     
        // With no name, such as for an ID missing from the table, the animation already shown
        // stays.
        if (string.IsNullOrEmpty(animStr))
        {
            return ;
        }
        // Recorded before the early return below so the load callback can tell whether it is still
        // the latest request.
        curAnimStr = animStr;
        // A child named after the animation means it is already shown, so nothing is rebuilt.
        if (tankTrans.FindChild(animStr) != null)
        {
            return;
        }
        while (tankTrans.childCount > 0)
        {
            DestroyImmediate(tankTrans.GetChild(0).gameObject);
        }
        // Only ID 0 builds the random tank here, synchronously; other IDs go through the
        // asynchronous loader.
        if (tankID == 0)
        {
            GameObject go = GameObject.Instantiate(randomTankObj);
            // Instantiate appends a clone suffix to the name, and restoring the prefab name lets
            // the FindChild check above find it next time.
            go.transform.name = randomTankObj.name;
            go.transform.SetParent(tankTrans);
           
            go.transform.localPosition = new Vector3(0, -60f, -0.01f);
            go.transform.localScale = Vector3.one * 0.9f;
            go.layer = LayerMask.NameToLayer("UI");
        }
        else
        {
            ResourceHelper.instance.getTankAnim(animStr, delegate(GameObject go) {
                // The load completes later, so the same checks run again; a faster or repeated
                // request may already have placed this animation, or a later one asked for another.
                if (animStr != curAnimStr || tankTrans.FindChild(animStr) != null)
                {
                    Destroy(go);
                    return;
                }
                while (tankTrans.childCount > 0)
                {
                    DestroyImmediate(tankTrans.GetChild(0).gameObject);
                }

                go.transform.SetParent(tankTrans);
                go.transform.localPosition = new Vector3(0, -50, -0.01f);
                go.transform.localScale = new Vector3(80, 80, 1);
                go.layer = LayerMask.NameToLayer("UI");
                SpriteRenderer spriteRenderer = go.GetComponentInChildren<SpriteRenderer>();
                // Only the first SpriteRenderer found in the loaded object gets sorting order 1.
                spriteRenderer.sortingOrder = 1;
                
            });
        }
        
        
    }
    //检测邀请状态
	private void checkInviteState()
	{
		List<roomInviteInfo> listInvite = RoomInfoMgr.Instance.inviteSeatInfo;
		// A seat counts as invited when any entry in the room's invite list has its position.
		bool isInvite = listInvite.Exists(delegate(roomInviteInfo invite)
		{
			return invite.seatPos == curSeatID;
		});
		if(!isInvite)
		{
			// With no invite and the invite widget already hidden, there is nothing to close.
			if(inviteObj.activeSelf == false)
			{
				return;
			}
			SkeletonGraphic sg = inviteObj.transform.FindChild("anim_invite").GetComponent<SkeletonGraphic> ();
			if (sg != null && sg.AnimationState!=null) {
				
				TrackEntry trackEntryCur = sg.AnimationState.GetCurrent(0);
				// Plays the closing clip once unless it is already playing, and its completion
				// reaches inviteEnd through completeSpineAnim.
				if(trackEntryCur!=null && trackEntryCur.Animation.name != "time_arrow_3")
				{
					TrackEntry trackEntry= sg.AnimationState.SetAnimation (0, "time_arrow_3", false);
					trackEntry.Complete += completeSpineAnim;
				}
			}
		}
		else
		{
			// A running counter is stopped first, so one counter runs for the invite.
			if(inviteCount != null)
			{
				StopCoroutine(inviteCount);
			}
			// Restarted on every refresh of an invited seat, so the countdown is redrawn from
			// server time after the short initial wait.
			inviteCount = StartCoroutine(startInviteCount());
			// The opening clip starts only when the widget first appears, and later refreshes
			// leave the running animation alone.
			if(!inviteObj.activeSelf)
			{
				//开始动画
				inviteObj.SetActive(true);
				SkeletonGraphic sg = inviteObj.transform.Find("anim_invite").GetComponent<SkeletonGraphic>();
				if(sg != null && sg.AnimationState != null)
				{
					TrackEntry trackEntry= sg.AnimationState.SetAnimation (0, "time_arrow_1", false);
					trackEntry.Complete += completeSpineAnim;
				}
			}
		}


	}
	/// <summary>
	/// Waits briefly, then redraws the countdown once a second until updateInviteCount reports that
	/// the wait is over.
	/// </summary>
	IEnumerator startInviteCount()
	{
		yield return new WaitForSeconds(0.03f);
		while(true)
		{
			if(updateInviteCount() == false)
			{
				break;
			}
			yield return new WaitForSeconds(1.0f);
		}
	}
	//更新倒计时
	private bool updateInviteCount()
	{
		List<roomInviteInfo> list = RoomInfoMgr.Instance.inviteSeatInfo;
		roomInviteInfo data = list.Find(delegate (roomInviteInfo info) {
			return info.seatPos == curSeatID;
		});
		// Stays false unless time remains, and a false result ends the coroutine loop.
		bool bWait = false;
		// Only entries with a positive id are counted down.
		if(data.id > 0)
		{
			UInt32 serverTime = PlayerInfoMgr.Instance.ServerTime;

			// The invite lasts 20 seconds of server time, and comparing before subtracting keeps
			// the unsigned result from wrapping: invited at 1000, a server time of 1007 gives 13
			// and 1025 gives 0.
			UInt32 sec = data.inviteTime + 20 > serverTime ? data.inviteTime + 20 - serverTime : 0;
			if(sec > 0)
			{
				string strTime = LocalUtil.getText("Room.Countdown",sec);
				txtCountDown.text = strTime;
				bWait = true;
			}
			else
			{
				if(inviteObj.activeSelf)
				{
					SkeletonGraphic sg = inviteObj.transform.Find("anim_invite").GetComponent<SkeletonGraphic>();
					if(sg != null && sg.AnimationState != null)
					{
						TrackEntry trackEntryCur = sg.AnimationState.GetCurrent(0);
						if(trackEntryCur!=null && trackEntryCur.Animation.name != "time_arrow_3")
						{
							TrackEntry trackEntry= sg.AnimationState.SetAnimation (0, "time_arrow_3", false);
							trackEntry.Complete += completeSpineAnim;
							// Returns false here, so the counter stops and inviteEnd runs later
							// from the clip's completion callback.
							return bWait;
								
						}
						else
						{
							// If the closing clip is already playing, the tracks are cleared and
							// the invite ends at once.
							sg.AnimationState.ClearTracks();
						}
					}
				}
				inviteEnd();
			}
		}
		return bWait;
	}
	//spine完成回调
	private void completeSpineAnim(Spine.AnimationState state, int index, int loopCount)
	{
		// Advances the invite chain on track 0: the opening clip, then the looping middle clip cut
		// at 19 seconds, then the closing clip cut at 0.5 seconds, after which the tracks are
		// cleared and the invite ends.
		TrackEntry entry = state.GetCurrent(0);
		if (entry != null)
		{
			if (entry.Animation.name == "time_arrow_1")
			{
				TrackEntry trackEntry = state.SetAnimation (0, "time_arrow_2", true);
				trackEntry.EndTime = 19f;
				trackEntry.lastTime = 19f;
				trackEntry.Complete += completeSpineAnim;
			}
			else if (entry.Animation.name == "time_arrow_2")
			{
				TrackEntry trackEntry = state.SetAnimation (0, "time_arrow_3", false);
				trackEntry.EndTime = 0.5f;
				trackEntry.lastTime = 0.5f;
				trackEntry.Complete += completeSpineAnim;
			}
			else
			{
				state.ClearTracks();
				inviteEnd();
			}
		}
	}
	//邀请结束
	private void inviteEnd()
	{
		// Reached both from the countdown and from the animation callback.
		inviteObj.SetActive(false);
		txtCountDown.gameObject.SetActive(false);

		Sprite sp = null;
		RoomInfoPanelCtrl ctrl = UIManager.instance.getPanelInBase<RoomInfoPanelCtrl>();
		if(ctrl != null)
		{
			sp = ctrl.spritePlayerNull;
		}
		Image imgBG = transform.FindChild("img_bg").GetComponent<Image>();
		// The background reverts to the empty-seat sprite only while it still shows the
		// wait-friend sprite, so a seat filled meanwhile keeps its player background.
		if(imgBG != null && imgBG.sprite.name == spritePlayerWaitFriend.name)
		{
			imgBG.sprite = sp;
		}

		SkeletonGraphic sg = inviteObj.transform.Find("anim_invite").GetComponent<SkeletonGraphic>();
		if(sg != null && sg.AnimationState != null)
		{
			sg.AnimationState.ClearTracks();
		}
	}
	//获取状态图标
	private Sprite getStateIcon(bool bReady,int state)
	{
		// With no room panel there are no sprites, and callers then hide the state icon.
		RoomInfoPanelCtrl ctrl = UIManager.instance.getPanelInBase<RoomInfoPanelCtrl>();
		if(ctrl != null)
		{
			// State 3 shows the in-game icon whatever the ready flag; otherwise only a ready
			// player gets an icon.
			if(state == 3)
			{
				return ctrl.spriteStateGameing;
			}
			else
			{
				return bReady?ctrl.spriteStateReady:null;
			}
		}
		return null;
	}
}
