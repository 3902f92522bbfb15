/*
 * Numbers the tank attribute kinds 1 to 9; EnMAXAttrbuteNum is 10, one past the last.
 */
namespace KBEngine
{
    /// <summary>
    /// 坦克属性类型
    /// </summary>
    public enum EnumTankAttribute
    {
        EnAttrNone = 0,
        EnMaxHP = 1,
        EnMoveDist = 2,
        EnMainGunHurt = 3,
        EnSlaveGunHurt = 4,
        EnRounderDelay = 5,
        EnMinGunAngle = 6,
        EnMaxGunAngle = 7,
        EnMaxObscaleAngle = 8,
        EnMoveCost = 9,
        EnMAXAttrbuteNum = 10,
    }
}
