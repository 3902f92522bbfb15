/*
 * Guide step that makes a named caster fire a skill at a named target on entry. It turns the
 * caster toward the target, takes the launch direction from the caster's tilt plus gunAngle,
 * solves for the launch speed that lands on the target, and casts from the shoot spot with a fresh
 * serial ID.
 */
using UnityEngine;
using KBEngine;

public class GuideCastSkill : GuideBase 
{
    #region public param
    public uint skillID;
    public string casterName;
    public string sufferName;
    public float gunAngle;
    #endregion

	// Use this for initialization
	void Start ()
    {
		
	}

    public override void onEnter()
    {
        base.onEnter();
        guideCastSkill();
    }
    private void guideCastSkill()
    {
        GameObject caster = GameObject.Find(casterName);
        GameObject suffer = GameObject.Find(sufferName);
        // If either name finds no object, nothing is cast.
        if (caster == null || suffer == null)
            return;
        //设定炮口朝向
        adjustCasterDir(caster, suffer);
        CastSkill skillCaster = caster.GetComponent<CastSkill>();
        Player player = caster.GetComponent<Player>();
        //问题是免疫射击按键状态
        //不是左右可以移动的对象这句话不会报错
        CameraController.instance.setButtonPressed();
        ulong skillSSID = skillCaster.generateSkillSSID();
        skillCaster.castSkill(skillID, skillCaster.shootSpot.transform.position, getReleaseDir(caster), getReleasePower(caster, suffer), skillSSID);
    }

    float getReleasePower(GameObject caster, GameObject suffer)
    {
        Vector2 speedDir = getReleaseDir(caster);
        Vector2 casterPos = new Vector2(caster.transform.position.x, caster.transform.position.y);
        Vector2 sufferPos = new Vector2(suffer.transform.position.x, suffer.transform.position.y);

        float xOffset = sufferPos.x - casterPos.x;
        float yOffset = sufferPos.y - casterPos.y;

        // From x = s·dx·t and y = s·dy·t + ½g·t², eliminating t gives s² = ½g·x² / (dx²·y −
        // dx·dy·x). The variable holds the speed squared: dir (0.707,0.707) with target offset
        // (10,0) gives −490/−5 = 98, so speed ≈ 9.9.
        float tSquare = 0.5f * getAcc() * xOffset * xOffset / (speedDir.x * speedDir.x * yOffset - speedDir.x * speedDir.y * xOffset);

        return Mathf.Sqrt(tSquare);
    }

    float getAcc()
    {
        return -9.8f;
    }

    void adjustCasterDir(GameObject caster, GameObject suffer)
    {
        Movable mover = caster.GetComponent<Movable>();
        if (isLeft(caster, suffer))
        {
            if (!mover.IsMoveForward())
            {
                mover.SetForwardDir(true);
            }
        }
        else
        {
            if (mover.IsMoveForward())
                mover.SetForwardDir(false);
        }
    }

    Vector2 getReleaseDir(GameObject caster)
    {
        var mover = caster.GetComponent<Movable>();
        // The tank's tilt plus the gun's elevation; the angle is mirrored when facing backward,
        // then moveDir is rotated by it.
        float angle = mover.horizonalAngle + gunAngle;
        if (!mover.IsMoveForward())
            angle = -angle;
        return (Vector2)(Quaternion.Euler(0, 0, angle) * mover.moveDir);
    }

    bool isLeft(GameObject caster, GameObject suffer)
    {
        // Equal x counts as left, so the caster is set to face forward.
        return caster.transform.position.x <= suffer.transform.position.x;
    }


    public override void onLeave()
    {
        base.onLeave();
    }
	// Update is called once per frame
	void Update ()
    {
	
	}
	
}
