/*
 * Per-tank bridge between input, engine events and the local tank components. Awake collects
 * Player, Movable and CastSkill, adds SmoothMove when it is missing, and subscribes to death,
 * revive, hp-loss and damage-number events; OnDestroy unsubscribes. Movement button handlers set
 * the mover's direction state only while the tank is alive and free to move. calHurt, die and the
 * region methods forward gameplay facts out through fireIn, tagged with playerID. Incoming events
 * reach every tank, so each handler filters on its id.
 */
using UnityEngine;
using KBEngine;

//坦克控制类
public class TankController : MonoBehaviour
{
    protected CastSkill tankCastSkill;
    protected Movable mover;
    protected SmoothMove smoothMover;
    [HideInInspector]
    public Player player;
    //玩家游戏id
    [HideInInspector]
    public int playerID;
    //玩家的阵营
    [HideInInspector]
    public byte camp;
    [HideInInspector]
    public bool isDie;
    [HideInInspector]
    public KBEngine.SceneEntity tankEntity;

    public Vector3 position  { set { this.transform.position = value; } }
    /// <summary>
    /// These setters forward to SmoothMove, which is why Awake makes sure one exists.
    /// </summary>
    public Vector3 destPosition { set { smoothMover.destPosition = value; } }
    public Vector3 direction { set { smoothMover.direction = value; } }

    void Awake()
    {
        player  = GetComponent<Player>();
        smoothMover  = GetComponent<SmoothMove>();
        if (smoothMover == null)
            smoothMover =   gameObject.AddComponent<SmoothMove>();
        mover = GetComponent<Movable>();
        tankCastSkill = GetComponent<CastSkill>();
        initEvent();
    }

    protected virtual void initEvent()
    {
        // Handlers are registered by method name, so these strings have to match the method names
        // exactly.
        KBEngine.Event.registerOut("onDie", this, "onDie");
        KBEngine.Event.registerOut("onRelive", this, "onRelive");
        KBEngine.Event.registerOut("onSubHp", this, "onSubHp");
        KBEngine.Event.registerOut("onRefresHurtFlutter", this, "onRefresHurtFlutter");
    }

	// Use this for initialization
	void Start ()
    {
	}

    void OnDestroy()
    {
        KBEngine.Event.deregisterOut(this);
    }
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    public bool isMainRole() 
    {
        if (KBEngineApp.app == null)
            return false;
        // True only for the tank whose id equals the local account's entity id.
        return playerID == KBEngineApp.app.entity_id;
    }

    /// <summary>
    /// 是否是玩家
    /// </summary>
    /// <returns></returns>
    public virtual bool isPlayer()
    {
        return true;
    }

    //设置角度处理函数  需要检查tankCastSkill是否为空
    public void setGunAngleAction(System.Action<float> action)
    {
        if (tankCastSkill != null)
        {
            // Stores the callback on CastSkill; with no CastSkill the action is dropped.
            tankCastSkill.ActionAngle = action;
        }           
    }


    /// <summary>
    /// 坦克是否可操作
    /// </summary>
    /// <returns></returns>
    public bool canOperatorTank()
    {
        if (isDie)
        {
            return false;
        }
        return true;
    }

    public virtual void MoveLeftDown()
    {
        if (!canOperatorTank())
            return;
        if (player.isForbidMove())
            return;
        // moveState −1 moves left, 1 moves right and 0 stops; button-down sets the direction and
        // button-up stops.
        mover.moveState = -1;
        mover.setCtrlBtnState(-1);
    }

    public virtual void MoveLeftUp()
    {
        if (!canOperatorTank())
            return;
        if (player.isForbidMove())
            return;
        mover.moveState = 0;
        mover.setCtrlBtnState(0);
    }

    public virtual void MoveRightDown()
    {
        if (!canOperatorTank())
            return;
        if (player.isForbidMove())
            return;
        mover.moveState = 1;
        mover.setCtrlBtnState(1);
    }

    public virtual void MoveRightUp()
    {
        if (!canOperatorTank())
            return;
        if (player.isForbidMove())
            return;
        // Releasing either button sets 0, so releasing one stops the tank even if the other is
        // held.
        mover.moveState = 0;
        mover.setCtrlBtnState(0);
    }

    public void calHurt(int attackPlayerID, uint skillID, System.Collections.Generic.List<object> hurtLengthList, System.Collections.Generic.List<object> sufferList)
    {
        KBEngine.Event.fireIn("calHurt", playerID, attackPlayerID, skillID, hurtLengthList, sufferList);
    }

    public void die()
    {
        KBEngine.Event.fireIn("die", playerID);
    }

    public void enterRegion(ulong skillSerialID, uint skillID, float elapseTime)
    {
        KBEngine.Event.fireIn("enterRegion", playerID, skillSerialID, skillID, elapseTime);
    }

    public void leaveRegion(ulong skillSerialID)
    {
        KBEngine.Event.fireIn("leaveRegion", playerID, skillSerialID);
    }

    public void skillStateTrigger(uint skillID)
    {
        KBEngine.Event.fireIn("skillStateTrigger", playerID, skillID);
    }

    public void onDie(int id)
    {
        if (player == null)
            return;
        if (playerID != id)
            return;
        // Repeated death events for the same id are ignored; movement stops before Player.OnDie
        // runs.
        if (isDie)
            return;
        mover.moveState = 0;    
        isDie = true;
        player.OnDie();
    }

    public void onRelive(int id)
    {
        if (player == null)
            return;
        if (playerID != id)
            return;
        // Only a dead tank can revive, and its movement state is cleared first.
        if (!isDie)
            return;
        mover.moveState = 0;    
        isDie = false;
        player.OnRelive();
    }

    //扣减hp统一入口
    public void onSubHp(int id, bool subByAttack, float hp)
    {
        if(player == null)
            return;
        if (playerID != id)
            return;
        // Only hp loss not caused by an attack plays the hit effect here.
        if (subByAttack)
            return;
        //伤兵效果
        player.OnHit();
    }

    //显示冒字
    public void onRefresHurtFlutter(bool sub, int hp, bool critical, uint attackID, uint sufferID)
    {
        if(player == null)
            return;
        // The int and the uint are compared as long values, so a negative playerID never matches.
        if (playerID != sufferID)
            return;
        if (!sub)
            return;
        // A critical hit plays the acute hit reaction; any other loss plays the normal one.
        if (critical)
            player.onAcuteHit();
        else
            player.OnHit();
    }
}
