/*
 * Catches flying bullets that enter a wind pillar, lifts them, then throws them out sideways. On
 * entry each bullet is keyed by its skill serial ID, its BulletPath components are disabled and a
 * BulletCirclePath is added, so it circles while updatePos raises its root at riseSpeed. After
 * duration seconds the entry moves to delObjDict, where circling stops and its parabola or change
 * path is relaunched once with initVelocity. One second later both dictionaries drop the key. push
 * sets the direction and tuning from WindPillarInfo.
 */
using UnityEngine;
using System.Collections.Generic;

public class BulletWindPillarTrigger : MonoBehaviour 
{

    private Vector2 initVelocity;
    /// <summary>
    /// A bullet whose ID is already present is ignored on re-entry. Bullets with no BulletAction on
    /// their collider all share key 0.
    /// </summary>
    private Dictionary<ulong, stBullet> objDict = new Dictionary<ulong, stBullet>();
    private Dictionary<ulong, stBullet> delObjDict = new Dictionary<ulong, stBullet>();

    private float duration = 2.0f;    //上升时间
    private Vector2 flyDir = Vector2.left;
    private float angleSpeed = 10;
    private float radius = 1;
    private float riseSpeed = 1;
    private float flyOutPower = 5;

    void Start()
    {
        // Example: with the defaults, the throw velocity is (−5, 0).
        initVelocity = flyDir * flyOutPower;
    }

    public void push(bool forward)
    {
        flyDir = forward ? Vector2.right : Vector2.left;

        WindPillarInfo windPillarInfo = this.GetComponent<WindPillarInfo>();
        if (windPillarInfo == null)
        {
            Debug.LogError("风柱上没有挂载信息脚本，使用默认值");
            // Without WindPillarInfo the default power is kept, launched in the new direction.
            initVelocity = flyDir * flyOutPower;
            return;
        }

        // flyOutPower is also passed as releasePower when a bullet is relaunched.
        flyOutPower = windPillarInfo.flyOutPower;
        initVelocity = flyDir * windPillarInfo.flyOutPower;
        angleSpeed = windPillarInfo.angleSpeed;
        radius = windPillarInfo.radius;
        riseSpeed = windPillarInfo.riseSpeed;
        duration = windPillarInfo.duration;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (!isFlyBullet(other))
        {
            return;
        }

        ulong skillSerialID = getBulletSSID(other);
        if( objDict.ContainsKey( skillSerialID ) )
        {
			return;
        }

		
		Transform effectTrs = other.gameObject.transform;
		// The collider belongs to the bullet's effect object, whose parent is the bullet root.
		// Paths on both are disabled, so only the circle path and the pillar move the bullet.
		GameObject bulletRoot = effectTrs.parent.gameObject;
		BulletPath path = bulletRoot.GetComponent<BulletPath>();
		if( path != null)
		{
            path.enabled = false;
        }		
		
		GameObject effObj = effectTrs.gameObject;
		path = effObj.GetComponent<BulletPath>();
		if( path != null)
		{
            path.enabled = false;
        }
        BulletCirclePath circle = effectTrs.gameObject.AddComponent<BulletCirclePath>();
        circle.push(radius, angleSpeed);

        // Resetting the root's up axis removes any tilt the earlier path gave it before the lift.
        effectTrs.parent.up = Vector3.up;

        stBullet st = new stBullet();
		st.obj = effectTrs.parent.gameObject;
        st.startTime = Time.time;
		
        objDict.Add(skillSerialID, st);
    }
	
	private bool isFlyBullet( Collider2D other )
    {
        BulletPath bullet = other.GetComponentInParent<BulletPath>();
        if (bullet == null)
        {
            return false;
        }

		// Bullets whose skill has ignoreWindPillar set are not caught.
		return !bullet.skillData.ignoreWindPillar;
	}
	
	private ulong getBulletSSID(Collider2D other)
    {
        BulletAction action = other.GetComponent<BulletAction>();
        if (action == null)
        {
            return 0;
        }

        return action.skillSerialID;
    }

    //push obj up
    private void updatePos()
    {
        foreach (KeyValuePair<ulong, stBullet> item in objDict)
        {
            stBullet st = item.Value;

            // An entry past duration stops rising and is copied once into delObjDict with a fresh
            // start time, which starts its one-second countdown to removal.
            if (Time.time - st.startTime >= duration)
            {
                //add to push item
                if (!delObjDict.ContainsKey(item.Key))
                {
                    stBullet buffSt = new stBullet();
                    buffSt.obj = st.obj;
                    buffSt.startTime = Time.time;
                    buffSt.hasFlyOut = false;
                    delObjDict.Add(item.Key, buffSt);
                }
                continue;
            }

            if (st.obj != null)
            {
                st.obj.transform.position += Vector3.up * riseSpeed * Time.deltaTime;
            }
        }

        Dictionary<ulong, stBullet> flownOut = new Dictionary<ulong, stBullet>();

        foreach (KeyValuePair<ulong, stBullet> item in delObjDict)
        {
            // Entries already relaunched are skipped, so each bullet is thrown only once.
            if (item.Value.hasFlyOut)
            {
                continue;
            }

            stBullet delSt = item.Value;

            if (delSt.obj == null)
            {
                continue;
            }

            BulletCirclePath circlePath = delSt.obj.GetComponentInChildren<BulletCirclePath>();
            if (circlePath != null)
            {
                // Rotation is zeroed before the circle path is disabled, so the bullet leaves
                // upright.
                circlePath.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
                circlePath.enabled = false;
            }

            BulletParabolaPath path = delSt.obj.GetComponent<BulletParabolaPath>();
            if (path != null)
            {
                // pushPathData takes the pillar's velocity as the new force and restarts startTime
                // and initPos from the current position, so the arc begins where the lift ended.
                path.pushPathData(initVelocity, path.tankCastSkill, path.skillData, flyOutPower);
                path.enabled = true;
            }

            BulletChangePath changePath = delSt.obj.GetComponent<BulletChangePath>();
            if (changePath != null)
            {
                changePath.pushPathData(initVelocity, changePath.tankCastSkill, changePath.skillData, flyOutPower);
                changePath.enabled = true;
            }

            stBullet buffSt = item.Value;
            buffSt.hasFlyOut = true;
            flownOut.Add(item.Key, buffSt);
        }

        // Relaunched entries are written back after the loop, because a Dictionary cannot be
        // changed while it is being enumerated. Removing and re-adding stores the value marked
        // hasFlyOut.
        foreach (KeyValuePair<ulong, stBullet> item in flownOut)
        {
            if (delObjDict.ContainsKey(item.Key))
            {
                delObjDict.Remove(item.Key);
                delObjDict.Add(item.Key, item.Value);
            }
        }

        //destroy path change ssid of obj
        List<ulong> delKeys = new List<ulong>();
        foreach (KeyValuePair<ulong, stBullet> item in delObjDict)
        {
            // Example: an entry moved to delObjDict at Time.time 12.0 is dropped from both
            // dictionaries after 13.0. A new entry with that ID can then be caught again.
            if (Time.time - item.Value.startTime > 1.0f)
            {
                delKeys.Add(item.Key);
            }
        }

        foreach (ulong key in delKeys)
        {
            if (delObjDict.ContainsKey(key))
            {
                delObjDict.Remove(key);
            }

            if (objDict.ContainsKey(key))
            {
                objDict.Remove(key);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        updatePos();
    }
}
