/*
 * Hides the loading screen once the main UI is ready. After showing MainPanel, it waits for five
 * named panels to report through loadUIEnd and for one panel-info update to report through
 * updatePanelInfoComplete. These are loadComplete[0] and [1]; when both hold, hideLoading runs at
 * once. Finishing the panels alone also schedules a hide 3 seconds later, and a 20 second Invoke
 * set in Awake hides the loading screen in any case.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Event = KBEngine.Event;

public class StartInit : MonoBehaviour
{
    [HideInInspector]
    public List<string> preLoadPanel = new List<string>();

    /// <summary>
    /// The update that must report back: updatePlayer when returning from a battle, otherwise
    /// updateRoom.
    /// </summary>
    private List<string> updatePanelInfo = new List<string>();

    //  0：预加载json配置完成
    //  1：updatePanelInfo进入消息表后清空
    private bool[] loadComplete = new bool[2];

    void Awake()
    {
        Event.registerOut("loadUIEnd", this, "loadUIEnd");
        Event.registerOut("updatePanelInfoComplete", this, "updatePanelInfoComplete");
        Event.registerOut("hideLoading", this, "hideLoading");
        preLoadPanel.Add("RankPanel");
        preLoadPanel.Add("HallPanel");
        preLoadPanel.Add("ShopPanel");
        preLoadPanel.Add("DailyTaskPanel");
        preLoadPanel.Add("DailytaskTipsPanel");
        UIManager.instance.showUI("MainPanel.prefab", UIManager.instance.getMainUIRoot());
        if (RoomManager.instance.isGuideMode())
        {
            StartCoroutine(loadGuidePanel());
        }
        if (GameStateManager.instance.preState == GameState.Gaming)
        {
            updatePanelInfo.Add("updatePlayer");
        }
        else
        {
            updatePanelInfo.Add("updateRoom");
        }
        //其他界面加载完成后会清空数据并在下一帧调用hideLoading方法
        //模拟器或者smali平板上运行时可能会出现其他界面加载完成但未成功发送消息的情况
        //延迟hideLoading调用，防止出现数据不清空的情况
        Invoke("hideLoading", 20f);
    }

    IEnumerator loadGuidePanel()
    {
        yield return new WaitForSeconds(0.1f);
        GameObject guideDialog = GameObject.Find("gui_root/guide_panel/guide_dialog");
        LanguageType language = GlobalConfig.instance.Language;
        if (language == LanguageType.en_US)
        {
            UIManager.instance.showUI("Guide_TextPanel_EN.prefab", guideDialog.transform);
        }
        else if (language == LanguageType.zh_CN)
        {
            UIManager.instance.showUI("Guide_TextPanel_CN.prefab", guideDialog.transform);
        }

    }

    void OnDestroy()
    {
        Event.deregisterOut(this);
    }

    //当某一界面加载完成时判断特定界面是否加载完成
    public void loadUIEnd(string uiName)
    {
        for (int i = 0; i < preLoadPanel.Count; i++)
        {
            // Matching is by case-insensitive substring, and at most one entry is removed per
            // call. An exact HallPanel name also fires onLoadDailytaskTipsPanel.
            if (uiName.ToLower().Contains(preLoadPanel[i].ToLower()))
            {
                if (uiName.Equals("HallPanel"))
                {
                    Event.fireOut("onLoadDailytaskTipsPanel");
                }
                preLoadPanel.RemoveAt(i);
                break;
            }
        }
        // Runs once: when the last preload panel reports, the 20 second fallback is replaced with
        // a 3 second one.
        if (preLoadPanel.Count == 0 && !loadComplete[0])
        {
            loadComplete[0] = true;
            if (IsInvoking("hideLoading"))
            {
                CancelInvoke("hideLoading");
            }
            Invoke("hideLoading", 3f);
        }
        tryHideLoading();
    }

    private void tryHideLoading()
    {
        for (int i = 0; i < loadComplete.Length; i++)
        {
            if (!loadComplete[i])
            {
                return;
            }
        }
        hideLoading();
    }

    public void updatePanelInfoComplete(string name)
    {
        if (updatePanelInfo == null || updatePanelInfo.Count == 0)
        {
            return;
        }
        for (int i = 0; i < updatePanelInfo.Count; i++)
        {
            if (name.ToLower().Contains(updatePanelInfo[i].ToLower()))
            {
                updatePanelInfo.RemoveAt(i);
                break;
            }
        }
        // Awake adds a single entry, so the first matching report sets this flag.
        loadComplete[1] = updatePanelInfo.Count == 0;
        tryHideLoading();
    }

    public void hideLoading()
    {
        // Cancels any pending delayed call, so an early hide is not repeated by the timer.
        if (IsInvoking("hideLoading"))
        {
            CancelInvoke("hideLoading");
        }

        GameObject loading = UIManager.instance.getLoading();
        if (loading != null)
        {
            loading.SetActive(false);
        }

        // After a battle, auto-buy is refreshed on every call.
        if (GameStateManager.instance.preState == GameState.Gaming)
        {
            ChatFriendManager.instance.updateAutoBuy();
        }
    }
}
