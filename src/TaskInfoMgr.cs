/*
 * Keeps daily tasks and win-streak counts for the UI. onDailyTasks parses a server string into
 * dailyTaskList, ordered by date, and fires eventTaskReward and eventTaskUpdate. onUpdateStarNum
 * reads the streak counts from the player's questconfig JSON and fires eventStarUpdate.
 * visibleTaskList holds the task dates last saved, and reward lookups read DailyTaskTable and
 * StarRewardTable.
 */
using System.Collections.Generic;
using UnityEngine;
using KBEngine;
using System;
using Event = KBEngine.Event;

public class TaskInfoMgr : MonoBehaviour
{
    private static TaskInfoMgr m_instance;
    /// <summary>
    /// Set true by clearData; otherwise changed only by setLoginFlag.
    /// </summary>
    private bool bLoginFlag = false;
    private int starNum = 0;
    private int starRewardTimes = 0;
    private List<DailyTaskData> dailyTaskList = new List<DailyTaskData>();
    /// <summary>
    /// Task dates copied by saveLastData. onDailyTasks compares its count with dailyTaskList.
    /// </summary>
    private List<uint> visibleTaskList = new List<uint>();

    [HideInInspector]
    public bool guideShowTaskTips = false;

    void Awake()
    {
        m_instance = this;
        installEvent();
    }

    void Start()
    {
        clearData();
    }

    void installEvent()
    {
        Event.registerOut("onDailyTasks", this, "onDailyTasks");
        // The upDailyContinuWins event is routed to onUpdateStarNum.
        Event.registerOut("upDailyContinuWins", this, "onUpdateStarNum");
    }

    void OnDestroy()
    {
        Event.deregisterOut(this);
    }

    public static TaskInfoMgr Instance
    {
        get
        {
            return m_instance;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// 清除数据
    /// </summary>
    public void clearData()
    {
        clearTaskInfo();
        bLoginFlag = true;
        starRewardTimes = 0;
    }

    private void clearTaskInfo()
    {
        dailyTaskList.Clear();
        starNum = 0;
        starRewardTimes = 0;
    }

    //===================================消息接收及派发============================
    /// <summary>
    /// 连胜数据
    /// </summary>
    public void onUpdateStarNum()
    {
        parseStarInfo();
        Event.fireOut("eventStarUpdate");
    }

    void parseStarInfo()
    {
        // Both counts fall back to 0 when questconfig is empty or the JSON fails to parse.
        // Otherwise the continuewintimes and continuewinrewards fields are read as ints.
        starNum = 0;
        starRewardTimes = 0;
        string json = (string)KBEngineApp.app.player().getDefinedPropterty("questconfig");
        if (json == null || json.Length == 0)
        {
            return;
        }

        var data = LitJson.JsonMapper.ToObject(json);
        if (!LitJson.JsonMapper.HasInterpretError())
        {
            starNum = (int)data["continuewintimes"];
            starRewardTimes = (int)data["continuewinrewards"];
        }
    }

    public int getStarNum()
    {
        // Each getter reparses the JSON, so it reflects the player's current property rather than
        // the last event.
        parseStarInfo();
        return starNum;
    }

    public int getStarReward()
    {
        parseStarInfo();
        return starRewardTimes;
    }

    /// <summary>
    /// 任务数据
    /// </summary>
    /// <param name="taskData"></param>
    public void onDailyTasks(string taskData)
    {
        // Clearing also zeroes the streak counts; getStarNum and getStarReward recover them by
        // reparsing.
        clearTaskInfo();
        updateDailyTask(taskData);

        Event.fireOut("eventTaskReward", getRewardFlag());

        // The visible list is refreshed only when more tasks arrived than were saved; an equal or
        // shorter list keeps the old dates.
        if (dailyTaskList.Count > visibleTaskList.Count)
        {
            saveLastData(false);
        }
        Event.fireOut("eventTaskUpdate");
    }

    public void updateDailyTask(string taskData)
    {
        // Entries are separated by ';', each as date:taskID:finishNum. For example, 20:3:1;21:5:0
        // gives task 3, dated 20, done once, and task 5, dated 21. Input with no ';' is rejected
        // whole, entries without three parts are skipped, and a non-numeric part makes Parse
        // throw.
        string[] subTask = taskData.Split(';');
        if (subTask.Length == 1)
        {
            Debug.Log("error dailyTaskData: " + taskData);
            return;
        }
        Dictionary<int, object> taskIdDic = TableDataManager.instance.getTableData("DailyTaskTable");
        List<DailyTaskData> allDailyTask = new List<DailyTaskData>();
        List<uint> sortData = new List<uint>();
        for (int i = 0; i < subTask.Length; i++)
        {
            string[] data = subTask[i].Split(':');
            if (data.Length != 3)
            {
                continue;
            }
            DailyTaskData task = new DailyTaskData();
            task.taskID = int.Parse(data[1]);
            task.taskDate = uint.Parse(data[0]);
            task.finishNum = int.Parse(data[2]);
            // needNum defaults to finishNum, so a task missing from DailyTaskTable reads as
            // finished; otherwise it takes triggerCount.
            task.needNum = task.finishNum;
            sortData.Add(task.taskDate);
            if (taskIdDic.ContainsKey(task.taskID))
            {
                object value;
                taskIdDic.TryGetValue(task.taskID, out value);
                DailyTaskDataInfo taskInfo = (DailyTaskDataInfo)value;
                task.needNum = taskInfo.triggerCount;
            }
            allDailyTask.Add(task);
        }

        //按日期排序展示任务
        sortData.Sort();
        foreach (uint date in sortData)
        {
            // Each task is taken once, so tasks sharing a date all stay, in the order received.
            int idx = allDailyTask.FindIndex(task => task.taskDate == date);
            dailyTaskList.Add(allDailyTask[idx]);
            allDailyTask.RemoveAt(idx);
        }

        allDailyTask.Clear();
        sortData.Clear();
    }

    /// <summary>
    /// 任务数据
    /// </summary>
    /// <returns>总任务数</returns>
    public int getAllDailyNum(bool bCur = true)
    {
        return dailyTaskList.Count;
    }

    public int getVisibleNum()
    {
        return visibleTaskList.Count;
    }

    public int getUnfinishDailyNum()
    {
        int notFinishNum = 0;
        foreach (var value in dailyTaskList)
        {
            // A task counts as unfinished whenever finishNum differs from needNum, including when
            // it is above it.
            notFinishNum += value.finishNum != value.needNum ? 1 : 0;
        }

        return notFinishNum;
    }

    public List<DailyTaskData> getDailyTask()
    {
        return dailyTaskList;
    }

    public void saveLastData(bool bClear)
    {
        // true leaves the visible list empty; false copies the current task dates.
        visibleTaskList.Clear();
        if (!bClear)
        {
            foreach (var value in dailyTaskList)
            {
                visibleTaskList.Add(value.taskDate);
            }
        }
    }

    public List<uint> getLastDailyTask()
    {
        return visibleTaskList;
    }

    public bool getRewardFlag()
    {
        int rewardNum = 0;
        foreach (var value in dailyTaskList)
        {
            // True as soon as any task has finishNum equal to needNum.
            rewardNum += value.finishNum == value.needNum ? 1 : 0;
        }

        return rewardNum > 0;
    }

    public void setLoginFlag(bool bLogin)
    {
        bLoginFlag = bLogin;
    }
    public bool getLoginFlag()
    {
        return bLoginFlag;
    }

    public int getDiamondIncrease()
    {
        // Reads the next streak payout from row starRewardTimes + 1 of StarRewardTable. For
        // example, 2 payouts already taken reads row 3. A missing row gives 0. The count is
        // re-read, since a daily-task update resets the stored one.
        int curRewardTimes = getStarReward() + 1;
        Dictionary<int, object> starTable = TableDataManager.instance.getTableData("StarRewardTable");
        if (!starTable.ContainsKey(curRewardTimes))
        {
            return 0;
        }

        object value;
        starTable.TryGetValue(curRewardTimes, out value);
        StarRewardDataInfo starResult = (StarRewardDataInfo)value;
        return starResult.rewardNum;
    }

    public int getDiamondIncrease(int taskID)
    {
        // The diamond reward of one daily task, or 0 when the id is not in the table.
        int diamond = 0;
        Dictionary<int, object> taskTable = TableDataManager.instance.getTableData("DailyTaskTable");
        if (taskTable.ContainsKey(taskID))
        {
            object value;
            taskTable.TryGetValue(taskID, out value);
            diamond = ((DailyTaskDataInfo)value).diamond;
        }
        return diamond;
    }
}
