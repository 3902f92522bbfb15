/*
 * Entering this tutorial step shows the loading screen, stores guideScene on GameStateManager as
 * the scene to use, and switches the game to the Gaming state; leaving does nothing extra.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuideEnterScene : GuideBase
{
    public string guideScene;

    void Start()
    {

    }
    public override void onEnter()
    {
        base.onEnter();
        UIManager.instance.showLoading();
        GameStateManager.instance.guideSceneName = guideScene;
        GameStateManager.instance.changeState(GameState.Gaming);
    }
    public override void onLeave()
    {
        base.onLeave();
    }
    // Update is called once per frame
    void Update()
    {

    }
}
