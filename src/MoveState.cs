/// <summary>
/// 坦克运动状态
/// </summary>
public enum MoveState
{
    /// <summary>
    /// Values are explicit from 0 to 2; Still is the zero default.
    /// </summary>
    Still = 0,                  //静止
    Moving = 1,                 //运动
    Droping = 2                 //下落

}
