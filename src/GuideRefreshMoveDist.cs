/*
 * Tutorial step that, on enter, sets the main role's remaining move distance (leftMoveDist) to
 * totalMove. A missing main role or Movable makes it a no-op, and onLeave only runs the base
 * behaviour.
 */
using UnityEngine;

public class GuideRefreshMoveDist : GuideBase
{
    public float totalMove = 1.0f;

	// Use this for initialization
	void Start () {
	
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

        move.leftMoveDist = this.totalMove;
    }

    public override void onLeave()
    {
        base.onLeave();
    }

    // Update is called once per frame
    void Update () {
	
	}
}
