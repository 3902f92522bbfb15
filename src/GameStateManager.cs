/*
 * Runs a state machine over the client's game phases. Start creates one state object per GameState
 * and enters Init. changeState calls onLeave on the current state, records it in preState and
 * calls onEnter on the new one, and Update forwards each frame to the active state. onIntoRoom
 * stores the scene name that GameInit loads and switches to Gaming.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
public class GameStateManager : MonoBehaviour
{
    public static GameStateManager instance;

    [HideInInspector]
    public bool isDownLoadNewVersion;   // 是否下载新版客户端，防止重连时候影响下次操作
    [HideInInspector]
    public int playerNum;
    [HideInInspector]
    public string guideSceneName;

    [HideInInspector]
    public string statusMsg = string.Empty;
    [HideInInspector]
    public string randomSceneName = string.Empty;

    private GameStateBase[] states;
    private GameStateBase currentStateBase;
    public GameState preState;

    public GameState currentState
    {
        get { return currentStateBase.state; }
    }

    void Start()
    {
        // A second instance only logs an error and then takes over the static reference.
        if (instance != null)
        {
            Debug.LogError("only one instance !");
        }

        instance = this;
        initStates();
        installEvent();
    }

    void initStates()
    {
        // changeState indexes this array by (int)GameState, so the entries must follow the enum's
        // order.
        states = new GameStateBase[]
        {
            new GameStateInit(this,GameState.Init),
            new GameStateLogin(this,GameState.Login),
            new GameStateStart(this,GameState.Start),
            new GameStateGaming(this,GameState.Gaming),
            new GameStateFail(this,GameState.Fail),
        };

        changeState(GameState.Init);
    }

    // 状态变化
    public void changeState(GameState state)
    {
        // Requesting the current state again does nothing, so onEnter is not re-run.
        GameStateBase newState = states[(int)state];
        // 状态没有发生变化
        if (newState == currentStateBase)
        {
            return;
        }
        // 先退出当前状态
        if (currentStateBase != null)
        {
            currentStateBase.onLeave();
            preState = currentStateBase.state;
        }

        // 再进入新状态
        if (newState != null)
        {
            // currentStateBase is assigned only after onEnter, so during onLeave and onEnter
            // currentState still reports the previous state.
            newState.onEnter();
        }

        // 更新状态
        currentStateBase = newState;
    }

    void installEvent()
    {
        KBEngine.Event.registerOut("onIntoRoom", this, "onIntoRoom");
    }

    void OnDestroy()
    {
        KBEngine.Event.deregisterOut(this);
    }

    public void onLoginSuccessfully()
    {
        StartCoroutine(loadGuideManagerPerfab());
    }
    IEnumerator loadGuideManagerPerfab()
    {
        // The guide prefab is loaded only in guide mode and kept across scene loads.
        if (RoomManager.instance.isGuideMode())
        {
            ResourceLoader res = new ResourceLoader("Art/Prefabs/guide/GuideSection.prefab", typeof(GameObject));
            yield return res;
            GameObject guide = (GameObject)res.resource;
            DontDestroyOnLoad(guide);
        }
    }
    void Update()
    {
        if (currentStateBase != null)
        {
            currentStateBase.onUpdate();
        }
    }

    public void onIntoRoom(string sceneName, int playerNum, int turnTime)
    {
        Debug.Log("onIntoRoom sceneName:" + sceneName);
        randomSceneName = sceneName;
        // Room data is set on RoomManager before Gaming is entered, so the new state's onEnter can
        // already read it.
        RoomManager.instance.leftPlayerNum = playerNum;
        RoomManager.instance.turnTime = turnTime;
        changeState(GameState.Gaming);
    }
}
