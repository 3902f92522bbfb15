/// <summary>
/// 坦克数据结构体
/// </summary>
public struct TankDataInfo {
    public int tankID;              //坦克-ID
    public string name;             //坦克名字
    public string tankPerfab;       //坦克资源
    public string tankIcon;         //坦克图标
    public string tankSelectIcon;   //坦克选择图标
    public string tankDisableIcon;  //坦克未解锁图标
    public string tankAnimotion;	//坦克动画模型
    public int tankGroup;           //坦克类型

    /// <summary>
    /// hp, moveDist, maxPower and the gun-hurt values have matching maxima in TankDataMaxInfo.
    /// </summary>
    public float hp;                //hp生命值
    public float maxPower;          //炮弹蓄力条
    public int mainCost;            //主炮弹消耗
    public int vicCost;             //副炮弹消耗


    /// <summary>
    /// mainGun and vicGun are ints, paired with mainCost and vicCost above.
    /// </summary>
    public int mainGun;             //炮弹1信息
    public int vicGun;              //炮弹2信息
    public float moveDist;          //可移动距离

    public float mainGunHurt;       //主炮弹伤害
    public float vicGunHurt;        //副炮弹伤害


    /// <summary>
    /// These two bound the gun angle; maxObscaleAngle below is a separate pitch limit.
    /// </summary>
    public float minGunAngle;       //最小
    public float maxGunAngle;       //最大

    public float maxObscaleAngle;//最大俯仰角

    public string  mainGunIcon;     //炮弹图标1
    public string  vicGunIcon;      //炮弹图标2 
}
