public enum EffectType
{
    /// <summary>
    /// Only the first value is fixed; the later ones follow in order as 1, 2 and 3.
    /// </summary>
    MyTurnEffect = 0,//my turn.
    EnemyEffect,//you turn.       
    TeachEffect,//teach you to play game
    StartBattleEffect,
}
