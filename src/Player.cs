/*
 * Every tank's Player registers for the same Tank out-events, so each handler first compares the
 * event's id with playerID and drops the rest, and the move and drop handlers also drop events for
 * the main role's own tank. The state checks read the entity's tankStateList at call time, look
 * each id up in StateDataTable and test the element keys. Animation calls go to TankAnim, shots to
 * CastSkill and remote drops to SmoothMove. Each of these is fetched on first use. State effects
 * load in a coroutine and are kept per state id until the last instance of that state is removed.
 * Awake registers the events; OnDestroy removes them and the drop hooks that Start adds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Per-tank component: the tank's entity id, its state and attribute checks, its animations, and
/// the listeners of the Tank entity's out-events that act on one tank. Works without an entity in
/// guide mode, where the checks answer false or 0.
/// </summary>
[RequireComponent(typeof(Movable))]
public class Player : MonoBehaviour
{
    //玩家实体id
    [HideInInspector]
    public int playerID;
    //引导模式下的坦克表id
    [HideInInspector]
    public int guideTankID;

    /// <summary>
    /// Move speed in world units per second.
    /// </summary>
    private float moveSpeed = 0.5f;
    /// <summary>
    /// hp / maxHP at or below this counts as low blood.
    /// </summary>
    private float lowBloodRate = 0.3f;

    /// <summary>
    /// 0 still, 1 moving, 2 move refused. Movable reports a move every frame, so the animation is
    /// started only when this changes.
    /// </summary>
    private int moveAnimState = 0;

    /// <summary>
    /// Filled on first use by the getters below. While a component is absent the field stays null,
    /// so every later call does the GetComponent lookup again.
    /// </summary>
    private Hurter _hurter;
    private TankAnim tankAnim;
    private CastSkill tankCastSkill;
    private TankController tankController;
    private SmoothMove smoothMover;
    private Movable mover;

    /// <summary>
    /// State id to the effect objects spawned for it. A state active more than once can hold
    /// several objects. Effects that destroyed themselves after their duration stay in the list
    /// until onRemoveState clears it, which is why that method skips null entries.
    /// </summary>
    private Dictionary<uint, List<GameObject>> stateEffects = new Dictionary<uint, List<GameObject>>();

    public Hurter hurter
    {
        get
        {
            if (_hurter == null)
            {
                _hurter = GetComponent<Hurter>();
            }
            return _hurter;
        }
    }

    void Awake()
    {
        // Registering in Awake, which runs before Start, lets events that arrive early still reach
        // this tank. The handlers fetch the components they need when they run.
        KBEngine.Event.registerOut("onTankFireStart", this, "onTankFireStart");
        KBEngine.Event.registerOut("onTankFire", this, "onTankFire");
        KBEngine.Event.registerOut("onBulletDestroy", this, "onBulletDestroy");
        KBEngine.Event.registerOut("onMoveStart", this, "onMoveStart");
        KBEngine.Event.registerOut("onMoveStop", this, "onMoveStop");
        KBEngine.Event.registerOut("onMoveForbid", this, "onMoveForbid");
        KBEngine.Event.registerOut("onDropBegin", this, "onDropBegin");
        KBEngine.Event.registerOut("onDropEnd", this, "onDropEnd");
        KBEngine.Event.registerOut("onPlayAnim", this, "onPlayAnim");
        KBEngine.Event.registerOut("onAddState", this, "onAddState");
        KBEngine.Event.registerOut("onRemoveState", this, "onRemoveState");
    }

    void Start()
    {
        // The other tank components are added after this one, so they are looked up here.
        mover = GetComponent<Movable>();
        // Movable is required by the attribute, so this guard only matters if it was removed.
        // Without it no drops are forwarded to the server.
        if (mover != null)
        {
            // SmoothMove reaches this component through Movable's cached field.
            mover._player = this;
            mover.dropBeginEvent += forwardDropBegin;
            mover.dropEndEvent += forwardDropEnd;
        }
    }

    void OnDestroy()
    {
        // Undoes all the registerOut calls from Awake in one call, then removes the two drop
        // handlers added in Start.
        KBEngine.Event.deregisterOut(this);
        if (mover != null)
        {
            mover.dropBeginEvent -= forwardDropBegin;
            mover.dropEndEvent -= forwardDropEnd;
        }
    }

    TankAnim getTankAnim()
    {
        if (tankAnim == null)
        {
            tankAnim = GetComponent<TankAnim>();
        }
        return tankAnim;
    }

    CastSkill getCastSkill()
    {
        if (tankCastSkill == null)
        {
            tankCastSkill = GetComponent<CastSkill>();
        }
        return tankCastSkill;
    }

    SmoothMove getSmoothMove()
    {
        if (smoothMover == null)
        {
            smoothMover = GetComponent<SmoothMove>();
        }
        return smoothMover;
    }

    /// <summary>
    /// The tank's server entity; null in guide mode.
    /// </summary>
    KBEngine.SceneEntity getEntity()
    {
        // In guide mode either the controller is missing or its tankEntity is null. Both cases
        // make every entity-based check below answer false or 0.
        if (tankController == null)
        {
            tankController = GetComponent<TankController>();
        }
        if (tankController == null)
        {
            return null;
        }
        return tankController.tankEntity;
    }

    public bool IsMainRole()
    {
        return RoomManager.instance.isSelf(playerID);
    }

    public float getMoveSpeed()
    {
        return moveSpeed;
    }

    /// <summary>
    /// The attribute list the server sent, indexed by EnumTankAttribute; 0 when it is unknown.
    /// </summary>
    public float getTankAttribute(KBEngine.EnumTankAttribute attr)
    {
        KBEngine.SceneEntity entity = getEntity();
        if (entity == null)
            return 0.0f;
        List<object> attrList = entity.getTankAttrList();
        // Example: an attribute with index 5 and a list of 4 values returns 0, and so does a null
        // slot. Convert.ToSingle accepts whatever numeric type the server put in the list.
        int index = (int)attr;
        if (attrList == null || index < 0 || index >= attrList.Count || attrList[index] == null)
            return 0.0f;
        return System.Convert.ToSingle(attrList[index]);
    }

    List<StateDataInfo> getStateInfos()
    {
        List<StateDataInfo> infos = new List<StateDataInfo>();
        KBEngine.SceneEntity entity = getEntity();
        if (entity == null || TableDataManager.instance == null)
            return infos;
        // State ids missing from the table are skipped. An id listed twice in tankStateList adds
        // its info twice, which does not change the element checks.
        Dictionary<int, object> stateTable = TableDataManager.instance.getTableData("StateDataTable");
        foreach (uint stateID in entity.tankStateList)
        {
            object data;
            if (stateTable.TryGetValue((int)stateID, out data))
            {
                infos.Add((StateDataInfo)data);
            }
        }
        return infos;
    }

    bool hasStateElement(KBEngine.EnumStateElement element)
    {
        // True as soon as any active state's element map has the key, so one state is enough to
        // forbid moving or hide the tank.
        foreach (StateDataInfo info in getStateInfos())
        {
            if (info.element != null && info.element.ContainsKey((int)element))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Parameters of the first active state element under this key; an empty list when none has it.
    /// </summary>
    public List<double> getElementParam(int key)
    {
        // Follows the order of tankStateList, so when two active states share a key, the earlier
        // one's parameters win.
        foreach (StateDataInfo info in getStateInfos())
        {
            List<double> param;
            if (info.element != null && info.element.TryGetValue(key, out param))
                return param;
        }
        return new List<double>();
    }

    public bool isForbidMove()
    {
        return hasStateElement(KBEngine.EnumStateElement.EnStateElementForbidMove);
    }

    public bool isHide()
    {
        return hasStateElement(KBEngine.EnumStateElement.EnStateElementHide);
    }

    public bool isLockGunAngle()
    {
        return hasStateElement(KBEngine.EnumStateElement.EnStateElementLockGunAngle);
    }

    public bool isAddPower()
    {
        return hasStateElement(KBEngine.EnumStateElement.EnStateElementAddPower);
    }

    public bool isDoubleSkill()
    {
        return hasStateElement(KBEngine.EnumStateElement.EnStateElementDoubleSkill);
    }

    public bool isChangeSkill()
    {
        return hasStateElement(KBEngine.EnumStateElement.EnStateElementChangeSkill);
    }

    public bool isTrail()
    {
        return hasStateElement(KBEngine.EnumStateElement.EnStateElementTrail);
    }

    public bool isFogGas()
    {
        return hasStateElement(KBEngine.EnumStateElement.EnStateElementFogGas);
    }

    public bool isInTurn()
    {
        KBEngine.SceneEntity entity = getEntity();
        if (entity == null)
            return false;
        object inTurn = entity.getDefinedPropterty("isInTurn");
        if (inTurn == null)
            return false;
        // Only a value of 1 means it is this tank's turn. A missing property or any other value
        // answers false.
        return System.Convert.ToInt32(inTurn) == 1;
    }

    public bool isLowBlood()
    {
        KBEngine.SceneEntity entity = getEntity();
        if (entity == null)
            return false;
        object hp = entity.getDefinedPropterty("hp");
        object maxHP = entity.getDefinedPropterty("maxHP");
        if (hp == null || maxHP == null)
            return false;
        // Example: hp 30 and maxHP 100 give 0.3, which equals lowBloodRate and so counts as low
        // blood. A maxHP of 0 or below returns false before the division.
        float max = System.Convert.ToSingle(maxHP);
        if (max <= 0)
            return false;
        return System.Convert.ToSingle(hp) / max <= lowBloodRate;
    }

    public bool checkFire()
    {
        if (getCastSkill() == null)
            return false;
        // A tank without a TankController, as in guide mode, can fire as long as it has a
        // CastSkill.
        TankController controller = GetComponent<TankController>();
        if (controller != null && controller.isDie)
            return false;
        return true;
    }

    public void FireStart()
    {
        if (getTankAnim() != null)
            getTankAnim().PlayHold();
    }

    //1主炮 2副炮
    public int GetBulletType()
    {
        // Without a CastSkill this answers 1, the main gun, and SetBulletType does nothing.
        if (getCastSkill() == null)
            return 1;
        return getCastSkill().gunType;
    }

    public void SetBulletType(int type)
    {
        if (getCastSkill() == null)
            return;
        getCastSkill().gunType = type;
    }

    public void castSkill(uint skillID, Vector3 releasePos, Vector3 releaseDir, float releasePower, ulong ssid)
    {
        if (getCastSkill() == null)
            return;
        getCastSkill().castSkill(skillID, releasePos, releaseDir, releasePower, ssid);
    }

    public void onPlaySkillAction(int actionType)
    {
        if (getTankAnim() != null)
            getTankAnim().playSkillAction(actionType);
    }

    public void OnBeginMove()
    {
        // Movable reports the move every frame, so repeat calls return here. Coming from state 2
        // (refused) restarts the move animation.
        if (moveAnimState == 1)
            return;
        moveAnimState = 1;
        if (getTankAnim() != null)
            getTankAnim().MoveBegin();
    }

    public void OnEndMove()
    {
        // This has no guard, so every stop report replays MoveEnd.
        moveAnimState = 0;
        if (getTankAnim() != null)
            getTankAnim().MoveEnd();
    }

    public void OnForbidMove()
    {
        if (moveAnimState == 2)
            return;
        moveAnimState = 2;
        if (getTankAnim() != null)
            getTankAnim().ForbidMove();
    }

    public void OnDie()
    {
        // Reset to 0 so the first move after OnRelive starts the move animation again.
        moveAnimState = 0;
        if (getTankAnim() != null)
            getTankAnim().Die();
    }

    public void OnRelive()
    {
        if (getTankAnim() != null)
            getTankAnim().Relive();
    }

    public void OnHit()
    {
        if (getTankAnim() != null)
            getTankAnim().PlayHit();
    }

    public void onAcuteHit()
    {
        if (getTankAnim() != null)
            getTankAnim().PlayAcuteHit();
    }

    //Movable的掉落转发给服务器，只有主角
    void forwardDropBegin(int id, Vector3 pos)
    {
        // Only the main role tells the server about its drops. The other clients receive them as
        // onDropBegin and onDropEnd and pass them to SmoothMove.
        if (!IsMainRole())
            return;
        KBEngine.Event.fireIn("dropBegin", id, pos);
    }

    void forwardDropEnd(int id, Vector3 pos)
    {
        if (!IsMainRole())
            return;
        KBEngine.Event.fireIn("dropEnd", id, pos);
    }

    public void onTankFireStart(int id)
    {
        if (id != playerID)
            return;
        FireStart();
    }

    /// <summary>
    /// Every client casts the shot the server passed on, the shooter's own included.
    /// </summary>
    public void onTankFire(int id, uint skillID, Vector3 pos, Vector3 dir, float power, ulong ssid)
    {
        if (id != playerID)
            return;
        castSkill(skillID, pos, dir, power, ssid);
    }

    /// <summary>
    /// The shooter's tank resolves the impact the server passed on: terrain, ground, mines and
    /// teleport, then the bullet's own damage, trigger and removal.
    /// </summary>
    public void onBulletDestroy(int id, uint skillID, ulong skillSerialID, Vector3 pos, Vector3 dir, float releasePower)
    {
        if (id != playerID)
            return;
        // The bullet is looked up by its serial id. bulletDestroySynInfo runs either way; the
        // bullet's own damage and removal run only while CastSkill still knows that serial.
        BulletAction bullet = null;
        if (getCastSkill() != null)
            bullet = getCastSkill().getBullet(skillSerialID);
        BulletAction.bulletDestroySynInfo(id, skillID, pos, dir, releasePower);
        if (bullet != null)
            bullet.bulletDestroy(id, skillID, pos, dir, releasePower);
    }

    //其他玩家的移动动画，主角自己已在本地播放
    public void onMoveStart(int id)
    {
        // The main role's moves come from local input, so the server's echo for its own tank is
        // ignored.
        if (id != playerID || IsMainRole())
            return;
        OnBeginMove();
    }

    public void onMoveStop(int id)
    {
        if (id != playerID || IsMainRole())
            return;
        OnEndMove();
    }

    public void onMoveForbid(int id)
    {
        if (id != playerID || IsMainRole())
            return;
        OnForbidMove();
    }

    public void onDropBegin(int id, Vector3 pos)
    {
        if (id != playerID || IsMainRole())
            return;
        if (getSmoothMove() != null)
            getSmoothMove().onDropBegin(pos);
    }

    public void onDropEnd(int id, Vector3 pos)
    {
        if (id != playerID || IsMainRole())
            return;
        if (getSmoothMove() != null)
            getSmoothMove().onDropEnd(pos);
    }

    /// <summary>
    /// The event names no tank; it is played by the tank whose turn it is.
    /// </summary>
    public void onPlayAnim(string animName)
    {
        // Every Player receives this event. Only those whose entity reports isInTurn play it, so
        // in guide mode no tank does.
        if (!isInTurn())
            return;
        if (getTankAnim() != null)
            getTankAnim().playAnim(animName);
    }

    public void onAddState(uint id, uint stateID)
    {
        if (id != playerID)
            return;
        // A coroutine, because loading the effect prefab waits on ResourceLoader.
        StartCoroutine(loadStateEffect(stateID));
    }

    public void onRemoveState(uint id, uint stateID)
    {
        if (id != playerID)
            return;
        // The same state can be active more than once; its effects go with the last one.
        KBEngine.SceneEntity entity = getEntity();
        // Example: state 7 added twice and removed once still appears in the entity's list, so
        // this returns and the effects stay. After the second removal the list no longer holds 7,
        // and the effects are destroyed. Without an entity, the effects are removed at once.
        if (entity != null && entity.tankStateList.Contains(stateID))
            return;
        List<GameObject> effects;
        if (!stateEffects.TryGetValue(stateID, out effects))
            return;
        foreach (GameObject obj in effects)
        {
            if (obj != null)
                Destroy(obj);
        }
        stateEffects.Remove(stateID);
    }

    /// <summary>
    /// Shows the state's effect prefab on the tank; an effect with a duration removes itself.
    /// </summary>
    IEnumerator loadStateEffect(uint stateID)
    {
        // States with no effect name in the table show nothing.
        string effectName = TableDataManager.instance.getStateEffect(stateID);
        if (string.IsNullOrEmpty(effectName))
            yield break;
        ResourceLoader res = new ResourceLoader("Prefabs/stateEffect/" + effectName + ".prefab", typeof(GameObject));
        yield return res;
        GameObject obj = res.resource as GameObject;
        if (obj == null)
            yield break;
        KBEngine.SceneEntity entity = getEntity();
        // A removal during the load found no list entry to clear, so this check is what keeps a
        // late effect off the tank. Without an entity the effect is always kept.
        if (entity != null && !entity.tankStateList.Contains(stateID))
        {
            // Removed while loading.
            Destroy(obj);
            yield break;
        }
        // SetParent with false keeps the prefab's local values, and the position is then zeroed so
        // the effect sits on the tank's origin.
        obj.transform.SetParent(transform, false);
        obj.transform.localPosition = Vector3.zero;
        obj.SetActive(true);
        float duration = TableDataManager.instance.getStateEffectDuration(stateID);
        // Removed after the table's duration in seconds. Its list entry stays until the state is
        // removed.
        if (duration > 0)
            Destroy(obj, duration);
        List<GameObject> effects;
        if (!stateEffects.TryGetValue(stateID, out effects))
        {
            effects = new List<GameObject>();
            // The list is created on the state's first effect and is removed again by
            // onRemoveState.
            stateEffects.Add(stateID, effects);
        }
        effects.Add(obj);
    }
}
