/*
 * Bootstraps the game: on Start it registers itself as the shared instance, keeps every non-camera
 * scene object alive across scene loads, and attaches the manager components in a fixed order. It
 * then runs a coroutine that waits for resource and table loading before switching to the login
 * state. During play, LateUpdate turns the Escape key into a quit confirmation dialog unless a
 * guard condition blocks it.
 */
using UnityEngine;
using System.Collections;

public class Global : MonoBehaviour
{
    public static Global instance;

    void Start()
    {
        instance = this;

        gameObject.AddComponent<InGameLog>();
        InitAnySDK.getInstance();


		// Runs before the managers are added, so it covers the objects already in the scene, this
		// one included; cameras are left to be destroyed on scene change.
		Object[] objs = GameObject.FindObjectsOfType(typeof(GameObject));
		foreach (GameObject go in objs)
		{
			if (go.GetComponent<Camera>() == null)
			{
				DontDestroyOnLoad(go);
			}
		}

        gameObject.AddComponent<StatisticsManager>();
        gameObject.AddComponent<ResourceManager>();
        gameObject.AddComponent<TableDataManager>();
        gameObject.AddComponent<GameStateManager>();
        gameObject.AddComponent<Voice>();
        gameObject.AddComponent<RoomManager>();
        gameObject.AddComponent<RoomInfoMgr>();
        gameObject.AddComponent<ChatFriendManager>();
        gameObject.AddComponent<TaskInfoMgr>();
        gameObject.AddComponent<PlayerInfoMgr>();
        gameObject.AddComponent<UIManager>();
        gameObject.AddComponent<ResourceHelper>();
        gameObject.AddComponent<AnySDKPayPlugin>();
        gameObject.AddComponent<MsgboxManager>();
        gameObject.AddComponent<ConnectionManager>();
        initBugFly();
        StartCoroutine(init());
        Application.targetFrameRate = 30;

        
    }

    private IEnumerator init()
    {
        // Table loading starts only after resources finish, and the login state is entered only
        // after both.
        yield return StartCoroutine(ResourceManager.instance.init());
        yield return StartCoroutine(TableDataManager.instance.init());
        startUp();
    }

    private void initBugFly()
    {
        BuglyAgent.ConfigDebugMode(true);
        BuglyAgent.InitWithAppId("YOUR_BUGLY_APP_ID");
        BuglyAgent.EnableExceptionHandler();
    }

    private void startUp()
    {
		GameStateManager.instance.changeState(GameState.Login);
    }

    // Update is called once per frame
    void LateUpdate()
    {
        // Each guard returns silently: no dialog on the login screen, none while the cover UI's
        // loading child is visible, and none while any needed manager is missing.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (GameStateManager.instance == null)
            {
                return;
            }
            if (GameStateManager.instance.currentState == GameState.Login)
            {
                return;
            }
            if (UIManager.instance == null)
            {
                return;
            }
            if (UIManager.instance.getCoverUIRoot() == null)
            {
                return;
            }
            Transform t = UIManager.instance.getCoverUIRoot().FindChild("loading");
            if (t != null && t.gameObject.activeInHierarchy)
            {
                return;
            }

            if (MsgboxManager.instance == null)
            {
                return;
            }

            MsgboxManager.instance.setMsgboxInfo(LocalUtil.getText("Common.YesOrNo"), 
                LocalUtil.getText("Common.Tip"), 
                LocalUtil.getText("Common.EscGame"), 
                () => 
                {
                    Application.Quit();
                }, null);
        }
    }

}
