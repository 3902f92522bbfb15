/*
 * Tutorial step that places a marker effect on the power bar at the launch power the caster needs
 * to hit the sufferer. onEnter finds the bar and both tanks by name and creates the effect under
 * the bar. Update then recomputes the power every frame from the caster's current angles and moves
 * the marker. Power comes from projectile motion under gravity -9.8 along the firing direction. It
 * is mapped onto the bar width, with maxPower as the full bar.
 */
using UnityEngine;

public class GuideReleasePowerEffect : GuideBase
{
    public GameObject effectPerfab;

    public string casterName;
    public string sufferName;

    private GameObject effectObj;
    private GameObject caster;
    private GameObject suffer;

    private GameObject uiPowerObj;
    /// <summary>
    /// The power that maps to the right end of the bar.
    /// </summary>
    private float maxPower = 20;


    // Use this for initialization
    void Start()
    {
    }

    public override void onEnter()
    {
        base.onEnter();
        guidePowerEffect();
    }

    void guidePowerEffect()
    {
        uiPowerObj = GameObject.Find("guide_sl_sp");
        caster = GameObject.Find(casterName);
        suffer = GameObject.Find(sufferName);

        // If any of the three is missing, no effect is made, and refreshEffectPos leaves
        // everything untouched.
        if (caster == null || suffer == null || uiPowerObj == null)
        {
            return;
        }

        if (effectObj != null)
        {
            Destroy(effectObj);
        }

        effectObj = Instantiate(effectPerfab);
        effectObj.transform.SetParent(uiPowerObj.transform, false);
    }

    void refreshEffectPos()
    {
        if (uiPowerObj == null)
        {
            return;
        }
        if (effectObj == null)
        {
            return;
        }

        float power = getReleasePower();
        float scale = power / maxPower;
        float uiWidth = uiPowerObj.GetComponent<RectTransform>().sizeDelta.x;
        // Converts power to a local x measured from the bar centre. With width 200 and power 10,
        // scale 0.5 gives 0.5*200 - 100 = 0.
        float newX = scale * uiWidth - uiWidth / 2.0f;

        Vector3 pos = effectObj.transform.localPosition;
        pos.x = newX;
        effectObj.transform.localPosition = pos;
    }

    float getReleasePower()
    {
        Vector2 releaseDir = getReleaseDir();
        Vector2 casterPos = new Vector2(caster.transform.position.x, caster.transform.position.y);
        Vector2 sufferPos = new Vector2(suffer.transform.position.x, suffer.transform.position.y);

        float x = sufferPos.x - casterPos.x;
        float y = sufferPos.y - casterPos.y;

        // Solves y = (dy/dx)·x + a·x²/(2·v²·dx²) for v². That equation gives the height reached at
        // horizontal offset x by a launch of speed v along unit direction (dx, dy). With a
        // negative, v² is positive when the target lies below the firing line.
        float v0Square = 0.5f * getAcc() * x * x / (releaseDir.x * releaseDir.x * y - releaseDir.x * releaseDir.y * x);
        return Mathf.Sqrt(v0Square);
    }

    Vector2 getReleaseDir()
    {
        // Faces right when the caster is left of or level with the sufferer. The summed hull and
        // gun angle is negated when facing left, so rotating Vector2.left still tilts the
        // direction upward for a positive angle.
        Vector2 releaseDir = Vector2.left;
        if (isLeft())
        {
            releaseDir = Vector2.right;
        }
        Movable selectMove = caster.GetComponent<Movable>();
        CastSkill selectCast = caster.GetComponent<CastSkill>();

        float releaseAngle = selectMove.horizonalAngle + selectCast.gunAngle;
        if (releaseDir != Vector2.right)
        {
            releaseAngle = -releaseAngle;
        }
        return Quaternion.Euler(0, 0, releaseAngle) * releaseDir;
    }

    bool isLeft()
    {
        return caster.transform.position.x <= suffer.transform.position.x;
    }

    float getAcc()
    {
        return -9.8f;
    }

    public override void onLeave()
    {
        base.onLeave();
        if (effectObj != null)
        {
            Destroy(effectObj);
        }
    }

    // Update is called once per frame
    void Update()
    {
        refreshEffectPos();
    }
}
