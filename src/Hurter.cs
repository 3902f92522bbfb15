/*
 * Spawns damage popups over its tank and forwards blast damage to the TankController. Start finds
 * the hurt centre and loads the hit_tip prefab in a coroutine. When an onRefresHurtFlutter event
 * names this player as the sufferer, a copy of the prefab is placed at the centre and given a
 * HurtFlutter to show the number, plus an AutoDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class Hurter : MonoBehaviour
{
	// Use this for initialization
    [HideInInspector]
    public Transform hurtTrans;

    Player player;

    [HideInInspector]
    public GameObject hurtObj = null;

    void Awake()
    {
        KBEngine.Event.registerOut("onRefresHurtFlutter", this, "onRefresHurtFlutter");
    }

	void Start ()
    {
        // Falls back to the tank's own transform when the model has no hurtcenter.
        hurtTrans = transform.FindChild("body/hurtcenter");
        if(null == hurtTrans)
        {
            hurtTrans = transform;
        }

        player = GetComponent<Player>();

        StartCoroutine(loadHurtObj());
    }

    System.Collections.IEnumerator loadHurtObj()
    {
        string prefabName = "Prefabs/Tanks/hit_tip.prefab";
        ResourceLoader res = new ResourceLoader(prefabName, typeof(GameObject));
        yield return res;
        hurtObj = (GameObject)res.resource;
    }

    void OnDestroy()
    {
        KBEngine.Event.deregisterOut(this);

        if (null != hurtObj)
        {
            Destroy(hurtObj);
        }
    }

	// Update is called once per frame
	void Update ()
    {
	}

    //利用包围盒计算爆炸伤害
    public void onCalHurt(BulletAction bullet, uint skillID, List<object> hurtLengthList, List<object> sufferList)
    {
        // The attacker ID comes from the TankController next to the bullet's CastSkill. An empty
        // sufferer list skips the damage call.
        int attackID = bullet.tankCastSkill.GetComponent<TankController>().playerID;

        TankController controller = GetComponent<TankController>();
        if (null != controller && sufferList.Count > 0)
        {
            controller.calHurt(attackID, skillID, hurtLengthList, sufferList);
        }
    }

    public void onRefresHurtFlutter(bool sub, int hp, bool critical, uint attackID, uint sufferID)
    {
        if (null == player || player.playerID != (long)sufferID)
            return;

        // Events that arrive before the prefab has loaded are dropped.
        if (null == hurtObj)
            return;

        GameObject popup = Instantiate(hurtObj, hurtTrans.position, Quaternion.Euler(0, 0, 0));
        if (null == popup)
            return;

        // Activating the popup before AddComponent lets HurtFlutter's Awake run at once and find
        // its tips before showFlutter is called.
        popup.SetActive(true);
        HurtFlutter hurt = popup.AddComponent<HurtFlutter>();
        hurt.showFlutter(sub, hp, critical, attackID, sufferID);

        popup.AddComponent<AutoDestroy>();
    }
}
