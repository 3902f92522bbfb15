using UnityEngine;

/// <summary>
/// Per-finger touch state added on top of the BaseFinger fields.
/// </summary>
public class Finger : BaseFinger
{
    public float startTimeAction;
    public Vector2 oldPosition;
    public int tapCount;
    public TouchPhase phase;
    public EasyTouch.GestureType gesture;
    public EasyTouch.SwipeDirection oldSwipeType;
}
