using System.Collections.Generic;

/// <summary>
/// 释放方式
/// </summary>
public enum SkillReleaseType
{
    /// <summary>
    /// Zero is invalid, so an unset releaseType does not name a real release mode.
    /// </summary>
    enReleaseNone = 0,          //无效类型
    enGunDirRelease = 1,        //枪口位置附近释放
    enAssignPosRelease = 2,     //指定位置释放
    enOnlyAddStateRelease = 3,  //仅增加状态，内部使用
    enTeleportExplodePos = 4,   //瞬移导弹指定位置释放
    enFirePillarRelease = 5,    //火神柱
    enWindPillarRelease = 6,    //大风车
} 
 
/// <summary>
/// 轨迹方式
/// </summary>
public enum SkillTrackType
{
    /// <summary>
    /// Zero is straight flight, so a default bulletTrackType means no curve.
    /// </summary>
    enTrackNone = 0,            //直射
    enParabolaTrack = 1,        //抛物线以炮口为原点投出，方向正确但是高度不正确y
    enHarmonicTrack = 2,        //曲线直接从屏幕上方直接落到指定位置，需要考虑移动速度和距离的要求,x = ferquency * exp(y) *  => ln(x / ferquency) = y;
    enChangeTrack = 3,          //变轨后封闭曲线
    enWindDirectionTrack = 4,   //风向影响
    enVerticalDownTrack = 5,    //竖直落地
    enFreeFallTrack = 6,        //自由落体
}


/// <summary>
/// 触发方式
/// </summary>
public enum SkillTriggerType
{
    /// <summary>
    /// Zero means no automatic trigger and is also the default of an unset int field.
    /// </summary>
    enTriggerNone = 0,          //不自动触发，瞬移
    enImmediatelyTrigger = 1,   //即时触发
    enTankTrigger = 2,          //目标触发，需要触发范围内产生效果
    enRegionTrigger = 3,        //区域触发，由客户端同步是否触发
}

/// <summary>
/// Lists and dictionaries are reference types, so a copied SkillData still shares them with the
/// original.
/// </summary>
public struct SkillData
{
    /// <summary>
    /// skillID is the key that triggerSkill refers back to.
    /// </summary>
    public int skillID;         //primaryKey
    public string skillName;    //名字
    public string perfabName;   //子弹资源

    //---------------发射弹药-----------------
    public int attackActionType;            //攻击动作ID 
    /// <summary>
    /// Stores a SkillReleaseType number as a plain int; cast it before comparing with the enum.
    /// </summary>
    public int releaseType;                 //释放方式,配置见SkillReleaseType
    public List<int> releaseParam;          //释放参数传递
    public int duration;                    //子弹的持续长度

    //--------------触发条件--------------
    public int triggerType;                 // 触发方式，配置见SkillTriggerType
    public int triggerParam;                //1,直接触发时，触发物状态, 2,目标触发时，为触发范围		
    public List<int> status;                //()状态

    //-------------附加弹药-----------------
    public int triggerSkill;                // 附加子弹发射的技能号，配置见SkillData

    //--------------轨迹-----------------
    public int bulletTrackType;             //子弹轨迹类型，配置见SkillTrackType
    public Dictionary<string, List<string>> trackParam;
    public string skillEffect;              //伴随效果
    public float effectDelayDestroyTime;    //伴生效果延迟销毁时间

    //--------------命中级别----------------
    public List<float> hurtParam;           //攻击范围:0,水平1,垂直
    public string destroyPerfab;            //爆破特效
    public bool checkDestroyTerrain;        //破环地表

    public List<float> destroyParam;    //破坏的形状
    public Dictionary<string, List<float>> composeSkill;

    public bool hasHurt;//us hurt

    public bool cameraFollow;

    public bool delayCollider;

    public bool ignoreWindPillar;
}
