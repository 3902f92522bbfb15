/*
 * Tutorial step that spawns a tank locally from tankID at spawnPos and rotation. It adds the
 * components a battle tank uses, registers the tank with RoomManager and fires a summon-succeeded
 * guide event. The work runs in a coroutine because the prefab comes from a ResourceLoader that is
 * yielded on, so the event fires only after loading finishes.
 */
using UnityEngine;
using System.Collections;
using KBEngine;

public class GuideSpawnTank : GuideBase
{
    public bool isMainRole = false;
    public Vector3 spawnPos;
    public Vector3 rotation;
    public int tankID;

    // Use this for initialization
    void Start()
    {

    }

    public override void onEnter()
    {
        base.onEnter();
        StartCoroutine(summonTank());
    }

    IEnumerator summonTank()
    {
        string resName = RoomManager.instance.getTankPerfabName((uint)tankID);

        ResourceLoader res = new ResourceLoader(resName, typeof(GameObject), spawnPos, Quaternion.Euler(rotation));
        // Waits until the loader finishes before resource is read.
        yield return res;
        GameObject go = (GameObject)(res.resource);
        go.AddComponent<CastSkill>();
        go.AddComponent<Movable>();
        TankController tankController = go.AddComponent<TankController>();

        Player player = null;
        if (isMainRole)
        {
            string name = (string)KBEngineApp.app.player().getDefinedPropterty("name");
            // A main role with an empty name gets a localized default sent through setName. The
            // tank's Player still takes the entity id below.
            if (name == string.Empty)
            {
                string newName = "NEW PLAYER";
                if (GlobalConfig.instance != null && GlobalConfig.instance.Language == LanguageType.zh_CN)
                {
                    newName = "新玩家";
                }
                KBEngine.Event.fireIn("setName", newName);
            }
            player = go.AddComponent<Player>();
            tankController.playerID = KBEngineApp.app.entity_id;
            player.playerID = tankController.playerID;
        }
        else
        {
            player = go.AddComponent<Player>();
        }
        // Set on both main and AI tanks.
        player.guideTankID = tankID;
        go.AddComponent<Hurter>();
        go.AddComponent<TankAnim>();
        go.AddComponent<TankArrow>();

        // GuideHeadInfo reads Player and Hurter in its Start, and both are added above.
        go.AddComponent<GuideHeadInfo>();
        go.AddComponent<TankPointer>();

        RoomManager.instance.addPlayer(tankController);

        string eventName = "guide_event_summon_main_tank_succeed";
        if(!isMainRole)
        {
            eventName = "guide_event_summon_ai_tank_succeed";
        }
        GuideSectionManager.instance.fireOutGuideEvent(eventName);
    }

    public override void onLeave()
    {
        base.onLeave();
    }

    // Update is called once per frame
    void Update()
    {

    }

}
