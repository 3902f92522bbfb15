/*
 * Smooths position updates for a tank and simulates falling. Setting destPosition either snaps the
 * tank there or starts a timed glide at the player's move speed, which Update advances each frame
 * through moveStep. Between onDropBegin and onDropEnd, Update runs dropStep instead, which writes
 * a free-fall position into Movable.touchPos.
 */
using UnityEngine;

public class SmoothMove : MonoBehaviour
{
    private Transform body;

    private Movable mover;
    private Player player;

    private Vector3 _destPosition;
    private Vector3 moveDirection;
    private float leftMoveTime;
    private float moveSpeed;

    public Vector3 destPosition
    {
        get
        {
            return _destPosition;
        }
        set
        {
            _destPosition = value;

            float distance = Vector3.Distance(_destPosition, transform.position);
            // Tiny moves and jumps over 0.2 units snap at once. Otherwise, for example, a distance
            // of 0.1 at speed 2 gives a glide of 0.05 seconds.
            if (distance <= 0.00001f || distance > 0.2f)
            {
                leftMoveTime = 0;
                transform.position = _destPosition;
            }
            else
            {
                moveSpeed = player.getMoveSpeed();
                // A zero speed falls back to 0.5, so the time division below never divides by
                // zero, and moveStep moves at the same speed.
                moveSpeed = moveSpeed == 0 ? 0.5f : moveSpeed;
                leftMoveTime = distance / moveSpeed;
                moveDirection = (_destPosition - transform.position).normalized;
            }
        }
    }

    private bool isDrop;
    private float dropBeginTime;
    public Vector3 direction
    {
        set
        {
            if (body != null)
            {
                body.rotation = Quaternion.Euler(value);
            }
        }
    }

    private Vector3 dropBeginPos = new Vector3();

    // Use this for initialization
    void Awake()
    {
        body = this.transform.FindChild("body");
        mover = GetComponent<Movable>();
        player = GetComponent<Player>();
    }

    void Start()
    {

    }

    private void moveStep()
    {
        if (leftMoveTime == 0)
        {
            return;
        }

        // The last step lands exactly on destPosition instead of overshooting by a partial frame.
        if (leftMoveTime > Time.deltaTime)
        {
            leftMoveTime -= Time.deltaTime;
            transform.position = transform.position + moveDirection * Time.deltaTime * moveSpeed;
        }
        else
        {
            leftMoveTime = 0;
            transform.position = destPosition;
        }
    }

    private float getAcc()
    {
        return 9.8f;
    }

    private void dropStep()
    {
        float dt = Time.time - dropBeginTime;
        // The fall follows ½·9.8·t², so 0.5 seconds after the start the point is about 1.225 units
        // below dropBeginPos.
        float fallDist = 0.5f * getAcc() * dt * dt;
        Vector3 p = dropBeginPos;
        p.y -= fallDist;

        mover.touchPos = p;
    }

    // Update is called once per frame
    void Update()
    {
        if (isDrop)
        {
            dropStep();
        }
        else
        {
            moveStep();
        }
    }

    public void onDropBegin(Vector3 pos)
    {
        // A repeated begin is ignored so the fall's start time and position are not reset
        // mid-fall.
        if (isDrop)
        {
            return;
        }

        // Clearing the glide time cancels any glide in progress, so it does not resume after the
        // drop ends.
        leftMoveTime = 0;
        isDrop = true;
        dropBeginTime = Time.time;
        mover.touchPos = pos;
        dropBeginPos = pos;
    }

    public void onDropEnd(Vector3 pos)
    {
        isDrop = false;
        mover.touchPos = pos;
        // This reaches the player through mover._player rather than the player field cached in
        // Awake.
        mover._player.OnEndMove();
    }
}
