/*
 * Handles a lost server connection by retrying the base-app login up to three times, then falling
 * back to the login state. A disconnect sets isTrying and starts tryReconnect, which shows a
 * reconnect panel, waits three seconds of real time and fires reLoginBaseapp. onConnectStatus then
 * either finishes the recovery or starts another attempt. Success resets the counter, hides the
 * loading UI and notifies the room object for the current game state. Being kicked, or a failed
 * base-app re-login, sends the game straight to the login state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using KBEngine;
using Event = KBEngine.Event;

public class ConnectionManager : MonoBehaviour 
{
    private const byte reConnectLimitTimes = 3;
    private const byte reConnectInterval = 3;
    public static ConnectionManager instance;
    private byte tryTimes;
    private bool isTrying;
    private GameObject reconnectTipGO;
       
    private void Awake()
    {
        instance = this;
    }

	void Start () 
    {
        Event.registerOut("onKicked", this, "onKicked");
        Event.registerOut("onDisableConnect",this, "onDisableConnect");
        Event.registerOut("onConnectStatus",this, "onConnectStatus");
        Event.registerOut("onLoginSuccessfully",this, "onLoginSuccessfully");
        Event.registerOut("onReLoginBaseappFailed", this, "onReLoginBaseappFailed");
    }
	
	void OnDestroy () 
    {
        Event.deregisterOut(this);
	}

    public void onConnectStatus(bool success)
	{
        // Status reports are ignored unless a reconnect is in progress.
        if (isTrying)
        {
            Debug.Log("连接状态： " + success);
            if (success)
            {
                reconnectSucceed();
            }
            else
            {
                StartCoroutine(tryReconnect());
            }
        }
    }
    
    public void onDisableConnect()
    {
        Debug.Log("onDisableConnect，连接断开！！！");
        // A second disconnect during an attempt resets the counter and stops trying without
        // scheduling another attempt.
        if (isTrying)
        {
            Debug.Log("还在尝试连接呢，怎么又断开了？");
            reset();
            return;
        }
        isTrying = true;
        StartCoroutine(tryReconnect());
	}

    public void onKicked(UInt16 failedcode)
    {
        Debug.Log("onKicked , 被踢出服务器");
        GameStateManager.instance.changeState(GameState.Login);
    }

    public void onLoginSuccessfully()
    {
        GameStateManager.instance.onLoginSuccessfully();
    }
    //重新登录baseapp失败，服务器account entity已销毁
    public void onReLoginBaseappFailed(UInt16 failCode)
    {
        Debug.Log("重新登陆失败！");
        reset();
        GameStateManager.instance.changeState(GameState.Login);
    }
        
    IEnumerator tryReconnect()
    {
        // Trace: attempts raise tryTimes to 1, 2 and 3; the next call sees 3 and gives up, so
        // three re-logins are tried.
        if (tryTimes >= reConnectLimitTimes)
        {
            reconnectFailed();
            yield break;
        }
        // The panel is loaded once and kept across scene loads. Its first show happens in the load
        // callback, which may run after the wait below has begun.
        if (reconnectTipGO == null)
        {
            ResourceLoader.loadUIResource("ReconnectPanel", (GameObject go) =>
            {
                DontDestroyOnLoad(go);
                reconnectTipGO = go;
                showReconnectTipGO();
            });
        }
        else
        {
            showReconnectTipGO();
        }
        float timer = Time.realtimeSinceStartup;
        // realtimeSinceStartup keeps the wait unaffected by Time.timeScale.
        while (Time.realtimeSinceStartup - timer < reConnectInterval)
        {
            yield return null;
        }
        reconnect();
    }

    private void reconnect()
    {
        tryTimes++;
        print(string.Format("第[ {0} ]次重连", tryTimes));
        Event.fireIn("reLoginBaseapp");
    }

    private void reconnectSucceed()
    {
        reset();
        Event.fireOut("hideLoading");
        switch (GameStateManager.instance.currentState)
        {
            case GameState.Start:
                RoomInfoMgr.Instance.reconnectSucceed();
                break;
            case GameState.Gaming:
                RoomManager.instance.reconnectSucceed();
                break;
            default:
                break;
        }
    }

    private void reconnectFailed()
    {
        reset();
        GameStateManager.instance.changeState(GameState.Login);
    }

    private void reset()
    {
        tryTimes = 0;
        isTrying = false;
        // The panel is hidden and detached from the UI root but kept for later attempts.
        if (reconnectTipGO != null)
        {
            reconnectTipGO.SetActive(false);
            reconnectTipGO.transform.SetParent(null);
        }
    }

    private void showReconnectTipGO()
    {
        // Parents the panel under the cover UI root and zeroes its offsets so it stretches over
        // the whole root.
        reconnectTipGO.transform.SetParent(UIManager.instance.getCoverUIRoot());
        reconnectTipGO.transform.localPosition = Vector3.zero;
        reconnectTipGO.transform.localScale = Vector3.one;
        (reconnectTipGO.transform as RectTransform).offsetMax = Vector2.zero;
        (reconnectTipGO.transform as RectTransform).offsetMin = Vector2.zero;
        reconnectTipGO.SetActive(true);       // 正在重新连接
    }
}
