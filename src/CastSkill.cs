/*
 * Turns the player's aim and chosen skill into spawned bullets. Each frame, Update finishes the
 * gun-angle setup once the tank attributes are ready, moves a held angle change along, and
 * recomputes releaseDir from the mover's heading plus gunAngle. castSkill is the entry point.
 * Plain skills spawn a bullet through the castSkillItem coroutine, and compose skills split into
 * child casts through prepareComposeSkill and castComposeSkillImp. Skills with an attack action
 * are parked in the temp fields until the eventCallBack event resumes them. IDs from
 * generateSkillSSID and generateFollowSSID tag every cast and bullet, and spawned BulletActions
 * stay in bullets until onBulletDestroy removes them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class CastSkill : MonoBehaviour
{
    /// <summary>
    /// Stays false until initGunAnglePointer succeeds; Update retries that setup every frame until
    /// then.
    /// </summary>
    private bool init = false;

    [HideInInspector]
    public Player player;
    [HideInInspector]
    public Movable mover;
    [HideInInspector]
    public float maxPower = 10.0f;
    [HideInInspector]
    public float mainGunCost = 6.0f;
    [HideInInspector]
    public float vicGunCost = 6.0f;
    [HideInInspector]
    public int powerState = 0;
    /// <summary>
    /// Direction of a held angle change: 1 raises, -1 lowers, 0 is idle. startAdjustGunAngle sets
    /// it and adjustGunAngle clears it.
    /// </summary>
    [HideInInspector]
    public int angleState = 0;
    [HideInInspector]
    public float gunAngle = 0.0f;
    /// <summary>
    /// Time the current press began; updateEjectAngle waits 0.1 s past it before moving the angle
    /// continuously.
    /// </summary>
    [HideInInspector]
    public float startClickTime;
    [HideInInspector]
    public Transform shootSpot;
    /// <summary>
    /// Picks the table column getSkillID reads: 1 for mainGun, 2 for vicGun. Any other value leaves
    /// the skill ID at 0.
    /// </summary>
    [HideInInspector]
    public int gunType = 1;
    [HideInInspector]
    public Vector2 releaseDir;
    [HideInInspector]
    public float MaxGunAngle;
    [HideInInspector]
    public float minGunAngle;
    [HideInInspector]
    public uint curSkillID = 0;
    /// <summary>
    /// Set together with curSkillID by setCastSkill: the leaf skill reached by following first
    /// compose children and trigger skills.
    /// </summary>
    [HideInInspector]
    public uint terminalSkillID = 0;

    /// <summary>
    /// Holds one cast that is waiting for its attack action to play. castSkill and castSkillImp
    /// fill it, and eventCallBack consumes and clears it, so a second waiting cast overwrites the
    /// first.
    /// </summary>
    uint tempSkillID = 0;
    ulong tempSSID = 0;
    Vector3 tempReleasePos = Vector3.zero;
    Vector3 tempReleaseDir = Vector3.zero;
    float tempReleasePower = 0.0f;

    /// <summary>
    /// BulletActions spawned by castSkillItem, searched by getBullet and removed through
    /// onBulletDestroy.
    /// </summary>
    List<BulletAction> bullets = new List<BulletAction>();

    ulong skillSerialID = 0;//指令序号
    ulong followSkillSerialID = 0;//跟随指令序号

    /// <summary>
    /// Called with the new gunAngle whenever the angle is initialised or changes.
    /// </summary>
    private System.Action<float> actionAngle;

    public System.Action<float> ActionAngle
    {
        set
        {
            actionAngle = value;
        }
    }

    /// <summary>
    /// Subscribes eventCallBack to the "eventCallBack" event; OnDestroy deregisters this object so
    /// the handler stops after destruction.
    /// </summary>
    void Awake()
    {
        KBEngine.Event.registerOut("eventCallBack", this, "eventCallBack");
    }

    // Use this for initialization
    void Start()
    {
        // Components are cached before updateReleaseDir and initEjectorInfo run, since those read
        // mover and player.
        shootSpot = transform.Find("body/gun");
        mover = GetComponent<Movable>();
        player = GetComponent<Player>();
        updateReleaseDir();
        initEjectorInfo();
    }

    void OnDestroy()
    {
        KBEngine.Event.deregisterOut(this);
    }

    /*
     计算方向向量
    */
    public void updateReleaseDir()
    {
        // Before Start has found the Movable, releaseDir is left unchanged.
        if (mover == null)
        {
            return;
        }

        //水平角度
        float horizonalAngle = mover.horizonalAngle + gunAngle;
        // Heading and gun elevation add up and are mirrored when not moving forward: heading 10
        // and gunAngle 30 rotate moveDir by 40 degrees about z, or by -40 facing the other way.
        if (!mover.IsMoveForward())
        {
            horizonalAngle = -horizonalAngle;
        }
        releaseDir = Quaternion.Euler(0.0f, 0.0f, horizonalAngle) * mover.moveDir;
    }

    public void startAdjustGunAngle(bool add)
    {
        // Begins a held change; Update then calls updateEjectAngle each frame while angleState is
        // non-zero.
        angleState = add ? 1 : -1;
        startClickTime = Time.time;
    }

    //按一次调整一次角度
    public void adjustGunAngle(bool add)
    {
        // Ends the held change first, then steps the angle by one unit only while it is still
        // inside the limit on that side.
        angleState = 0;

        if (add)
        {
            if (gunAngle < MaxGunAngle)
            {
                gunAngle++;
            }
        }
        else
        {
            if (gunAngle > minGunAngle)
            {
                gunAngle--;
            }
        }

        if(null != actionAngle)
        {
            actionAngle(gunAngle);
        }
    }

    //初始化角度指示器
    private bool initGunAnglePointer()
    {
        // A false result makes Update try again next frame; this happens while the player is
        // missing or the max angle still reads 0.
        if (null == player)
        {
            return false;
        }

        // Guide mode takes the limits from the guide tank's table row instead of the live tank
        // attributes.
        if(RoomManager.instance.isGuideMode())
        {
            MaxGunAngle = getGuideGunAngle(true);
            minGunAngle = getGuideGunAngle(false);
        }
        else
        {
            MaxGunAngle = player.getTankAttribute(KBEngine.EnumTankAttribute.EnMaxGunAngle);
            minGunAngle = player.getTankAttribute(KBEngine.EnumTankAttribute.EnMinGunAngle);
        }

        if (MaxGunAngle == 0)
        {
            return false;
        }

        // Starts at the midpoint of the limits: 0 and 60 give 30.
        gunAngle = (MaxGunAngle + minGunAngle) / 2;

        TankPointer tankPointer = GetComponent<TankPointer>();
        if (null != tankPointer)
        {
            tankPointer.initGunAnglePointer();
        }

        if(null != actionAngle)
        {
            actionAngle(gunAngle);
        }

        return true;
    }

    private void initEjectorInfo()
    {
        // Runs once, from Start. If the tank row is not found, the defaults of a new TankDataInfo
        // replace the field initialisers.
        TankDataInfo tankData = getTankDataInfo();
        maxPower = tankData.maxPower;
        mainGunCost = tankData.mainCost;
        vicGunCost = tankData.vicCost;
    }
	
    //获取引导战况的炮管角度
    private float getGuideGunAngle(bool isMaxGun)
    {
        // A missing player or table row yields 0, which for the max angle keeps
        // initGunAnglePointer failing and retrying.
        if (null == player)
        {
            return 0.0f;
        }

        int tankID = player.guideTankID;
        Dictionary<int, object> dicData = TableDataManager.instance.getTableData("TankDataInfoTable");
        if (!dicData.ContainsKey(tankID))
        {
            Debug.Log("find tank angle with tankID not find");
            return 0.0f;
        }

        object data = null;
        dicData.TryGetValue(tankID, out data);
        TankDataInfo tankInfo = (TankDataInfo)data;
        return isMaxGun ? tankInfo.maxGunAngle : tankInfo.minGunAngle;
    }

    //获取加速度的点击
    private float getAccClickSpeed()
    {
        return 50.0f;
    }

    private void updateEjectAngle()
    {
        // After the button has been held past 0.1 s, the angle moves at 50 units per second in the
        // angleState direction and is clamped to the limits. Held for 0.6 s, it has moved about
        // 25.
        float time = Time.time - startClickTime;
        float oldGunAngle = gunAngle;
        if (time > 0.1f)
        {
            gunAngle += angleState * getAccClickSpeed() * Time.deltaTime;
        }
        if (gunAngle > MaxGunAngle)
        {
            gunAngle = MaxGunAngle;
        }
        if (gunAngle < minGunAngle)
        {
            gunAngle = minGunAngle;
        }

        // Listeners are told only when a real change survived the clamping.
        if(null != actionAngle && oldGunAngle != gunAngle)
        {
            actionAngle(gunAngle);
        }
    }

    public BulletAction getBullet(ulong skillSerialID)
    {
        // Linear search by serial ID; returns null when no tracked bullet matches.
        foreach (var bullet in bullets)
        {
            if (bullet.skillSerialID == skillSerialID)
            {
                return bullet;
            }
        }
        return null;
    }

    
    //递归找途中终止技能
    uint getTerminalSkill(uint skillID)
    {
        // Example: compose skill A with children B and C, where B triggers D and D triggers
        // nothing, resolves to D. A compose skill with an empty child list gives 0.
        if (isComposeSkill(skillID))
        {
            List<float> skillIDList = getComposeSkillList(skillID);
            if (skillIDList.Count == 0)
            {
                return 0;
            }

            return getTerminalSkill((uint)skillIDList[0]);
        }
        else if (0 != getTriggerSkillID(skillID))
        {
            return getTerminalSkill(getTriggerSkillID(skillID));
        }
        return skillID;
    }

    public void setCastSkill(uint skillID)
    {
        curSkillID = skillID;
        terminalSkillID = getTerminalSkill(skillID);
    }

    //发射的后续技能ID
    uint getTriggerSkillID(uint skillID)
    {
        return (uint)TableDataManager.instance.getSkillData(skillID).triggerSkill;
    }

    public void onBulletDestroy(BulletAction bullet, GameObject obj)
    {
        // Stops tracking the bullet, so getBullet no longer finds it.
        bullets.Remove(bullet);
    }

    public Vector3 getShootSpotRelativePos()
    {
        // Offset of the gun muzzle from the tank origin, in world axes.
        return shootSpot.position - transform.position;
    }

    public ulong generateSkillSSID()
    {
        // Puts the player ID in the top 16 bits and this component's counter from bit 16 up,
        // leaving the low 16 bits zero for follow IDs. Player 3's first cast gives
        // 0x0003000000010000.
        ulong pre = ((ulong)player.playerID) << 48;
        skillSerialID++;
        return pre | (skillSerialID << 16);
    }

    public ulong generateFollowSSID(ulong parentSSID)
    {
        // The counter is shared by every parent and never reset. The first cast's two children get
        // parent+1 and parent+2, and the next cast's first child gets its own parent+3.
        followSkillSerialID++;
        return parentSSID + followSkillSerialID;
    }

    TankDataInfo getTankDataInfo()
    {
        // Returns a fresh default TankDataInfo when the controller, its entity or the tankIDC
        // table row is missing.
        TankDataInfo data = new TankDataInfo();
        TankController controller = player.GetComponent<TankController>();
        if (null == controller || null == controller.tankEntity)
        {
            return data;
        }

        UInt32 tankIDC = (UInt32)controller.tankEntity.getDefinedPropterty("tankIDC");
        string tableName = "TankDataInfoTable";
        Dictionary<int, object> dicTable = TableDataManager.instance.getTableData(tableName);
        if (!dicTable.ContainsKey(((int)tankIDC)))
        {
            Debug.LogError("坦克编号错误");
            return data;
        }

        object objValue;
        dicTable.TryGetValue(((int)tankIDC), out objValue);
        data = (TankDataInfo)objValue;
        return data;
    }

    int getSkillActionType(uint skillID)
    {
        return TableDataManager.instance.getSkillData(skillID).attackActionType;
    }

    public SkillReleaseType getSkillReleaseType(uint skillID)
    {
        return (SkillReleaseType)TableDataManager.instance.getSkillData(skillID).releaseType;
    }

    private uint getReplaceSkillID()
    {
        // An active skill change supplies its skill only as exactly one enAttackSkillID parameter.
        // No change, or any other count, gives 0, which getSkillID treats as none.
        if (!player.isChangeSkill())
        {
            return 0;
        }

        List<double> valueList = player.getElementParam((int)KBEngine.EnumTankBufferParamType.enAttackSkillID);
        if (valueList.Count != 1)
        {
            return 0;
        }
        return (uint)valueList[0];
    }

    //获取指令ID
    public uint getSkillID()
    {
        // A replacement skill takes priority over the tank's own guns.
        uint skillID = getReplaceSkillID();
        if (0 != skillID)
        {
            return skillID;
        }

        PlayerController tankControl = GetComponent<PlayerController>();
        UInt32 tankIDC = (UInt32)tankControl.tankEntity.getDefinedPropterty("tankIDC");
        string tableName = "TankDataInfoTable";
        Dictionary<int, object> dicData = TableDataManager.instance.getTableData(tableName);
        // A missing tank row logs an error and returns 0.
        if (!dicData.ContainsKey(((int)tankIDC)))
        {
            Debug.LogError("坦克ID" + tankIDC + "不存在");
            return skillID;
        }

        object objValue;
        if (dicData.TryGetValue(((int)tankIDC), out objValue))
        {
            TankDataInfo data = (TankDataInfo)objValue;
            if (gunType == 1)
            {
                skillID = (uint)data.mainGun;
            }
            else if (gunType == 2)
            {
                skillID = (uint)data.vicGun;
            }
        }
        return skillID;
    }

    public static bool isComposeSkill(uint skillID)
    {
        // Any entry in composeSkill, not only a skillID list, marks the skill as compose.
        return (0 != TableDataManager.instance.getSkillData(skillID).composeSkill.Count);
    }

    //发射复合技能
    public void castComposeSkill(uint skillID, Vector3 releasePos, Vector3 releaseDir, float releasePower, ulong ssid)
    {
        prepareComposeSkill(skillID, releasePos, releaseDir);
        List<Vector3> posList = composeSkillReleasePos;
        List<Vector3> dirList = composeSkillDirList;

        // A delay of exactly 0 casts the children in this frame; any other value defers them
        // through a coroutine by that many seconds.
        float delayTime = getComposeSkillDelayTime(skillID);
        if(delayTime == 0.0f)
        {
            castComposeSkillImp(skillID, posList, dirList, releasePower, ssid);
        }
        else
        {
            StartCoroutine(delayCastComposeSkill(skillID, posList, dirList, releasePower, delayTime, ssid));
        }
    }

    private System.Collections.IEnumerator delayCastComposeSkill(uint skillID, List<Vector3> posList, List<Vector3> dirList, float releasePower, float delayTime, ulong ssid)
    {
        yield return new WaitForSeconds(delayTime);
        castComposeSkillImp(skillID, posList, dirList, releasePower, ssid);
    }

    /// <summary>
    /// Takes the positions and directions prepareComposeSkill made for this cast, so a nested
    /// compose cast or another cast during the delay leaves them as they were.
    /// </summary>
    void castComposeSkillImp(uint skillID, List<Vector3> posList, List<Vector3> dirList, float releasePower, ulong ssid)
    {
        List<float> skillIDList = getComposeSkillList(skillID);
        for (int i = 0; i < skillIDList.Count; i++)
        {
            // Each child gets its own follow ID derived from this cast's ID. Compose children
            // recurse, and plain ones go through castSkillImp with the position and direction
            // stored at the same index.
            ulong followSSID = generateFollowSSID(ssid);
            if (isComposeSkill((uint)skillIDList[i]))
            {
                castComposeSkill((uint)skillIDList[i], posList[i], dirList[i], releasePower, followSSID);
            }
            else
            {
                castSkillImp((uint)skillIDList[i], posList[i], dirList[i], releasePower, followSSID);
            }
        }
    }

    float getComposeSkillDelayTime(uint skillID)
    {
        SkillData skillData = TableDataManager.instance.getSkillData(skillID);
        Dictionary<string, List<float>> dic = skillData.composeSkill;
        float delayTime = 0.0f;
        List<float> value;
        // Only the first delayTime value counts; a missing or empty entry means no delay.
        if (dic.TryGetValue("delayTime", out value) && value.Count > 0)
        {
            delayTime = value[0];
        }
        return delayTime;
    }

    public static List<float> getComposeSkillList(uint skillID)
    {
        SkillData skillData = TableDataManager.instance.getSkillData(skillID);
        Dictionary<string, List<float>> dic = skillData.composeSkill;
        List<float> resultList;
        // TryGetValue leaves the result null when the skill has no skillID entry.
        dic.TryGetValue("skillID", out resultList);
        return resultList;
    }

    /// <summary>
    /// Refilled by prepareComposeSkill with one entry per child skill.
    /// </summary>
    List<Vector3> composeSkillDirList = new List<Vector3>();
    List<Vector3> composeSkillReleasePos = new List<Vector3>();

    void prepareComposeSkill(uint skillID, Vector3 releasePos, Vector3 releaseDir)
    {
        SkillData skillData = TableDataManager.instance.getSkillData(skillID);

        Dictionary<string, List<float>> dic = skillData.composeSkill;
        List<float> skillIDList;
        // Without a child list nothing is prepared, and the previous lists stay in place.
        if(false == dic.TryGetValue("skillID", out skillIDList))
        {
            return;
        }

        //发射方向
        List<float> direction;
        // When entries are absent or empty, the defaults are an even spread, no angle offset and
        // no spacing.
        ComposeSkillDir dir = ComposeSkillDir.enBalance;
        if (dic.TryGetValue("direction", out direction) && direction.Count > 0)
        {
            dir = (ComposeSkillDir)((int)direction[0]);
        }

        //偏离角度
        float angle = 0.0f;
        List<float> angleList;
        if(dic.TryGetValue("angle", out angleList) && angleList.Count > 0)
        {
            angle = angleList[0];
        }

        //抛洒距离
        float length = 0.0f;
        List<float> interval;
        if(dic.TryGetValue("intervalLength", out interval) && interval.Count > 0)
        {
            length = interval[0];
        }

        // Both lists are made anew for each compose cast and are indexed in the same order as the
        // child skill list.
        composeSkillDirList = new List<Vector3>();
        composeSkillReleasePos = new List<Vector3>();
        // Only the horizontal mode moves this position, so other modes release every child from
        // releasePos. As a Vector2 it drops releasePos.z, so the stored positions have z 0.
        Vector2 childReleasePos = releasePos;
        for (int i = 0, iTotal = skillIDList.Count; i < iTotal; i++)
        {
            //偏离角度
            float childAngle = 0.0f;
            Vector3 childReleaseDir;
            float realLength = 0.0f;
            //0-均匀 1-顺时针 2-逆时针
            if (dir == ComposeSkillDir.enBalance)
            {
                // Integer division alternates the sides outwards: with angle 10, children 0 to 4
                // get 0, -10, 10, -20 and 20.
                childAngle = (i % 2 == 0) ? (i + 1) / 2 * angle : (-(i + 1) / 2 * angle);
            }
            else if(dir == ComposeSkillDir.enClockWise)
            {
                // Clockwise gives 0, angle, 2*angle and so on; anticlockwise gives the same values
                // negated.
                childAngle = i * angle;
            }
            else if(dir == ComposeSkillDir.enAntiClockWise)
            {
                childAngle = -(i * angle);
            }
            else if(dir == ComposeSkillDir.enHorizontalDistribute)
            {
                // Children alternate right and left at growing spacing: with length 2 the x
                // offsets are 0, -2, +2, -4. Each position is raised by 0.5, passed through
                // DestroyedObject.GetScenePosition, and keeps the original direction.
                realLength = (i + 1) / 2 * length;
                Vector2 offset = i % 2 == 0 ? new Vector2(1, 0) : new Vector2(-1, 0);
                childReleasePos = (Vector2)releasePos + offset * realLength;
                childReleasePos.y += 0.5f;
                childReleasePos = DestroyedObject.GetScenePosition(childReleasePos, 0.0f);
            }
            // The rotation is about z. Modes without an angle, including unrecognised values, keep
            // releaseDir unchanged.
            childReleaseDir = Quaternion.Euler(0, 0, childAngle) * releaseDir;
            composeSkillDirList.Add(childReleaseDir);
            composeSkillReleasePos.Add(childReleasePos);
        }
    }

    //发射指令
    public void castSkill(uint skillID, Vector3 releasePos, Vector3 releaseDir, float releasePower, ulong ssid)
    {
        // Action type 0 fires at once. Any other type parks the cast in the temp fields and asks
        // the player to play that action, after which eventCallBack resumes it.
        int actionType = getSkillActionType(skillID);
        if (0 == actionType)
        {
            if(isComposeSkill(skillID))
            {
                castComposeSkill(skillID, releasePos, releaseDir, releasePower, ssid);
            }
            else
            {
                // Plain skills spawn through a coroutine because the prefab may have to load
                // first.
                StartCoroutine(castSkillItem(skillID, releasePos, releaseDir, releasePower, ssid));
            }
        }
        else
        {
            setTempSkillInfo(skillID, releasePos, releaseDir, releasePower, ssid);
            player.onPlaySkillAction(actionType);
        }
    }

    public void eventCallBack(int id)
    {
        // The event carries a player ID, and every CastSkill ignores IDs belonging to other
        // players.
        if(player.playerID != id)
        {
            return;
        }

        Debug.Log("tank" + player.playerID + "收到事件触发消息");

        // Resets the player's action with 0, then releases the parked cast. A compose cast gets a
        // fresh follow ID, while a plain one keeps the parked ID.
        player.onPlaySkillAction(0);
        if(isComposeSkill(tempSkillID))
        {
            ulong followSSID = generateFollowSSID(tempSSID);
            castComposeSkill(tempSkillID, tempReleasePos, tempReleaseDir, tempReleasePower, followSSID);
        }
        else
        {
            StartCoroutine(castSkillItem(tempSkillID, tempReleasePos, tempReleaseDir, tempReleasePower, tempSSID));
        }

        // Clears the parked cast once it has been released.
        setTempSkillInfo(0, Vector3.zero, Vector3.zero, 0.0f, 0);
    }

    void setTempSkillInfo(uint skillID, Vector3 releasePos, Vector3 releaseDir, float releasePower, ulong ssid)
    {
        tempSkillID = skillID;
        tempSSID = ssid;
        tempReleasePos = releasePos;
        tempReleaseDir = releaseDir;
        tempReleasePower = releasePower;
    }

    void castSkillImp(uint skillID, Vector3 releasePos, Vector3 releaseDir, float releasePower, ulong ssid)
    {
        // Same routing as castSkill without the compose check, because castComposeSkillImp already
        // sends compose children elsewhere.
        int actionType = getSkillActionType(skillID);
        if(0 == actionType)
        {
            StartCoroutine(castSkillItem(skillID, releasePos, releaseDir, releasePower, ssid));
        }
        else
        {
            setTempSkillInfo(skillID, releasePos, releaseDir, releasePower, ssid);
            player.onPlaySkillAction(actionType);
        }
    }

    bool skillTrigger(uint skillID)
    {
        SkillData skillData = TableDataManager.instance.getSkillData(skillID);
        // Skills released only to add a state trigger it on the main role's controller and
        // spawn no bullet.
        if(skillData.releaseType == (int)SkillReleaseType.enOnlyAddStateRelease)
        {
            if(player.IsMainRole())
            {
                TankController controller = player.GetComponent<TankController>();
                controller.skillStateTrigger(skillID);
            }
            // Returns true for state-only skills even on roles other than the main one, so no
            // bullet is spawned for them.
            return true;
        }

        return false;
    }

    System.Collections.IEnumerator castSkillItem(uint skillID, Vector3 releasePos, Vector3 releaseDir, float releasePower, ulong ssid)
    {
        SkillData skillData = TableDataManager.instance.getSkillData(skillID);
        if (skillTrigger(skillID))
        {
            yield break;
        }

        GameObject bullet = null;

        // Loads the prefab when it is not cached, and gives up if it is still missing afterwards.
        SkillCacheInfo skillCacheInfo = SkillCache.instance.getSkillPrefabObj(skillID);
        if (skillCacheInfo == null)
        {
            yield return StartCoroutine(
                SkillCache.instance.loadPrefab(skillID)
            );
            skillCacheInfo = SkillCache.instance.getSkillPrefabObj(skillID);
        }
        if (skillCacheInfo == null)
            yield break;
        if (skillCacheInfo.effectObj != null)
        {
            // The caster effect runs on its own coroutine and is destroyed after
            // effectDelayDestroyTime seconds.
            StartCoroutine(playCasterEffect(skillCacheInfo.effectObj, skillData.effectDelayDestroyTime));
        }
        bullet = Instantiate(skillCacheInfo.bulletObj);

        //拉近雪景性能
        if (RoomManager.instance.enableSnow)
        {
            // With snow enabled, bullets tagged Comburent or PoisonCloud are destroyed at once,
            // and the cast ends with no path, action or tracking.
            if (isComburent(bullet) || isPoisonCloud(bullet))
            {
                Destroy(bullet);
                yield break;
            }
        }
        GameObject pathObj = new GameObject("BulletPathObj");
        if (null == pathObj)
        {
            Destroy(bullet);
            yield break;
        }
        if (RoomManager.instance.isGuideMode())
        {
            string eventName = "guide_event_cast_skill";
            GuideSectionManager.instance.fireOutGuideEvent(eventName);
        }

        // The bullet sits at the origin of a new parent object placed at releasePos, and the path
        // component moves that parent.
        pathObj.transform.position = releasePos;
        bullet.transform.SetParent(pathObj.transform, false);
        bullet.transform.localPosition = Vector3.zero;
        bullet.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
        bullet.SetActive(true);

        //弹药道具强化特效
        if (player.isTrail())
        {
            // While the player's isTrail is true, the eff_powerup child is shown if the prefab has
            // one.
            Transform powerTrs = bullet.transform.FindChild("eff_powerup");
            if (powerTrs != null)
            {
                GameObject powerObj = powerTrs.gameObject;
                if (powerObj != null)
                {
                    powerObj.SetActive(true);
                }
            }
        }

        #region 运动轨迹
        BulletPath bulletPath = null;
        // The path component is chosen by release type, then by track type. Other combinations get
        // none, so no path moves the bullet.
        if (skillData.releaseType == (int)SkillReleaseType.enGunDirRelease || skillData.releaseType == (int)SkillReleaseType.enTeleportExplodePos)
        {
            //射角对齐炮管
            pathObj.transform.rotation = shootSpot.transform.rotation;
            if (skillData.bulletTrackType == (int)SkillTrackType.enParabolaTrack)
            {
                bulletPath = pathObj.AddComponent<BulletParabolaPath>();
            }
            else if (skillData.bulletTrackType == (int)SkillTrackType.enHarmonicTrack)
            {
                // The harmonic track adds a parabola path on the parent and a harmonic path on the
                // bullet itself, and both get the same velocity and data.
                bulletPath = pathObj.AddComponent<BulletParabolaPath>();
                BulletPath bulletHarmonicPath = bullet.AddComponent<BulletHarmonicPath>();
                if (null != bulletHarmonicPath)
                {
                    bulletHarmonicPath.pushPathData(releaseDir * releasePower, this, skillData, releasePower);
                }
            }
            else if (skillData.bulletTrackType == (int)SkillTrackType.enChangeTrack)
            {

                bulletPath = pathObj.AddComponent<BulletChangePath>();
            }
        }
        else if (skillData.releaseType == (int)SkillReleaseType.enAssignPosRelease)
        {
            pathObj.transform.rotation = Quaternion.Euler(releaseDir);
            if (skillData.bulletTrackType == (int)SkillTrackType.enWindDirectionTrack)
            {
                bulletPath = pathObj.AddComponent<BulletWindDirPath>();
            }
            else if (skillData.bulletTrackType == (int)SkillTrackType.enVerticalDownTrack)
            {
                bulletPath = pathObj.AddComponent<BulletVerticalDownPath>();
                ((BulletVerticalDownPath)bulletPath).playSatellite(skillData);
                ((BulletVerticalDownPath)bulletPath).setBulletEffectActive(false);
            }
            else if (skillData.bulletTrackType == (int)SkillTrackType.enFreeFallTrack)
            {
                //台风
                pathObj.AddComponent<BulletFreeFallPath>();
            }
        }

        // Velocity is releaseDir scaled by releasePower. The free-fall component is added without
        // being assigned here, so it gets no pushPathData call.
        if (null != bulletPath)
        {
            bulletPath.pushPathData(releaseDir * releasePower, this, skillData, releasePower);
        }
        #endregion
        

        BulletAction bulletAction = null;
        // Other trigger types get no BulletAction, so the bullet is neither given skill data nor
        // tracked in bullets.
        if (skillData.triggerType == (int)SkillTriggerType.enImmediatelyTrigger)
        {
            bulletAction = bullet.AddComponent<BulletImmediateExplode>();
        }
        else if (skillData.triggerType == (int)SkillTriggerType.enTankTrigger)
        {
            bulletAction = bullet.AddComponent<BulletDelayExplode>();
        }
        else if (skillData.triggerType == (int)SkillTriggerType.enRegionTrigger)
        {
            bulletAction = bullet.AddComponent<BulletRegionTrigger>();
        }

        if (null != bulletAction)
        {
            bulletAction.pushSkillData(skillData, this, ssid, releasePower);
            bullets.Add(bulletAction);
        }

        //摄像机跟随
        if (skillData.cameraFollow)
        {
            // Camera following is requested through the bulletEject event, with the bullet as its
            // argument.
            KBEngine.Event.fireOut("bulletEject", new object[] { bullet });
        }
    }

    //播放卡炮和瞬移特效
    System.Collections.IEnumerator playCasterEffect(GameObject effectObj, float delayDestroyTime)
    {
        // The effect spawns at the caster's own position and rotation, not at the shoot spot.
        GameObject effect = Instantiate(effectObj, this.transform.position, this.transform.rotation);
        effect.SetActive(true);
        yield return new WaitForSeconds(delayDestroyTime);
        Destroy(effect);
    }

    //助燃剂
    bool isComburent(GameObject obj)
    {
        if (null == obj)
            return false;

        return (obj.tag == "Comburent");
    }

    //毒雾火山
    bool isPoisonCloud(GameObject obj)
    {
        if (null == obj)
            return false;

        return (obj.tag == "PoisonCloud");
    }

    // Update is called once per frame
    void Update()
    {
        // Order each frame: finish any pending setup, advance a held angle change, then refresh
        // releaseDir from the new angle.
        if(!init)
        {
            init = initGunAnglePointer();
        }

        if(angleState != 0)
        {
            updateEjectAngle();
        }

        updateReleaseDir();
    }
}
