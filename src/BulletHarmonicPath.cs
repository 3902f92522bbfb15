/*
 * Swings the bullet side to side along its local x axis, so the parent object carries the forward
 * motion. The local position is trackDir·swing·sin(t·rate), with t in real time since Start. The
 * values for swing, rate and dir come from the skill's trackParam when pushPathData runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class BulletHarmonicPath : BulletPath
{

	private float startPathTime;
    private float swing;
    private float rate;
	private float trackDir;

	// Use this for initialization
    protected override void Start()
    {
        base.Start();
        startPathTime = Time.realtimeSinceStartup;
	}

    public override void pushPathData(Vector2 force, CastSkill castSkill, SkillData skillData, float releasePower)
    {
        base.pushPathData(force, castSkill, skillData, releasePower);
        pushParam();
    }

    private void pushParam()
    {
        List<string> resultStr;
        if (skillData.trackParam.TryGetValue("swing", out resultStr))
        {
            // A key that is present with an empty list falls back to 0.5, 20 and 1. A missing key
            // leaves the field at zero, which makes the offset zero for swing or dir.
            swing = resultStr.Count > 0 ? float.Parse(resultStr[0], System.Globalization.CultureInfo.InvariantCulture) : 0.5f;
        }

		if( skillData.trackParam.TryGetValue( "rate", out resultStr ) )
		{
			rate = resultStr.Count > 0 ? float.Parse(resultStr[0], System.Globalization.CultureInfo.InvariantCulture) : 20.0f;
		}

		if( skillData.trackParam.TryGetValue( "dir", out resultStr ) )
		{
			trackDir = resultStr.Count > 0 ? float.Parse(resultStr[0], System.Globalization.CultureInfo.InvariantCulture) : 1;
		}
    }

    private void UpdatePos()
    {
        float t = Time.realtimeSinceStartup - startPathTime;
		transform.localPosition = trackDir*swing * Mathf.Sin(t * rate) * Vector3.right;
    }
	

	// Update is called once per frame
    protected override void Update()
    {
        // base.Update is not called here, so BulletPath's off-screen destruction does not run for
        // this component.
        UpdatePos();
    }
}
