/*
 * Drops the object straight down from its start position onto the terrain surface below it. Start
 * looks up a landing point once. If one is found, each Update sets y to the start height minus
 * 4.9·t², which is half of 9.8 times t squared, and snaps the object to the landing point once
 * that drop covers the vertical gap.
 */
using UnityEngine;

public class BulletFreeFallPath : MonoBehaviour {

    private Vector2 targetPos = Vector2.zero;
    private float startFallTime;
    private bool fallEnd = true;
    private float fallDist;
    private Vector2 fallBeginPos;
	void Start () {
        init();
	}

    void init()
    {
        targetPos = calFreeFallPos();
        Debug.Log("target pos  " + targetPos);
        // A zero result means no landing point was found. fallEnd then stays true, so updatePath
        // never moves the object.
        if (targetPos == Vector2.zero || targetPos == Vector2.one)
            return;

        fallBeginPos = this.transform.position;
        startFallTime = Time.time;
        fallEnd = false;
        fallDist = Mathf.Abs(fallBeginPos.y - targetPos.y);
    }


    /// <summary>
    /// First asks DestroyedObject.GetScenePosition. If that gives zero or one, it casts a ray 1000
    /// units downward on the Terrian layer, starting half a unit below the object. It keeps the
    /// highest touch point among the DestroyedObject hits and returns zero when none qualifies.
    /// </summary>
    private Vector2 calFreeFallPos()
    {
        Vector2 touchPos = DestroyedObject.GetScenePosition(this.transform.position, 0);
        if (touchPos == Vector2.zero || touchPos == Vector2.one)
        {
            touchPos = Vector2.zero;
            Vector2 beginPos = (Vector2)this.transform.position + new Vector2(0, -0.5f);
            RaycastHit2D[] hits = Physics2D.RaycastAll(beginPos, new Vector2(0, -1), 1000.0f, 1 << (LayerMask.NameToLayer("Terrian")));
            foreach (RaycastHit2D hit in hits)
            {
                if (hit.collider == null || hit.collider.GetComponent<DestroyedObject>() == null)
                    continue;

                DestroyedObject terrain = hit.collider.GetComponent<DestroyedObject>();
                Vector2 terrainTouchPoint = terrain.getTouchPoint(hit.point);
                if (terrainTouchPoint == Vector2.zero)
                {
                    continue;
                }

                // A zero touchPos means nothing has been chosen yet, so the first valid hit is
                // always taken. After that, a hit replaces it only if it is higher.
                if (touchPos == Vector2.zero || touchPos.y < terrainTouchPoint.y)
                {
                    touchPos = terrainTouchPoint;
                }
            }
        }

        return touchPos;
    }

    private void updatePath()
    {
        if (fallEnd)
        {
            return;
        }

        if (targetPos == Vector2.zero)
        {
            return;
        }

        float t = Time.time - startFallTime;
        // Example: with a 4.9 unit gap the object lands at t = 1 s, because 4.9·1·1 reaches
        // fallDist.
        float traj = 4.9f * t * t;
        if (traj >= fallDist)
        {
            fallEnd = true;
            this.transform.position = targetPos;
            return;
        }

        this.transform.position = new Vector2(fallBeginPos.x, fallBeginPos.y - traj);
    }
	
	// Update is called once per frame
	void Update () {
       updatePath();
	}
}
