/*
 * Manual movement test: holding the left mouse button sets Movable.moveState to 1 or -1, releasing
 * it sets 0, and Space flips the direction that the next press uses.
 */
using UnityEngine;

public class Test : MonoBehaviour
{
    Movable mover;
    bool moveToForward = true;

    void Start()
    {
        mover = GetComponent<Movable>();
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (moveToForward)
                mover.moveState = 1;
            else
                mover.moveState = -1;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            mover.moveState = 0;
        }

        if (Input.GetKeyDown(KeyCode.Space))
        {
            moveToForward = !moveToForward;
        }
    }
}
