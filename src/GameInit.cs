/*
 * Sets up the in-game scene when its object wakes. It shows the control panel, then either the
 * guide scene with its guide round panel or the room's scene with chat and round panels. Scene
 * prefabs load asynchronously and are announced through onSceneLoaded. In guide mode, a
 * language-specific dialogue panel is attached once the control panel reports it has loaded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameInit : MonoBehaviour
{
    // Use this for initialization

    void Awake()
    {
        // Handlers are bound by method name, so these public methods must keep their names.
        KBEngine.Event.registerOut("onGameStart", this, "onGameStart");
        KBEngine.Event.registerOut("hideLoading", this, "hideLoading");
        KBEngine.Event.registerOut("loadUIEnd", this, "onLoadGuideDialogue");
        bool isGuide = RoomManager.instance.isGuideMode();
        UIManager.instance.showUI("ControlPanel.prefab");
        if (isGuide)
        {
            StartCoroutine(loadSceneRoot(GameStateManager.instance.guideSceneName));
            UIManager.instance.showUI("GuideRoundPanel.prefab");
            if (UIManager.instance != null)
            {
                // Graphic raycasting is turned off in guide mode.
                UIManager.instance.disableGraphicRaycater();
            }
        }
        else
        {
            UIManager.instance.showUI("GameChatPanel.prefab");
            UIManager.instance.showUI("RoundPanel.prefab");      
            // randomSceneName is the scene name stored by GameStateManager.onIntoRoom.
            StartCoroutine(loadSceneRoot(GameStateManager.instance.randomSceneName));
        }
    }

    public void onLoadGuideDialogue(string uiName)
    {
        if (!RoomManager.instance.isGuideMode())
        {
            return;
        }
        // Only the control panel's load triggers the dialogue, which is parented under the
        // guide_Dialogue object. Languages other than en_US and zh_CN get no dialogue.
        if (uiName == "ControlPanel.prefab")
        {
            GameObject guideDialogue = GameObject.Find("guide_Dialogue");
            LanguageType language = GlobalConfig.instance.Language;
            if (language == LanguageType.en_US)
            {
                UIManager.instance.showUI("DialoguePanelEN.prefab", guideDialogue.transform);
            }
            else if (language == LanguageType.zh_CN)
            {
                UIManager.instance.showUI("DialoguePanelCN.prefab", guideDialogue.transform);
            }

        }       
    }

    void OnDestroy()
    {
        KBEngine.Event.deregisterOut(this);
    } 

    IEnumerator loadSceneRoot(string sceneName)
    {
        Debug.Log(" 开始加载场景 " + sceneName);
        // For example, scene name X becomes the path Prefabs/Scenes/X.prefab.
        sceneName = "Prefabs/Scenes/" + sceneName + ".prefab";
        ResourceLoader res = new ResourceLoader(sceneName, typeof(GameObject));
        yield return res;
        Debug.Log(" 结束加载场景 " + sceneName);
        if (res.resource == null)
        {
            Debug.LogError("无效的场景文件 " + sceneName);
        }
        // onSceneLoaded fires even when the load failed.
        KBEngine.Event.fireOut("onSceneLoaded");
        if (RoomManager.instance.isGuideMode())
        {
            GuideSectionManager.instance.fireOutGuideEvent("guide_event_scene_loaded");
        }
    }

    public void onGameStart()
    {
        // The loading screen stays up for half a second after the game starts; Invoke calls
        // hideLoading by name.
        Invoke("hideLoading", 0.5f);
    }

    public void hideLoading()
    {
        GameObject loadingGO = UIManager.instance.getLoading();

        if (loadingGO != null)
        {
            loadingGO.SetActive(false);
        }
    }
}
