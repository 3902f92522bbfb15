/*
 * Entering this step copies normalHall and showPracticeRoom to GuideSectionManager, where
 * GuideHallCtrl reads showPracticeRoom. If the game is already in the Start state, a normal hall
 * is refreshed through onRefreshHallCtrl; otherwise the game changes to Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuideHall : GuideBase
{
    public bool normalHall = true;
    public bool showPracticeRoom = true;
    void Start()
    {

    }
    public override void onEnter()
    {
        base.onEnter();

        GuideSectionManager.instance.normalHall = normalHall;
        GuideSectionManager.instance.showPracticeRoom = showPracticeRoom;
        if (GameStateManager.instance.currentState == GameState.Start)
        {
            if (normalHall)
            {
                KBEngine.Event.fireOut("onRefreshHallCtrl", true);
            }
        }
        else
        {
            GameStateManager.instance.changeState(GameState.Start);
        }
    }
    public override void onLeave()
    {
        base.onLeave();
        
    }
    void Update()
    {
    }
}
