/*
 * Places UI prefabs under a canvas found by name, "gui_root", which has base, main, tip and cover
 * children. It loads prefabs asynchronously and reuses tip popups. showUI(string) starts a
 * coroutine that fires the optional loadUIStart and loadUIEnd KBEngine events around the load,
 * then hands the loaded object to showUI(GameObject). While tips are visible they sit in
 * curTipItemList. Their hideEvent moves them into cacheTipItemQueue, so later showTip calls reuse
 * hidden items before loading new ones. The static instance is set in Awake, so callers depend on
 * this component having woken first.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using KBEngine;
using UnityEngine.UI;

/// <summary>
/// Single scene component; every lookup of UI roots is repeated by name on each call, except the
/// cached GraphicRaycaster.
/// </summary>
public class UIManager : MonoBehaviour {
    private GraphicRaycaster graphicRaycaster;

    private static Action<TipItem> onTipItemHide;

    /// <summary>
    /// Hidden TipItems waiting to be shown again; filled only by the hideEvent handler attached
    /// when a tip object is first created.
    /// </summary>
    private Queue<TipItem> cacheTipItemQueue = new Queue<TipItem>();
    /// <summary>
    /// TipItems currently on screen; each new tip makes every one of these accelerate.
    /// </summary>
    private List<TipItem> curTipItemList = new List<TipItem>();

    /// <summary>
    /// Assigned in Awake, so if several UIManagers wake, the last one wins.
    /// </summary>
    public static UIManager instance { get; private set; }

    void Awake() {
        instance = this;
    }

    /// <summary>
    /// 显示一个UI 
    /// </summary>
    /// <param name="ui">ui的预制object</param>
    /// <param name="parent">父物体（为null代表放在基础ui层）</param>
    public void showUI(GameObject ui, Transform parent = null) {
        // A null parent falls back to gui_root/base; if that is missing too, the object is left
        // where it is and not adjusted.
        Transform realParent = parent;
        if(realParent == null) {
            realParent = getBaseUIRoot();
        }

        if(realParent != null) {
            // Passing false keeps the object's local values rather than its world position;
            // position and scale are then reset to the parent's origin and unit scale.
            ui.transform.SetParent(realParent, false);
            ui.transform.localPosition = Vector3.zero;
            ui.transform.localScale = Vector3.one;
            // Checked first so that showing the same object again does not stack a second
            // AutoSortLayer.
            if(!ui.GetComponent<AutoSortLayer>()) {
                ui.AddComponent<AutoSortLayer>();
            }
        }
    }


    public Transform getMainUI() {
        // Requires an object tagged MainUI; if none is found, the .transform access throws.
        return GameObject.FindGameObjectWithTag("MainUI").transform;
    }

    // 获取界面根节点
    public Transform getUIRoot() {
        return GameObject.Find("gui_root").transform;
    }

    // 获取界面根节点下的base
    public Transform getBaseUIRoot() {
        // GameObject.Find only finds active objects, so once hideUIWhenEnterGame deactivates a
        // root, this and the other root getters return null for it.
        GameObject baseObj = GameObject.Find("gui_root/base");
        if (baseObj != null) {
            return baseObj.transform;
        }
        return null;
    }

    // 获取界面根节点下的main
    public Transform getMainUIRoot() {
        GameObject mainObj = GameObject.Find("gui_root/main");
        if (mainObj != null) {
            return mainObj.transform;
        }
        return null;
    }

    // 获取界面根节点下的tip
    public Transform getTipUIRoot() {
        GameObject tipObj = GameObject.Find("gui_root/tip");
        if (tipObj != null) {
            return tipObj.transform;
        }
        return null;
    }

    // 获取界面根节点下的cover 
    public Transform getCoverUIRoot() {
        GameObject coverObj = GameObject.Find("gui_root/cover");
        if (coverObj != null) {
            return coverObj.transform;
        }
        return null; 
    }



    // 根据预制名异步加载界面prefab并显示。
    public void showUI(string path, Transform parent = null) {
        StartCoroutine(showingUI(path, parent));
    }

    // 异步加载UI　并显示
    IEnumerator showingUI(string path, Transform parent) {
        string uiName = path;
        // Fired only when a listener is registered, both here and for loadUIEnd.
        if(KBEngine.Event.hasRegisterOut("loadUIStart")) {
            KBEngine.Event.fireOut("loadUIStart", new object[] { uiName });
        }

        // For example, "Login" becomes "Prefabs/UI/Login.prefab", while "Login.prefab" only gets
        // the folder prefix.
        string fullPath = "Prefabs/UI/" + path;
        string suffix = ".prefab";
        if(!path.Contains(suffix)) {
            fullPath = fullPath + suffix;
        }
        ResourceLoader res = new ResourceLoader(fullPath, typeof(GameObject));
        yield return res;

        // If loading fails, nothing is shown and loadUIEnd is not fired, so a loadUIStart listener
        // gets no matching end.
        if (res.resource != null) {
            GameObject go = res.resource as GameObject;
            showUI(go, parent);

            if(KBEngine.Event.hasRegisterOut("loadUIEnd")) {
                KBEngine.Event.fireOut("loadUIEnd", new object[] { uiName });
            }
        }
    }

    public Vector2 GetScreenResolution() {
        // Returns the CanvasScaler's design resolution, not the device's pixel size.
        return getUIRoot().GetComponent<CanvasScaler>().referenceResolution;
    }

    public T getPanelInBase<T>() where T:MonoBehaviour {
        Transform parent = getBaseUIRoot();
        if(parent != null) {
            // Passing true includes inactive children, so hidden panels are found too; the first
            // match is returned.
            return parent.GetComponentInChildren<T>(true);
        }
        return null;
    }

    public T getPanelInMain<T>() where T:MonoBehaviour {
        Transform parent = getMainUIRoot();
        if (parent != null) {
            return parent.GetComponentInChildren<T>(true);
        }
        return null;
    }

    public T getPanelInTip<T>() where T : MonoBehaviour {
        Transform parent = getTipUIRoot();
        if (parent != null) {
            return parent.GetComponentInChildren<T>(true);
        }
        return null;
    }

    // 显示tip 展示Tipitem
    public void showTip(string text, bool isLocalKey, params object[] args) {
        // Older tips are sped up before the new one appears, so they clear out sooner.
        curTipItemList.ForEach(a => a.accelerate());

        if(cacheTipItemQueue != null && cacheTipItemQueue.Count > 0) {
            TipItem item = cacheTipItemQueue.Dequeue();
            // Unity's null check drops a queued item whose object was destroyed; the code then
            // falls through to load a fresh one.
            if(item != null) {
                curTipItemList.Add(item);
                item.show(text, isLocalKey, args);
                return;
            }
        }

        // The load is asynchronous, so the tip may appear later. It is dropped if the prefab fails
        // to load or the tip root is inactive or missing.
        ResourceLoader.loadUIResource("TipItem", delegate(UnityEngine.GameObject go) {
            if(go == null) {
                return;
            }

            Transform tipRoot = getTipUIRoot();
            if(tipRoot == null) {
                return;
            }

            // This overload keeps the world position of the loaded object.
            go.transform.SetParent(tipRoot);

            TipItem tipItem = go.AddComponent<TipItem>();
            curTipItemList.Add(tipItem);

            tipItem.show(text, isLocalKey, args);
            // Attached once, when the item is created, so a reused item keeps returning itself to
            // the queue on each hide.
            tipItem.hideEvent += delegate(TipItem hideItem) {
                curTipItemList.Remove(hideItem);
                cacheTipItemQueue.Enqueue(hideItem);
            };
        });
    }


    // 打开射线检测  （接受点击响应事件）
    public void enableGraphicRaycater() {
        if(getGraphicRaycaster() != null) {
            getGraphicRaycaster().enabled = true;
        }
    }

    // 关闭射线检测  （不接受点击事件）
    public void disableGraphicRaycater() {
        if(getGraphicRaycaster() != null) {
            getGraphicRaycaster().enabled = false;
        }
    }

    private GraphicRaycaster getGraphicRaycaster() {
        // Looked up once and cached; looked up again only if the cached component was destroyed.
        if(graphicRaycaster == null) {
            Transform uiRoot = getUIRoot();
            if(uiRoot != null) {
                graphicRaycaster = uiRoot.GetComponent<GraphicRaycaster>();
            }
        }
        return graphicRaycaster;
    }

    // 获取loading界面  
    public GameObject getLoading() {
        Transform coverRoot = getCoverUIRoot();
        if (coverRoot == null) {
            return null;
        }
        // Only a direct child named "loading" under the cover root counts.
        Transform loading = coverRoot.FindChild("loading");
        if (loading == null) {
            return null;
        }
        return loading.gameObject;
    }

    // 　隐藏base, main, tip 界面ui
    public void hideUIWhenEnterGame() {
        // base hide
        Transform baseRoot = getBaseUIRoot();
        if (baseRoot != null) {
            // These roots must be reactivated elsewhere, because the root getters can no longer
            // find them by name.
            baseRoot.gameObject.SetActive(false);
        }
        
        // main hide
        Transform mainRoot = getMainUIRoot();
        if (mainRoot != null) {
            mainRoot.gameObject.SetActive(false);
        }

        // tip hide
        Transform tipRoot = getTipUIRoot();
        if (tipRoot != null) {
            tipRoot.gameObject.SetActive(false);
        }

        // loading show
        GameObject loading = getLoading();
        if (loading != null) {
            // Moved to the last sibling so it draws above the other cover children.
            loading.transform.SetAsLastSibling();
            loading.SetActive(true);
        }
    }

    // 显示loading
    public void showLoading() {
        GameObject loading = getLoading();
        if (loading != null) {
            loading.transform.SetAsLastSibling();
            loading.SetActive(true);
        }
    }

    public void clearTip() {
        foreach(var item in curTipItemList) {
            item.hide();
        }
        // Both collections are emptied, so hidden items are not reused and the next showTip loads
        // a new TipItem.
        curTipItemList.Clear();
        cacheTipItemQueue.Clear();
    }
}
