using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// One stage of the game; GameStateManager keeps one per GameState and calls onLeave on the old one
/// before onEnter on the new one. The stages that had a scene of their own (Login, Start, Gaming)
/// do what loading that scene did: enterScene creates the scene's init component and tells
/// ResourceHelper, leaveScene removes the init object and the stage's panels under gui_root.
/// </summary>
public abstract class GameStateBase
{
    protected GameStateManager manager;
    private GameState m_state;
    private GameObject initObject;
    private HashSet<GameObject> sceneRootsBefore;

    public GameState state
    {
        get { return m_state; }
    }

    public GameStateBase(GameStateManager manager, GameState state)
    {
        this.manager = manager;
        this.m_state = state;
    }

    public virtual void onEnter()
    {
    }

    public virtual void onLeave()
    {
    }

    public virtual void onUpdate()
    {
    }

    protected void enterScene<T>() where T : Component
    {
        sceneRootsBefore = new HashSet<GameObject>(SceneManager.GetActiveScene().GetRootGameObjects());
        ResourceHelper.instance.onSceneEnter(state);
        initObject = new GameObject(typeof(T).Name);
        initObject.AddComponent<T>();
    }

    // 离开场景：通知资源，删除初始化物体和本阶段的界面（cover层保留）
    protected void leaveScene()
    {
        ResourceHelper.instance.onSceneLeave(state);
        if (initObject != null)
        {
            Object.Destroy(initObject);
            initObject = null;
        }
        // The tips are destroyed with the tip layer, so UIManager forgets them.
        UIManager.instance.clearTip();
        foreach (Transform layer in getStageLayers())
        {
            // Detached first, so a panel lookup made before the end of the frame finds only the
            // next stage's panels.
            for (int i = layer.childCount - 1; i >= 0; i--)
            {
                Transform child = layer.GetChild(i);
                child.SetParent(null, false);
                Object.Destroy(child.gameObject);
            }
        }
    }

    // 删除本阶段创建的场景物体（地图、坦克、子弹、特效）；DontDestroyOnLoad的物体不在场景中
    protected void destroySceneObjects()
    {
        if (sceneRootsBefore == null)
        {
            return;
        }
        foreach (GameObject go in SceneManager.GetActiveScene().GetRootGameObjects())
        {
            if (!sceneRootsBefore.Contains(go))
            {
                Object.Destroy(go);
            }
        }
        sceneRootsBefore = null;
    }

    protected void showUIRoots()
    {
        foreach (Transform layer in getStageLayers())
        {
            layer.gameObject.SetActive(true);
        }
    }

    // base, main, tip层；隐藏的层用GameObject.Find找不到，所以从gui_root下找
    private List<Transform> getStageLayers()
    {
        List<Transform> layers = new List<Transform>();
        Transform uiRoot = UIManager.instance.getUIRoot();
        foreach (string name in new string[] { "base", "main", "tip" })
        {
            Transform layer = uiRoot.Find(name);
            if (layer != null)
            {
                layers.Add(layer);
            }
        }
        return layers;
    }
}
