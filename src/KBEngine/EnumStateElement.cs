/*
 * Numbers the kinds of effect element a state can carry, such as HP loss or recovery, a movement
 * lock, a shield, immunities, a wind change or fog, with explicit values from 0 to 22.
 */
namespace KBEngine
{
    /// <summary>
    /// 状态元素类型
    /// </summary>
    public enum EnumStateElement
    {
        /// <summary>
        /// Zero means no element, so a default-initialized value carries no effect.
        /// </summary>
        EnStateElementNone = 0,
        EnStateElementSubHp = 1,
        EnStateElementForbidMove = 2,
        EnStateElementOverlaySubHp = 3,
        EnStateElementRecoverHp = 4,
        EnStateElementHurtPercent = 5,
        EnStateElementShield = 6,
        EnStateElementHide = 7,
        EnStateElementClearState = 8,
        EnStateElementClearStateType = 9,
        EnStateElementDoubleSkill = 10,
        EnStateElementChangeSkill = 11,
        EnStateElementLockGunAngle = 12,
        EnStateElementAddPower = 13,
        EnStateElementStateImmune = 14,
        EnStateElementStateTypeImmune = 15,
        EnStateElementRefreshMoveCost = 16,
        EnStateElementChangeWind = 17,
        EnStateElementTrail = 18,
        EnStateElementSummon = 19,
        EnStateElementRoundSubHp = 20,
        EnStateElementFireHurtPercent = 21,
        EnStateElementFogGas = 22,
    }
}
