/*
 * Base class for bullet movement components. Start begins a 10 s timer that destroys the parent
 * object, and it reads the room wind. pushPathData must be called to store the skill, caster,
 * launch power, start time, initial velocity and start position that subclasses use. Update
 * destroys the bullet once the camera reports it out of sight. Before that, for the main role's
 * double skill with a skill ID set, it fires onTerminalSkilll.
 */
using UnityEngine;
using System.Collections;

public class BulletPath : MonoBehaviour
{
	protected float startTime;
    protected float wind;

    [HideInInspector]
    public Vector2 dir = Vector2.zero;

    [HideInInspector]
    public Vector2 flyDir = Vector2.right;

    [HideInInspector]
    public SkillData skillData;

    [HideInInspector]
    public CastSkill tankCastSkill;

    protected Vector2 initVelocity = new Vector2();
    protected Vector2 initPos = new Vector2();

    public bool autoAdjustAng = true;  //根据运动方向，自动调整自身方向

    protected float releasePower = 1.0f;
	public BulletPath(){}
    // Use this for initialization
    protected virtual void Start()
    {
        StartCoroutine(AutoDestroy());
        wind = RoomManager.instance.wind;
    }

    protected virtual void OnDestroy()
    {
    }

    IEnumerator AutoDestroy()
    {
        yield return new WaitForSeconds(10.0f);

        // Only the parent is destroyed by the timer. A bullet without a parent is left to the
        // out-of-sight check.
        if (transform.parent != null)
            Destroy(transform.parent.gameObject);
    }

    public virtual void pushPathData(Vector2 force, CastSkill castSkill, SkillData skillData, float releasePower)
    {
        this.skillData = skillData;
        tankCastSkill = castSkill;
        this.releasePower = releasePower;
        this.startTime = Time.time;
        this.initVelocity = force;
        // initPos is read from the current transform, so the object must already be at its launch
        // point when this is called.
        this.initPos = this.transform.position;
    }


    // Update is called once per frame
    protected virtual void Update()
    {
        if (CameraController.instance != null)
        {
            if (CameraController.instance.isPosOutSight(this.transform.position))  //bullet
            {
                if (tankCastSkill != null)
                {
                    if (tankCastSkill.player.IsMainRole())
                    {
                        if (tankCastSkill.player.isDoubleSkill() && tankCastSkill.curSkillID != 0)
                        {
							KBEngine.Event.fireOut("onTerminalSkilll", tankCastSkill.player.playerID, releasePower);
                        }
                    }
                }
                Destroy(this.gameObject);
                return;
            }
        }
    }
}
