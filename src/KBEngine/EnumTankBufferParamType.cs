namespace KBEngine
{
    /// <summary>
    /// Key of a state's element parameters (StateDataInfo.element), as in EnumStateElement.
    /// </summary>
    public enum EnumTankBufferParamType
    {
        enAttackSkillID = 11,   //替换的攻击技能ID
    }
}
