using UnityEngine;


/// <summary>
/// 房间列表信息
/// </summary>
public struct roomInfoData
{
    public int roomID;		//房间ID  
    public int  state;         ///房主状态
    public int ownerID;	    //房主ID

    public uint createTime;//房间创建时间
    /// <summary>
    /// needPwd is an int flag, not a bool, while itemEnable is a bool.
    /// </summary>
    public int needPwd;		//是否需要密码

    public int scoreLow;		//最小房间积分

    public int scoreHigh;	    //最大房间积分
    public int roundSpeed;	//游戏回合速度
    public int sceneID;	    //地图ID 房间场景ID

    public bool itemEnable;//禁用道具 

    public string name;		//房间名字
    public string password;		//密码
}
