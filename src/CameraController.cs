/*
 * Moves the 2D main camera in response to KBEngine events registered in Awake. It pans across
 * tanks at the introduction, pans at turn start (to a new pillar first), follows a moving tank, a
 * bullet or item use, and handles free mouse dragging. Every move goes through setCameraPos, which
 * clamps the view inside the terrain size read in Start. When dragMode is on, LateUpdate either
 * follows followTarget or drags; in every case it then calls each background refresh so
 * backgrounds see the final camera position. The pan coroutines turn dragMode off and back on.
 * onBalanceResult sets lockCamera, which this class never clears.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CameraController : MonoBehaviour
{
    public static CameraController instance;
    /// <summary>
    /// Gates all per-frame movement in LateUpdate; while false, a follow target is stored but not
    /// tracked.
    /// </summary>
    [HideInInspector] public bool dragMode = false;
    /// <summary>
    /// Catch-up speed for following; 0 means snap to the target every frame.
    /// </summary>
    float followSpeed = 0.1f;
    Transform followTarget = null;
    /// <summary>
    /// Lets the next bulletEject take over the camera even while a follow target is set; that
    /// bulletEject clears it.
    /// </summary>
    bool isPowerPressFollow = false; //虽然不是跟随体移动，但是仍然需要跟随
    Vector2 sceneSize;
    /// <summary>
    /// Vector3.zero means no pillar, so a pillar exactly at the origin would not get its pan.
    /// </summary>
    Vector3 pillarPos = Vector3.zero;
    /// <summary>
    /// World units per screen pixel on x and y, measured when a drag begins.
    /// </summary>
    Vector3 relativeDist;
    Vector3 oldMousePos;
    /// <summary>
    /// Vector3.zero marks that no drag is in progress; drag moves are skipped while it is zero.
    /// </summary>
    Vector3 oldCameraPos;
    bool lockCamera = false;
    Coroutine turnCo;
    /// <summary>
    /// Player ID whose turn pan was started; null after that turn ends.
    /// </summary>
    int? curTurnID;

    void Awake()
    {
        instance = this;
        // Handlers are found by these names, so renaming a public handler breaks its event.
        KBEngine.Event.registerOut("onIntroduce", this, "onIntroduce");
        KBEngine.Event.registerOut("inTurn", this, "inTurn");
        KBEngine.Event.registerOut("moveStart", this, "moveStart");
        KBEngine.Event.registerOut("moveStop", this, "moveStop");
        KBEngine.Event.registerOut("dropBegin", this, "dropBegin");
        KBEngine.Event.registerOut("dropEnd", this, "dropEnd");
        KBEngine.Event.registerOut("bulletEject", this, "bulletEject");
        KBEngine.Event.registerOut("bulletDestroy", this, "bulletDestroy");
        KBEngine.Event.registerOut("powerButtonPressed", this, "powerButtonPressed");
        KBEngine.Event.registerOut("onBalanceResult", this, "onBalanceResult");
        KBEngine.Event.registerOut("onGeneratePillar", this, "onGeneratePillar");
        KBEngine.Event.registerOut("useItem", this, "useItem");
        KBEngine.Event.registerOut("onRefreshDragMode", this, "onRefreshDragMode");

        // A half-height of 4 world units; the drag limits below are derived from it.
        GetComponent<Camera>().orthographicSize = 4;
    }

    void OnDestroy()
    {
        if (RoomManager.instance != null)
        {
            // Clears the whole background callback list, including entries added by other objects.
            RoomManager.instance.updateBackGround.Clear();
        }
        KBEngine.Event.deregisterOut(this);
    }

    // Use this for initialization
    void Start()
    {
        // The scene size feeds the clamp limits, isPosOutSight and isBorder.
        sceneSize.x = SceneInfo.instance.terrainWidth;
        sceneSize.y = SceneInfo.instance.terrainHeight;

    }

    public void onIntroduce(List<object> rounders)
    {
        List<Transform> points = new List<Transform>();
        foreach (var rounderId in rounders)
        {
            int playerId = (int)rounderId;
            TankController tank;
            // Unknown IDs are logged and skipped, so the tour visits only tanks present in the
            // room.
            if (!RoomManager.instance.players.TryGetValue(playerId, out tank))
            {
                Debug.LogError("error tank id ");
                continue;
            }
            points.Add(tank.transform);
        }
        // Dragging and following stay off for the tour; turnStaring turns dragMode back on later.
        dragMode = false;
        StartCoroutine(introducing(points));
    }

    public void inTurn(int id, bool inTurn)
    {
        if (RoomManager.instance.isGameOver)
        {
            return;
        }
        if(GameStateManager.instance.currentState != GameState.Gaming)
        {
            return;
        }
        // Drops any drag anchor so that a press held across the turn change does not resume
        // dragging.
        resetOldCameraPos();

        if (!inTurn)
        {
            // turnEnd fires for every player, but the follow target is cleared only for the local
            // player.
            KBEngine.Event.fireOut("turnEnd", id);
            if (id == KBEngine.KBEngineApp.app.entity_id)
            {
                follow(null, 0);
            }
            if (turnCo != null)
            {
                // Stopping the pending pan keeps a finished turn from later firing turnStart.
                StopCoroutine(turnCo);
                turnCo = null;
            }
            curTurnID = null;
        }else
        {
            TankController tank;
            if (!RoomManager.instance.players.TryGetValue(id, out tank))
            {
                return;
            }
            turnCo = StartCoroutine(turnStaring(tank.transform, id));
            curTurnID = id;
        }
    }

    IEnumerator introducing(List<Transform> points)
    {
        if (points.Count == 0)
        {
            yield break;
        }
        // Waits 0.5 s, then visits the tanks front to back, 0.3 s of travel each plus a 1 s hold.
        yield return new WaitForSeconds(0.5f);
        while (points.Count != 0)
        {
            Vector2 target = points[0].position;
            points.RemoveAt(0);
            float duration = 0.3f;
            float dist = Vector2.Distance(getCameraPos(), target);
            // Speed is chosen so each pan lasts 0.3 s: a distance of 6 gives 20 units per second.
            float moveSpeed = dist / duration;
            Vector2 dir = (target - (Vector2)getCameraPos()).normalized;
            while (true)
            {
                if (duration > Time.deltaTime)
                {
                    duration -= Time.deltaTime;
                    setCameraPos(getCameraPos() + dir * Time.deltaTime * moveSpeed);
                    yield return null;
                }
                else
                {
                    // The last step uses only the remaining time, so total travel equals the
                    // distance instead of overshooting; clamping can stop it short at an edge.
                    setCameraPos(getCameraPos() + dir * duration * moveSpeed);
                    yield return new WaitForSeconds(1f);
                    break;
                }
            }
        }
        KBEngine.Event.fireIn("introduceEnd");
    }

    IEnumerator turnStaring(Transform target, int id)
    {
        //等一下看看有没有桥
        yield return new WaitForSeconds(0.1f);

        float duration = 0.0f;
        float dist = 0;
        float moveSpeed = 0;
        Vector2 dir = Vector2.zero;        
        if(pillarPos != Vector3.zero)
        {
            //有桥首先看桥
            // Dragging and following stay off during the pillar pan and hold as well.
            dragMode = false;
            duration = 0.2f;
            dist = Vector2.Distance(getCameraPos(), pillarPos);
            moveSpeed = dist / duration;
            dir = ((Vector2)pillarPos - getCameraPos()).normalized;
            while (true)
            {
                if (duration > Time.deltaTime)
                {
                    duration -= Time.deltaTime;
                    setCameraPos(getCameraPos() + dir * Time.deltaTime * moveSpeed);
                    yield return null;
                }
                else
                {
                    setCameraPos(getCameraPos() + dir * duration * moveSpeed);
                    break;
                }
            }

            // Holds on the pillar for one second, counted down in frame time.
            duration = 1.0f;
            while (true)
            {
                if (duration > Time.deltaTime)
                {
                    duration -= Time.deltaTime;
                    yield return null;
                }
                else
                {
                    break;
                }
            }
            // Cleared so that the next turn does not pan to the same pillar.
            pillarPos = Vector3.zero;
        }
        duration = 0.3f;
        dist = Vector2.Distance(getCameraPos(), target.position);
        moveSpeed = dist / duration;
        // Direction and speed come from the tank's position when the pan starts; later tank
        // movement is not tracked during it.
        dir = (((Vector2)target.position) - (Vector2)getCameraPos()).normalized;
        dragMode = false;
        KBEngine.Event.fireOut("turnStartMoveBegin", id);

        //镜头移动速度，取决于目标和镜头之间的距离
        while (true)
        {
            if (duration > Time.deltaTime)
            {
                duration -= Time.deltaTime;
                setCameraPos(getCameraPos() + dir * Time.deltaTime * moveSpeed);
                yield return null;
            }
            else
            {
                setCameraPos(getCameraPos() + dir * duration * moveSpeed);
                break;
            }
        }

        KBEngine.Event.fireOut("turnStartMoveEnd", id);
        yield return new WaitForSeconds(0.5f);
        KBEngine.Event.fireOut("turnStart", id);
        if (id == KBEngine.KBEngineApp.app.entity_id)
        {
            // Control starts only when the turn belongs to the local player.
            KBEngine.Event.fireIn("turnControlStart");
        }
        // Re-enables dragging and following only after the whole pan sequence.
        dragMode = true;

    }
    void setCameraPos(Vector2 pos)
    {
        // z is pinned at -10 and x and y are clamped.
        transform.position = AdjustCameraPos(new Vector3(pos.x, pos.y, -10f));
    }
    Vector2 getCameraPos()
    {
        return transform.position;
    }
    float GetWidthDragLimit()
    {
        // With terrain width 20, size 4 and aspect 1.5, the limit is 10 - 6 = 4, so x stays within
        // [-4, 4]; a view wider than the scene gives 0 and centres it.
        var widthLimit = sceneSize.x / 2 - Camera.main.orthographicSize * Camera.main.aspect;
        widthLimit = widthLimit > 0 ? widthLimit : 0;
        return widthLimit;
    }

    float GetHeightDragLimit()
    {
        // The same limit vertically, without the aspect: height 12 with size 4 keeps y within [-2,
        // 2].
        var heightLimit = sceneSize.y / 2 - Camera.main.orthographicSize;
        heightLimit = heightLimit > 0 ? heightLimit : 0;
        return heightLimit;
    }

    Vector3 AdjustCameraPos(Vector3 pos)
    {
        var widthLimit = this.GetWidthDragLimit();
        pos.x = pos.x > widthLimit ? (widthLimit) : pos.x;
        pos.x = pos.x < -widthLimit ? (-widthLimit) : pos.x;

        var heightLimit = this.GetHeightDragLimit();
        pos.y = pos.y > heightLimit ? (heightLimit) : pos.y;
        pos.y = pos.y < -heightLimit ? (-heightLimit) : pos.y;

        return pos;
    }


    public void moveStart()
    {
        startMove();
    }

    void startMove()
    {
        var mainRole = RoomManager.instance.getMainRole();
        if(mainRole == null)
        {
            return;
        }
        // Follows the local tank with a 0.1 s catch-up, but does nothing without a main role.
        follow(mainRole.transform, 0.1f);
    }

    void stopMove()
    {
        follow(null, 0);
    }

    public void useItem(string itemPos)
    {
        StartCoroutine(useIteming());
    }

    IEnumerator useIteming()
    {
        // Follows for 0.5 s, then releases only if the main role is still the target, so a bullet
        // follow that started meanwhile is kept.
        follow(RoomManager.instance.getMainRole().transform, 0.3f);
        yield return new WaitForSeconds(0.5f);
        if (followTarget == RoomManager.instance.getMainRole().transform)
        {
            follow(null, 0);
        }
    }

    public void moveStop()
    {
        stopMove();
    }

    public void dropBegin(int playerID)
    {
        // Only the local player's drops move the camera.
        if(playerID != KBEngine.KBEngineApp.app.entity_id)
        {
            return;
        }
        startMove();
    }

    public void dropEnd(int playerID)
    {
        if (playerID != KBEngine.KBEngineApp.app.entity_id)
        {
            return;
        }
        stopMove();
    }

    public void powerButtonPressed()
    {
        isPowerPressFollow = true;
        follow(RoomManager.instance.getMainRole().transform, 0.3f);
    }

    /// <summary>
    /// Sets the override flag without changing the current target.
    /// </summary>
    public void setButtonPressed()
    {
        isPowerPressFollow = true;
    }

    public void onRefreshDragMode(bool mode)
    {
        dragMode = mode;
    }

    public void bulletEject(GameObject bullet)
    {
        if (bullet == null)
        {
            return;
        }
        //当镜头有跟随体时候，子弹不追尾
        if(followTarget != null && !isPowerPressFollow)
        {
            return;
        }
        isPowerPressFollow = false;
        resetOldCameraPos();
        // No delay, so the camera snaps to the bullet every frame.
        follow(bullet.transform);
    }

    public void bulletDestroy()
    {
        follow(null);
    }

    public void follow(Transform trans, float delay = 0)
    {
        if (trans == null)
        {
            resetOldCameraPos();
            followTarget = null;
        }
        else
        {
            // When locked, new targets are ignored, but clearing the target still works.
            if (lockCamera)
            {
                return;
            }
            
            // Speed is distance over delay; because following moves at twice that speed, a still
            // target is reached in about delay/2. A gap of 3 with delay 0.1 gives speed 30 and
            // arrival in 0.05 s. Gaps under 0.1 snap.
            if (delay != 0)
            {
                Vector2 dir = ((Vector2)trans.position - getCameraPos());
                float dist = dir.magnitude;
                if (dist < 0.1)
                {
                    followSpeed = 0;
                }
                else
                {
                    dir = dir.normalized;
                    followSpeed = dist / delay;
                }
            }
            else
            {
                followSpeed = 0;
            }
            followTarget = trans;
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    void LateUpdate()//Update after each object's Update 
    {
        if (dragMode)
        {
            if (followTarget != null)
            {
                following();
            }
            else
            {
                dragCameraPosition();
            }
        }
        if (RoomManager.instance != null)
        {
            // Background refreshes run every frame, even with dragMode off; delegates with a null
            // Target are skipped.
            foreach(var func in RoomManager.instance.updateBackGround)
            {
                if(func != null && func.Target != null)
                {
                    func();
                }
            }
        }
    }

    void FixedUpdate()//has a fixed time len to run once
    {
    }

    //跟随体逻辑
    void following()
    {
        if (lockCamera)
        {
            return;
        }

        if (followSpeed == 0)
        {
            setCameraPos(followTarget.position);
        }
        else
        {
            Vector2 dir = ((Vector2)followTarget.position - getCameraPos());
            float dist = dir.magnitude;
            // The step is doubled from followSpeed.
            float moveDist = Time.deltaTime * followSpeed * 2;
            if (moveDist > dist)
            {
                // On the last step the camera snaps and switches to snap mode for the rest of the
                // follow.
                followSpeed = 0;
                setCameraPos(followTarget.position);
            }
            else
            {
                setCameraPos(getCameraPos() + dir.normalized * moveDist);
            }
        }
    }

    //拖拽镜头逻辑
    void dragCameraPosition()
    {
        if (lockCamera)
        {
            return;
        }
        // Dragging is disabled in guide mode.
        if (RoomManager.instance.isGuideMode())
        {
            return;
        }       
        if (Input.GetMouseButtonDown(0))
        {
            Vector3 pointerWorldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // Projects a one-pixel diagonal offset to get the world size of a pixel on each axis.
            Vector3 nextPixelWorldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition+new Vector3(1,1,0));
            relativeDist = nextPixelWorldPos - pointerWorldPos;
            oldMousePos = Input.mousePosition;
            oldCameraPos = transform.position;
        }
        else if (Input.GetMouseButton(0))
        {
            // Without an anchor, for example after inTurn reset it mid-press, holding does nothing
            // until the next press.
            if (oldCameraPos != Vector3.zero)
            {
                Vector2 delta = (Vector2)(Input.mousePosition - oldMousePos);
                var worldDelta = new Vector2(delta.x * relativeDist.x, delta.y * relativeDist.y);
                // Subtracting makes the scene follow the pointer: dragging 100 px right at 0.02
                // units/px moves the camera 2 units left.
                Vector3 newPos = oldCameraPos - new Vector3(worldDelta.x, worldDelta.y, 0);
                newPos = AdjustCameraPos(newPos);
                setCameraPos(newPos);
            }
        }
        else if(Input.GetMouseButtonUp(0))
        {
            resetOldCameraPos();
        }
    }

    void resetOldCameraPos()
    {
        oldCameraPos = Vector3.zero;
    }

    public bool isPosOutSight(Vector3 curPos)
    {
        // The zero vector is treated as out of sight.
        if(curPos == Vector3.zero)
        {
            return true;
        }
        float w = sceneSize.x / 2;
        float h = sceneSize.y / 2;
        // && binds tighter than ||. A point is out when |x| exceeds half the width or y is below
        // -h; points above the top count as visible. With w = 10 and h = 5, (0, 8) is in and (0,
        // -6) is out.
        if (Mathf.Abs(curPos.x) > w || curPos.y < 0 && Mathf.Abs(curPos.y) > h)
        {
            return true;
        }
        return false;
    }

    public bool isBorder(Vector3 curPos)
    {
        float w = sceneSize.x / 2 ;        
        // True within 0.3 of either side edge: with w = 10, |x| must fall between 9.7 and 10.3.
        if (Mathf.Abs(Mathf.Abs(curPos.x) - w)<0.3f)
        {
            return true;
        }
        return false;

    }
    public Vector3 getCameraPosition()
    {
        return transform.position;
    }

    public void onBalanceResult(bool isWin, List<object> result)
    {
        follow(null,0);
        lockCamera = true;
    }

    public void onGeneratePillar(Vector3 pos)
    {
        // Read and cleared by the next turnStaring.
        pillarPos = pos;
    }

    public void cameraSizeScale(float desSize, float duration)
    {
        StartCoroutine(cameraSizeScaleImp(desSize, duration));
    }

    IEnumerator cameraSizeScaleImp(float desSize, float duration)
    {
        // Changes the size linearly; the final frame sets desSize exactly, and a duration of 0
        // applies it at once.
        float sizeChange = desSize - Camera.main.orthographicSize;
        if(duration == 0)
        {
            Camera.main.orthographicSize = desSize;
        }
        else
        {
            float speed = sizeChange / duration;             
            while (true)
            {
                if (duration > Time.deltaTime)
                {
                    duration -= Time.deltaTime;
                    Camera.main.orthographicSize += (Time.deltaTime * speed);
                    yield return null;
                }
                else
                {
                    Camera.main.orthographicSize = desSize;
                    break;
                }
            }
        }        
        // Re-clamps because the drag limits depend on the new orthographic size.
        transform.position = AdjustCameraPos(transform.position);
    }
}
