using UnityEngine;

/// <summary>
/// Controller of a human player's tank: the gun and power buttons, and the fire and impact
/// requests sent to the server through the Tank entity's in-events.
/// </summary>
public class PlayerController : TankController
{
    protected override void initEvent()
    {
        base.initEvent();
        KBEngine.Event.registerOut("onTerminalSkilll", this, "onTerminalSkilll");
        KBEngine.Event.registerOut("moveStop", this, "moveStop");
        KBEngine.Event.registerOut("dropEnd", this, "dropEnd");
    }

    /// <summary>
    /// A tank's move has stopped (Movable names none): the main role reports where its tank stands.
    /// </summary>
    public void moveStop()
    {
        dropEnd(playerID);
    }

    /// <summary>
    /// A drop has ended: the main role's tank reports its place, as RoomManager reports the spawn.
    /// </summary>
    public void dropEnd(int id)
    {
        if (id != playerID || !isMainRole())
            return;
        KBEngine.Event.fireIn("updateTank", transform.position, transform.rotation.eulerAngles);
    }

    CastSkill getCastSkill()
    {
        if (tankCastSkill == null)
        {
            tankCastSkill = GetComponent<CastSkill>();
        }
        return tankCastSkill;
    }

    //按下开始连续调整炮管角度，松开再调一度并停止
    public void GunUpDown()
    {
        if (getCastSkill() == null)
            return;
        getCastSkill().startAdjustGunAngle(true);
    }

    public void GunUpUp()
    {
        if (getCastSkill() == null)
            return;
        getCastSkill().adjustGunAngle(true);
    }

    public void GunDownDown()
    {
        if (getCastSkill() == null)
            return;
        getCastSkill().startAdjustGunAngle(false);
    }

    public void GunDownUp()
    {
        if (getCastSkill() == null)
            return;
        getCastSkill().adjustGunAngle(false);
    }

    /// <summary>
    /// Power button pressed; the server passes it on to every client as onTankFireStart.
    /// </summary>
    public void FireStart()
    {
        if (!canOperatorTank())
            return;
        KBEngine.Event.fireIn("tankFireStart");
    }

    public void Fire(float powerRatio)
    {
        CastSkill cast = getCastSkill();
        if (cast == null || !canOperatorTank())
            return;
        uint skillID = cast.getSkillID();
        if (skillID == 0)
            return;
        cast.setCastSkill(skillID);
        float power = powerRatio * cast.maxPower;
        requestFire(skillID, cast.shootSpot.position, cast.releaseDir, power);
    }

    /// <summary>
    /// Asks the server to fire; the shot is cast when it comes back as onTankFire.
    /// </summary>
    public void requestFire(uint skillID, Vector3 pos, Vector3 dir, float power)
    {
        CastSkill cast = getCastSkill();
        if (cast == null)
            return;
        ulong ssid = cast.generateSkillSSID();
        KBEngine.Event.fireIn("tankFire", skillID, pos, dir, power, ssid);
    }

    /// <summary>
    /// Reports where the main role's bullet hit; every client resolves it on onBulletDestroy.
    /// </summary>
    public void bulletDestroy(int playerID, uint skillID, ulong skillSerialID, Vector3 pos, Vector3 dir, float releasePower)
    {
        KBEngine.Event.fireIn("bulletDestroy", playerID, skillID, skillSerialID, pos, dir, releasePower);
    }

    /// <summary>
    /// The first shot of a double skill has ended: the same skill is fired once more with the same
    /// power. curSkillID goes back to 0, so the second shot's end does not fire a third.
    /// </summary>
    public void onTerminalSkilll(int id, float releasePower)
    {
        if (id != playerID || !isMainRole())
            return;
        CastSkill cast = getCastSkill();
        if (cast == null || cast.curSkillID == 0)
            return;
        uint skillID = cast.curSkillID;
        cast.curSkillID = 0;
        requestFire(skillID, cast.shootSpot.position, cast.releaseDir, releasePower);
    }
}
