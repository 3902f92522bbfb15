/*
 * Tracks the tanks of one battle. enterGaming resets state and hooks KBEngine events. Once the
 * scene reports loaded, each entity is passed to spawnTank, which either rebinds an existing tank
 * after a reconnect or starts an asynchronous load. spawnedTankList marks ids whose spawn has
 * started, and a finished spawn is added to players keyed by entity id. leftPlayerNum counts down
 * as tanks appear; at zero, skill prefabs are preloaded and sceneHaveLoaded is fired. The other
 * handlers copy server position, direction, wind, snow and fog onto tanks or fields, and camp
 * lookups choose enemy status, name colours and HP bars.
 */
using System.Reflection;using System;using System.Linq;using System.Collections;using System.Collections.Generic;using UnityEngine;
using KBEngine;
using Event = KBEngine.Event;

public class RoomManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so other components reach the most recently awakened RoomManager through it.
    /// </summary>
    public static RoomManager instance;
	public SpawnSpot spawnSpot;                     //   出生点
	[HideInInspector]
	public float wind = 0;
	[HideInInspector]
	public float snow = 0;
	[HideInInspector]
	public bool enableSnow = false;
	[HideInInspector]
	public bool enableFog = false;
    [HideInInspector]
    public Dictionary<int, TankController> players = new Dictionary<int, TankController>();

    /// <summary>
    /// Set by onGameOver and cleared by reset.
    /// </summary>
    public bool isGameOver { get; private set; }
    /// <summary>
    /// Holds the balance result when no RoundPanelCtrl was found at game over; onGameOver never
    /// clears it.
    /// </summary>
    public BalanceResultInfo? cacheResult { get; set; }
    //背景委托事件
    public List<Action> updateBackGround = new List<Action>();
    /// <summary>
    /// Entity ids whose spawn has started. It stops a second spawn of one entity and lets
    /// spawnTankAsync notice that the entity left while its prefab was loading.
    /// </summary>
    private List<int> spawnedTankList = new List<int>();
    /// <summary>
    /// Decremented by each finished spawn or reconnect rebind and incremented by each onLeaveWorld;
    /// reset leaves it unchanged.
    /// </summary>
    public int leftPlayerNum;                               //还停留在该房间的玩家数量
    public int turnTime;                                    //玩家操作坦克的时间
    /// <summary>
    /// Until onSceneLoaded sets this, onEnterWorld ignores entities; onSceneLoaded then walks all
    /// known entities instead.
    /// </summary>
    private bool isSceneLoaded = false;
    /// <summary>
    /// While true, spawnTank rebinds tanks already in players and onLeaveWorld keeps tanks alive.
    /// </summary>
    private bool isReconnectSucceed = false;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Called from enterGaming. The third argument names the method to invoke, so onBalanceResult
    /// is routed to onGameOver.
    /// </summary>
    void installEvent()
	{
		Event.registerOut("onRefreshWind", this, "onRefreshWind");
		Event.registerOut("onRefreshSnow", this, "onRefreshSnow");
		Event.registerOut("onRefreshEnableSnow", this, "onRefreshEnableSnow");
		Event.registerOut("onRefreshEnableFog", this, "onRefreshEnableFog");

		Event.registerOut("onEnterWorld", this, "onEnterWorld");
        Event.registerOut("onLeaveWorld", this, "onLeaveWorld");
        Event.registerOut("set_position", this, "set_position");
        Event.registerOut("set_direction", this, "set_direction");
		Event.registerOut("updatePosition", this, "updatePosition");
        Event.registerOut("onSceneLoaded", this, "onSceneLoaded");

        Event.registerOut("onBalanceResult", this, "onGameOver");
	}

    void OnDestroy()
    {
        //清除背景委托事件
        updateBackGround.Clear();
        // Drops every out-event this object registered, matching installEvent and leaveGameing.
        Event.deregisterOut(this);
    }

    /// <summary>
    /// Clears battle state. Snow, the fog and snow switches and leftPlayerNum keep their values.
    /// </summary>
    private void reset()
    {
        players.Clear();
        wind = 0;
        isGameOver = false;
        spawnedTankList.Clear();
        isSceneLoaded = false;
        isReconnectSucceed = false;
    }

    //根据坦克ID得到坦克预制体名
    public string getTankPerfabName(uint tankID)
    {
        // Looks the id up in TankDataInfoTable and builds a path such as
        // Prefabs/tanks/<tankPerfab>.prefab. An unknown id logs every key in the table and returns
        // null.
        string tableName = "TankDataInfoTable";
        Dictionary<int, object> tankDataInfoDict = TableDataManager.instance.getTableData(tableName);
        if (!tankDataInfoDict.ContainsKey((int)tankID))
        {
            Debug.LogError("错误的坦克编号 " + tankID);
            foreach(var item in tankDataInfoDict)
            {
                Debug.Log("tankDataInfoDict item.key : " + item.Key);
            }
            return null;
        }

        object value;
        string curPrefabName = string.Empty;
        if (tankDataInfoDict.TryGetValue((int)tankID, out value))
        {
            TankDataInfo tankData = (TankDataInfo)value;
            curPrefabName = "Prefabs/tanks/" + tankData.tankPerfab + ".prefab";
        }

        return curPrefabName;
    }

    public void onSceneLoaded()
    {
        isSceneLoaded = true;
        // In guide mode nothing is spawned here. Otherwise every entity the client knows goes to
        // spawnTank, which skips ids already started.
        if (!isGuideMode())
        {
            foreach (Entity entity in KBEngineApp.app.entities.Values)
            {
                spawnTank(entity);
            }
        }
    }

    public void onEnterWorld(Entity entity)
    {
        // Entities that enter before the scene loads are picked up later, when onSceneLoaded walks
        // the entity list.
        if (!isSceneLoaded)
        {
            return;
        }
        spawnTank(entity);
    }

    void spawnTank(Entity entity)
    {
        if (entity == null)
        {
            return;
        }

        // After reconnectSucceed, the entering entity is bound to its existing tank. The tank is
        // placed with server x and z as screen x and y, and the entity is counted off
        // leftPlayerNum. When the count reaches zero, reconnect mode ends.
        if (isReconnectSucceed)
        {
            TankController player = this.players[entity.id];
            player.transform.position = new Vector3(entity.position.x, entity.position.z, 0);
            player.GetComponent<Movable>().setRotation(entity.direction);
            player.GetComponent<Movable>().DelayPutOnGround();
            player.tankEntity = (SceneEntity)entity;
            entity.renderObj = player;
            leftPlayerNum -= 1;
            if(leftPlayerNum <= 0)
            {
                isReconnectSucceed = false;
            }
            return;
        }
        // The id is marked before the asynchronous load, so another enter during loading returns
        // here.
        if (spawnedTankList.Contains(entity.id))
        {
            return;
        }
        spawnedTankList.Add(entity.id);
        StartCoroutine(spawnTankAsync(entity));
    }

    IEnumerator spawnTankAsync(Entity entity)
    {
        // The spot comes from the entity's spawnSide, spawnOrder and spawnSeed properties through
        // SpawnSpot. Without a spot, the spawn ends.
        Transform spot = getSpawnSpot((int)entity.getDefinedPropterty("spawnSide"),
            (int)entity.getDefinedPropterty("spawnOrder"),
            (int)entity.getDefinedPropterty("spawnSeed"));
        if (spot == null)
        {
            Debug.Log("无效的出生点");
            yield break;
        }
        uint tankID = (uint)entity.getDefinedPropterty("tankIDC");
        string resName = getTankPerfabName(tankID);
        // The prefab is created at the spot's position and rotation. Yielding the loader waits for
        // it to finish.
        ResourceLoader res = new ResourceLoader(resName, typeof(GameObject), 
            spot.position, spot.rotation);

        yield return res;
        if (res.resource == null)
        {
            Debug.LogError("res.resource is null");
            yield break;
        }
        GameObject go = res.resource as GameObject;
        // The entity left the world while its tank was loading.
        if (!spawnedTankList.Contains(entity.id))
        {
            Destroy(go);
            yield break;
        }
        // Every tank gets the same gameplay components. The controller type then depends on the
        // entity's class name.
        go.AddComponent<Movable>();
        go.AddComponent<Hurter>();
		go.AddComponent<TankAnim>();
		go.AddComponent<ManualPlayer>();
		go.AddComponent<TankArrow>();
		go.AddComponent<TankHeadInfo>();
        go.AddComponent<CastSkill>();
        go.AddComponent<TankPointer>();

        TankController player = null;
        // Class Tank gets a PlayerController and class AiTank gets an AiTankController.
        if(entity.GetType().Name == "Tank")
        {
            player = go.AddComponent<PlayerController>();
        }
        else if(entity.GetType().Name == "AiTank")
        {
            player = go.AddComponent<AiTankController>();
        }
        
        player.playerID = entity.id;
        player.camp = (byte)entity.getDefinedPropterty("camp");
        player.tankEntity = (SceneEntity)entity;
        // The Player component comes with the prefab and receives the same entity id.
        go.GetComponent<Player>().playerID = entity.id;
        // renderObj links entity and tank. set_position, set_direction and updatePosition read the
        // tank back from it.
        entity.renderObj = player;
        addPlayer(player);
        // For example, with leftPlayerNum at 4, the fourth finished spawn brings it to 0 and
        // starts sceneLoaded.
        leftPlayerNum--;
        if (leftPlayerNum <= 0)
        {
            StartCoroutine(sceneLoaded());
        }
        // Only the local player's tank passes its spawn position and rotation on as updateTank.
        if (entity.isPlayer())
        {
            Event.fireIn("updateTank", spot.position, go.transform.rotation.eulerAngles);
        }
    }

    public void onLeaveWorld(Entity entity)
    {
        // Each leave adds one back to the expected count. During a reconnect the tank is kept so
        // its re-entry can rebind it; otherwise it is unlinked, removed and destroyed.
        leftPlayerNum++;
        if (!isReconnectSucceed)
        {
            entity.renderObj = null;
            removePlayer(entity.id);
        }
    }

	public void set_position(Entity entity)
	{
        // AI tanks are skipped, so only other controllers take server positions. Server (x, y, z)
        // becomes (x, z, y) on the tank, and both the current and destination positions jump
        // there.
        if (entity.renderObj == null ||
            entity.renderObj.GetType().Name == "AiTankController")
        {
            return;
        }
        TankController tank = (TankController)entity.renderObj;
        tank.position = new Vector3(entity.position.x, entity.position.z, entity.position.y);
		tank.destPosition = new Vector3(entity.position.x, entity.position.z, entity.position.y);
	}

	public void set_direction(Entity entity)
	{
        if (entity.renderObj == null ||
            entity.renderObj.GetType().Name == "AiTankController")
        {
            return;
        }
        TankController tank = (TankController)(entity.renderObj);
		tank.direction = entity.direction;
	}

	public void updatePosition(Entity entity)
	{
        if (entity.renderObj == null ||
            entity.renderObj.GetType().Name == "AiTankController")
        {
            return;
        }
        TankController tank = (TankController)entity.renderObj;
        // Unlike set_position, only the destination changes and the current position is left as
        // is.
        tank.destPosition = new Vector3(entity.position.x, entity.position.z, entity.position.y);
    }

	public bool isEnemy(uint playerID)
	{
        TankController self;
		// Any id is treated as an enemy when either tank is missing from players; otherwise enemy
		// means a different camp.
		if(!players.TryGetValue(KBEngineApp.app.entity_id, out self))
		{
			return true;
		}
        TankController other;
		if(!players.TryGetValue((int)playerID, out other))
		{
			return true;
		}
		return !(self.camp == other.camp);
	}

	public GameObject getMainRole()
	{
        TankController player;
		if(players.TryGetValue(KBEngineApp.app.entity_id, out player))
		{
			return player.gameObject;
		}
		return null;
	}

	public Transform getSpawnSpot(int side, int order, int seed)
	{
		if(spawnSpot == null)
		{
			return null;
		}
		return spawnSpot.getSpot(side, order, seed);
	}

	public void addPlayer(TankController player)
	{
		// Dictionary.Add throws on a duplicate key. The spawnedTankList check in spawnTank keeps
		// one live id from arriving here twice.
		this.players.Add(player.playerID, player);
	}

	public TankController getPlayer(int id)
	{
        TankController player;
		this.players.TryGetValue(id, out player);
		return player;
	}

	public void removePlayer(int playerID)
	{
        TankController player;
		if(!players.TryGetValue(playerID, out player))
		{
			// A tank still loading is unmarked, so its spawn stops and a re-entry spawns it again.
			spawnedTankList.Remove(playerID);
			return;
		}
		// A spawned tank is dropped from players, its GameObject destroyed and its mark cleared,
		// so a later enter can spawn it anew.
		players.Remove(playerID);
		GameObject.Destroy(player.gameObject);
        if (spawnedTankList.Contains(playerID))
        {
            spawnedTankList.Remove(playerID);
        }
    }

	//  风力改变事件
	public void onRefreshWind(float wind)
	{
		this.wind = wind;
	}

	//  雪花密度事件
	public void onRefreshSnow(float snow)
	{
		this.snow = snow;
	}

	//  降雪开关事件
	public void onRefreshEnableSnow(bool enable)
	{
		this.enableSnow = enable;
	}

	//  雾效事件
	public void onRefreshEnableFog(bool enable)
	{
		this.enableFog = enable;
	}

    IEnumerator sceneLoaded()
    {
        // The skill prefabs finish preloading before the wait starts, so sceneHaveLoaded comes at
        // least 1.5 seconds after the last tank appears.
        yield return StartCoroutine(SkillCache.instance.preLoadSkillPrefab());

        //等待相机慢慢移动
        yield return new WaitForSeconds(1.5f);

        Event.fireIn("sceneHaveLoaded");
    }

    public bool isGuideMode()
    {
        // Guide mode is on when the player's hasFinishGuide property is present and not 1. No app,
        // no player or no property all count as not in guide mode.
        if (KBEngineApp.app == null ||
            KBEngineApp.app.player() == null)
        {
            return false;
        }
        object hasFinishGuide = KBEngineApp.app.player().getDefinedPropterty("hasFinishGuide");
        if(hasFinishGuide == null)
        {
            return false;
        }
        return (byte)hasFinishGuide == 1 ? false : true;
    }


    public string getNameColor(int id, bool isHide = false)
    {
        // Returns a rich-text format string for a name: blue for self, green for teammates, red
        // for others. With isHide, an alpha byte is added: 80 for self and team, 00 for others, so
        // hidden enemy names are fully transparent.
        if (isSelf(id))
        {
            return isHide ? "<color=#8CD8FF80>{0}</color>" : "<color=#8CD8FF>{0}</color>";
        }
        if (isTeamMember(id))
        {
            return isHide ? "<color=#AEFF4680>{0}</color>" : "<color=#AEFF46>{0}</color>";
        }
        return isHide ? "<color=#F8515100>{0}</color>" : "<color=#F85151>{0}</color>";
    }

    public string getHPbarNameForUI(int id)
    {
        // isSelf is tested before isTeamMember because a teammate check also matches the local
        // player.
        if (isSelf(id))
        {
            return "bar_map_blue_blood";
        }
        if (isTeamMember(id))
        {
            return "bar_map_green_blood";
        }
        return "bar_map_red_blood";
    }

    public string getHPbarNameForGame(int id)
    {
        if (isSelf(id))
        {
            return "bar_blue_blood";
        }
        if (isTeamMember(id))
        {
            return "bar_green_blood";
        }
        return "bar_red_blood";
    }

    /// <summary>
    /// 取阵营
    /// </summary>
    /// <param name="id">玩家id</param>
    /// <returns>阵营id,查找不到时返回0</returns>
    byte getCamp(int id)
    {
        if (KBEngineApp.app == null ||
            KBEngineApp.app.entities == null)
        {
            return 0;
        }

        // FirstOrDefault over the key-value pairs yields a default pair with a null Value when no
        // key matches, so a missing entity lands in the check below.
        Entity player = KBEngineApp.app.entities.FirstOrDefault(a => a.Key == id).Value;
        if (player == null)
        {
            return 0;
        }

        object campVal = player.getDefinedPropterty("camp");
        if (campVal == null)
        {
            return 0;
        }
        return (byte)campVal;
    }

    public void onGameOver(bool isWin, List<object> result)
    {
        // A cached result is stored only when the round panel cannot be found; otherwise nothing
        // is kept here.
        isGameOver = true;
        var panel = UIManager.instance.getPanelInBase<RoundPanelCtrl>();
        if(panel == null)
        {
            cacheResult = new BalanceResultInfo()
            {
                isWin = isWin,
                result = result
            };
        }
    }

    public void reconnectSucceed()
    {
        // Puts spawnTank and onLeaveWorld into rebind mode until leftPlayerNum falls to zero.
        isReconnectSucceed = true;
        Event.fireIn("reloginBattle");
    }

    /// <summary>
    /// 是否自己
    /// </summary>
    /// <param name="id">玩家id</param>
    /// <returns></returns>
    public bool isSelf(int id)
    {
        return id == KBEngineApp.app.entity_id;
    }

    /// <summary>
    /// 是否阵营成员(包含自己)
    /// </summary>
    /// <param name="id">玩家id</param>
    /// <returns></returns>
    public bool isTeamMember(int id)
    {
        // Compares camps through getCamp, so two ids whose camp is unknown both read 0 and count
        // as teammates.
        return getCamp(KBEngineApp.app.entity_id) == getCamp(id);
    }

    public void enterGaming()
    {
        // reset runs before installEvent, so the new battle starts with no tanks and the scene
        // unloaded.
        reset();
        installEvent();
    }

    public void leaveGameing()
    {
        // Also empties the background delegates and drops the event handlers, the same teardown
        // OnDestroy does.
        reset();
        updateBackGround.Clear();
        Event.deregisterOut(this);
    }
}
