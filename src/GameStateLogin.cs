using UnityEngine;

/// <summary>
/// Login stage, entered at start-up and again after a kick or a failed reconnect: each entry shows a
/// new login panel (LoginInit) with the loading cover hidden.
/// </summary>
public class GameStateLogin : GameStateBase
{
    public GameStateLogin(GameStateManager manager, GameState state) : base(manager, state)
    {
    }

    public override void onEnter()
    {
        showUIRoots();
        GameObject loading = UIManager.instance.getLoading();
        if (loading != null)
        {
            loading.SetActive(false);
        }
        enterScene<LoginInit>();
    }

    public override void onLeave()
    {
        leaveScene();
    }
}
