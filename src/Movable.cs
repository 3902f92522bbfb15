/*
 * Keeps a tank on the terrain by placing it through its touch-point probe. Update runs MoveStep
 * while Moving and DropStep while Droping. Each step asks GetNextPosition for a smoothed ground
 * point and slope from samples ahead of the probe. The step then either starts a fall through
 * CheckDrop and BeginDrop, or passes checkMove (borders, slope limit, move budget) before moving.
 * A fall follows a free-fall curve from dropBeginPos until dropDist is covered, then the earlier
 * state is restored. KBEngine turn events refill leftMoveDist and report how much of it was used.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 玩家位置处理
/// 贴在地面行驶，并自动处理倾斜的角度，掉落等
/// </summary>
public class Movable : MonoBehaviour {
    /// <summary>
    /// 掉落事件回调委托
    /// </summary>
    public delegate void DropEventHandler(int id,Vector3 pos);
    /// <summary>
    /// Raised by BeginDrop when a fall starts; dropEndEvent is raised by DropStep on landing. Both
    /// pass the player id and the touch position at that moment.
    /// </summary>
    public event DropEventHandler dropBeginEvent;
    public event DropEventHandler dropEndEvent;
    #region property
    /// <summary>
    /// 懒加载，减少操作GameObject
    /// </summary>
    [HideInInspector]
    public Player _player;
    /// <summary>
    /// Caches the first GetComponent result. The setter does nothing, so any assignment is ignored.
    /// </summary>
    private Player player {
        get {
            if (_player != null) {
                return _player;
            }
            _player = GetComponent<Player>();
            return _player;
        }
        set { }
    }
    /// <summary>
    /// 移动状态
    /// </summary>
    public int moveState {
        // Write-only. Positive values face right, negative face left, zero stops; see SetMoveState
        // for when the value is ignored.
        set { this.SetMoveState(value); }
    }
    /// <summary>
    /// 触地点的坐标
    /// </summary>
    public Vector2 touchPos {
        // Reading gives the probe's world x/y. Writing moves the whole transform so the probe
        // lands on the value, using the touchRelative offset taken in Start. For example, with an
        // offset of (0, 0.4), writing (3, 1) puts the transform at (3, 1.4); z becomes 0 through
        // the Vector2-to-Vector3 conversion.
        get { return new Vector2(touchProbe.position.x, touchProbe.position.y); }
        set { transform.position = this.touchRelative + value; }
    }
    #endregion
    /// <summary>
    /// 触点探针，用于检测
    /// </summary>
    private Transform touchProbe;
    /// <summary>
    /// 身体
    /// </summary>
    private Transform body;

    #region field
    /// <summary>
    /// 坦克位置相对触地点的偏移
    /// </summary>
    private Vector2 touchRelative;
    /// <summary>
    /// 移动方向
    /// </summary>
    [HideInInspector]
    public Vector2 moveDir = Vector2.right;
    /// <summary>
    /// 上次移动的角度
    /// </summary>
    private Vector2 lastRotaDir = Vector2.right;
    /// <summary>
    /// 悬崖的高度，掉落的高度阈值
    /// </summary>
    private float cliffHeight = 0.1f;
    /// <summary>
    /// 掉落的距离
    /// </summary>
    private float dropDist;
    /// <summary>
    /// 是否调整完掉落后的方向
    /// </summary>
    private bool dropAdjustRota;
    /// <summary>
    /// 坦克剩余可位移
    /// </summary>
    [HideInInspector]
    public float leftMoveDist = 1f;
    /// <summary>
    /// 坦克水平位移角
    /// </summary>
    [HideInInspector]
    public float horizonalAngle = 0f;
    /// <summary>
    /// guide模式下，移动消耗
    /// </summary>
    [HideInInspector]
    public float guideModeMoveCost = 0f;

    /// <summary>
    /// Drives Update's dispatch. _beforeDropState holds the Still/Moving state to restore once a
    /// fall ends.
    /// </summary>
    private MoveState _moveState;
    private MoveState _beforeDropState;
    #endregion

    /// <summary>
    /// 开始掉落的位置
    /// </summary>
    private Vector2 dropBeginPos = Vector2.zero;
    /// <summary>
    /// 掉落开始的时间，用于计算坠落下降
    /// </summary>
    private float startDropTime = 0;
	
    /// <summary>
    /// touchRelative must be captured here before anything writes touchPos. Putting the tank on the
    /// ground waits until the end of the frame.
    /// </summary>
    void Start () {
        KBEngine.Event.registerOut("turnStart", this, "turnStart");
        KBEngine.Event.registerOut("turnEnd", this, "turnEnd");

        touchProbe = this.transform.FindChild("touch_point");
        body = this.transform.FindChild("body");

		//得到从触控点到现在坦克的相对位置
		this.touchRelative = this.transform.position - this.touchProbe.position;

        //坦克初始方向与初始方向相同
        if (this.transform.rotation.eulerAngles.y > 90)
        {
            this.SetForwardDir(false);
        }
        else
        {
            this.SetForwardDir(true);
        }

        this.DelayPutOnGround();
	}

    void OnDestroy() {
        KBEngine.Event.deregisterOut(this);
    }

    public void DelayPutOnGround() {
        StartCoroutine(this.DelayPutOnGroundCo());
    }

    IEnumerator DelayPutOnGroundCo() {
        yield return new WaitForEndOfFrame();
        PutOnGround();
    }
    /// <summary>
    /// Direction and state only change while Still or Moving. During Droping the value is ignored,
    /// so setCtrlBtnState is what records intent during a fall. Only a real state change notifies
    /// the player. A switch to Moving test-probes one frame's distance through checkMove, which
    /// also deducts that step's cost from leftMoveDist when it passes.
    /// </summary>
    private void SetMoveState(int value) {
        MoveState last = _moveState;
        if (_moveState == MoveState.Still || _moveState == MoveState.Moving) {
            if (value > 0) {
                 this.SetForwardDir(true);
            } else if(value < 0) {
                this.SetForwardDir(false);
            }
            if (value == 0) {
                _moveState = MoveState.Still;
            } else {
                _moveState = MoveState.Moving;
            }
        }
        if (player != null && last != _moveState) {
            if (_moveState == MoveState.Moving) {
                Vector2 newPos;
                Vector2 nextRota;
                float dist = player.getMoveSpeed() * Time.deltaTime;
                this.GetNextPosition(dist,out newPos,out nextRota);
                if (this.checkMove(newPos)) {
                    player.OnBeginMove();
                    KBEngine.Event.fireAll("moveStart");
                }
                else {
                    player.OnForbidMove();
                    KBEngine.Event.fireIn("moveForbid");
                }

            } else {
                player.OnEndMove();
                KBEngine.Event.fireAll("moveStop");
            }
        }
    }

    /// <summary>
    /// 设置手动控制坦克状态
    /// </summary>
    /// <param name="value"></param>
    public void setCtrlBtnState(int value) {
        // Read by checkDropEndState when the fall ends, to decide whether to resume moving.
        this._beforeDropState = (value == 0) ? MoveState.Still : MoveState.Moving ;
    }

    /// <summary>
    /// 把坦克体放到地面并调整角度
    /// </summary>
    private void PutOnGround() {
        Vector2 pos;
        Vector2 dir;
        float dist = 0;

        // A distance of 0 samples the ground under the current probe position.
        this.GetNextPosition(dist, out pos, out dir);
        // An obstacle result leaves the tank where it is.
        if (this.isObscale(pos)) {
            return;
        }

        // Rotation is applied before the position write so the body is tilted to the slope at the
        // new spot.
        if (this.CheckDrop(pos)) {
            this.BeginDrop(pos);
        } else {
            //转角度先转角度
            RotaToDir(dir);
            //然后位移
            this.touchPos = pos;
        }
    }

    /// <summary>
    /// The z component of the 3D cross product. Its sign tells whether b turns counterclockwise
    /// from a: (1,0)×(0,1) = 1, and (1,0)×(0,-1) = -1.
    /// </summary>
    private float Cross(Vector2 a, Vector2 b) {
        return a.x * b.y - a.y * b.x;
    }

    /// <summary>
    /// 设置初始方向
    /// </summary>
    public void SetForwardDir(bool forwardDir) {
        if (forwardDir) {
            moveDir = Vector2.right;
        } else {
            moveDir = Vector2.left;
        }
    }
    /// <summary>
    /// 根据当前方向和位移距离，得出此时的前方坐标
    /// </summary>
    private Vector2 GetForwardPosition(float dist) {
        // Facing left negates the distance, so GetScenePosition walks toward negative x.
        if(!IsMoveForward()) {
            dist = -dist;
        }
        return DestroyedObject.GetScenePosition(touchPos,dist);
    }

    /// <summary>
    /// 是否陡峭
    /// </summary>
    /// <param name="pos"></param>
    /// <returns></returns>
    private bool isSteep(Vector2 pos) {
        // Flags a vertical change of more than 0.05 from the current touch point. This is half of
        // cliffHeight, so a point can be too steep for smoothing without causing a drop.
        if (Mathf.Abs(pos.y - this.touchPos.y) > 0.05f) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 是否路障或者悬崖，根据角色本身判断即可
    /// </summary>
    /// <param name="pos"></param>
    /// <returns></returns>
    private bool isValid(Vector2 pos) {
        if (isCliffPos(pos) || isObscale(pos)) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 是否悬崖
    /// </summary>
    /// <param name="pos"></param>
    /// <returns></returns>
    private bool isCliffPos(Vector2 pos) {
        // A zero vector from the terrain lookup is treated as a cliff; isObscale treats
        // Vector2.one as an obstacle.
        return (pos == Vector2.zero) ? true : false;
    }

    /// <summary>
    /// 是否有障碍物
    /// </summary>
    /// <param name="pos"></param>
    /// <returns></returns>
    private bool isObscale(Vector2 pos) {
        return (pos == Vector2.one) ? true :false;
    }

    /// <summary>
    /// 返回下一个位置
    /// </summary>
    /// <param name="dist">移动距离</param>
    /// <param name="nextPos">下一个位置</param>
    /// <param name="rotaDir">旋转角度</param>
    private void GetNextPosition(float dist,out Vector2 nextPos, out Vector2 rotaDir) {
        // If the forward point is a cliff or obstacle, it is returned as is with the previous
        // slope. Otherwise position and slope are sampled separately. With dist 0.05, the position
        // samples sit at 0.06–0.08 and 0.02–0.04; the slope samples sit at 0.15–0.35 and -0.25 to
        // -0.05.
        Vector2 forwardPos = this.GetForwardPosition(dist);
        //先判断当前位置
        if (!this.isValid(forwardPos)) {
            nextPos = forwardPos;
            rotaDir = lastRotaDir;
        }
        else {
            float disInterval = 0.01f;
            //测试一个以forwardPos为中心的6个point的可行性

            Vector2 v1 = this.GetForwardPosition(dist + disInterval);
            Vector2 v2 = this.GetForwardPosition(dist + disInterval * 2);
            Vector2 v3 = this.GetForwardPosition(dist + disInterval * 3);

            Vector2 v4 = this.GetForwardPosition(dist - disInterval);
            Vector2 v5 = this.GetForwardPosition(dist - disInterval * 2);
            Vector2 v6 = this.GetForwardPosition(dist - disInterval * 3);

            //检验是否在范围左侧
            bool allValid = true;
            // Any invalid neighbour gives up on smoothing, and the raw forward point is used.
            if (!isValid(v1) || !isValid(v2) || !isValid(v3) ||
                !isValid(v4) || !isValid(v5) || !isValid(v6)) {
                allValid = false;
            }
            //先保证左右的点满足非悬崖，不陡峭
            if (allValid) {
                if (this.isSteep(v1) || this.isSteep(v2) || this.isSteep(v3) ||
                this.isSteep(v4) || this.isSteep(v5) || this.isSteep(v6)) {
                    allValid = false;
                }
            }
            if (allValid) {
                Vector2 posLeft = (v1 + v2 + v3) / 3;
                Vector2 posRight = (v4 + v5 + v6) / 3;
                // The midpoint of the two three-point means keeps the result centred on dist while
                // averaging out small bumps.
                nextPos = (posLeft + posRight) / 2;
            }
            else {
                nextPos = forwardPos;
            }
            

            float disInterval2 = 0.1f;
            //测试一个以forwardPos为中心的6个point的可行性
            Vector2 v7 = this.GetForwardPosition(dist + disInterval2);
            Vector2 v8 = this.GetForwardPosition(dist + disInterval2 * 2);
            Vector2 v9 = this.GetForwardPosition(dist + disInterval2 * 3);

            Vector2 v10 = this.GetForwardPosition(dist - disInterval2);
            Vector2 v11 = this.GetForwardPosition(dist - disInterval2 * 2);
            Vector2 v12 = this.GetForwardPosition(dist - disInterval2 * 3);

            // Invalid wide samples fall back to the forward point, which flattens that side of the
            // slope estimate instead of skewing it.
            if (!isValid(v7)) {
                v7 = forwardPos; 
            }
            if (!isValid(v8)) {
                v8 = forwardPos;
            }
            if (!isValid(v9)) {
                v9 = forwardPos;
            }
            if (!isValid(v10)) {
                v10 = forwardPos;
            }
            if (!isValid(v11)) {
                v11 = forwardPos;
            }
            if (!isValid(v12)) {
                v12 = forwardPos;
            }

            Vector2 otherLeft = (v7 + v8 + v9)/3;
            Vector2 otherRight = (v10 + v11 + v12)/3;
            // The normalized chord between the means of the far (+dist) and near (-dist) sample
            // groups. RotaToDir turns it into a tilt angle.
            rotaDir = (otherLeft - otherRight).normalized;
        }

        // Remembered so an invalid forward point can reuse the last slope.
        lastRotaDir = rotaDir;
    }

    /// <summary>
    /// 当前方向是否是向前方向
    /// </summary>
    /// <returns></returns>
    public bool IsMoveForward() {
        return moveDir == Vector2.right;
    }

    /// <summary>
    /// 是不是禁行位置
    /// </summary>
    /// <param name="pos"></param>
    private bool isForbidMovePos(Vector2 pos) {
        if (!isValid(pos)){
            return true;
        }
        //图片边界的判定
        if (CameraController.instance != null && CameraController.instance.isBorder(pos)){
            return true;
        }
        return false;
    }
    /// <summary>
    /// 检查是否要掉下去了
    /// </summary>
    /// <param name="pos"></param>
    /// <returns></returns>
    private bool CheckDrop(Vector2 pos){
        bool needDrop = false;
        Vector2 diff = pos - touchPos;
        // A drop starts on a cliff result or on a vertical jump of more than 0.1 in either
        // direction. For example, touch y 2.0 and next y 1.85 gives 0.15, which starts a fall.
        if (this.isCliffPos(pos) || Mathf.Abs(diff.y) > cliffHeight){
            needDrop = true;
        }
        return needDrop;
    }

    /// <summary>
    /// Cost is step length times a factor: guideModeMoveCost in guide mode, otherwise the tank's
    /// move-cost attribute. With a step of 0.02, a factor of 5 and leftMoveDist 1, the step costs
    /// 0.1 and leaves 0.9. A step costing more than what remains zeroes the budget and fails.
    /// </summary>
    private bool CheckMovePower(Vector2 pos){
        float leftPower = 0;
        if (RoomManager.instance.isGuideMode()) {
            leftPower = Vector2.Distance(touchPos,pos) * guideModeMoveCost;
        } else {
            leftPower = Vector2.Distance(touchPos, pos) * player.getTankAttribute(KBEngine.EnumTankAttribute.EnMoveCost);
        }

        if (leftPower > leftMoveDist){
            leftMoveDist = 0;
            return false;
        }
        leftMoveDist -= leftPower;
        return true;
    }

    private bool checkMove(Vector2 next) {
        // The checks run in this order, so power is only spent when the position and slope checks
        // pass.
        if (this.isForbidMovePos(next)) {
            return false;
        }
        if (!this.checkMoveAngle()) {
            return false;
        }
        if (!this.CheckMovePower(next)) {
            return false;
        }
        return true;
    }
    /// <summary>
    /// 检查爬坡，下坡角度
    /// </summary>
    /// <returns></returns>
    private bool checkMoveAngle() {
        float maxObscaleAngle = player.getTankAttribute(KBEngine.EnumTankAttribute.EnMaxObscaleAngle);
        // A limit of 0 disables the check. horizonalAngle is signed, so only angles at or above a
        // positive limit block movement.
        if (horizonalAngle >= maxObscaleAngle && maxObscaleAngle != 0){
            return false;
        }
        return true;
    }
    /// <summary>
    /// 前进一步
    /// </summary>
    public void MoveStep() {
        Vector2 nextPos;
        Vector2 nextRota;
        // The body is rotated before the drop check. A drop is tested before checkMove, so
        // stepping off an edge starts a fall without spending move budget.
        float moveDist = player.getMoveSpeed() * Time.deltaTime;
        this.GetNextPosition(moveDist, out nextPos, out nextRota);
        RotaToDir(nextRota);
        if (this.CheckDrop(nextPos)) {
            this.BeginDrop(nextPos);
        } else {
            if (!this.checkMove(nextPos)) {
                player.OnForbidMove();
                KBEngine.Event.fireIn("moveForbid");
                return;
            } else {
                // Called on every successful frame while moving, not just once.
                player.OnBeginMove();
                KBEngine.Event.fireAll("moveStart");
            }
            touchPos = nextPos;

            //引导关卡，第一关卡，抵达目的地结束引导
            if (RoomManager.instance.isGuideMode()) {
                float guidePos = 0f;
                if (GlobalConfig.instance != null) {
                    guidePos = GlobalConfig.instance.guidePos;
                }
                // The guide target is reached within 0.1 on x of guidePos (0 when no config
                // exists), and only in guide section 0.
                if (Mathf.Abs(touchPos.x - guidePos) <= 0.1f && 
                    GuideSectionManager.instance.curSection == 0) {
                    GuideSectionManager.instance.fireOutGuideEvent("guide_event_arrive_target");

                    KBEngine.Event.fireOut("cancelMove", player.playerID);
                }
            }
        }
    }
    
    private void RotaToDir(Vector2 dir) {
        // Signs the angle with the cross product, then flips it for the facing. Facing right with
        // dir (0.8, 0.6) gives +36.87. Facing left with dir (-0.8, 0.6) gives a cross of -0.6, and
        // -1 times face -1 also gives +36.87, applied under a 180 degree yaw.
        float face = this.IsMoveForward() ? 1 : -1;
        //计算角度
        float angle = Vector2.Angle(moveDir, dir) * Mathf.Sign(this.Cross(moveDir, dir)) * face;
        //转动角度
        Vector3 euler;
        euler = new Vector3();
        euler.x = 0;
        euler.y = this.IsMoveForward()? 0 : 180;
        euler.z = angle;
        horizonalAngle = angle;
        body.transform.rotation = Quaternion.Euler(euler);
    }
    /// <summary>
    /// 开始掉落
    /// </summary>
    /// <param name="destPos"></param>
    private void BeginDrop(Vector2 destPos){
        // A zero target (cliff) falls 30 units. DropStep kills the tank once the fall reaches 15,
        // so this default always ends in death.
        if (destPos == Vector2.zero){
            //默认掉落30
            destPos.x = this.touchPos.x;
            destPos.y = this.touchPos.y - 30f;
        }
        //设置坐标，方便地方面取值
        Vector3 pos3 = touchPos;
        pos3.x = destPos.x;
        touchPos = pos3;
        //计算掉落距离
        this.dropDist = touchPos.y - destPos.y;
        dropAdjustRota = false;
        startDropTime = Time.time;
        dropBeginPos = touchPos;
        // Remembered before overwriting, to be restored on landing by checkDropEndState.
        this._beforeDropState = _moveState;
        _moveState = MoveState.Droping;

        player.OnEndMove();
        KBEngine.Event.fireOut("dropBegin", player.playerID);
        if (dropBeginEvent != null) {
            dropBeginEvent(player.playerID,touchPos);
        }
    }

    /// <summary>
    /// 掉落到地面
    /// </summary>
    private void DropStep(){
        //S = 1/2gt^2
        float passTime = Time.time - startDropTime;
        // Free fall with g = 9.8: after 1 s the tank has fallen 4.9. The 15-unit limit is reached
        // after about 1.75 s. Death returns without raising any drop-end event.
        float realHeight = 0.5f * this.GetDropAccSpeed() * passTime * passTime;
        //如果掉落点已经够不了了，就是设计错误，假设掉落点不够，设置角色死亡
        bool changeRota = false;
        if (realHeight >= 15f) {
            TankController tank = GetComponent<TankController>();
            if (tank != null) {
                tank.die();
            }
            _moveState = MoveState.Still;
            _beforeDropState = MoveState.Still;
            return;
        }
        // Clamping to dropDist marks the landing frame.
        if (realHeight > this.dropDist){
            realHeight = this.dropDist;
            changeRota = true;
        }
        touchPos = new Vector2(dropBeginPos.x,dropBeginPos.y - realHeight);
        if (!changeRota){
            // Levels the body once at the start of the fall; an angle against moveDir itself is 0.
            if (!dropAdjustRota){
                RotaToDir(moveDir);
                dropAdjustRota = true;
            }
        }
        else{
            //如果掉落前是移动状态，落地后会继续进入移动状态
            this.checkDropEndState();
            this.adjustDropOnGround();
            player.OnEndMove();
            KBEngine.Event.fireOut("dropEnd", player.playerID);
            if (dropEndEvent != null) {
                dropEndEvent(player.playerID,touchPos);
            }
        }
    }

    /// <summary>
    /// 掉落结束之后再次调整下
    /// </summary>
    private void adjustDropOnGround() {
        Vector2 nextPos, nextRota;
        float moveDist = 0;
        this.GetNextPosition(moveDist, out nextPos, out nextRota);
        RotaToDir(nextRota);
        touchPos = nextPos;
    }

    /// <summary>
    /// 坠地状态，初始状态
    /// </summary>
    private void checkDropEndState() {
        // Only the locally controlled entity resumes moving after landing. Other tanks always come
        // down Still.
        if (player.playerID == KBEngine.KBEngineApp.app.entity_id) {
            if (this._beforeDropState == MoveState.Moving) {
                _moveState = MoveState.Moving;
            } else {
                _moveState = MoveState.Still;
            }
            this._beforeDropState = MoveState.Still;
        } else {
            _moveState = MoveState.Still;
        }
    }
    private float GetDropAccSpeed() {
        return 9.8f;
    }
    /// <summary>
    /// 每帧更新,根据当前状态判断是移动还是坠落
    /// </summary>
    void Update () {
        if (this._moveState == MoveState.Moving){
            this.MoveStep();
        }
        else if(this._moveState == MoveState.Droping){
            this.DropStep();
        }
	}

    /// <summary>
    /// Refills the move budget only for the main role whose id matches the event.
    /// </summary>
    public void turnStart(int id) {
        if (player == null || !player.IsMainRole() || player.playerID != id) {
            return;
        }
        leftMoveDist = player.getTankAttribute(KBEngine.EnumTankAttribute.EnMoveDist);
    }

    /// <summary>
    /// only mine!
    /// </summary>
    /// <param name="id"></param>
    public void turnEnd(int id) {
        if (RoomManager.instance.isGameOver) {
            return;
        }
        // Unity's overloaded equality makes this true for a destroyed component still receiving
        // events.
        if (this == null) {
            return;
        }
        if (player == null || !player.IsMainRole() || player.playerID != id) {
            return;
        }
        float maxMoveDist = player.getTankAttribute(KBEngine.EnumTankAttribute.EnMoveDist);
        // The used budget is scaled by 50 and sent on. For example, a max of 1 with 0.4 left gives
        // 0.6, which sends 30.
        var usedMoveDist = maxMoveDist - leftMoveDist;
        if (usedMoveDist < 0) {
            Debug.LogError("used move dist is error !!!! " + maxMoveDist + "  --  " + leftMoveDist);
            return;
        }
        KBEngine.Event.fireIn("addDelayValue", usedMoveDist * 50);
    }

    /// <summary>
    /// Sets the body directly; the next RotaToDir call overwrites it.
    /// </summary>
    public void setRotation(Vector3 angles) {
        body.eulerAngles = angles;
    }
    
    /// <summary>
    /// 调整空投时候的位置
    /// </summary>
    public void adjustTeleportPos() {
        // When the ground under the probe is unusable, casts down from 0.5 below the transform and
        // picks the highest valid touch point. If nothing is found, the zero result counts as a
        // cliff, so BeginDrop falls 30.
        Vector2 nextPos, nextRota;
        float moveDist = 0;
        this.GetNextPosition(moveDist, out nextPos, out nextRota);
        if (!isValid(nextPos)) {
            //向下检测地面，取最高的触地点作为掉落目标
            Vector2 dropTouchPos = Vector2.zero;
            Vector2 nextDropPos = (Vector2)this.transform.position + new Vector2(0, -0.5f);
            var hits = Physics2D.RaycastAll(nextDropPos, new UnityEngine.Vector2(0f, -1f), 
                1000f, 1 << LayerMask.NameToLayer("Terrian"));
            foreach (var hit in hits) {
                if (hit.collider == null || hit.collider.GetComponent<DestroyedObject>() == null) {
                    continue;
                }
                DestroyedObject ground = hit.collider.GetComponent<DestroyedObject>();
                var newPos = ground.getTouchPoint(hit.point);
                if (newPos == Vector2.zero) {
                    continue;
                }
                // Zero doubles as "none found yet", so the first valid hit always replaces it.
                if (dropTouchPos == Vector2.zero || dropTouchPos.y < newPos.y) {
                    dropTouchPos = newPos;
                }
            }
            if (CheckDrop(dropTouchPos)){
                BeginDrop(dropTouchPos);
            }
        } else {
            RotaToDir(nextRota);
            touchPos = nextPos;
        }
    }
}
