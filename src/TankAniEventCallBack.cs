/*
 * Turns a call to the private eventCallBack method into an "eventCallBack" out-event carrying the
 * playerID of the nearest Player on this object or its parents.
 */
using UnityEngine;

public class TankAniEventCallBack : MonoBehaviour
{
    private Player _player;

    /// <summary>
    /// The Player is looked up on first use and then cached; the setter ignores assignments.
    /// </summary>
    private Player player
    {
        get
        {
            if (_player != null)
            {
                return _player;
            }

            _player = GetComponentInParent<Player>();

            return _player;
        }
        set
        {
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    private void eventCallBack()
    {
        KBEngine.Event.fireOut("eventCallBack", player.playerID);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
