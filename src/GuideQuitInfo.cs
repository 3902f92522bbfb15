using UnityEngine;

/// <summary>
/// 引导性任务退出模式
/// </summary>
public enum GuideQuitMode
{
    Time = 0,        //时间退出
    Event,           //事件驱动退出
}


/// <summary>
/// 引导退出信息
/// </summary>
[System.Serializable]
public struct GuideQuitInfo
{
    /// <summary>
    /// Trailing comments name a config key and its string type; quitParam is read according to
    /// quitMode.
    /// </summary>
    public GuideQuitMode quitMode;   //引导任务退出模式          //"Quit"(string  )
    public string quitParam;            //退出模式参数              //"QuitParam"(string  )

    public GuideQuitMode nextMode;       //下一个任务退出模式         //"NextMode"(string  )
    public string nextParam;            //下一个任务退出参数          //"NextParam"(string  )

    public string nextGuide;            //下一个任务描述符            //"NextGuide"(string  )
}
