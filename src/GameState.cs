using UnityEngine;

public enum GameState
{
    //game state
    Init,               //初始化
    Login,               //登录状态
    Start,              //开始
    Gaming,                //游戏中            
    Fail,
    /// <summary>
    /// Max follows Fail at 5 and equals the number of states before it.
    /// </summary>
    Max,
}
