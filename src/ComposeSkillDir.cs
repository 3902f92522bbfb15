/// <summary>
/// 子弹变轨方式
/// </summary>
public enum ComposeSkillDir
{
    /// <summary>
    /// Values are fixed explicitly from 0 to 3; renumbering changes the meaning of any stored
    /// number.
    /// </summary>
    enBalance = 0,               //向两侧均布
    enClockWise = 1,             //顺时针
    enAntiClockWise = 2,         //逆时针
    enHorizontalDistribute = 3,  //横向均布
}
