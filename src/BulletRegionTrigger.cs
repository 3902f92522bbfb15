/*
 * Turns a bullet into a region that reports tanks entering and leaving it. pushSkillData records
 * when the region began. On entry, a tank's TankController gets the serial ID, the skill ID and
 * the seconds elapsed since then; on exit it gets only the serial ID. Terrain contact ends the
 * skill at once, and each physics step checks the detect points against that terrain, with stop
 * keeping the check from firing again.
 */
using UnityEngine;
using DirectionSkillDealer;

public class BulletRegionTrigger : BulletAction
{
	private float beginTime;
	
	public BulletRegionTrigger() : base(){}
	
    protected override void Start()
    {
        base.Start();
        return;
    }
	
	public override void pushSkillData( SkillData data, CastSkill cast, ulong skillSerialID, float releasePower)
    {
        base.pushSkillData( data, cast, skillSerialID, releasePower );
		beginTime = Time.time;
	}
	
	void OnTriggerEnter2D( Collider2D other )
    {
        if( isTargetDie(other) )
        {
            return;
        }
		
        if (isFirePillar(other))
        {
            return;
        }

		if( isWindPillar( other ) )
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
			Player tank = other.GetComponentInParent<Player>();
			// Colliders with no Player among their parents, or whose Player has no TankController,
			// are ignored.
			if( tank != null )
			{				
				TankController controller = tank.GetComponent<TankController>();
				if( controller != null )
				{
					Debug.Log( "坦克进入触发区域,tankID" + controller.playerID );
					// Example: a region pushed at Time.time 3.0 that a tank enters at 4.5 reports
					// 1.5 s elapsed.
					float elapsedTime = Time.time - beginTime;
					controller.enterRegion( skillSerialID, skillID, elapsedTime );
				}
			}
        }
    }
	
	void OnTriggerExit2D(Collider2D other)
	{
		// Colliders for which isTargetDie is true are skipped on exit as they are on entry, so
		// leaveRegion is not called for them.
		if( isTargetDie( other ) )
		{
			return;
		}
		
		Player tank = other.GetComponentInParent<Player>();
		if( tank != null )
		{
			TankController controller = tank.GetComponent<TankController>();
			if( controller != null )
			{
				Debug.Log( "坦克离开触发区域, tankID" + controller.playerID );
				controller.leaveRegion( skillSerialID );
			}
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
	
	// Update is called once per frame
	protected override void Update()
	{
		base.Update();
	}
}
