/// <summary>
/// Shown when the client cannot go on (version mismatch): the fail panel (FailMsgPanelCtrl) shows
/// GameStateManager.statusMsg.
/// </summary>
public class GameStateFail : GameStateBase
{
    public GameStateFail(GameStateManager manager, GameState state) : base(manager, state)
    {
    }

    public override void onEnter()
    {
        UIManager.instance.showUI("FailMsgPanel", UIManager.instance.getTipUIRoot());
    }

    public override void onLeave()
    {
        leaveScene();
    }
}
