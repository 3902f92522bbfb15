/*
 * Drives one fired bullet from launch to impact: pushSkillData binds it to its caster, and on
 * contact touchCollider either plays the whole impact locally in guide mode or shows the effect
 * and lets the main role's PlayerController report it. Impact work is split in two. The static
 * bulletDestroySynInfo fills the shared colliderList with one OverlapCircleAll around the blast
 * shape, then cuts terrain, re-grounds movables, sets off bullets in the area and teleports the
 * caster. bulletDestroy then reads that same list to compute damage and fire any trigger skill.
 * The blast shape (circle, triangle or ellipse) and its sizes come from destroyParam in the skill
 * table, and OnDestroy reports the bullet to its caster and, on the main role's client, advances
 * the turn.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using KBEngine;

public class BulletAction : MonoBehaviour
{
    /// <summary>
    /// Caster that owns this bullet; it stays null until pushSkillData runs, and OnDestroy and
    /// refreshPowerObj do nothing while it is null.
    /// </summary>
    [HideInInspector]
    public CastSkill tankCastSkill;
    /// <summary>
    /// Serial ID of this shot; isSelfBullet looks bullets up by it through the caster's getBullet,
    /// and touchCollider sends it with the impact report.
    /// </summary>
    [HideInInspector]
    public ulong skillSerialID;
    [HideInInspector]
    public uint skillID;
    [HideInInspector]
    public SkillData skillData;

    /// <summary>
    /// Path component found on a parent in pushSkillData; it may be null, in which case
    /// adjustTouchPoint returns the point unchanged, a follow-up trigger shot goes along +x and the
    /// destroy direction is zero unless the shape is an ellipse.
    /// </summary>
    private BulletPath bulletPath;
    /// <summary>
    /// Guards bulletDestroyEffect so the effect is spawned and the bulletDestroy event fired at
    /// most once per bullet.
    /// </summary>
    private bool hadDestroyEffect = false;
    protected List<Transform> detectPoints = new List<Transform>();
    protected DestroyedObject detectedObject;
    protected float releasePower;
    /// <summary>
    /// Set when CheckHurt has already raised a guide event for this shot, so guideEvent does not
    /// raise guide_event_player_no_die a second time.
    /// </summary>
    private bool hasFireEvent;
    [HideInInspector]
    public bool stop;

    void Awake()
    {
    }

    protected virtual void Start()
    {
        // A bullet without a detect_point child keeps an empty detectPoints list.
        Transform trans = transform.Find("detect_point");
        if (trans != null)
        {
            for (int i = 0; i < trans.childCount; ++i)
            {
                detectPoints.Add(trans.GetChild(i));
            }
        }
    }

    public virtual void pushSkillData(SkillData data, CastSkill cast, ulong skillSerialID, float releasePower)
    {
        skillData = data;
        // The bullet sits under a parent object; that parent is what this class hides, times out
        // and destroys.
        bulletPath = GetComponentInParent<BulletPath>();
        tankCastSkill = cast;
        this.releasePower = releasePower;
        this.skillSerialID = skillSerialID;

        skillID = (uint)skillData.skillID;
        // A zero duration adds no timer, so the bullet lives until something else destroys it.
        if (data.duration != 0)
        {
            AutoDestroy autoDestroy = transform.parent.addComponent<AutoDestroy>();
            autoDestroy.destroyTime = data.duration;
        }

        // A landed-trigger bullet fired by an enemy is hidden on this client by deactivating its
        // whole parent.
        if (skillData.triggerType == (int)enTriggerType.enTriggerLanded &&
            RoomManager.instance.isEnemy((uint)cast.player.playerID))
        {
            transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// destroyParam layout read by these helpers: index 0 is the shape type; a circle has Count 2
    /// with its radius at 1; a triangle has Count 3 with the apex angle in degrees at 1 and the
    /// edge length at 2; an ellipse has Count 4 with its axis choice at 1, focus length at 2 and
    /// length at 3. An empty list gives enInvalid, and a shape with any other count makes each
    /// getter below return its default.
    /// </summary>
    private static enDestroyType getDestroyType(uint skillID)
    {
        SkillData skillData = TableDataManager.instance.getSkillData(skillID);
        if (skillData.destroyParam.Count == 0)
        {
            return enDestroyType.enInvalid;
        }
        else
        {
            return (enDestroyType)(int)skillData.destroyParam[0];
        }
    }

    private static float getDestroyRadius(uint skillID)
    {
        enDestroyType destroyType = getDestroyType(skillID);
        if (destroyType == enDestroyType.circle)
        {
            SkillData skillData = TableDataManager.instance.getSkillData(skillID);
            if (skillData.destroyParam.Count == 2)
            {
                return skillData.destroyParam[1];
            }
        }

        return 0.0f;
    }

    /// <summary>
    /// The triangle defaults are a 30 degree apex and edge length 1; the circle radius defaults to
    /// 0.
    /// </summary>
    private static float getTriangleAngle(uint skillID)
    {
        enDestroyType destroyType = getDestroyType(skillID);
        if (destroyType == enDestroyType.triangle)
        {
            SkillData skillData = TableDataManager.instance.getSkillData(skillID);
            if (skillData.destroyParam.Count == 3)
            {
                return skillData.destroyParam[1];
            }
        }

        return 30.0f;
    }

    private static float getTriangleEdgeLen(uint skillID)
    {
        enDestroyType destroyType = getDestroyType(skillID);
        if (destroyType == enDestroyType.triangle)
        {
            SkillData skillData = TableDataManager.instance.getSkillData(skillID);
            if (skillData.destroyParam.Count == 3)
            {
                return skillData.destroyParam[2];
            }
        }

        return 1.0f;
    }

    private static enEllipseDir getEllipseDir(uint skillID)
    {
        enDestroyType destroyType = getDestroyType(skillID);
        if (destroyType == enDestroyType.ellipse)
        {
            SkillData skillData = TableDataManager.instance.getSkillData(skillID);
            if (skillData.destroyParam.Count == 4)
            {
                return (enEllipseDir)(int)skillData.destroyParam[1];
            }
        }

        return enEllipseDir.horizontalDir;
    }

    /// <summary>
    /// The ellipse defaults are the horizontal axis, focus length 0.94 and length 2.
    /// </summary>
    private static float getEllipseFocuslen(uint skillID)
    {
        enDestroyType destroyType = getDestroyType(skillID);
        if (destroyType == enDestroyType.ellipse)
        {
            SkillData skillData = TableDataManager.instance.getSkillData(skillID);
            if (skillData.destroyParam.Count == 4)
            {
                return skillData.destroyParam[2];
            }
        }

        return 0.94f;
    }

    private static float getEllipseLen(uint skillID)
    {
        enDestroyType destroyType = getDestroyType(skillID);
        if (destroyType == enDestroyType.ellipse)
        {
            SkillData skillData = TableDataManager.instance.getSkillData(skillID);
            if (skillData.destroyParam.Count == 4)
            {
                return skillData.destroyParam[3];
            }
        }

        return 2.0f;
    }

    /// <summary>
    /// Shared by every bullet: overlapAllCollider clears and refills it, and destroyTerrain and
    /// getOverlapAreaCollider read it, so each impact must run overlapAllCollider first, and the
    /// contents always belong to the latest impact.
    /// </summary>
    private static List<Collider2D> colliderList = new List<Collider2D>();
    protected virtual void Update()
    {
        refreshPowerObj();
    }

    private void refreshPowerObj()
    {
        if (tankCastSkill == null)
        {
            return;
        }
        // The power-up effect child is hidden each frame unless the caster's player reports
        // isTrail; nothing here turns it back on.
        Transform tran = transform.FindChild("eff_powerup");
        if (tran == null)
        {
            return;
        }
        if (!tankCastSkill.player.isTrail())
        {
            tran.gameObject.SetActive(false);
        }
    }

    void FixedUpdate()
    {

    }

    /// <summary>
    /// The caster is told first, then the main role's client closes the turn, then guide events
    /// fire; a bullet that never received pushSkillData skips all three.
    /// </summary>
    public void OnDestroy()
    {
        if (tankCastSkill == null)
        {
            return;
        }

        tankCastSkill.onBulletDestroy(this, gameObject);
        terminalSkilll();
        guideEvent();
    }

    private void guideEvent()
    {
        if (!RoomManager.instance.isGuideMode())
        {
            return;
        }

        string eventName = "guide_event_bullet_collider";
        GuideSectionManager.instance.fireOutGuideEvent(eventName);
        // Skipped when CheckHurt already raised a guide event for this shot; otherwise raised only
        // when the caster is the main role.
        if (!hasFireEvent)
        {
            TankController tank = tankCastSkill.GetComponent<TankController>();
            if (tank.isMainRole())
            {
                eventName = "guide_event_player_no_die";
                GuideSectionManager.instance.fireOutGuideEvent(eventName);
            }
        }
    }

    /// <summary>
    /// Moves a contact point back onto the terrain surface: it asks the terrain for the crossing of
    /// the segment from one flyDir step behind pos to pos, then puts the original z back.
    /// </summary>
    protected Vector3 adjustTouchPoint(Vector3 pos, DestroyedObject terrain)
    {
        if (bulletPath == null)
        {
            return pos;
        }

        float zPos = pos.z;
        Vector2 srcPos = (Vector2)pos - bulletPath.flyDir * 1.0f;
        pos = terrain.getIntersectPoint(srcPos, pos);
        pos.z = zPos;
        return pos;
    }

    /// <summary>
    /// Guide mode resolves the whole impact on this client, with the static pass first so that
    /// colliderList is filled before bulletDestroy reads it. Outside guide mode only the effect
    /// plays here, and only the client whose tank is the main role reports the impact through
    /// PlayerController.
    /// </summary>
    protected void touchCollider(Vector3 pos)
    {
        TankController tank = tankCastSkill.GetComponent<TankController>();
        Vector2 destroyDir = getDestroyObjectDir(skillID);
        if (RoomManager.instance.isGuideMode())
        {
            bulletDestroySynInfo(tank.playerID, skillID, pos, destroyDir, releasePower);
            bulletDestroy(tank.playerID, skillID, pos, getDestroyObjectDir(skillID), releasePower);
            string eventName = "guide_event_bullet_collider";
            GuideSectionManager.instance.fireOutGuideEvent(eventName);
            return;
        }
        bulletDestroyEffect(pos);
        if (tank != null && tank.isMainRole())
        {
            tankCastSkill.GetComponent<PlayerController>().bulletDestroy(tank.playerID, skillID, skillSerialID, pos, destroyDir, releasePower);
        }
    }

    /// <summary>
    /// Seconds for nextTurn: 10 when the caster is in a double skill with a current skill, else 4
    /// when this skill has a trigger skill, else 1.
    /// </summary>
    private float getTurnLeftTime()
    {
        float turnTime = 1;
        if (tankCastSkill.player.isDoubleSkill() && tankCastSkill.curSkillID != 0)
        {
            turnTime = 10f;
        }
        else if (skillData.triggerSkill != 0)
        {
            turnTime = 4f;
        }
        return turnTime;
    }

    /// <summary>
    /// True when the other collider is a bullet that the caster still tracks under that bullet's
    /// serial ID.
    /// </summary>
    protected bool isSelfBullet(Collider2D other)
    {
        BulletAction bullet = other.GetComponent<BulletAction>();
        if (bullet != null && tankCastSkill.getBullet(bullet.skillSerialID) != null)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Hides the whole bullet at once, then spawns the skill's cached destroy prefab at pos with an
    /// AutoDestroy so it removes itself; once hadDestroyEffect is set, later calls from
    /// touchCollider and bulletDestroy do nothing.
    /// </summary>
    public void bulletDestroyEffect(Vector3 pos)
    {
        if (!hadDestroyEffect)
        {
            transform.parent.gameObject.SetActive(false);

            SkillCacheInfo info = SkillCache.instance.getSkillPrefabObj(skillID);
            if (info.destroyObj != null)
            { 
                GameObject destroyEffect = GameObject.Instantiate(info.destroyObj, pos, Quaternion.identity);
                destroyEffect.SetActive(true);
                destroyEffect.AddComponent<AutoDestroy>();
            }
            KBEngine.Event.fireOut("bulletDestroy");
            hadDestroyEffect = true;
        }
    }

    /// <summary>
    /// Runs the part of an impact that needs no bullet instance, only ids and positions.
    /// overlapAllCollider must stay first, because the three steps after it read colliderList.
    /// </summary>
    public static void bulletDestroySynInfo(int playerID, uint skillID, Vector3 pos, Vector3 dir, float releasePower)
    {
        overlapAllCollider(skillID, pos, dir);
        destroyTerrain(skillID, pos, dir);
        refreshPlayerOnGround(skillID, pos, dir);
        checkGroundObjExpoled(skillID, pos, dir);
        teleportTank(playerID, skillID, pos);
    }

    /// <summary>
    /// Instance half of an impact: effect, damage from the colliderList left by the last
    /// bulletDestroySynInfo, trigger skill, then destruction of the parent, which in turn runs this
    /// component's OnDestroy.
    /// </summary>
    public void bulletDestroy(int playerID, uint skillID, Vector3 pos, Vector3 dir, float releasePower)
    {
        bulletDestroyEffect(pos);
        CheckHurt(skillID, pos, dir);
        castTriggerSkill(playerID, skillID, pos, releasePower);
        Destroy(transform.parent.gameObject);
    }

    /// <summary>
    /// Pillar triggers become weather at the impact point, and other triggers are fired again from
    /// pos along the flight direction; each request is sent only from the main role's client.
    /// Landed and hit triggers also ask for the next turn after one second.
    /// </summary>
    private void castTriggerSkill(int playerID, uint skillID, Vector3 pos, float releasePower)
    {
        SkillData skillData = TableDataManager.instance.getSkillData(skillID);
        if (skillData.triggerSkill == 0)
        {
            return;
        }

        TankController player = RoomManager.instance.getPlayer(playerID);
        if (player == null)
        {
            return;
        }
        CastSkill cast = player.GetComponent<CastSkill>();
        if (cast.getSkillReleaseType((uint)skillData.triggerSkill) == SkillReleaseType.enFirePillarRelease)
        {
            if (cast.player.IsMainRole())
            {
                KBEngine.Event.fireIn("generatWeather", (uint)WeatherType.enFirePillar, pos);
            }
        }
        else if (cast.getSkillReleaseType((uint)skillData.triggerSkill) == SkillReleaseType.enWindPillarRelease)
        {
            if (cast.player.IsMainRole())
            {
                KBEngine.Event.fireIn("generatWeather", (uint)WeatherType.enWindPillar, pos);
            }
        }
        else if (cast.player.IsMainRole())
        {
            Vector3 dir = (bulletPath == null) ? Vector3.right : (Vector3)bulletPath.flyDir;
            cast.GetComponent<PlayerController>().requestFire((uint)skillData.triggerSkill, pos, dir, releasePower);
        }
        if (cast.player.IsMainRole())
        {
            if (skillData.triggerType == (int)enTriggerType.enTriggerLanded || skillData.triggerType == (int)enTriggerType.enTriggerHit)
            {
                KBEngine.Event.fireIn("nextTurn", 1f);
            }
        }
    }

    /// <summary>
    /// The query circle must enclose the whole blast shape: its radius is the circle radius, the
    /// triangle's circumradius or the ellipse length, and for a triangle it is centred on the
    /// circumcentre instead of pos. An invalid shape gives radius 0.
    /// </summary>
    public static void overlapAllCollider(uint skillID, Vector3 pos, Vector2 dir)
    {
        colliderList.Clear();

        Vector2 circleCenter = getCircumcircleCenterPos(skillID, pos, dir);
        float circleRadius = getCircumcircleRadius(skillID);
        Collider2D[] colliders = Physics2D.OverlapCircleAll(circleCenter, circleRadius);
        foreach (Collider2D collider in colliders)
        {
            colliderList.Add(collider);
        }
    }

    /// <summary>
    /// Cuts every terrain object found by the overlap with the same shape; a skill whose row does
    /// not set checkDestroyTerrain leaves terrain intact, and an invalid shape cuts nothing.
    /// </summary>
    private static void destroyTerrain(uint skillID, Vector3 pos, Vector3 dir)
    {
        SkillData skillData = TableDataManager.instance.getSkillData(skillID);
        if (!skillData.checkDestroyTerrain)
        {
            return;
        }
        enDestroyType destroyType = getDestroyType(skillID);
        foreach (Collider2D collider in colliderList)
        {
            DestroyedObject destroyObj = collider.GetComponent<DestroyedObject>();
            if (destroyObj == null)
            {
                continue;
            }
            if (destroyType == enDestroyType.circle)
            {
                float destroyRadius = getDestroyRadius(skillID);
                destroyObj.destroyCircle(pos, destroyRadius);
            }
            else if (destroyType == enDestroyType.triangle)
            {
                float triangleAngle = getTriangleAngle(skillID);
                float triangleEdgeLen = getTriangleEdgeLen(skillID);
                destroyObj.destroyTriangle(pos, dir, triangleAngle, triangleEdgeLen);
            }
            else if (destroyType == enDestroyType.ellipse)
            {
                float focusLen = getEllipseFocuslen(skillID);
                float ellipseLen = getEllipseLen(skillID);
                destroyObj.destroyEllipse(pos, dir, focusLen, ellipseLen);
            }
        }
    }

    /// <summary>
    /// Runs right after destroyTerrain: everything in the blast area that carries a Movable is
    /// asked to settle onto the ground again.
    /// </summary>
    private static void refreshPlayerOnGround(uint skillID, Vector2 pos, Vector2 dir)
    {
        List<Collider2D> areaColliders = getOverlapAreaCollider(skillID, pos, dir);
        foreach (Collider2D collider in areaColliders)
        {
            Movable target = collider.GetComponentInParent<Movable>();
            if (target != null)
            {
                target.DelayPutOnGround();
            }
        }
    }

    /// <summary>
    /// Only skills with hasHurt chain into other bullets. A caught bullet whose triggerParam is 1
    /// is removed without exploding, and one with 2 explodes at this impact's position, not its
    /// own. areaColliders is a fresh list, so a nested impact that refills colliderList does not
    /// disturb this loop.
    /// </summary>
    private static void checkGroundObjExpoled(uint skillID, Vector2 pos, Vector2 dir)
    {
        SkillData skillData = TableDataManager.instance.getSkillData(skillID);
        if (!skillData.hasHurt)
        {
            return;
        }
        List<Collider2D> areaColliders = getOverlapAreaCollider(skillID, pos, dir);
        foreach (Collider2D collider in areaColliders)
        {
            BulletAction bullet = collider.GetComponent<BulletAction>();
            if (bullet == null)
            {
                continue;
            }
            if (bullet.skillData.triggerParam == 1)
            {
                Destroy(bullet.transform.parent.gameObject);
            }
            else if (bullet.skillData.triggerParam == 2)
            {
                bullet.touchCollider(pos);
            }
        }
    }

    /// <summary>
    /// Only on the main role's client, and only for the teleport release type, the caster's tank is
    /// moved to the impact point and its Movable corrects the landing spot.
    /// </summary>
    private static void teleportTank(int playerID, uint skillID, Vector2 pos)
    {
        SkillData skillData = TableDataManager.instance.getSkillData(skillID);
        TankController player = RoomManager.instance.getPlayer(playerID);
        if (player == null)
        {
            return;
        }
        CastSkill cast = player.GetComponent<CastSkill>();
        if (cast == null)
        {
            return;
        }

        if (cast.player.IsMainRole() && skillData.releaseType == (int)SkillReleaseType.enTeleportExplodePos)
        {
            cast.player.transform.position = pos;
            Movable movable = cast.player.GetComponent<Movable>();
            if (movable != null)
            {
                movable.adjustTeleportPos();
            }
        }
    }

    /// <summary>
    /// Reads the area hits from colliderList, so the static pass must already have run for this
    /// impact. In guide mode, an empty area counts as the main role surviving; otherwise each guide
    /// head other than the shooter's own loses the hurt value of this bullet's GuideHurt.
    /// </summary>
    private void CheckHurt(uint skillID, Vector2 pos, Vector2 dir)
    {
        List<Collider2D> areaColliders = getOverlapAreaCollider(skillID, pos, dir);

        TankController tank = tankCastSkill.GetComponent<TankController>();
        if (RoomManager.instance.isGuideMode())
        {
            bool isMainRole = tank.isMainRole();

            if (areaColliders.Count == 0)
            {
                if (isMainRole)
                {
                    hasFireEvent = true;
                    string eventName = "guide_event_player_no_die";
                    GuideSectionManager.instance.fireOutGuideEvent(eventName);
                }
            }
            else
            {
                foreach (Collider2D col in areaColliders)
                {
                    GuideHeadInfo headInfo = col.GetComponentInParent<GuideHeadInfo>();
                    if (headInfo == null)
                    {
                        continue;
                    }
                    if (tank == headInfo.GetComponent<TankController>())
                    {
                        continue;
                    }
                    GuideHurt hurter = GetComponent<GuideHurt>();
                    if (hurter != null)
                    {
                        hasFireEvent = true;
                        headInfo.subHp(hurter.hurt, isMainRole, tank.transform, headInfo.transform);
                    }
                }
            }
        }
        else
        {
            // Damage is computed only on the shooter's own client (an AI tank's shell on the client
            // that plays it, which also reports the AI tank's moves) from each victim's distance to
            // the impact; distInfo and hurtList stay index-aligned.
            if (tank.isMainRole() || !tank.isPlayer())
            {
                Hurter hurter = tank.GetComponent<Hurter>();
                if (hurter != null)
                {
                    List<object> distInfo = new List<object>();
                    List<object> hurtList = new List<object>();

                    foreach (Collider2D col in areaColliders)
                    {
                        Hurter other = col.GetComponentInParent<Hurter>();
                        if (other == null)
                        {
                            continue;
                        }

                        uint id = (uint)other.GetComponent<Player>().playerID;
                        hurtList.Add(id);
                        float dist = ((Vector3)pos - other.hurtTrans.position).magnitude;
                        distInfo.Add(dist);
                    }
                    hurter.onCalHurt(this, skillID, distInfo, hurtList);
                }
            }
        }
    }

    /// <summary>
    /// Normalized path direction, or zero without a path; an ellipse instead uses the fixed axis
    /// (1,0) or (0,1) from its table row.
    /// </summary>
    private Vector2 getDestroyObjectDir(uint skillID)
    {
        Vector2 destroyDir = Vector2.zero;
        if (bulletPath != null)
        {
            destroyDir = bulletPath.dir.normalized;
        }
        enDestroyType destroyType = getDestroyType(skillID);
        if (destroyType == enDestroyType.ellipse)
        {
            enEllipseDir ellipseType = getEllipseDir(skillID);
            if (ellipseType == enEllipseDir.horizontalDir)
            {
                destroyDir = new Vector2(1.0f, 0.0f);
            }
            else if (ellipseType == enEllipseDir.verticalDir)
            {
                destroyDir = new Vector2(0.0f, 1.0f);
            }
        }
        return destroyDir;
    }

    /// <summary>
    /// Triangle case: with legs of edgeLen meeting at the apex angle, the circumradius is edgeLen /
    /// (2·cos(angle/2)). For angle 30 and edge 1, len = cos 15° ≈ 0.966 and radius ≈ 1 / 0.966 / 2
    /// ≈ 0.518.
    /// </summary>
    private static float getCircumcircleRadius(uint skillID)
    {
        float radius = 0.0f;
        enDestroyType destroyType = getDestroyType(skillID);
        if (destroyType == enDestroyType.circle)
        {
            radius = getDestroyRadius(skillID);
        }
        else if (destroyType == enDestroyType.triangle)
        {
            float edgeLen = getTriangleEdgeLen(skillID);
            float angle = getTriangleAngle(skillID);
            float len = edgeLen * Mathf.Abs(Mathf.Cos(angle / 180f * 0.5f * 3.1415f));
            radius = edgeLen * edgeLen / len / 2.0f;
        }
        else if (destroyType == enDestroyType.ellipse)
        {
            radius = getEllipseLen(skillID);
        }
        return radius;
    }

    /// <summary>
    /// Only the triangle needs a shifted centre; circle and ellipse stay at pos. The x and y lines
    /// solve the two linear equations that make the centre equidistant from all three vertices,
    /// each formed by subtracting squared distances from vertex 1.
    /// </summary>
    private static Vector2 getCircumcircleCenterPos(uint skillID, Vector2 pos, Vector2 dir)
    {
        Vector2 resPos = pos;
        enDestroyType destroyType = getDestroyType(skillID);
        if (destroyType == enDestroyType.triangle)
        {
            Vector2[] points = getTriangleVertex(skillID, pos, dir);
            float x1 = points[0].x;
            float y1 = points[0].y;
            float x2 = points[1].x;
            float y2 = points[1].y;
            float x3 = points[2].x;
            float y3 = points[2].y;
            float gx1 = x1 * x1 - x2 * x2 + y1 * y1 - y2 * y2;
            float gx2 = x1 * x1 - x3 * x3 + y1 * y1 - y3 * y3;
            resPos.x = (gx1 * (y1 - y3) - gx2 * (y1 - y2)) / (2 * (y1 - y3) * (x1 - x2) - 2 * (y1 - y2) * (x1 - x3));
            resPos.y = (gx1 * (x1 - x3) - gx2 * (x1 - x2)) / (2 * (y1 - y2) * (x1 - x3) - 2 * (y1 - y3) * (x1 - x2));
        }
        return resPos;
    }

    /// <summary>
    /// The apex comes first, len ahead of pos along dir; the other two vertices lie edgeLen back
    /// from it, turned half the apex angle to each side of -dir, so pos is the base midpoint. For
    /// dir (1,0), angle 30 and edge 1, the apex is pos + (0.966, 0) and the base ends are pos ± (0,
    /// 0.259).
    /// </summary>
    private static Vector2[] getTriangleVertex(uint skillID, Vector2 pos, Vector2 dir)
    {
        float triangleEdgeLen = getTriangleEdgeLen(skillID);
        float triangleAngle = getTriangleAngle(skillID);
        float len = triangleEdgeLen * Mathf.Abs(Mathf.Cos(triangleAngle / 180f * 0.5f * 3.1415f));
        Vector2 commonPos = pos + dir * len;
        Vector2 dir1 = Quaternion.Euler(0f, 0f, triangleAngle * 0.5f) * (Vector3)(-dir);
        Vector2 dir2 = Quaternion.Euler(0f, 0f, -triangleAngle * 0.5f) * (Vector3)(-dir);
        Vector2 dstPos1 = commonPos + dir1 * triangleEdgeLen;
        Vector2 dstPos2 = commonPos + dir2 * triangleEdgeLen;
        return new Vector2[] { commonPos, dstPos1, dstPos2 };
    }

    /// <summary>
    /// Keeps only players and bullets from colliderList. For each, a ray on the Default layer is
    /// cast from pos toward its hurt point or the bullet's position, and the first point hit is
    /// what must fall inside the shape. A ray that hits nothing within 1000 units drops the
    /// collider.
    /// </summary>
    private static List<Collider2D> getOverlapAreaCollider(uint skillID, Vector3 pos, Vector2 dir)
    {
        List<Collider2D> areaColliders = new List<Collider2D>();

        Vector2 targetPos = Vector2.zero;
        foreach (Collider2D collider in colliderList)
        {
            Player player = collider.GetComponentInParent<Player>();
            if (player != null)
            {
                targetPos = player.hurter.hurtTrans.position;
            }
            else if (collider.GetComponent<BulletAction>() != null)
            {
                targetPos = collider.GetComponent<BulletAction>().transform.position;
            }
            else
            {
                continue;
            }

            Vector2 lineDir = targetPos - (Vector2)pos;
            lineDir.Normalize();
            RaycastHit2D hitinfo = Physics2D.Raycast(pos, lineDir, 1000.0f, 1 << LayerMask.NameToLayer("Default"));
            if (hitinfo.collider == null)
            {
                continue;
            }
            if (isInArea(skillID, pos, dir, hitinfo.point))
            {
                areaColliders.Add(collider);
            }
        }

        return areaColliders;
    }

    /// <summary>
    /// The circle tests the radius from center, the triangle rebuilds the same vertices as
    /// getTriangleVertex, and the ellipse puts its two foci focusLen to each side of center along
    /// dir. An invalid shape contains nothing.
    /// </summary>
    private static bool isInArea(uint skillID, Vector2 center, Vector2 dir, Vector2 hitPos)
    {
        enDestroyType destroyType = getDestroyType(skillID);
        if (destroyType == enDestroyType.circle)
        {
            float destroyRadius = getDestroyRadius(skillID);
            return DestroyedObject.inCircle(center, hitPos, destroyRadius);
        }
        else if (destroyType == enDestroyType.triangle)
        {
            Vector2[] points = getTriangleVertex(skillID, center, dir);
            if (DestroyedObject.inTriangle(hitPos, points[0], points[1], points[2]))
            {
                return true;
            }
        }
        else if (destroyType == enDestroyType.ellipse)
        {
            float focusLen = getEllipseFocuslen(skillID);
            float ellipseLen = getEllipseLen(skillID);
            Vector2 point1 = center + dir * focusLen;
            Vector2 point2 = center - dir * focusLen;
            return DestroyedObject.inEllipse(hitPos, point1, point2, ellipseLen);
        }
        return false;
    }

    /// <summary>
    /// A collider with no Player above it counts as alive.
    /// </summary>
    protected bool isTargetDie(Collider2D collider)
    {
        Player player = collider.GetComponentInParent<Player>();
        if (player == null)
        {
            return false;
        }
        TankController tank = player.GetComponent<TankController>();
        if (tank != null && tank.isDie)
        {
            return true;
        }
        return false;
    }

    protected bool isCasterSelf(Collider2D collider)
    {
        Player player = collider.GetComponentInParent<Player>();
        Player casterPlayer = tankCastSkill.GetComponent<Player>();
        if (casterPlayer != null && player != null && casterPlayer == player)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// A collider is ignored when it belongs to a dead tank or to the caster's own Player.
    /// </summary>
    protected bool invalidCollider(Collider2D collider)
    {
        if (isTargetDie(collider))
        {
            return true;
        }
        if (isCasterSelf(collider))
        {
            return true;
        }

        return false;
    }

    protected bool isFirePillar(Collider2D collider)
    {
        BulletFirePillarTrigger firePillar = collider.GetComponent<BulletFirePillarTrigger>();
        return (firePillar != null);
    }

    protected bool isWindPillar(Collider2D collider)
    {
        BulletWindPillarTrigger windPillar = collider.GetComponent<BulletWindPillarTrigger>();
        return (windPillar != null);
    }

    /// <summary>
    /// Only the main role's client closes the turn. In a single-skill turn, the wait drops to 1
    /// second if the bullet dies outside the camera view. In a double skill the turn is not
    /// advanced here; instead onTerminalSkilll is raised when this bullet carries the caster's
    /// terminal skill.
    /// </summary>
    protected void terminalSkilll()
    {
        if (!tankCastSkill.player.IsMainRole())
        {
            return;
        }

        if (!tankCastSkill.player.isDoubleSkill())
        {
            float turnTime = getTurnLeftTime();
            if ((CameraController.instance != null) && CameraController.instance.isPosOutSight(transform.position))
            {
                turnTime = 1.0f;
            }
            KBEngine.Event.fireIn("nextTurn", turnTime);
        }
        else 
        {
            if (tankCastSkill.curSkillID != 0 && skillID == tankCastSkill.terminalSkillID)
            {
                KBEngine.Event.fireOut("onTerminalSkilll", tankCastSkill.player.playerID, releasePower);
            }
        }
    }
}
