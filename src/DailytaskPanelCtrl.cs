/*
 * Shows the daily task list as a row of prefab-built slots under task_bg/img_bg and reacts to task
 * updates and reward claims. Start registers two KBEngine out-events, resolves child objects in
 * initControl and then refreshes, and OnDestroy removes the registrations. Each refresh first
 * resizes the slot count to TaskInfoMgr's visible number, then fills the slots in the order of the
 * last saved task keys, binds the click and swap buttons, and lays the slots out three to a row. A
 * claimed reward hides its slot, flies diamonds from that slot to the main panel's counter, and
 * refreshes once the animation ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using LitJson;
using System;
using Random = UnityEngine.Random;
using Event = KBEngine.Event;

public class DailytaskPanelCtrl : MonoBehaviour {

	public GameObject taskItemPerfab;
	private GameObject taskItemObj;

	private GameObject taskItemBGObj;
	private GameObject noTaskObj;

	
	// Use this for initialization
	void Start () {
		// The handler names are strings and must match public methods below; onGetTaskReward hands
		// a uint task key to onTaskReward.
		Event.registerOut( "eventTaskUpdate", this, "updateTaskInfo");
		Event.registerOut( "onGetTaskReward", this, "onTaskReward");

		// Must run before toggleTaskInfo, because the refresh uses taskItemBGObj and noTaskObj set
		// here.
		initControl();

		toggleTaskInfo();
	}

	private void initControl()
	{
		Button testBtn = transform.FindChild( "task_bg/bt_test").GetComponent<Button>();
		testBtn.onClick.AddListener(onBtnTest);
		
		
		// A click on the panel's own root Button, outside the inner controls, closes the panel.
		transform.GetComponent<Button>().onClick.AddListener( onBtnClose);

		taskItemBGObj = transform.FindChild( "task_bg/img_bg").gameObject;
		noTaskObj = transform.FindChild( "task_bg/txt_notask").gameObject;
		noTaskObj.SetActive( false);
	}

	void OnDestroy()
	{
		Event.deregisterOut(this);
	}
	
	// Update is called once per frame
	void Update () {

	}


	private void clearData()
	{

	}


	public void toggleTaskInfo()
	{
		// saveLastData(false) runs before this explicit refresh; updateTaskInfo takes its slot
		// order from getLastDailyTask.
		TaskInfoMgr.Instance.saveLastData( false);
		updateTaskInfo();
	}




	public void updateTaskInfo()
	{
		// 检测任务状态
		int taskNum = checkTaskNum();
		noTaskObj.SetActive( taskNum == 0);

		if ( taskNum == 0)
		{
			for ( int i = 0;i < taskItemBGObj.transform.childCount; i++)
			{
				taskItemBGObj.transform.GetChild(i).gameObject.SetActive( false);
			}
			return;
		}

		Dictionary<int, object> dailyTaskMap = TableDataManager.instance.getTableData( "DailyTaskTable");

		bool initChangeFlag = getChangeFlag();


		List<DailyTaskData> myTaskList = TaskInfoMgr.Instance.getDailyTask();
		List<uint> lastTaskList = TaskInfoMgr.Instance.getLastDailyTask();

		// objIndex advances for every key, hidden ones included, so slot i always belongs to the
		// i-th saved key; keys beyond the slot count are dropped by the break.
		int objIndex = 0;
		foreach ( uint temptaskKey in lastTaskList)
		{
			if ( objIndex >= taskItemBGObj.transform.childCount)
			{
				break;
			}
			// Copied into a per-iteration local so each button closure below keeps its own key.
			uint taskKey = temptaskKey;

			DailyTaskData taskInfo = myTaskList.Find( delegate( DailyTaskData task)
			                                         {
				return task.taskDate == taskKey;
			});

			Transform itemTran =  taskItemBGObj.transform.GetChild( objIndex);
			// Treated like a missing task: the slot is hidden but still uses up its index.
			if ( taskInfo.taskDate == 0)
			{
				itemTran.gameObject.SetActive( false);
				objIndex++;
				continue;
			}



			int tempTaskId = taskInfo.taskID;
			// A task id absent from the table hides its slot, as a missing key does.
			if ( !dailyTaskMap.ContainsKey( tempTaskId))
			{
				itemTran.gameObject.SetActive( false);
				objIndex++;
				continue;
			}

			object retData;
			dailyTaskMap.TryGetValue( tempTaskId, out retData);
			DailyTaskDataInfo curDailyTaskInfo = ( DailyTaskDataInfo)retData;


			itemTran.gameObject.SetActive( true);

			GameObject btnChange = itemTran.FindChild( "bt_change").gameObject;

			// The same slots are refilled on every refresh, so old listeners are cleared first;
			// otherwise one click would fire once per past refresh.
			btnChange.GetComponent<Button>().onClick.RemoveAllListeners();
			itemTran.GetComponent<Button>().onClick.RemoveAllListeners();

			// The swap button shows only when no swap was made today and finishNum differs from
			// triggerCount; e.g. 2 of 3 shows it, while 3 of 3 hides it.
			bool activeChangeBtn = initChangeFlag && !( taskInfo.finishNum == curDailyTaskInfo.triggerCount);
			btnChange.SetActive( activeChangeBtn);
			if ( activeChangeBtn)
			{
				btnChange.GetComponent<Button>().onClick.AddListener( () => {
					this.onBtnTaskChange( taskKey);

				} );
			}



			itemTran.GetComponent<Button>().onClick.AddListener( () => {
				this.onBtnTaskClick( taskKey);
			} );


			itemTran.FindChild( "txt_tank").GetComponent<Text>().text = curDailyTaskInfo.name;
			itemTran.FindChild( "txt_desc").GetComponent<Text>().text = curDailyTaskInfo.desc;
			itemTran.FindChild( "txt_diamond").GetComponent<Text>().text = curDailyTaskInfo.diamond.ToString();

			
			string progressTxt;
			// Completion means finishNum >= triggerCount, so 5 of 3 also reads as finished and
			// turns on the completion image and both effects below.
			if ( taskInfo.finishNum >= curDailyTaskInfo.triggerCount)
			{
				progressTxt = LocalUtil.getText( "Common.Finish");
			}
			else
			{
				progressTxt = string.Format( "{0}/{1}", taskInfo.finishNum, curDailyTaskInfo.triggerCount);
			}
			
			itemTran.FindChild( "txt_progress").GetComponent<Text>().text = progressTxt;

			itemTran.FindChild( "img_task_complete").gameObject.SetActive( ( taskInfo.finishNum >= curDailyTaskInfo.triggerCount));
			itemTran.FindChild( "dailytask_complete_eff").gameObject.SetActive( ( taskInfo.finishNum >= curDailyTaskInfo.triggerCount));
			itemTran.FindChild( "diamond_eff").gameObject.SetActive( ( taskInfo.finishNum >= curDailyTaskInfo.triggerCount));

			objIndex++;
		}

		adjustItemPos();
	}


	/// <summary>
	/// True when no task swap has been made on the current server day. "changedailyquesttime" holds
	/// the day of the last swap, e.g. "20160404", and is compared with the server's UTC date.
	/// </summary>
	private bool getChangeFlag()
	{

		// The player property "questconfig" holds a JSON string; if it cannot be parsed, swapping
		// is treated as unavailable.
		string taskConfigJsonStr = ( string)KBEngine.KBEngineApp.app.player().getDefinedPropterty( "questconfig");
		
		
		JsonData jsonDataAllInfo = JsonMapper.ToObject( taskConfigJsonStr);
		if ( JsonMapper.HasInterpretError())
		{
			return false;
		}


		string lastChangeTime = jsonDataAllInfo[ "changedailyquesttime"].ToString();

		// A value shorter than two characters, such as an empty one, counts as no swap yet.
		if ( lastChangeTime.Length < 2)
		{
			return true;
		}
		
		// ServerTime is read as seconds since the Unix epoch; e.g. 86400 lands one day after the
		// epoch and formats as that day's yyyyMMdd string.
		TimeSpan ts = TimeSpan.FromSeconds( PlayerInfoMgr.Instance.ServerTime);
		DateTime ServerTime = new DateTime( 1970,1,1,0,0,0, DateTimeKind.Utc).Add( ts);

		return lastChangeTime != ServerTime.ToString( "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
	}



	private int checkTaskNum()
	{
		// Children are destroyed from index 0 until the count falls to taskNum, then prefab copies
		// are appended until it reaches it; e.g. 1 child and 3 tasks adds two copies named with
		// suffixes 1 and 2.
		int taskNum = TaskInfoMgr.Instance.getVisibleNum();
		if ( taskItemBGObj.transform.childCount != taskNum)
		{
			while ( taskItemBGObj.transform.childCount > 0
			       && taskItemBGObj.transform.childCount > taskNum)
			{
				Transform curTran = taskItemBGObj.transform.GetChild( 0);
				// Detaching lowers childCount at once; Destroy alone is deferred to the end of the
				// frame, so without this the while condition would never change.
				curTran.SetParent( null);
				Destroy( curTran.gameObject);
			}


			for ( int i = taskItemBGObj.transform.childCount; i < taskNum; i++)
			{
				GameObject newItemObj = GameObject.Instantiate( taskItemPerfab);
				newItemObj.transform.SetParent( taskItemBGObj.transform);
				newItemObj.transform.name = taskItemPerfab.name + i.ToString();
				newItemObj.transform.localScale = Vector3.one;
				newItemObj.transform.localPosition = Vector3.zero;
			}
		}

		return taskNum;
	}

	// 条目排布
	private void adjustItemPos()
	{
		RectTransform bgRect = taskItemBGObj.GetComponent<RectTransform>();

		// The layout always assumes three slots per row, whatever the task count.
		int itemNum = 3;	// 应填充的个数

		float itemWidth = 250f;

		if ( taskItemBGObj.transform.childCount > 0)
		{
			Transform itemTran = taskItemBGObj.transform.GetChild( 0);
			// Width is read from the first slot, so all slots are taken to share it; 250 is used
			// only when there are none.
			itemWidth = itemTran.GetComponent<RectTransform>().sizeDelta.x;
		}

		float itemSpace = ( bgRect.sizeDelta.x - itemNum * itemWidth) / ( itemNum + 1);


		for ( int i = 0;i < taskItemBGObj.transform.childCount; i++)
		{
			// Gives slot centres as offsets from the background's centre, with equal gaps at both
			// ends; e.g. background 1000 and item 250 give a gap of 62.5 and slots at -312.5, 0
			// and 312.5.
			float itemPosX = ( itemSpace + itemWidth) * i + itemSpace - ( bgRect.sizeDelta.x - itemWidth) * 0.5f;

			Transform itemTran = taskItemBGObj.transform.GetChild( i);
			itemTran.localPosition = new Vector3( itemPosX, itemTran.localPosition.y, 0f);
		}
	}

	public void onBtnClose()
	{
		// The panel is only hidden, not destroyed, so its event registrations stay live while it
		// is closed.
		gameObject.SetActive( false);
		clearData();
	}



	// 点击条目
	public void onBtnTaskClick( uint taskKey)
	{
		List<DailyTaskData> myTaskList = TaskInfoMgr.Instance.getDailyTask();
		foreach ( var data in myTaskList)
		{
			if ( data.taskDate == taskKey)
			{
				// A claim is sent only when needNum equals finishNum; the loop stops at the first
				// matching key either way.
				if ( data.needNum == data.finishNum)
				{
					Event.fireIn( "dailytaskGetReward", new object[]{ taskKey});
				}
				break;
			}
		}
	}




	public void onBtnTaskChange( uint taskKey)
	{
		// 刷新机会是否达到限定值
		if ( getChangeFlag())
		{
			Event.fireIn( "requestChangeDailyQuest", new object[]{ taskKey});
		}
	}


	public void onTaskReward( uint taskKey)
	{
		List<DailyTaskData> myTaskList = TaskInfoMgr.Instance.getDailyTask();
		DailyTaskData taskData = myTaskList.Find( delegate( DailyTaskData task)
		                                         {
			return task.taskDate == taskKey;
		});
		
		int taskId = taskData.taskID;

		int childIndex = 0;


		// childIndex becomes the key's position in the saved order, which matches the slot
		// updateTaskInfo gave it; an absent key leaves it at the list length, so no slot is
		// hidden, though a position is still computed.
		List<uint> lastDailyTaskList = TaskInfoMgr.Instance.getLastDailyTask();
		foreach ( var data in lastDailyTaskList)
		{
			if ( data == taskKey)
			{
				break;
			}

			childIndex++;
		}

		if ( childIndex < taskItemBGObj.transform.childCount)
		{
			taskItemBGObj.transform.GetChild( childIndex).gameObject.SetActive( false);
		}

		
		Vector2 startPos = getStartUIPos( childIndex);

		int animDiamond = TaskInfoMgr.Instance.getDiamondIncrease( taskId);
		MoneyAnimMgr.Instance.setAnimData( startPos, getDiamondUIPos(), ( uint)animDiamond, 0);

		MoneyAnimMgr.Instance.setFInishCallback( () => {
			onCallbackRewardFinish();
		});
	}



	public void onBtnTest()
	{
		uint taskKey = 20160404;
		onTaskReward( taskKey);
	}

	
	public void onCallbackRewardFinish()
	{
		updateTaskInfo();
		Event.fireOut( "eventDiamondUpdate");
	}

	
	private Vector2 getDiamondUIPos()
	{
		MainPanelCtrl mainPanel = UIManager.instance.getPanelInMain<MainPanelCtrl>();
		if ( mainPanel != null)
		{
			return mainPanel.getDiamondUIPos();
		}
		
		// Without a main panel, the diamonds fly to the origin.
		return Vector2.zero;
	}


	private Vector2 getStartUIPos( int childIndex)
	{
		RectTransform bgRect = taskItemBGObj.GetComponent<RectTransform>();
		
		int itemNum = 3;	// 应填充的个数
		
		float itemWidth = 250f;
		float itemHeight = 200f;
		
		if ( taskItemBGObj.transform.childCount > 0)
		{
			Transform itemTran = taskItemBGObj.transform.GetChild( 0);
			itemWidth = itemTran.GetComponent<RectTransform>().sizeDelta.x;
			itemHeight = itemTran.localPosition.y;
		}

		float itemSpace = ( bgRect.sizeDelta.x - itemNum * itemWidth) / ( itemNum + 1);


		// Repeats the x formula from adjustItemPos for one index; y is the first slot's local y,
		// or 200 when there are no slots.
		float itemPosX = ( itemSpace + itemWidth) * childIndex + itemSpace - ( bgRect.sizeDelta.x - itemWidth) * 0.5f;

		return new Vector2( itemPosX, itemHeight);
	}

}
