/*
 * Decides what a bullet does when its trigger meets another collider. Invalid, own and suspended
 * bullets are skipped, and fire and wind pillars may pass a skill state to the caster's
 * TankController. A non-terrain hit explodes at once or after 0.2 s. Terrain is only recorded: the
 * explosion waits until FixedUpdate finds a detect point touching it, then uses an adjusted hit
 * point and clears the state so it fires once.
 */
using UnityEngine;
using System.Collections;

public class BulletImmediateExplode : BulletAction {

    private uint firePllarSkillID = 104020104;
    private uint windPllarSkillID = 104020104;
    // Use this for initialization
	public BulletImmediateExplode() : base(){}


    void Awake()
    {
    }

    protected override void Start()
    {
        base.Start();
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (invalidCollider(other) || isSelfBullet(other) )
        {
            return;
        }

        if (isSuspendCollider(other))
        {
            return;
        }

        if (isFirePillar(other))
        {
            tankCastSkill.player.GetComponent<TankController>().skillStateTrigger(firePllarSkillID);
            return;
        }

        if (isWindPillar(other))
        {
            if (skillData.ignoreWindPillar)
            {
				tankCastSkill.player.GetComponent<TankController>().skillStateTrigger( windPllarSkillID );
            }
            return;
        }

        DestroyedObject terrain = other.GetComponent<DestroyedObject>();
        if (terrain == null)
        {
            if (skillData.delayCollider)
            {
                // With delayCollider set, the hit is handled 0.2 s later at the bullet's position
                // at that moment, not where it struck.
                StartCoroutine(delayTouchCollider());
            }
            else
            {
                touchCollider(this.transform.position);
            }
        }
        else
        {
            detectedObject = terrain;
        }
    }

    /// <summary>
    /// Returns false for colliders without a BulletAction. For other bullets it returns true unless
    /// their triggerParam is CloseCombat, so close-combat bullets are not skipped.
    /// </summary>
    private bool isSuspendCollider(Collider2D collider)
    {
        BulletAction bullet = collider.GetComponent<BulletAction>();
        if (bullet == null)
        {
            return false;
        }

        return bullet.skillData.triggerParam != DirectionSkillDealer.BulletAct.CloseCombat;
    }

    IEnumerator delayTouchCollider()
    {
        yield return new WaitForSeconds(0.2f);
        touchCollider(this.transform.position);
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();
    }

    void FixedUpdate()
    {
        detectTouch();
    }

    private void detectTouch()
    {
        if (detectedObject == null || detectPoints.Count == 0)
        {
            return;
        }

        foreach (Transform detectPoint in detectPoints)
        {
            if (detectedObject.isTouch(detectPoint.position))
            {
                Vector3 touchPoint = adjustTouchPoint(this.transform.position, detectedObject);
                touchCollider(touchPoint);
                // Clearing detectedObject and detectPoints makes the early return in detectTouch
                // stop every later check. touchCollider therefore runs once per recorded terrain.
                detectedObject = null;
                detectPoints.Clear();
                break;
            }
        }
    }
}
