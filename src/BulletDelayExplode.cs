/*
 * Handles a delayed-explosion bullet's collisions. Fire and wind pillars are ignored. Touching
 * terrain records that terrain and ends the skill at once, while touching a player hands the
 * bullet's position to touchCollider. Each physics step then checks the detect points against the
 * recorded terrain, and the stop flag keeps that check from firing twice.
 */
using UnityEngine;

public class BulletDelayExplode : BulletAction {

	public BulletDelayExplode() {}

    protected override void Start()
    {
        base.Start();
        return;
    }

    void OnTriggerEnter2D( Collider2D other )
    {
        if (isFirePillar(other))
        {
            return;
        }

		if( isWindPillar(other ) )
		{
			return;
		}

        DestroyedObject terrain = other.GetComponent<DestroyedObject>();
        if (terrain != null)
        {
            detectedObject = terrain;
            terminalSkilll();
        }
        else
        {
            // GetComponentInParent also searches the collider's parents. Colliders that are
            // neither terrain nor inside a Player hierarchy are ignored.
            Player tank = other.GetComponentInParent<Player>();
            if (tank == null)
            {
                return;
            }

            touchCollider(this.transform.position);
        }
    }

    void FixedUpdate()
    {
        detectTouchObject();
    }

    private void detectTouchObject()
    {
        if (detectedObject == null || stop)
        {
            return;
        }

        foreach (Transform detectPoint in detectPoints)
        {
            if (detectedObject.isTouch(detectPoint.position))
            {
                stop = true;
                terminalSkilll();
                break;
            }
        }
    }

    protected override void Update()
    {
        base.Update();
    }

}
