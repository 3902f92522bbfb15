/*
 * Drifts the bullet sideways with the room wind. factor is read from trackParam "factor" in
 * pushPathData and defaults to 0.5. The base Update still destroys the bullet when it goes out of
 * sight.
 */
using UnityEngine;
using System.Collections.Generic;

public class BulletWindDirPath : BulletPath {

    private float factor = 0.5f;
	// Use this for initialization
	public BulletWindDirPath() : base() {}
    protected override void Start()
    {
        base.Start();
    }

    public override void pushPathData(Vector2 force, CastSkill castSkill, SkillData skillData, float releasePower)
    {
        base.pushPathData(force, castSkill, skillData, releasePower);
        factor = getFactor();
    }

    private float getFactor()
    {
        List<string> resultStr;
        if (skillData.trackParam.TryGetValue("factor", out resultStr))
        {
            if (resultStr.Count > 0)
            {
                return float.Parse(resultStr[0], System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        return 0.5f;
    }

    private void updatePos()
    {
        // Wind is read live each frame rather than from the cached field. Example: wind 4 with
        // factor 0.5 moves the bullet 2 units per second, and negative wind moves it left.
        float dist = factor * RoomManager.instance.wind * Time.deltaTime;
        Vector3 trackPos = this.transform.position;
        trackPos.x += dist;
        this.transform.position = trackPos;
    }
	
	// Update is called once per frame
	protected override void Update () {
        base.Update();
        updatePos();
	}
}
