namespace DirectionSkillDealer
{
    /// <summary>
    /// SkillData.triggerParam values of bullets; compared with an int, so constants.
    /// </summary>
    public static class BulletAct
    {
        public const int CloseCombat = 3;   //近战弹，可与其他子弹碰撞
    }
}
