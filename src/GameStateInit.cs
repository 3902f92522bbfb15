using UnityEngine;

/// <summary>
/// First state, entered from GameStateManager.Start while Global is still loading bundles and
/// tables; Global.startUp moves on to Login. Keeps the loading cover up meanwhile.
/// </summary>
public class GameStateInit : GameStateBase
{
    public GameStateInit(GameStateManager manager, GameState state) : base(manager, state)
    {
    }

    public override void onEnter()
    {
        UIManager.instance.showLoading();
    }
}
