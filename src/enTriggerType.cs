/// <summary>
/// SkillData.triggerType values read under their old names (see SkillTriggerType).
/// </summary>
public enum enTriggerType
{
    enTriggerHit = 2,       //目标触发
    enTriggerLanded = 3,    //落地后区域触发
}
