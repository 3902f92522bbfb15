/*
 * Lays out a row of UI panels side by side, one screen width apart, under one RectTransform, and
 * lets the player page through them by horizontal swipes or by calls to move. EasyTouch swipe
 * events drag the row, and a DOTween move then snaps it to a page. During a drag the page index is
 * not stored but recomputed from the row's x position by getCurIndex, and Update raises
 * onPageChanged whenever that index differs from curIndex. Panels load either all at once or as
 * neighbours come into view, and input inside the current page is switched off from swipe start
 * until the snap finishes. The row and its containers are built in Awake when panels is already
 * set, otherwise by a later call to init.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Game.UI;
using DG.Tweening;
using HedgehogTeam.EasyTouch;

/// <summary>
/// 滑动面板
/// </summary>
public class ScrollPanels : MonoBehaviour
{
    /// <summary>
    /// 翻页状态
    /// </summary>
    enum SwipeStateType
    {
        /// <summary>
        /// States go NoSwipe, then SwipeStart once a gesture is accepted, Swiping after the first
        /// drag step, and SwipeEnd once onSwipeEnd starts a snap; onTouchUp returns the state to
        /// NoSwipe.
        /// </summary>
        NoSwipe,
        SwipeStart,
        Swiping,
        SwipeEnd,
    }

    /// <summary>
    /// 面板UI数组
    /// </summary>
    public string[] panels;

    /// <summary>
    /// 翻页完成后面板的显示方式
    /// </summary>
    public SwipeCompleteShowType swipeCompleteShowType;

    /// <summary>
    /// 是否启用吸附动效
    /// </summary>
    public bool snap = true;
    /// <summary>
    /// 换页状态回调
    /// 参数：上一个索引，当前索引
    /// </summary>
    public PageChangeEvent onPageChanged = new PageChangeEvent();
    /// <summary>
    /// 换页动效时间
    /// </summary>
    public float moveTime = 0.4f;
    /// <summary>
    /// 最大允许滑动偏移角度
    /// </summary>
    public int degMax = 20;
    /// <summary>
    /// 默认初始索引值
    /// </summary>
    public int initIndex;
    /// <summary>
    /// 当前面板索引值
    /// </summary>
    private int curIndex = -1;
    /// <summary>
    /// 是否逐步动态加载UI
    /// </summary>
    public bool graduallyLoad = false;
    /// <summary>
    /// 面板容器数组
    /// </summary>
    private GameObject[] panelContainers;
    /// <summary>
    /// 面板是否已加载
    /// </summary>
    private bool[] panelLoaded;

    /// <summary>
    /// 拉动响应的偏移量
    /// </summary>
    private int swipeDelta = 20;

    /// <summary>
    /// 容器布局对象
    /// </summary>
    private RectTransform rectTrans;

    /// <summary>
    /// 容器布局右边界尺寸
    /// </summary>
    private int rightBorder
    {
        get
        {
            // Row x that shows the first page, since container i sits at +i * panelOffset.
            return 0;
        }
    }

    /// <summary>
    /// 容器布局右边界限制尺寸
    /// </summary>
    private int rightLimit
    {
        get
        {
            // A drag past the first page is damped until x reaches this point. Example:
            // panelOffset 1000 gives 680.
            return (int)(0.68f * panelOffset);
        }
    }

    /// <summary>
    /// 容器布局左边界尺寸
    /// </summary>
    private int leftBorder
    {
        get
        {
            // Row x that shows the last page. Example: 3 panels with panelOffset 1000 give -2000.
            return -(panels.Length - 1) * panelOffset;
        }
    }
    /// <summary>
    /// 容器布局左边界限制尺寸
    /// </summary>
    private int leftLimit
    {
        get
        {
            // The same 0.68-page overshoot beyond the last page. Example: 3 panels with
            // panelOffset 1000 give -2680.
            return (int)(-(panels.Length - 1 + 0.68f) * panelOffset);
        }
    }

    /// <summary>
    /// 是否点击按钮翻页
    /// </summary>
    private bool isClickBtn;

    /// <summary>
    /// 翻页的偏移量
    /// </summary>
    private int panelOffset;
    /// <summary>
    /// 面板数量
    /// </summary>
    private int panelCount;

    /// <summary>
    /// 滑动响应的区域
    /// </summary>
    private Rect scaledTouchRect;

    /// <summary>
    /// Added to this object in Awake; its blocksRaycasts turns pointer input on or off for all
    /// pages at once.
    /// </summary>
    private CanvasGroup canvasGroup;
    /// <summary>
    /// 响应的区域
    /// </summary>
    public Rect touchRect = new Rect(0, 60, 1334, 610);

    /// <summary>
    /// 翻页状态
    /// </summary>
    private SwipeStateType swipeState = SwipeStateType.NoSwipe;

    /// <summary>
    /// EasyTouch is set up even with no panels, so that init can build the row later; the touch
    /// rect is scaled only here, so edits to touchRect after Awake have no effect.
    /// </summary>
    void Awake()
    {
        initEasytouch();

        if (panels != null && panels.Length > 0)
        {
            panelCount = panels.Length;
            initIndex = Mathf.Clamp(initIndex, 0, panelCount - 1);
            initContainer();
            loadPanels();
        }

        scaledTouchRect = UIUtil.scaleRect(touchRect);

        canvasGroup = gameObject.AddComponent<CanvasGroup>();
    }

    void OnEnable()
    {
        // Awake has registered the handlers before the first enable; removing them first keeps a
        // single registration.
        removeTouch();
        registerTouch();
    }

    void OnDisable()
    {
        // Handlers are removed on disable and registered again in OnEnable.
        removeTouch();
    }

    void Update()
    {
        // While a move() tween runs, page changes are not reported, so pages passed on the way do
        // not fire; once OnComplete clears isClickBtn, the next Update reports the jump as one
        // change from the old index to the new one.
        if (isClickBtn)
        {
            return;
        }

        updateCurrentPage();
    }

    void OnDestroy()
    {
        removeTouch();

        // Removes the EasyTouch component on this object, which initEasytouch adds only when no
        // EasyTouch instance existed.
        Destroy(gameObject.GetComponent<EasyTouch>());
    }

    /// <summary>
    /// 注册触碰事件
    /// </summary>
    private void registerTouch()
    {
        EasyTouch.On_SwipeStart += onSwipeStart;
        EasyTouch.On_Swipe += onSwipe;
        EasyTouch.On_SwipeEnd += onSwipeEnd;
        EasyTouch.On_TouchUp += onTouchUp;
    }

    /// <summary>
    /// 移除触碰事件
    /// </summary>
    private void removeTouch()
    {
        EasyTouch.On_SwipeStart -= onSwipeStart;
        EasyTouch.On_Swipe -= onSwipe;
        EasyTouch.On_SwipeEnd -= onSwipeEnd;
        EasyTouch.On_TouchUp -= onTouchUp;
    }

    /// <summary>
    /// 滑动开始
    /// </summary>
    /// <param name="gesture">手势</param>
    private void onSwipeStart(Gesture gesture)
    {
        if (RoomManager.instance != null && RoomManager.instance.isGuideMode())
        {
            return;
        }

        //重复滑动，锁住
        if (swipeState == SwipeStateType.SwipeStart || swipeState == SwipeStateType.Swiping)
        {
            return;
        }
        // Clears a leftover SwipeEnd, so a new gesture can start while the previous snap is still
        // running.
        swipeState = SwipeStateType.NoSwipe;


        //不在翻页响应区域
        if (!scaledTouchRect.Contains(gesture.startPosition))
        {
            return;
        }

        //以水平线为基弧，获取滑动方向偏离的角度
        float angle = Mathf.Abs(Mathf.Atan2(gesture.deltaPosition.y, gesture.deltaPosition.x)) * Mathf.Rad2Deg;
        if (angle > 90)
        {
            angle = 180 - angle;
        }
        if (angle > degMax)
        {
            return;
        }


        //锁住等待拉动
        swipeState = SwipeStateType.SwipeStart;
        // Stops any snap tween, so the drag continues from where the row is now.
        DOTween.Kill(rectTrans, false);

        int index = getCurIndex();
        // Neighbours are activated and loaded before the row moves, so they are in place when
        // dragged into view.
        showSideContainer(index);
        //禁用滚动区域
        setEnableScrollRect(index, false);
    }

    /// <summary>
    /// 滑动进行
    /// </summary>
    /// <param name="gesture">手势</param>
    private void onSwipe(Gesture gesture)
    {
        //没有开始
        if (swipeState != SwipeStateType.SwipeStart && swipeState != SwipeStateType.Swiping)
        {
            return;
        }
        // The first drag step moves the state on from SwipeStart; onSwipeEnd and onTouchUp snap
        // only from Swiping, so a gesture that never drags does not snap.
        swipeState = SwipeStateType.Swiping;

        //缩放刷新屏幕时需要计算一次比例
        float x = rectTrans.localPosition.x + (gesture.deltaPosition.x / UIUtil.getReferenceResolutionScale());
        //右边区域滑动处理
        if (x > rightBorder)
        {
            // Past the first page the raw delta is scaled by the distance left to rightLimit, so
            // the drag slows down. Example: panelOffset 1000, row at 0, delta 50 at scale 1: x =
            // 50, factor (680 - 50) / 1000 = 0.63, new x 31.5.
            x = rectTrans.localPosition.x + ((rightLimit - x) / panelOffset) * gesture.deltaPosition.x;
        }
        //左边区域滑动处理
        else if (x < leftBorder)
        {
            // The mirror case past the last page, scaled by how far x still lies above leftLimit.
            x = rectTrans.localPosition.x + ((x - leftLimit) / panelOffset) * gesture.deltaPosition.x;
        }

        rectTrans.localPosition = new Vector2(x, 0);

        int index = getCurIndex();
        // The index changes as the row moves, so the neighbours of each new index are activated
        // and loaded during the drag.
        showSideContainer(index);
    }

    /// <summary>
    /// 滑动结束
    /// </summary>
    /// <param name="gesture">手势</param>
    private void onSwipeEnd(Gesture gesture)
    {
        //不吸附
        if (!snap)
        {
            // No snap move follows to give back the input taken at the swipe start, so it is given
            // back here.
            if (swipeState != SwipeStateType.NoSwipe)
            {
                setEnableScrollRect(getCurIndex(), true);
            }
            return;
        }
        // With snap on, only a gesture that actually dragged is snapped here.
        if (swipeState != SwipeStateType.Swiping)
        {
            return;
        }
        //启动吸附
        swipeState = SwipeStateType.SwipeEnd;

        // index is already the page nearest to where the row stopped; a final delta larger than
        // swipeDelta moves one more page in the swipe's direction. Example: 3 pages, panelOffset
        // 1334, row at -1200 gives index 1, and a Left swipe ending with delta -25 targets page 2.
        int index = getCurIndex();
        if (gesture.swipe == EasyTouch.SwipeDirection.Left)
        {
            if (index < panelCount - 1)
            {
                //满足滑动条件且滑动方向正确
                if (-gesture.deltaPosition.x > swipeDelta)
                {
                    index++;
                    moveInternal(index);
                }
                else
                {
                    moveInternal(index);
                }
            }
            else
            {
                // No page lies beyond the last one, so the row snaps back to it and any overshoot
                // is undone.
                moveInternal(panelCount - 1);
            }
        }
        else if (gesture.swipe == EasyTouch.SwipeDirection.Right)
        {
            if (index > 0)
            {
                if (gesture.deltaPosition.x > swipeDelta)
                {
                    index--;
                    moveInternal(index);
                }
                else
                {
                    moveInternal(index);
                }
            }
            else
            {
                // No page lies before page 0, so the row snaps back to it and any overshoot is
                // undone.
                moveInternal(0);
            }
        }
        else
        {
            // Any other swipe direction snaps to the nearest page.
            moveInternal(index);
        }
    }

    private void onTouchUp(Gesture gesture)
    {
        //锁住手势
        SwipeStateType previousState = swipeState;
        // The state is cleared on every touch release, so the next gesture starts fresh.
        swipeState = SwipeStateType.NoSwipe;

        //不吸附
        if (!snap)
        {
            return;
        }
        //不在滑动
        if (previousState != SwipeStateType.Swiping)
        {
            return;
        }
        // Reached only while the state was still Swiping, that is, when onSwipeEnd has not started
        // a snap for this gesture; the row then snaps to the nearest page.
        moveInternal(getCurIndex());
    }

    /// <summary>
    /// 初始化easytouch对象
    /// </summary>
    private void initEasytouch()
    {
        // An existing EasyTouch instance is reused; a component is added here only if none exists.
        if (!EasyTouch.instance)
        {
            gameObject.AddComponent<EasyTouch>();
        }
        EasyTouch.SetEnableAutoSelect(false);
        //只允许单手势
        EasyTouch.SetEnable2FingersGesture(false);
        EasyTouch.SetUICompatibily(false);
        //去掉方向容差
        EasyTouch.SetStationaryTolerance(0);

        registerTouch();
    }

    /// <summary>
    /// 初始化容器
    /// </summary>
    private void initContainer()
    {
        Vector2 panelSize = UIManager.instance.GetScreenResolution();
        // One page step equals the screen width in whole units, so page i shows at row x = -i *
        // panelOffset.
        panelOffset = (int)panelSize.x;

        rectTrans = gameObject.AddComponent<RectTransform>();
        gameObject.layer = LayerMask.NameToLayer("UI");
        // The first sibling is drawn first, so the row renders behind its siblings.
        rectTrans.SetAsFirstSibling();
        rectTrans.localScale = Vector3.one;
        rectTrans.sizeDelta = new Vector2(panelSize.x, panelSize.y);
        rectTrans.anchorMin = Vector2.one * 0.5f;
        rectTrans.anchorMax = Vector2.one * 0.5f;
        rectTrans.pivot = Vector2.one * 0.5f;

        panelContainers = new GameObject[panelCount];
        for (int i = 0; i < panelCount; i++)
        {
            GameObject container = new GameObject("Container");
            container.layer = LayerMask.NameToLayer("UI");
            //设置容器父级节点位
            container.transform.SetParent(rectTrans);
            RectTransform rt = container.AddComponent<RectTransform>();
            //设置容器布局
            rt.anchoredPosition = new Vector2(panelSize.x * i, 0);
            rt.sizeDelta = new Vector2(panelSize.x, panelSize.y);
            rt.anchorMin = Vector2.one * 0.5f;
            rt.anchorMax = Vector2.one * 0.5f;
            rt.pivot = Vector2.one * 0.5f;
            rt.localScale = Vector3.one;

            panelContainers[i] = container;
        }
    }


    /// <summary>
    /// 装载面板
    /// </summary>
    private void loadPanels()
    {
        if (panelCount == 0)
        {
            return;
        }

        // Every flag starts false, and loadPanel sets each one as its UI is shown.
        panelLoaded = new bool[panelCount];
        for (int i = 0; i < panelCount; i++)
        {
            panelLoaded[i] = false;
        }
        //数量为1不需要滑动逻辑
        if (!graduallyLoad || panelCount == 1)
        {
            // Without gradual loading every panel is shown now; with it only the start page loads
            // here, and the others load through showSideContainer or showContainer.
            for (int i = 0; i < panelCount; i++)
            {
                loadPanel(i);
            }
        }
        else
        {
            loadPanel(initIndex);
        }

        // Centres the start page. Example: initIndex 2 with panelOffset 1334 gives x -2668.
        rectTrans.anchoredPosition = new Vector2(panelOffset * -initIndex, 0);
    }

    /// <summary>
    /// 加载面板UI
    /// </summary>
    /// <param name="index">面板索引</param>
    private void loadPanel(int index)
    {
        // The panel UI is created under its container, so activating or deactivating the container
        // also shows or hides it.
        UIManager.instance.showUI(this.panels[index], panelContainers[index].transform);
        panelLoaded[index] = true;
    }

    /// <summary>
    /// 更新至当前页面
    /// </summary>
    private void updateCurrentPage()
    {
        // With one panel or none, no page change is reported, not even the initial one.
        if (panels.Length <= 1)
        {
            return;
        }

        int index = getCurIndex();
        // curIndex starts at -1, so the first Update with two or more panels reports (-1, start
        // index).
        if (index != curIndex)
        {
            invokeOnPageChanged(curIndex, index);
            curIndex = index;
        }
    }

    /// <summary>
    /// 页面变化回调
    /// </summary>
    /// <param name="lastIndex">上一个索引</param>
    /// <param name="curIndex">当前索引</param>
    private void invokeOnPageChanged(int lastIndex, int curIndex)
    {
        if (onPageChanged != null)
            onPageChanged.Invoke(lastIndex, curIndex);
    }


    /// ========================================================
    /// 以下为内部方法
    /// ========================================================

    /// <summary>
    /// 显示容器
    /// </summary>
    private void showContainer(int index)
    {
        panelContainers[index].SetActive(true);
        if (!panelLoaded[index])
        {
            loadPanel(index);
        }
    }

    /// <summary>
    /// 设置是否响应事件
    /// </summary>
    /// <param name="index">当前容器索引</param>
    /// <param name="isEnable">是否响应事件</param>
    private void setEnableScrollRect(int index, bool isEnable)
    {
        // Raycast blocking is set for the whole row, while ScrollRects change only in the given
        // container, including those on inactive children.
        canvasGroup.blocksRaycasts = isEnable;

        //设置当前容器下所有滑动列表是否可用
        ScrollRect[] scrollRects = panelContainers[index].GetComponentsInChildren<ScrollRect>(true);
        foreach (ScrollRect scrollRect in scrollRects)
        {
            scrollRect.enabled = isEnable;
        }
    }

    /// <summary>
    /// 顺滑的移动布局
    /// </summary>
    /// <param name="offsetIndex">偏移的容器数量</param>
    private void moveInternal(int offsetIndex)
    {
        // Killing first leaves only one tween driving the row.
        DOTween.Kill(rectTrans, false);
        // Example: offsetIndex 2 with panelOffset 1334 targets x -2668.
        float moveX = panelOffset * -offsetIndex;
        rectTrans.DOLocalMoveX(moveX, moveTime, false).OnComplete(() =>
        {
            //清除点击状态
            isClickBtn = false;

            // The index is read from where the tween ended, not taken from offsetIndex.
            int index = getCurIndex();
            switch (swipeCompleteShowType)
            {
                case SwipeCompleteShowType.OnlyCurrent:
                    {
                        //只保留当前面板
                        for (int i = 0; i < panelCount; i++)
                        {
                            bool isActive = i == index;
                            panelContainers[i].SetActive(isActive);
                        }
                        break;
                    }
                case SwipeCompleteShowType.CurrentAndSides:
                    {
                        //保留当前面板和相邻面板
                        for (int i = 0; i < panelCount; i++)
                        {
                            // At the ends, index - 1 or index + 1 matches no container, so only
                            // two stay active.
                            bool isActive = i == index || i == index - 1 || i == index + 1;
                            panelContainers[i].SetActive(isActive);
                        }
                        break;
                    }
                case SwipeCompleteShowType.All:
                    {
                        for (int i = 0; i < panelCount; i++)
                        {
                            panelContainers[i].SetActive(true);
                        }
                        break;
                    }
                default:
                    break;
            }
            //启用滚动区域
            setEnableScrollRect(index, true);
        });
    }

    /// <summary>
    /// 显示附近容器
    /// </summary>
    /// <param name="index">当前容器索引</param>
    private void showSideContainer(int index)
    {
        // Only existing neighbours are touched: none before page 0 and none after the last.
        if (index > 0)
        {
            int preIndex = index - 1;
            panelContainers[preIndex].SetActive(true);
            if (!panelLoaded[preIndex])
            {
                loadPanel(preIndex);
            }
        }

        if (index < panelCount - 1)
        {
            int nextIndex = index + 1;
            panelContainers[nextIndex].SetActive(true);
            if (!panelLoaded[nextIndex])
            {
                loadPanel(nextIndex);
            }
        }
    }

    /// ========================================================
    /// 以下为外部方法
    /// ========================================================
    
    /// <summary>
    /// 初始化面板
    /// </summary>
    /// <param name="panelArr">面板预设名字数组</param>
    /// <param name="index">初始索引</param>
    public void init(string[] panelArr, int index)
    {
        // Null or empty input leaves the component unchanged.
        if (panelArr == null || panelArr.Length == 0)
        {
            return;
        }
        panelCount = panelArr.Length;
        initIndex = Mathf.Clamp(index, 0, panelCount - 1);
        this.panels = panelArr;
        initContainer();
        loadPanels();
    }

    /// <summary>
    /// 获取当前容器索引
    /// </summary>
    /// <returns>返回当前容器索引</returns>
    public int getCurIndex()
    {
        // Example: 3 panels, panelOffset 1334, row x -1200: -0.9 rounds to -1, lies within [-2, 0]
        // and gives index 1. Positions beyond either end clamp to the first or last page.
        int index = UIUtil.roundToInt(rectTrans.localPosition.x / panelOffset);
        return Mathf.Abs(Mathf.Clamp(index, 1 - panelCount, 0));
    }

    /// <summary>
    /// 移动至
    /// </summary>
    /// <param name="index">目标索引</param>
    public void move(int index)
    {
        if (index < 0)
        {
            return;
        }
        if (index >= panelCount)
        {
            return;
        }

        // curIndex is the last index reported by Update, so a request for that page does nothing.
        if (curIndex == index)
        {
            return;
        }
        // Before the first Update, curIndex is -1 and no in-between containers are shown.
        if (curIndex != -1)
        {
            if (curIndex < index)
            {
                // Forward moves show every page from the next one through the target, so the tween
                // passes over loaded pages; backward moves show the target through the page before
                // the current one.
                for (int i = curIndex + 1; i <= index; i++)
                {
                    showContainer(i);
                }
            }
            else if (curIndex > index)
            {
                for (int i = index; i < curIndex; i++)
                {
                    showContainer(i);
                }
            }
        }

        // Holds back page-change reports until the tween's OnComplete clears this flag.
        isClickBtn = true;
        moveInternal(index);
    }

    /// <summary>
    /// 销毁滑动面板
    /// </summary>
    public void dispose()
    {
        //清除tween恢复对象属性
        DOTween.Kill(rectTrans, false);
        // The tween on rectTrans is killed above, so it does not keep running on the object being
        // destroyed.
        Destroy(this.gameObject);
    }

    /// <summary>
    /// 获取指定索引的UI
    /// </summary>
    /// <typeparam name="T">UI类型</typeparam>
    /// <param name="index">索引</param>
    /// <returns>返回指定索引UI</returns>
    public T getPanel<T>(int index) where T : MonoBehaviour
    {
        if (index >= 0 && index < panelCount)
        {
            // GetComponentInChildren skips inactive objects by default, so a panel in a hidden
            // container gives null.
            return panelContainers[index].GetComponentInChildren<T>();
        }
        // Indices outside the panel range return null.
        return null;
    }
}
