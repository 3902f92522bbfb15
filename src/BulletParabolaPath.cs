/*
 * Moves a bullet along a projectile arc computed from the launch time rather than step by step.
 * pushPathData stores the launch data and scales the initial velocity by trackParam x and y. Each
 * Update then sets the position from initPos, v0·t, and half the room wind on x or half of −9.8 on
 * y times t². It also derives flyDir from the last frame's movement and can turn the bullet to
 * face it. Update returns while startTime is zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class BulletParabolaPath : BulletPath
{

    private GameObject powerObj = null;
	public BulletParabolaPath() : base() {}

    protected override void Start()
    {
        base.Start();
        // Looks for a child named eff_powerup under the first BulletAction among the children.
        // When that child exists, it is shown in later frames while the caster's isTrail is true.
        Transform powerTrs = this.transform.GetComponentInChildren<BulletAction>().transform.FindChild("eff_powerup");
        if (powerTrs != null)
        {
            powerObj = powerTrs.gameObject;
        }
    }

    /// <summary>
    /// Returns the first "x" entry of trackParam. A missing key or an empty list gives 1, which
    /// leaves the horizontal velocity unscaled; getVerticalForce does the same with "y".
    /// </summary>
    private float getHorizontalForce()
    {
        List<string> forceX;
        if (skillData.trackParam.TryGetValue("x", out forceX))
        {
            if (forceX.Count > 0)
            {
                return float.Parse(forceX[0], System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        return 1.0f;
    }

    private float getVerticalForce()
    {
        List<string> forceY;
        if (skillData.trackParam.TryGetValue("y", out forceY))
        {
            if (forceY.Count > 0)
            {
                return float.Parse(forceY[0], System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        return 1.0f;
    }

    public override void pushPathData(Vector2 force, CastSkill castSkill, SkillData skillData, float releasePower)
    {
        base.pushPathData(force, castSkill, skillData, releasePower);
        // Example: a force of (4, 6) with x = 0.5 and y = 2 launches at (2, 12).
        initVelocity.x *= getHorizontalForce();
        initVelocity.y *= getVerticalForce();
    }


    private void UpdatePos()
    {
        BulletAction action = this.GetComponentInChildren<BulletAction>();
        if (action != null)
        {
            // Once the child BulletAction is stopped, the bullet freezes at its last position.
            if (action.stop)
            {
                return;
            }
        }

        if (tankCastSkill.player.isTrail())
        {
            if (powerObj != null)
            {
                powerObj.SetActive(true);
            }
        }

        float t = Time.time - startTime;

        float mx = 0.0f;
        float my = 0.0f;

        //mx = v0 x t + (1/2wind)*t平方
        mx = initVelocity.x * t + 0.5f * wind * t * t;
        //my = v0 y t + (1/2 gravity)*t平方
        my = initVelocity.y * t + 0.5f * getAccY() * t * t;
        // Example: v0 = (2, 12), wind 1 and t = 1 give mx = 2 + 0.5 = 2.5 and my = 12 − 4.9 = 7.1.
        Vector2 curPos = new Vector2(initPos.x + mx, initPos.y + my);
        Vector2 prePos =(Vector2) this.transform.position;
        this.transform.position = curPos;

        //固定角度
        this.transform.rotation = Quaternion.identity;
        flyDir = curPos - prePos;
        // A zero step leaves flyDir as zero instead of normalizing it.
        flyDir = flyDir != Vector2.zero ? flyDir.normalized : flyDir;

        //调整方向
        if (autoAdjustAng)
        {
            dir = curPos - prePos;
            this.transform.up = dir.normalized;

            // After the up axis is pointed along the motion, a 180° turn about y mirrors the
            // bullet when it moves left.
            if (dir.x < 0)
            {
                this.transform.Rotate(new Vector3(0, 180, 0));
            }
        }

    }

    // Update is called once per frame
    protected override void Update()
    {
        if (startTime == 0)
            return;

        base.Update();
        UpdatePos();
    }

    private float getAccY()
    {
        return -9.8f;
    }
}
