namespace ProtoMsg
{
    /// <summary>
    /// Room state sent by the server in the table list.
    /// </summary>
    public enum EnumGameState
    {
        EnumGameState_gameing = 1,
    }
}
