/*
 * Homing bullet path: the bullet flies a parabola under wind and gravity until a living tank other
 * than the caster comes within radius of it. It then locks a straight heading toward that tank's
 * position and flies it at releasePower units per second, never re-aiming. A marker effect is
 * loaded asynchronously in Start, placed on the locked tank, and destroyed together with the path.
 */
using UnityEngine;
using System.Collections.Generic;


public class BulletChangePath : BulletPath
{
    private bool changePath;
    private Vector3 flyPathDir;
    /// <summary>
    /// Overwritten in pushPathData from trackParam; a row without a radius entry gives 0, so only a
    /// tank at exactly the bullet's position could be locked.
    /// </summary>
    private float radius = 5.0f;
    private GameObject effectObj;

    protected override void Start()
    {
        base.Start();
        StartCoroutine(loadAimEffect());
    }

    System.Collections.IEnumerator loadAimEffect()
    {
        string prefabName = "Prefabs/stateEffect/status_eff_17.prefab";
        ResourceLoader res = new ResourceLoader(prefabName, typeof(GameObject));
        yield return res;

        effectObj = (GameObject)res.resource;
        effectObj.SetActive(false);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Destroy(effectObj);
    }

    public override void pushPathData(Vector2 force, CastSkill castSkill, SkillData skillData, float releasePower)
    {
        base.pushPathData(force, castSkill, skillData, releasePower);

        radius = getRadius();
    }

    private float getRadius()
    {
        List<string> list;
        if (skillData.trackParam.TryGetValue("radius", out list) && list.Count > 0)
        {
            return float.Parse(list[0], System.Globalization.CultureInfo.InvariantCulture);
        }
        return 0.0f;
    }

    /// <summary>
    /// Returns the first match in the players dictionary's enumeration order, not the nearest tank.
    /// </summary>
    private Transform getTankInRange()
    {
        Dictionary<int, TankController> players = RoomManager.instance.players;
        foreach (TankController tank in players.Values)
        {
            if (tank.playerID == tankCastSkill.player.playerID)
            {
                continue;
            }
            if (tank.isDie)
            {
                continue;
            }
            if (isInCircle(transform.position, tank.transform.position, radius))
            {
                return tank.transform;
            }
        }
        return null;
    }

    private bool isInCircle(Vector3 centerPos, Vector3 pos, float radius)
    {
        float distance = Vector2.Distance(centerPos, pos);
        return distance <= radius;
    }

    private void UpdatePos()
    {
        BulletAction action = GetComponent<BulletAction>();
        // A stopped BulletAction freezes the bullet where it is.
        if (action != null && action.stop)
        {
            return;
        }

        Transform tank = getTankInRange();
        if (!changePath && tank != null)
        {
            changePath = true;
            flyPathDir = (tank.position - transform.position).normalized;

            // The aim effect shows only once its asynchronous load has finished.
            if (effectObj != null)
            {
                effectObj.transform.position = tank.position;
                effectObj.transform.rotation = tank.rotation;
                effectObj.SetActive(true);
            }
        }

        if (changePath)
        {
            transform.up = flyPathDir;
            transform.position += flyPathDir * Time.deltaTime * releasePower;
        }
        else
        {
            float t = Time.time - startTime;
            float xDist = 0;
            float yDist = 0;

            // Closed-form position since launch: with initVelocity (3, 4), no wind and t = 1, the
            // bullet sits at initPos + (3, -0.9).
            xDist = initVelocity.x * t + 0.5f * wind * t * t;
            yDist = initVelocity.y * t + 0.5f * getAccY() * t * t;

            Vector2 newPos = new Vector2(initPos.x + xDist, initPos.y + yDist);
            Vector2 oldPos = transform.position;
            transform.position = newPos;
            transform.rotation = Quaternion.identity;
            flyDir = newPos - oldPos;
            transform.up = flyDir.normalized;
            // Leftward flight mirrors the object around its y axis.
            if (flyDir.x < 0)
            {
                transform.Rotate(new Vector3(0, 180.0f, 0));
            }
        }
    }

    protected override void Update()
    {
        // Nothing moves while startTime is still zero.
        if (startTime != 0)
        {
            base.Update();

            UpdatePos();
        }
    }

    private float getAccY()
    {
        return -9.8f;
    }
}
