using UnityEngine;

/// <summary>
/// 玩家类；封装了服务器上的玩家实体的部分功能
/// </summary>
public class ManualPlayer : Player
{
    /// <summary>
    /// All behaviour comes from Player.
    /// </summary>
    public ManualPlayer()
    {
    }

}
