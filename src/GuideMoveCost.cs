/*
 * Tutorial step that, on enter, copies moveCost into the main role's Movable as guideModeMoveCost.
 * It does nothing if there is no main role or no Movable, and leaving restores nothing.
 */
using UnityEngine;

public class GuideMoveCost : GuideBase
{
    public float moveCost = 0;

    // Use this for initialization
    void Start()
    {

    }

    public override void onEnter()
    {
        base.onEnter();
        GameObject mainRole = RoomManager.instance.getMainRole();
        if (mainRole == null)
        {
            return;
        }
        Movable move = mainRole.GetComponent<Movable>();
        if (move == null)
        {
            return;
        }

        move.guideModeMoveCost = this.moveCost;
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
