using UnityEngine;

/// <summary>
/// Lobby stage (StartInit). The loading cover is shown on entry; StartInit hides it once the lobby
/// panels have loaded.
/// </summary>
public class GameStateStart : GameStateBase
{
    public GameStateStart(GameStateManager manager, GameState state) : base(manager, state)
    {
    }

    public override void onEnter()
    {
        showUIRoots();
        UIManager.instance.showLoading();
        enterScene<StartInit>();
    }

    public override void onLeave()
    {
        leaveScene();
    }
}
