/*
 * Shows or hides the "turnArrow" child that marks whose turn it is. Awake registers for the
 * turnStartMoveBegin, turnEnd and onBalanceResult out-events. The first two act only when the ID
 * matches this tank's playerID, and a balance result always hides the arrow. Start points the
 * arrow according to Movable's facing.
 */
using UnityEngine;
using System.Collections.Generic;

public class TankArrow : MonoBehaviour
{
    private Player player;
    private GameObject arrowObj;
    private Movable movable;

    void Awake()
    {
        arrowObj = transform.FindChild("turnArrow").gameObject;
        arrowObj.SetActive(false);
        player = GetComponent<Player>();
        movable = GetComponent<Movable>();
        KBEngine.Event.registerOut("turnStartMoveBegin", this, "turnStartMoveBegin");
        KBEngine.Event.registerOut("turnEnd", this, "turnEnd");
        KBEngine.Event.registerOut("onBalanceResult", this, "onBalanceResult");
    }

    void Start()
    {
        if (movable.IsMoveForward())
        {
            arrowObj.transform.localRotation = Quaternion.Euler(0,0,0);
        }
        else
        {
            // A backward-facing tank gets the arrow turned 180° around y.
            arrowObj.transform.localRotation = Quaternion.Euler(0, 180, 0);
        }
    }

    void OnDestroy()
    {
        KBEngine.Event.deregisterOut(this);
    }

    public void showArrow(bool show)
    {
        if (arrowObj == null)
        {
            return;
        }
        if (show)
        {
            // On other players' tanks the arrow stays hidden under global fog, while that tank is
            // hidden, or while the main role is in fog gas. The main role's own arrow skips these
            // checks.
            if (!player.IsMainRole())
            {
                if (RoomManager.instance.enableFog || player.isHide())
                {
                    return;
                }
                if (RoomManager.instance.getMainRole().GetComponent<Player>().isFogGas())
                {
                    return;
                }
            }
            // Even when allowed, the arrow appears only while this player is in turn.
            if (!player.isInTurn())
            {
                return;
            }
            arrowObj.SetActive(true);
            return;
        }
        arrowObj.SetActive(false);
    }

    public void turnStartMoveBegin(int id)
    {
        if (player.playerID == id)
        {
            showArrow(true);
        }
    }

    public void turnEnd(int id)
    {
        if (player.playerID == id)
        {
            showArrow(false);
        }
    }

    public void onBalanceResult(bool isWin, List<object> result)
    {
        showArrow(false);
    }
}
