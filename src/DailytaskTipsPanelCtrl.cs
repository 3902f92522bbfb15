/*
 * Shows a read-only popup of the daily tasks, reusing the task slot prefab with its swap button
 * hidden. Start resolves the slot container, registers the updateTaskTipInfo out-event and fills
 * the slots. The popup hides itself when there are no tasks, or in guide mode unless tips were
 * requested. Slots follow the current task list order and are spaced by that list's length. A
 * click on the popup or on any slot clears TaskInfoMgr's login flag and destroys the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using LitJson;
using System;
using Random = UnityEngine.Random;
using Event = KBEngine.Event;

public class DailytaskTipsPanelCtrl : MonoBehaviour {
	
	public GameObject taskItemPerfab;
	
	private GameObject taskItemBGObj;
	
	void Awake()
	{
		gameObject.AddComponent<DisableEasytouch>();
		gameObject.AddComponent<BlurBackground>();
	}
	
	// Use this for initialization
	void Start () {		
		initControl();

		updateTaskTipInfo();
	}
	
	private void initControl()
	{
		transform.GetComponent<Button>().onClick.AddListener( onBtnClose);
		
		taskItemBGObj = transform.FindChild( "task_bg/img_bg").gameObject;
		
		// The registration is removed in OnDestroy, which onBtnClose triggers through Destroy.
		Event.registerOut( "updateTaskTipInfo", this, "updateTaskTipInfo");
	}
	
	void OnDestroy()
	{
		Event.deregisterOut(this);
	}
	

	
	public void updateTaskTipInfo()
	{
		// 检测任务状态
		if ( ( checkTaskNum() == 0))
		{
			gameObject.SetActive( false);
			return;
		}

		// In guide mode the tips stay hidden unless guideShowTaskTips is set.
		if ( RoomManager.instance.isGuideMode()
		    && !TaskInfoMgr.Instance.guideShowTaskTips)
		{
			gameObject.SetActive( false);
			return;
		}

		gameObject.SetActive( true);

		Dictionary<int, object> dailyTaskMap = TableDataManager.instance.getTableData( "DailyTaskTable");

		List<DailyTaskData> myTaskList = TaskInfoMgr.Instance.getDailyTask();
		int objIndex = 0;
		// Unlike the main panel, slots follow getDailyTask's order directly, one slot per entry,
		// and filling stops once the slots run out.
		foreach ( var data in myTaskList)
		{
			if ( objIndex >= taskItemBGObj.transform.childCount)
			{
				break;
			}

			int tempTaskId = data.taskID;
			// An unknown task id hides the slot counted for it.
			if ( !dailyTaskMap.ContainsKey( tempTaskId))
			{
				taskItemBGObj.transform.GetChild( objIndex).gameObject.SetActive( false);
				objIndex++;
				continue;
			}
			
			object retData;
			dailyTaskMap.TryGetValue( tempTaskId, out retData);
			DailyTaskDataInfo curDailyTaskInfo = ( DailyTaskDataInfo)retData;

			
			Transform itemTran = taskItemBGObj.transform.GetChild( objIndex);

			// Clearing first keeps repeated refreshes from stacking extra close handlers on one
			// slot.
			itemTran.GetComponent<Button>().onClick.RemoveAllListeners();
			itemTran.GetComponent<Button>().onClick.AddListener( onBtnClose);

			itemTran.FindChild( "txt_tank").GetComponent<Text>().text = curDailyTaskInfo.name;
			itemTran.FindChild( "txt_desc").GetComponent<Text>().text = curDailyTaskInfo.desc;
			itemTran.FindChild( "txt_diamond").GetComponent<Text>().text = curDailyTaskInfo.diamond.ToString();

			itemTran.FindChild( "bt_change").gameObject.SetActive( false);
			
			string progressTxt;
			if ( data.finishNum >= curDailyTaskInfo.triggerCount)
			{
				progressTxt = LocalUtil.getText( "Common.Finish");
			}
			else
			{
				progressTxt = string.Format( "{0}/{1}", data.finishNum, curDailyTaskInfo.triggerCount);
			}
			
			itemTran.FindChild( "txt_progress").GetComponent<Text>().text = progressTxt;
			
			itemTran.FindChild( "img_task_complete").gameObject.SetActive( ( data.finishNum >= curDailyTaskInfo.triggerCount));
			itemTran.FindChild( "dailytask_complete_eff").gameObject.SetActive( ( data.finishNum >= curDailyTaskInfo.triggerCount));
			itemTran.FindChild( "diamond_eff").gameObject.SetActive( ( data.finishNum >= curDailyTaskInfo.triggerCount));
			
			objIndex++;
		}

		adjustItemPos();
	}
	
	
	
	private int checkTaskNum()
	{
		// The slot count comes from getAllDailyNum(true), while the layout spacing below uses
		// getDailyTask's count.
		int taskNum = TaskInfoMgr.Instance.getAllDailyNum( true);
		if ( taskItemBGObj.transform.childCount != taskNum)
		{
			while ( taskItemBGObj.transform.childCount > 0
			       && taskItemBGObj.transform.childCount > taskNum)
			{
				Transform curTran = taskItemBGObj.transform.GetChild( 0);
				curTran.SetParent( null);
				Destroy( curTran.gameObject);
			}
			
			
			for ( int i = taskItemBGObj.transform.childCount; i < taskNum; i++)
			{
				GameObject newItemObj = GameObject.Instantiate( taskItemPerfab);
				newItemObj.transform.SetParent( taskItemBGObj.transform);
				newItemObj.transform.name = taskItemPerfab.name + i.ToString();
				newItemObj.transform.localScale = new Vector3( 1f,1f,1f);
				newItemObj.transform.localPosition = Vector3.zero;
				// New slots get a close handler here as well, so a slot skipped for an unknown
				// task id still closes the popup.
				newItemObj.GetComponent<Button>().onClick.AddListener( onBtnClose);
			}
		}
		
		return taskNum;
	}
	
	// 条目排布
	private void adjustItemPos()
	{
		RectTransform bgRect = taskItemBGObj.GetComponent<RectTransform>();

		List<DailyTaskData> myTaskList = TaskInfoMgr.Instance.getDailyTask();

		// Spacing splits the width by the task count; e.g. background 800, item 250 and two tasks
		// give a gap of 100 and slots at -175 and 175.
		int itemNum = myTaskList.Count;	// 应填充的个数
		
		float itemWidth = 250f;

		if ( taskItemBGObj.transform.childCount > 0)
		{
			Transform itemTran = taskItemBGObj.transform.GetChild( 0);
			itemWidth = itemTran.GetComponent<RectTransform>().sizeDelta.x;
		}
		
		float itemSpace = ( bgRect.sizeDelta.x - itemNum * itemWidth) / ( itemNum + 1);
		
		
		for ( int i = 0;i < taskItemBGObj.transform.childCount; i++)
		{
			float itemPosX = ( itemSpace + itemWidth) * i + itemSpace - ( bgRect.sizeDelta.x - itemWidth) * 0.5f;
			
			Transform itemTran = taskItemBGObj.transform.GetChild( i);
			itemTran.localPosition = new Vector3( itemPosX, itemTran.localPosition.y, 0f);
		}
	}
	
	public void onBtnClose()
	{
		TaskInfoMgr.Instance.setLoginFlag( false);
		Destroy( gameObject);
	}

}
