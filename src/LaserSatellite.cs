/*
 * Draws a laser beam that grows down from the satellite animation toward the ground. It answers
 * the global laserShoot and destroyObj events with no ID filter, so every live instance reacts.
 * laserShoot lets Update start extending both line renderers, and destroyObj removes the object
 * after 0.7 seconds.
 */
using UnityEngine;
using System.Collections;

public class LaserSatellite : MonoBehaviour {
    Vector2 terrainPos;
    LineRenderer line1 = null;
    LineRenderer line2 = null;
    Transform aniTrans = null;
    Vector3 startLiserPos;
    Vector3 endLiserPos;
    bool shoot = false;
    float length = 0.0f;
	// Use this for initialization
	void Awake()
    {
        KBEngine.Event.registerOut("laserShoot", this, "laserShoot");
        KBEngine.Event.registerOut("destroyObj", this, "destroyObj");
    }

	void Start ()
    {
        line1 = transform.FindChild("explosion_20_line/line/line").GetComponent<LineRenderer>();
        line2 = transform.FindChild("explosion_20_line/line/line3").GetComponent<LineRenderer>();
        aniTrans = transform.FindChild("bullet_20_satellite_anim/bullet_20_satellite_anim");
        // Ground point under the spawn position, found once. The beam length is capped at the
        // vertical gap to it.
        terrainPos = DestroyedObject.GetScenePosition(transform.position, 0.0f);
    }
	
    void OnDestroy()
    {
        KBEngine.Event.deregisterOut(this);
    }

    public void destroyObj()
    {
        StartCoroutine(delayDestroy());
    }

    System.Collections.IEnumerator delayDestroy()
    {
        yield return new WaitForSeconds(0.7f);
        Destroy(gameObject);
    }

    public void laserShoot()
    {
        shoot = true;
    }

    void updateLiserPos()
    {
        startLiserPos = aniTrans.position;
        endLiserPos = startLiserPos;
        // The beam grows 15 units per second, so it reaches a 6 unit depth after 0.4 s and then
        // holds. Both lines share the same endpoints.
        length += 15 * Time.deltaTime;
        float depth = Mathf.Abs(startLiserPos.y - terrainPos.y);
        if (length > depth)
            length = depth;
        endLiserPos.y = startLiserPos.y - length;
        line1.SetPosition(0, startLiserPos);
        line1.SetPosition(1, endLiserPos);

        line2.SetPosition(0, startLiserPos);
        line2.SetPosition(1, endLiserPos);
    }

	// Update is called once per frame
	void Update ()
    {
        if (!shoot)
            return;

        updateLiserPos();
	}
}
