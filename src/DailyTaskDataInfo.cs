/*
 * Describes one daily task: its ID, diamond reward, task type, required count, an optional tank or
 * item condition, and its display name and description.
 */
using UnityEngine;

public struct DailyTaskDataInfo {

    public int taskID;                  //每日任务对应的ID
    public int diamond;                 //完成任务可以领取的钻石
    public int taskType;                //每日任务类型
    public int triggerCount;            //达成次数
    public string useTank;              //使用指定的坦克-避免gunDrop的情况
    public string useItem;              //使用指定道具-主要对应道具商店的情况

    public string name;                 //任务名字
    public string desc;                 //任务描述   
}
