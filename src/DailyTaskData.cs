using UnityEngine;

/// <summary>
/// Progress reads as finishNum out of needNum, for example 2 of 5.
/// </summary>
public struct DailyTaskData
{
    /// <summary>
    /// 任务ID
    /// </summary>
    public int taskID;


    /// <summary>
    /// 任务日期
    /// </summary>
    public uint taskDate;


    /// <summary>
    /// 完成进度
    /// </summary>
    public int finishNum;


    /// <summary>
    /// 任务进度
    /// </summary>
    public int needNum;
}
