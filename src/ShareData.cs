 

/// <summary>
/// Holds the shared bullet tracking struct, plus enums for destroy shapes, ellipse orientation,
/// weather pillars and explosion triggers.
/// </summary>
public struct stBullet
{
    public UnityEngine.GameObject obj;

    public float startTime;
    public bool hasFlyOut;
}


/// <summary>
/// Zero, enInvalid, is the default value and names no shape.
/// </summary>
public enum enDestroyType
{
    enInvalid = 0,
    circle = 1,
    triangle = 2,
    ellipse = 3,
}
public enum enEllipseDir
{
    verticalDir = 1,
    horizontalDir = 2,
    bulletDir = 3,
}

public enum WeatherType
{
    //fire
    enFirePillar = 1,
    //wind
    enWindPillar = 2,
}

/// <summary>
/// 爆炸类型（是否会触发爆炸）
/// </summary>
public enum enExplodeTrigger
{
    enExplodeTriggerNone = 0,   //不会触发爆炸
    enTriggerDestroy = 1,       //触碰到地图时触发爆炸
    enTriggerExplode = 2,       //飞行时触发爆炸判定
}
