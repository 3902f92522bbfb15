using UnityEngine;

/// <summary>
/// Shown when the client cannot go on (version mismatch): the fail panel (FailMsgPanelCtrl) shows
/// GameStateManager.statusMsg.
/// </summary>
public class GameStateFail : GameStateBase
{
    private GameObject panel;
    private bool entered;

    public GameStateFail(GameStateManager manager, GameState state) : base(manager, state)
    {
    }

    public override void onEnter()
    {
        entered = true;
        ResourceLoader.loadUIResource("FailMsgPanel", (GameObject go) =>
        {
            if (go == null)
            {
                return;
            }
            // Loaded after the state was left already.
            if (!entered)
            {
                Object.Destroy(go);
                return;
            }
            if (go.GetComponent<FailMsgPanelCtrl>() == null)
            {
                go.AddComponent<FailMsgPanelCtrl>();
            }
            UIManager.instance.showUI(go, UIManager.instance.getTipUIRoot());
            panel = go;
        });
    }

    public override void onLeave()
    {
        entered = false;
        if (panel != null)
        {
            Object.Destroy(panel);
            panel = null;
        }
    }
}
