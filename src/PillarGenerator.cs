/*
 * Spawns and removes a fire pillar and a wind pillar in response to KBEngine events registered in
 * Awake and dropped in OnDestroy. An enable flag per pillar makes repeated identical requests
 * no-ops. Enabling instantiates the prefab at the event's x, attaches a trigger component and
 * announces onGeneratePillar; disabling destroys the instance. The wind pillar's push direction
 * can be updated in place.
 */
using UnityEngine;

public class PillarGenerator : MonoBehaviour {

    public GameObject firePillar;
    public GameObject windPillar;
    bool enableFire = false;
    bool enableWind = false;

    private GameObject fireObj;
    private GameObject windObj;

	void Awake () {
        KBEngine.Event.registerOut("onGeneratorFire", this, "onGeneratorFire");
        KBEngine.Event.registerOut("onGeneratorWindPillar", this, "onGeneratorWindPillar");
        KBEngine.Event.registerOut("onRefreshWindPillarFlyDir", this, "onRefreshWindPillarFlyDir");
	}
	
    void Start() {
    }

	void OnDestroy()
	{
		KBEngine.Event.deregisterOut(this);
	}

    public void onGeneratorFire(bool enable,Vector3 randomPos) {
        if (enableFire == enable) {
            return;
        }
        // The flag is set before the prefab check, so with no prefab later enable requests are
        // ignored too.
        enableFire = enable;
        if (enableFire) {
            if (firePillar == null) {
                return;
            }
            // The fire pillar takes the generator's y and z, and is then rotated 90 degrees about
            // z.
            var pos = transform.position;
            pos.x = randomPos.x;
            fireObj = GameObject.Instantiate(firePillar,pos,new Quaternion());

            fireObj.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 90));
            fireObj.AddComponent<BulletFirePillarTrigger>();
            KBEngine.Event.fireOut("onGeneratePillar", randomPos);
        } else {
            GameObject.Destroy(fireObj);
        }
        
    }

    public void onGeneratorWindPillar(bool enable, Vector3 randomPos,bool forward) {
        if (enableWind == enable) {
            return;
        }
        enableWind = enable;
        if (enableWind) {
            if (windPillar == null) {
                return;
            }
            // The wind pillar keeps the prefab's own y and z, replacing only x.
            var pos = windPillar.transform.position;
            pos.x = randomPos.x;
            windObj = GameObject.Instantiate(windPillar, pos, Quaternion.identity);
            BulletWindPillarTrigger windTrigger = windObj.AddComponent<BulletWindPillarTrigger>();
            windTrigger.push(forward);
            KBEngine.Event.fireOut("onGeneratePillar", randomPos);
        } else {
            GameObject.Destroy(windObj);
        }
    }

    public void onRefreshWindPillarFlyDir(bool forward) {
        // Only an existing wind instance is re-pushed.
        if (windObj == null) {
            return;
        }
        var windTrigger = windObj.GetComponent<BulletWindPillarTrigger>();
        windTrigger.push(forward);
    }
	
	void Update () {
	
	}
}
