/*
 * Drops a bullet straight down from above the scene. playSatellite lifts the object to half the
 * scene's terrain height and loads an effect prefab named by trackParam "perfab", giving it
 * LaserSatellite and a 7 s AutoDestroy. One second after the prefab loads, the bullet's cloned
 * effect child is shown, the object jumps to the prefab's animation point and a laserShoot event
 * fires. Update does nothing until then. Afterwards it runs the base off-screen check and moves
 * down at 15 units per second.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BulletVerticalDownPath : BulletPath
{
    private bool startUpdate = false;
    private string bulletPerfabName;
    private float spawnHeight = 5.0f;
    // Use this for initialization
    protected override void Start()
    {
        base.Start();
        flyDir = new Vector2(0, -1);
    }

    public void playSatellite(SkillData skillData)
    {
        bulletPerfabName = skillData.perfabName;
		List<string> resultStr = null;
		string perfabName = string.Empty;
		// A missing key or an empty list leaves perfabName empty. playSiteEffect then ends without
		// loading anything, and startUpdate is never set, so the bullet never moves.
		if( skillData.trackParam.TryGetValue( "perfab", out resultStr ) )
		{
			perfabName = resultStr.Count > 0 ? resultStr[0] : string.Empty ;
		}

        spawnHeight = SceneInfo.instance.terrainHeight / 2;
        Vector3 bulletSpawnPos = this.transform.position;
        bulletSpawnPos.y = spawnHeight;
        this.transform.position = bulletSpawnPos; 
		StartCoroutine( playSiteEffect( perfabName ) );
    }
    

    IEnumerator playSiteEffect(string prefabName)
    {
        if (prefabName == string.Empty)
        {
            yield break;
        }

		prefabName = "Prefabs/skillEffect/" + prefabName + ".prefab";

		ResourceLoader res = new ResourceLoader( prefabName, typeof( GameObject ) );
        yield return res;
		
		GameObject satellite = (GameObject)res.resource;
		
        satellite.transform.position = this.transform.position;
		satellite.transform.rotation = this.transform.rotation;
		satellite.AddComponent<LaserSatellite>();
        AutoDestroy auto = satellite.AddComponent<AutoDestroy>();
		
        auto.destroyTime = 7.0f;

        // The nested child is looked up by path on the loaded object, and its world position is
        // where the bullet reappears.
        Vector3 pos = satellite.transform.FindChild("bullet_20_satellite_anim/bullet_20_satellite_anim").position;
        StartCoroutine(delayShowBullet(pos));
    }


    IEnumerator delayShowBullet(Vector3 pos)
    {
        yield return new WaitForSeconds(1.0f);
        setBulletEffectActive(true);
        this.transform.position = pos;
        startUpdate = true;
        //play bullet sound
        KBEngine.Event.fireOut("laserShoot");
    }

    public void setBulletEffectActive(bool active)
    {
        // The effect child is found by its Unity clone name, which is the prefab name plus
        // "(Clone)". It must be a direct child created from skillData.perfabName.
        string trsName = bulletPerfabName + "(Clone)";
        Transform trs = this.transform.FindChild(trsName);
        if (trs != null)
        {
            trs.gameObject.SetActive(active);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        KBEngine.Event.fireOut("destroyObj");
    }

    private void updatePos()
    {
        // This local flyDir hides the inherited field, which keeps the (0, -1) set in Start.
        // Example: at 15 units per second, a 30-unit drop takes 2 s.
        Vector3 flyDir = new Vector2(0, -1);
        this.transform.up = new Vector2(0, 1);
        this.transform.position += flyDir * Time.deltaTime * 15;
    }
    // Update is called once per frame
    protected override void Update()
    {
        if (!startUpdate)
        {
            return;
        }

        base.Update();
        updatePos();
    }
}
