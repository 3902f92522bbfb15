/*
 * Drives the main menu screen. It wires the top resource bar (score, gold, diamonds, level and
 * exp, daily task stars) and the bottom tab buttons, and keeps them in step with properties read
 * from the KBEngine player entity. Awake finds the two child panels, builds a four-page
 * ScrollPanels pager and a full-screen background, and binds button listeners. Start then
 * registers KBEngine out-events and fills in the first values, so initControl must have run before
 * initData. Page changes go through the onPageChanged listener, which maps a page index to a
 * BottomBtnType through scrollPanelList, highlights that tab and runs per-tab refreshes, while
 * shop deep links leave a pending tab in shopTabType for updateShopInfo to use once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using KBEngine;
using UnityEngine;
using UnityEngine.UI;

public class MainPanelCtrl : MonoBehaviour
{
	/// <summary>
	/// Sizes both starObjList and boxObjList; onBtnTaskStar treats a star count equal to this value
	/// as a full set that can be claimed.
	/// </summary>
	private const int taskStarMax = 3; // 任务星星数量

	/// <summary>
	/// The "main_resource" panel, which holds the score, gold, diamond, exp and task-star bars; the
	/// page listener hides it on the rank page.
	/// </summary>
	private GameObject topPanelObj;
	/// <summary>
	/// Holds the bottom tab buttons found in initControl.
	/// </summary>
	private GameObject bottomPanelObj;

	/// <summary>
	/// Swapped onto the tab button images by the page-change listener: the selected sprite goes on
	/// the new page's tab, the normal sprite on the previous one.
	/// </summary>
	public Sprite spriteBtnSelect;
	public Sprite spriteBtnNormal;
	/// <summary>
	/// Filled asynchronously by loadLocalImage, so either can still be null when initData first
	/// calls enterMainPanel.
	/// </summary>
	private Sprite spriteBtnRoom;
	private Sprite spriteBtnHall;

	/// <summary>
	/// Star states: iconStar is earned, iconStarBG is empty, and iconStarFix replaces every star
	/// once all rewards in StarRewardTable are claimed.
	/// </summary>
	public Sprite iconStarBG;
	public Sprite iconStar;
	public Sprite iconStarFix;
	
	// Dialog volgue
	public Sprite SpriteVogueRank;
	/// <summary>
	/// callbackVogueBG picks one of these for the overlay from currentPanelType, and for the main
	/// tab from whether the hall or the room panel is showing.
	/// </summary>
	public Sprite SpriteVogueHall;
	public Sprite SpriteVogueRoom;
	public Sprite SpriteVogueSelectTank;
	public Sprite SpriteVogueShop;
	public Sprite SpriteVogueDaily;

	public Sprite BG;
	
	/// <summary>
	/// Created lazily by the first callbackVogueBG(true); later calls only toggle it.
	/// </summary>
	private GameObject vogueBGObj;

	/// <summary>
	/// Written by the page-change listener and read by callbackVogueBG.
	/// </summary>
	private BottomBtnType currentPanelType = BottomBtnType.BottomBtnType_main;
	/// <summary>
	/// Indexed by (int)BottomBtnType, so its length of BottomBtnType_max gives one slot per enum
	/// value; initControl fills the slots.
	/// </summary>
	private GameObject[] bottomBtnList = new GameObject[(int)BottomBtnType.BottomBtnType_max];

	private GameObject playerObj;
	private GameObject diamondObj;
	private GameObject goldObj;
	private GameObject scoreObj;
	/// <summary>
	/// One star image per earned daily-task star, indexed from 0.
	/// </summary>
	private GameObject[] starObjList = new GameObject[taskStarMax];
	/// <summary>
	/// Chest images; onStarUpdate keeps exactly one of them active.
	/// </summary>
	private GameObject[] boxObjList = new GameObject[taskStarMax];
	/// <summary>
	/// Chest tip prefab loaded by loadStarRewardPanel, shown during a star reward and destroyed by
	/// onStarCoroutine, after which it can be loaded again.
	/// </summary>
	private GameObject starAnimObj;
	private Slider playerExpSlider;
	private Text nameText;
	/// <summary>
	/// Last value pushed by onRefreshRoom; while it is false, showBackRoomEffect hides all
	/// back-to-room markers whatever argument it is given.
	/// </summary>
	private bool showBackEffect = false;
	private GameObject backRoomObjEffect;

	private GameObject bg;
	private ScrollPanels scrollPanels;

	/// <summary>
	/// Order must match panelNames in initScrollPanels: index 0 is RankPanel, 1 HallPanel, 2
	/// ShopPanel, 3 DailyTaskPanel. Tabs missing from this list have no pager page.
	/// </summary>
	private List<BottomBtnType> scrollPanelList = new List<BottomBtnType> {
		BottomBtnType.BottomBtnType_rankPanel, BottomBtnType.BottomBtnType_main, 
		BottomBtnType.BottomBtnType_store, BottomBtnType.BottomBtnType_daily
	};

	/// <summary>
	/// Pending shop tab set by setShopType; null means updateShopInfo opens the tank tab scrolled
	/// to 1.
	/// </summary>
	private ShopTabType? shopTabType = null;
	/// <summary>
	/// Vertical scroll position passed to the shop together with the pending tab.
	/// </summary>
	private float goldVerticalNormalizedPosition;

	/// <summary>
	/// Cached the first time the settings tab opens the feedback panel.
	/// </summary>
	private FeedbackPanelCtrl feedbackPanelCtrl;
	private LevelUpgradeCtrl upgradeCtrl;
	private GameObject FriendTipObj;
	
	private GameObject backRoomLeftObj;
	private GameObject backRoomRightObj;
	private Button backLeftBtn;
	private Button backRightBtn;

	/// <summary>
	/// Localized sprite loads start first so their callbacks can land as early as possible.
	/// </summary>
	private void Awake()
	{
		loadLocalImage();

		// Both panels must be found before initControl, which reads them.
		topPanelObj =  transform.Find("main_resource").gameObject;
		bottomPanelObj = transform.Find("main_function/panel_btn_function").gameObject;
        
		// The pager is created before initControl and initData, because listeners and initData go
		// through scrollPanels.
		initScrollPanels();
		initBG();
		initControl();

		// MoneyAnimMgr is attached to this object; onStarCoroutine later calls it through
		// MoneyAnimMgr.Instance.
		gameObject.AddComponent<MoneyAnimMgr>();
	}

	// Use this for initialization
	void Start ()
	{
		// Start runs after every Awake, so the controls found in initControl exist before initData
		// writes to them and before any event handler fires.
		initEvents();
		initData();
		// Preloads the level-up panel hidden, so onBtnLevelup usually finds upgradeCtrl already
		// set.
		loadLevelupPanel();
	}

	void Update()
	{
		// RoomManager.instance is checked because Update can run before that manager exists; in
		// guide mode, every left mouse press anywhere is forwarded as a guide event.
		if (null != RoomManager.instance && RoomManager.instance.isGuideMode())
		{
			if (Input.GetMouseButtonDown(0)){
				string event_name = "guide_event_left_mouse_press_down";
				GuideSectionManager.instance.fireOutGuideEvent(event_name);				
			}
		}
	}
	
	void OnDestroy()
    {
		// Undoes every registration made in initEvents, so KBEngine no longer calls handlers on a
		// destroyed component.
		KBEngine.Event.deregisterOut(this);
    }

	/// <summary>
	/// Handlers are bound by method name as a string, so renaming a handler also needs the string
	/// here changed. onRefreshDiamond and eventDiamondIncrease both go to onRefreshDiamond, which
	/// receives the new total as a ulong.
	/// </summary>
	void initEvents()
	{
		KBEngine.Event.registerOut("eventStarUpdate", this, "onStarUpdate");
		KBEngine.Event.registerOut("onRefreshDiamond", this, "onRefreshDiamond");
		KBEngine.Event.registerOut("eventDiamondIncrease", this, "onRefreshDiamond");
		KBEngine.Event.registerOut("eventDiamondUpdate", this, "onDiamondUpdate");
		KBEngine.Event.registerOut("onRefreshGold", this, "onRefreshGold");
		KBEngine.Event.registerOut("eventTaskReward", this, "onTaskReward");

		KBEngine.Event.registerOut("onRefreshPlayerExp", this, "onRefreshPlayerExp");
		KBEngine.Event.registerOut("onRefreshPlayerLevel", this, "onRefreshPlayerLevel");
		KBEngine.Event.registerOut("eventPackChange", this, "onShopChange");

		KBEngine.Event.registerOut("onGetDailyContinuWinReward", this, "onGetDailyContinuWinReward");

		KBEngine.Event.registerOut("onRefreshName", this, "onRefreshName");
		KBEngine.Event.registerOut("onRefreshRoom", this, "onRefreshRoom");
		KBEngine.Event.registerOut("onLoadDailytaskTipsPanel", this, "onLoadDailytaskTipsPanel");
	}

	/// <summary>
	/// LocalImgUtil returns a localized file name; a null or empty name skips the load and leaves
	/// the sprite null.
	/// </summary>
	private void loadLocalImage()
	{
		string fileName = LocalImgUtil.getText("Main.txtRoom");
		if (!string.IsNullOrEmpty(fileName))
		{
			// The room sprite is only stored here; enterMainPanel applies it when called with
			// isHall false.
			ResourceLoader.loadResource("Art/UI/" + fileName + ".png", typeof(Sprite),
				(obj) => { spriteBtnRoom = obj as Sprite; });
		}

		fileName = LocalImgUtil.getText("Main.txtHall");
		if (!string.IsNullOrEmpty(fileName))
		{
			// Unlike the room sprite, the hall sprite is applied to the tab in this callback,
			// because initData's enterMainPanel call may already have run with a null sprite.
			ResourceLoader.loadResource("Art/UI/" + fileName + ".png", typeof(Sprite),
				(obj) =>
				{
					spriteBtnHall = obj as Sprite;
					// The load callback can run after this object is destroyed, so this object
					// and the target are checked before use.
					if (null != this)
					{
						Transform target = transform.Find("main_function/panel_btn_function/bt_hall/img_hall");
						if (null != target)
						{
							// The null check comes first so that .name is never read on a missing
							// sprite; an equal name skips the reassignment.
							if (null == target.GetComponent<Image>().sprite ||
							    target.GetComponent<Image>().sprite.name != spriteBtnHall.name)
							{
								target.GetComponent<Image>().sprite = spriteBtnHall;
							}
						}						
					}
				}
			);
		}
	}

	/// <summary>
	/// Binds top-bar buttons, fills bottomBtnList and caches the controls later read by initData
	/// and the event handlers.
	/// </summary>
	void initControl()
	{
		// 升级按钮
		topPanelObj.transform.FindChild("bg_player_exp")
			.GetComponent<Button>().onClick.AddListener(onBtnLevelup);

		// 任务星星按钮
		topPanelObj.transform.FindChild("bar_taskreward")
			.GetComponent<Button>().onClick.AddListener(onBtnTaskStar);

		// 金币按钮
		topPanelObj.transform.FindChild("bar_gold/btn_add")
			.GetComponent<Button>().onClick.AddListener(onBtnAddGold);

		// 钻石按钮
		topPanelObj.transform.FindChild("bar_diamond/btn_add")
			.GetComponent<Button>().onClick.AddListener(onBtnAddDiamond);

		// Maps each enum slot to its button child by name; the pager listener, enterMainPanel and
		// onTaskReward index into this array.
		bottomBtnList[(int)BottomBtnType.BottomBtnType_main] = bottomPanelObj.transform.FindChild("bt_hall").gameObject;
		bottomBtnList[(int)BottomBtnType.BottomBtnType_daily] = bottomPanelObj.transform.FindChild("bt_daily").gameObject;
		bottomBtnList[(int)BottomBtnType.BottomBtnType_rankPanel] = bottomPanelObj.transform.FindChild("bt_leaderboard").gameObject;
		bottomBtnList[(int)BottomBtnType.BottomBtnType_mail] = bottomPanelObj.transform.FindChild("bt_mail").gameObject;
		bottomBtnList[(int)BottomBtnType.BottomBtnType_score] = bottomPanelObj.transform.FindChild("bt_score").gameObject;
		bottomBtnList[(int)BottomBtnType.BottomBtnType_store] = bottomPanelObj.transform.FindChild("bt_shop").gameObject;
		bottomBtnList[(int)BottomBtnType.BottomBtnType_set] = bottomPanelObj.transform.FindChild("bt_set").gameObject;

		// Only buttons from BottomBtnType_mail up to index 6 get a moveToPanel listener, so this
		// assumes mail is the lowest enum value of the seven slots. The bound BottomBtnType_max must
		// match the length of bottomBtnList. The copy into btnType gives each lambda its own value
		// instead of sharing the loop variable.
		for (BottomBtnType i = BottomBtnType.BottomBtnType_mail; i < BottomBtnType.BottomBtnType_max; i++)
		{
			BottomBtnType btnType = i;
			bottomBtnList[(int)i].GetComponent<Button>().onClick.AddListener(() => moveToPanel(btnType));
		}

		// Cached bars whose Text children are rewritten by onDiamondUpdate, showGold and initData.
		diamondObj = topPanelObj.transform.FindChild("bar_diamond").gameObject;
		goldObj = topPanelObj.transform.FindChild("bar_gold").gameObject;
		scoreObj = topPanelObj.transform.FindChild("bar_score").gameObject;
		playerObj = topPanelObj.transform.FindChild("bg_player_exp").gameObject;
		nameText = playerObj.transform.FindChild("txt_name").GetComponent<Text>();
		playerExpSlider = playerObj.transform.FindChild("player_exp").GetComponent<Slider>();
		// The exp bar only displays progress; showPlayerLevelInfo sets its value.
		playerExpSlider.interactable = false;

		// Back-to-room tips start hidden; showBackRoomEffect decides their visibility.
		backRoomLeftObj = transform.FindChild("backroom_tips/BackRoom_tips_left").gameObject;
		backRoomLeftObj.SetActive(false);
		backRoomRightObj = transform.FindChild("backroom_tips/BackRoom_tips_right").gameObject;
		backRoomRightObj.SetActive(false);

		//默认关闭
		backRoomObjEffect = bottomPanelObj.transform.FindChild("bt_hall/eff").gameObject;
		backRoomObjEffect.SetActive(false);
		backLeftBtn = transform.FindChild("backroom_tips/BackRoom_tips_left/Button").GetComponent<Button>();
		backLeftBtn.onClick.AddListener(() => onBackRoomLeftClick());
		backRightBtn = transform.FindChild("backroom_tips/BackRoom_tips_right/Button").GetComponent<Button>();
		backRightBtn.onClick.AddListener(() => onBackRoomRightClick());

		// onBtnResTips types: 0 score, 1 task bar, 2 gold, 3 diamond; any other value, such as the
		// 4 used by onBtnLevelup, positions the tip at the exp bar.
		scoreObj.GetComponent<Button>().onClick.AddListener(() => onBtnResTips(0));
		goldObj.GetComponent<Button>().onClick.AddListener(() => onBtnResTips(2));
		diamondObj.GetComponent<Button>().onClick.AddListener(() => onBtnResTips(3));

		// 星星
		for (int i = 0; i < taskStarMax; ++i)
		{
			// Star children are named img_star0 to img_star2 (zero-based).
			starObjList[i] = topPanelObj.transform.FindChild("bar_taskreward/img_star" + i).gameObject;
		}

		// 每日任务星星奖励
		for (int i = 0; i < taskStarMax; ++i)
		{
			// Box children are named img_box_1 to img_box_3, so the index is shifted by one.
			boxObjList[i] = topPanelObj.transform.FindChild("bar_taskreward/img_box/img_box_" + (i + 1)).gameObject;
		}

		// The friend tip is stretched over this panel with zero offsets; once loaded, the page
		// listener hides it on the rank page.
		ResourceLoader.loadUIResource("FriendTip", (GameObject go) =>
		{
			FriendTipObj = go;
			RectTransform rt = go.transform as RectTransform;
			rt.SetParent(transform);
			rt.localScale = Vector3.one;
			rt.offsetMax = Vector2.zero;
			rt.offsetMin = Vector2.zero;
		});
	}

	void initData()
	{
		// Score is read as an int and shown right away; its icon arrives later through the
		// ResourceHelper callback.
		int score = (int)KBEngine.KBEngineApp.app.player().getDefinedPropterty("score");
		scoreObj.transform.FindChild("Text").GetComponent<Text>().text = score.ToString();
		ResourceHelper.instance.getScoreIcon(score, (Sprite sprite) => {
			scoreObj.transform.FindChild("icon_score").GetComponent<Image>().sprite = sprite;
		});

		playerObj.transform.FindChild("txt_level").GetComponent<Text>().text = "99999";
		nameText.text = (string)KBEngine.KBEngineApp.app.player().getDefinedPropterty("name");
        
		// The main tab is highlighted directly here; enterMainPanel(null, true) then moves the
		// pager to the hall page and sets the hall icon.
		bottomBtnList[(int)BottomBtnType.BottomBtnType_main].GetComponent<Image>().sprite = spriteBtnSelect;
		enterMainPanel(null, true);

		// Pulls cash, stars and money straight from the player and task manager instead of waiting
		// for events.
		onDiamondUpdate();
		onStarUpdate();
		showGold();
        
		bool taskReward = TaskInfoMgr.Instance.getRewardFlag();
		// The daily tab's flag shows whether a task reward is waiting.
		onTaskReward(taskReward);
        
		showPlayerLevelInfo();
	}

	/// <summary>
	/// Full-screen stretch: anchors from 0 to 1 with zero offsets, placed first among the base UI
	/// siblings so it draws behind the rest.
	/// </summary>
	void initBG()
	{
		bg = new GameObject("BG");
		bg.layer = LayerMask.NameToLayer("UI");
		bg.transform.SetParent(UIManager.instance.getBaseUIRoot());
		bg.transform.SetAsFirstSibling();
		RectTransform rt = bg.AddComponent<RectTransform>();
		rt.offsetMin = Vector2.zero;
		rt.offsetMax = Vector2.zero;
		rt.anchorMin = Vector2.zero;
		rt.anchorMax = Vector2.one;
		rt.localScale = Vector3.one;
		Image img = bg.AddComponent<Image>();
		img.sprite = BG;
		img.type = Image.Type.Sliced;
	}

	/// <summary>
	/// Builds a fixed 1334 by 1000 overlay with its own Canvas, which overrides sorting at order 10
	/// to draw above the base UI. The Image and Button with no transition make it take pointer
	/// clicks without visual feedback.
	/// </summary>
	private void createVogueBG()
	{
		vogueBGObj = new GameObject("bg_vogue");
		vogueBGObj.transform.SetParent(UIManager.instance.getBaseUIRoot());
		
		RectTransform rt = vogueBGObj.AddComponent<RectTransform>();
		rt.offsetMin = Vector2.one;
		rt.offsetMax = Vector2.one;
        rt.localScale = Vector3.one;
		rt.localPosition = Vector3.one * -0.3f;
		rt.sizeDelta = new Vector2(1334, 1000);

		vogueBGObj.layer = LayerMask.NameToLayer("UI");
		Button btn = vogueBGObj.AddComponent<Button>();
		btn.transition = Selectable.Transition.None;
		Canvas canvas = vogueBGObj.AddComponent<Canvas>();
		canvas.overrideSorting = true;
		canvas.sortingLayerID = SortingLayer.NameToID("Default");
		canvas.sortingOrder = 10;

		vogueBGObj.AddComponent<Image>();
	}

	/// <summary>
	/// With no overlay yet, false returns without creating one; an existing overlay is toggled, and
	/// only a show request goes on to pick a sprite.
	/// </summary>
	public void callbackVogueBG(bool bShow)
	{
		if (null == vogueBGObj)
		{
			if (bShow)
				createVogueBG();
			else
				return;
		}
		else
		{
			vogueBGObj.SetActive(bShow);
			if (false == bShow)
				return;
		}

		Image img = vogueBGObj.GetComponent<Image>();
		Sprite sp = null;
		switch (currentPanelType)
		{
		case BottomBtnType.BottomBtnType_mail: 		sp = null;			break;
		case BottomBtnType.BottomBtnType_score: 	sp = null;			break;
		case BottomBtnType.BottomBtnType_rankPanel:	sp = SpriteVogueRank;break;
		// On the main tab the active hall panel wins; otherwise a present room panel picks the
		// select-tank or room sprite, and if neither is present sp stays null.
		case BottomBtnType.BottomBtnType_main:
		{
			HallPanelCtrl hall = UIManager.instance.getPanelInBase<HallPanelCtrl>();
			if (null != hall && hall.gameObject.activeSelf)
			{
				sp = SpriteVogueHall;
			}
			else
			{
				RoomInfoPanelCtrl room = UIManager.instance.getPanelInBase<RoomInfoPanelCtrl>();
				if (null != room)
				{
					sp = room.isSelectTank() ? SpriteVogueSelectTank : SpriteVogueRoom;
				}
			}
		}
		break;
		case BottomBtnType.BottomBtnType_store: 	sp = SpriteVogueShop;break;
		case BottomBtnType.BottomBtnType_daily: 	sp = SpriteVogueDaily;break;
		case BottomBtnType.BottomBtnType_set: 		sp = null;			break;
		}

		// Mail, score, settings, and a main tab with no hall or room panel have no sprite, so the
		// overlay is hidden again.
		if (null == sp)
		{
			vogueBGObj.SetActive(false);
			Debug.Log("sp == null " + currentPanelType);
			return;
		}

		if (null != sp && img.sprite != sp)
		{
			img.sprite = sp;
		}
	}

	/// <summary>
    /// 升级按钮
    /// </summary>
	void onBtnLevelup()
	{
		// The guide event fires before the exp check, so it is sent even when the player cannot
		// level up yet.
		if (RoomManager.instance.isGuideMode()){
			string event_name = "guide_event_click_upgrade_btn";
			GuideSectionManager.instance.fireOutGuideEvent(event_name);		
		}

        // Without enough exp, a tip of type 4 appears at the exp bar instead of the upgrade panel.
        if (!checkLevelUP())
        {
            onBtnResTips(4);
            return;
        }
		// upgradeCtrl is normally set by loadLevelupPanel; if it is still null, the tip root is
		// searched, and failing that the prefab is loaded.
		if (null == upgradeCtrl)
		{
			upgradeCtrl = UIManager.instance.getPanelInTip<LevelUpgradeCtrl>();
			if (null == upgradeCtrl)
			{
				ResourceLoader.loadUIResource("LevelUpgradePanel", (go)=> {
					go.transform.SetParent(UIManager.instance.getTipUIRoot());
          			go.transform.localScale = Vector3.one;
          			go.transform.localPosition = Vector3.zero;
				});
			}
		}

		if (null != upgradeCtrl)
		{
			upgradeCtrl.gameObject.SetActive(true);
			upgradeCtrl.gameObject.transform.SetAsLastSibling();
			upgradeCtrl.showUpgradeInfo();
		}
	}

	/// <summary>
	/// Loads the upgrade panel under the tip root, caches its controller and hides it until
	/// onBtnLevelup shows it.
	/// </summary>
	void loadLevelupPanel()
	{
		ResourceLoader.loadUIResource("LevelUpgradePanel", (go)=> {
			go.transform.SetParent(UIManager.instance.getTipUIRoot());
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            upgradeCtrl = go.GetComponent<LevelUpgradeCtrl>();
			go.SetActive(false);
		});
	}

    /// <summary>
    /// True only when LevelRewardTable has a row for the current level and exp reaches that row's
    /// exp: with a row exp of 500, exp 500 gives true and 499 gives false. A level with no row
    /// always gives false.
    /// </summary>
    private bool checkLevelUP()
    {
        uint curLevel = (uint)KBEngine.KBEngineApp.app.player().getDefinedPropterty("level");
        uint exp = (uint)KBEngine.KBEngineApp.app.player().getDefinedPropterty("exp");

        var table = TableDataManager.instance.getTableData("LevelRewardTable");
        if (!table.ContainsKey((int)curLevel))
            return false;

        object levelObj;
        table.TryGetValue((int)curLevel,out levelObj);
        var levelInfo = (LevelRewardDataInfo)levelObj;
        if (exp >= levelInfo.exp)
            return true;
        else
            return false;

    }

	/// <summary>
	/// 获取每日任务星星奖励
	/// </summary>
	void onBtnTaskStar()
	{
        // starReward counts star rewards already claimed. Once it reaches the StarRewardTable row
        // count, a tip with args "1" is shown; with fewer than taskStarMax stars a plain tip is
        // shown; with exactly taskStarMax stars the claim is sent with fireIn.
        int starNum = TaskInfoMgr.Instance.getStarNum();
        int starReward = TaskInfoMgr.Instance.getStarReward();
        var table = TableDataManager.instance.getTableData("StarRewardTable");
        if (starReward >= table.Count)
        {
            onBtnResTips(1, "1");
        }
        else
        {
            if (starNum != taskStarMax)
            {
                onBtnResTips(1);
            }
            else
            {
                KBEngine.Event.fireIn("dailyContinueWinReward");
            }
        }
	}

	void onBtnAddGold()
	{
		// 跳转到充值界面
		setShopType(ShopTabType.ShopTabType_gold, 0);
		
		// When the store page is already current, the shop is refreshed directly; otherwise
		// moveToPanel changes page and the page listener runs updateShopInfo with the pending tab.
		int curIndex = scrollPanels.getCurIndex();
		BottomBtnType curtype =  getBottomBtnType(curIndex);
		if (curtype == BottomBtnType.BottomBtnType_store)
		{
			updateShopInfo(curIndex);
		}
		else
		{
			moveToPanel(BottomBtnType.BottomBtnType_store);
		}
	}

	void onBtnAddDiamond()
	{
		// 钻石 跳转到充值界面
		setShopType(ShopTabType.ShopTabType_gold, 1);
		int curIndex = scrollPanels.getCurIndex();
		BottomBtnType curtype =  getBottomBtnType(curIndex);
		if (curtype == BottomBtnType.BottomBtnType_store)
		{
			updateShopInfo(curIndex);
		}
		else
		{
			moveToPanel(BottomBtnType.BottomBtnType_store);
		}
	}

	public void onBtnRoomPropClick()
	{
		// 跳转到商城-道具标签界面
		setShopType(ShopTabType.ShopTabType_item);
		moveToPanel(BottomBtnType.BottomBtnType_store);		
	}

	/// <summary>
	/// Only stores the request; updateShopInfo reads it and clears the tab when the shop page is
	/// refreshed.
	/// </summary>
	public void setShopType(ShopTabType tabType, float goldVertical = 1)
	{
		shopTabType = tabType;
		goldVerticalNormalizedPosition = goldVertical;
	}

	public void onDiamondUpdate()
	{
		// Reads cash from the player entity, while onRefreshDiamond writes the value passed by the
		// event.
		ulong diamond = (ulong)KBEngine.KBEngineApp.app.player().getDefinedPropterty("cash");
		diamondObj.transform.FindChild("Text").GetComponent<Text>().text = diamond.ToString();
	}

	public void onRefreshDiamond(ulong diamond)
	{
		diamondObj.transform.FindChild("Text").GetComponent<Text>().text = diamond.ToString();
	}

	/// <summary>
	/// Example: with 2 stars and rewards not exhausted, stars 0 and 1 are filled, star 2 is empty
	/// and box 0 shows. With 3 stars box 1 shows. When starReward reaches the table count, every
	/// star gets iconStarFix and box 2 shows.
	/// </summary>
	public void onStarUpdate()
	{
		int starNum = TaskInfoMgr.Instance.getStarNum();
		int starReward = TaskInfoMgr.Instance.getStarReward();
        var table = TableDataManager.instance.getTableData("StarRewardTable");
        for (int i = 0; i < starObjList.Length; ++i)
		{
            if (starReward >= table.Count)
            {
                starObjList[i].GetComponent<Image>().sprite = iconStarFix;
            }
            else
            {
                starObjList[i].GetComponent<Image>().sprite = (i < starNum) ? iconStar : iconStarBG;
            }
		}

		int boxIndex = 0;
        if (starReward >= table.Count)
        {
            boxIndex = 2;
        }
        else if (starNum == starObjList.Length)
        {
           boxIndex = 1;
        }
		for (int i = 0; i < boxObjList.Length; ++i)
		{
			boxObjList[i].SetActive(i == boxIndex);
		}

		// 动画
		if (starObjList.Length - starNum <= 1)
			loadStarRewardPanel();
	}

	/// <summary>
	/// Returns early while a chest tip exists; the loaded tip is placed under the tip root 30 units
	/// down and kept hidden until a reward is granted.
	/// </summary>
	void loadStarRewardPanel()
	{
		if (null != starAnimObj)
		{
			return;
		}

		ResourceLoader.loadResource("Prefabs/UI/DailyTaskChestTips.prefab", typeof(GameObject), (obj) => {
			starAnimObj = (GameObject)obj;
			starAnimObj.transform.SetParent(UIManager.instance.getTipUIRoot());
			starAnimObj.layer = LayerMask.NameToLayer("UI");
			starAnimObj.transform.localScale = Vector3.one;
			RectTransform rt = starAnimObj.transform as RectTransform;
			rt.anchoredPosition = new Vector2(-0, -30);

			MeshRenderer mr = starAnimObj.transform.GetChild(0).GetComponent<MeshRenderer>();
			if (null != mr)
			{
				mr.enabled = true;
			}
			
			starAnimObj.SetActive(false);
		});
	}

	public void onRefreshGold(ulong gold)
	{
		// The pushed value is ignored; showGold rereads money from the player.
		showGold();
	}

	/// <summary>
	/// Refreshes stars, shows the chest tip if it is loaded, raises the overlay and starts the
	/// timed reward sequence.
	/// </summary>
	public void onGetDailyContinuWinReward()
	{
		onStarUpdate();
		if (null != starAnimObj)
		{
			starAnimObj.SetActive(true);
		}
		
		callbackVogueBG(true);
		StartCoroutine(onStarCoroutine());
	}

	/// <summary>
	/// After 0.7 seconds, diamonds fly from this panel's centre to the diamond bar; 2.5 seconds
	/// later the chest tip is destroyed and the overlay hidden. Unity's null check then treats
	/// starAnimObj as null, so loadStarRewardPanel can load it again.
	/// </summary>
	IEnumerator onStarCoroutine()
	{
		yield return new WaitForSeconds(0.7f);
		
		RectTransform thisRt = GetComponent<RectTransform>();
		// Centre point as anchoredPosition plus half the size: at the origin with a size of 1334
		// by 750, this gives (667, 375), then 60 is added to y.
		Vector2 startPos = thisRt.anchoredPosition + thisRt.sizeDelta * 0.5f;
		startPos.y += 60;//设计稿
		int diamondAdd = TaskInfoMgr.Instance.getDiamondIncrease();
		MoneyAnimMgr.Instance.setAnimData(startPos, getDiamondUIPos(), (uint)diamondAdd);

		yield return new WaitForSeconds(2.5f);

		if (null != starAnimObj)
		{
			UnityEngine.Object.Destroy(starAnimObj);
		}

		callbackVogueBG(false);
	}

	private void onCallbackRewardFinish()
	{
		onDiamondUpdate();
	}

	/// <summary>
	/// The operation type and result are ignored; any pack change refreshes the diamond text from
	/// the player.
	/// </summary>
	public void onShopChange(UInt32 opType, UInt32 opResult) {
		onDiamondUpdate();
	}

	/// <summary>
	/// Exp and level events both redraw the whole level and exp display from the player's
	/// properties.
	/// </summary>
	public void onRefreshPlayerExp(UInt32 exp) {
		showPlayerLevelInfo();
	}
	
	public void onRefreshPlayerLevel(UInt32 level) {
		showPlayerLevelInfo();
	}

	public void onTaskReward(bool bTips)
	{
		// The flag under the daily tab shows whether a task reward is waiting.
		bottomPanelObj.transform.Find("bt_daily/img_flag").gameObject.SetActive(bTips);
	}

	public void onRefreshName(string name)
	{
		nameText.text = name;
	}

    /// <summary>
    /// Creates the pager under the base UI root with four pages in scrollPanelList order, starting
    /// on index 1 (the hall).
    /// </summary>
    void initScrollPanels()
	{
		GameObject scrollPanelsObj = new GameObject("ScrollPanels");
		scrollPanelsObj.transform.SetParent(UIManager.instance.getBaseUIRoot());
		scrollPanels = scrollPanelsObj.AddComponent<ScrollPanels>();
		string[] panelNames = { "RankPanel", "HallPanel", "ShopPanel", "DailyTaskPanel"} ;
		scrollPanels.init(panelNames, 1);
		scrollPanels.swipeCompleteShowType = SwipeCompleteShowType.All;

		scrollPanels.onPageChanged.AddListener((int lastIndex, int curIndex) =>
		{
			// Un-highlighting is skipped when lastIndex is outside the list, for example negative.
			if (lastIndex >= 0 && lastIndex < scrollPanelList.Count)
			{
				BottomBtnType lastType = getBottomBtnType(lastIndex);
				bottomBtnList[(int)lastType].GetComponent<Image>().sprite = spriteBtnNormal;
			}

			BottomBtnType type = getBottomBtnType(curIndex);
			currentPanelType = type;
			bottomBtnList[(int)type].GetComponent<Image>().sprite = spriteBtnSelect;

			// The top bar and the friend tip show on every page except the rank page.
			topPanelObj.SetActive(type != BottomBtnType.BottomBtnType_rankPanel);
            
			if (FriendTipObj != null)
			{
				FriendTipObj.SetActive(type != BottomBtnType.BottomBtnType_rankPanel);
			}
			
			//检查是否需要游戏房背景，只在主页标签始终检查
			showBackRoomEffect(true);

			switch (type)
			{
			case BottomBtnType.BottomBtnType_rankPanel:
				{
					// Rank and daily pages refresh their contents each time they become current.
					RankPanelCtrl panelCtrl = scrollPanels.getPanel<RankPanelCtrl>(curIndex);
					panelCtrl.toggleRankInfo();
				}
				break;
			case BottomBtnType.BottomBtnType_main:
				if (RoomManager.instance.isGuideMode()){
					string event_name = "guide_event_click_hall";
					GuideSectionManager.instance.fireOutGuideEvent(event_name);		
				}				
				break;
			case BottomBtnType.BottomBtnType_store:
				// Opens the pending shop tab if one was set, otherwise the tank tab.
				updateShopInfo(curIndex);
				break;
			case BottomBtnType.BottomBtnType_daily:
			{
				DailytaskPanelCtrl panelCtrl = scrollPanels.getPanel<DailytaskPanelCtrl>(curIndex);
				if (panelCtrl)
				{
					panelCtrl.toggleTaskInfo();
				}
				//引导
				if (RoomManager.instance.isGuideMode()){
					string event_name = "guide_event_click_daily_btn";
					GuideSectionManager.instance.fireOutGuideEvent(event_name);				
				}
			}
			break;
			}
		});
	}

	/// <summary>
	/// The settings tab opens the feedback panel in the tip layer instead of paging, reusing a
	/// cached or existing controller. Other tabs page by list index; mail and score are not in
	/// scrollPanelList, so their index is -1.
	/// </summary>
	public void moveToPanel(BottomBtnType type)
	{
		if (type == BottomBtnType.BottomBtnType_set)
		{
			if (null == feedbackPanelCtrl)
			{
				feedbackPanelCtrl = UIManager.instance.getPanelInTip<FeedbackPanelCtrl>();
				if (null == feedbackPanelCtrl)
					UIManager.instance.showUI("FeedbackPanel", UIManager.instance.getTipUIRoot());
				else
					feedbackPanelCtrl.gameObject.SetActive(true);
			}
			else
			{
				feedbackPanelCtrl.gameObject.SetActive(true);
			}
		}
		else
		{
			scrollPanels.move(getScrollPanelIndex(type));
		}
	}

	private int getScrollPanelIndex(BottomBtnType type)
	{
		if (scrollPanelList.Contains(type))
		{
			return scrollPanelList.IndexOf(type);
		}
		return -1;
	}
	
	/// <summary>
	/// An index outside the list falls back to the first entry, the rank page.
	/// </summary>
	private BottomBtnType getBottomBtnType(int index)
	{
		if (index >= 0 && index < scrollPanelList.Count)
		{
			return scrollPanelList[index];
		}
		return scrollPanelList[0];
	}

	/// <summary>
	/// Example: exp 250 with a level row exp of 500 gives 0.5, and exp 600 is clamped to 1. A
	/// missing row makes levelExp 1, so any exp of 1 or more fills the bar.
	/// </summary>
	private void showPlayerLevelInfo()
	{
		KBEngine.Player player = (KBEngine.Player)KBEngine.KBEngineApp.app.player();
		if (null == player)
			return;
		UInt32 level = (UInt32)player.getDefinedPropterty("level");
		playerObj.transform.FindChild("txt_level").GetComponent<Text>().text  = level.ToString();
		
		float expValue = 0;
		UInt32 exp = (UInt32)player.getDefinedPropterty("exp");
		int levelExp = getLevelExp((int)level);
		expValue = (float)exp / levelExp;
		if(expValue >= 1)
		    expValue = 1;
		playerExpSlider.value = expValue;
	}

	object getLevelObject(int level)
	{
		var table = TableDataManager.instance.getTableData("LevelRewardTable");
		if (!table.ContainsKey(level))
			return null;

		object levelObj;
		table.TryGetValue(level,out levelObj);
		return levelObj;
	}

	/// <summary>
	/// Returns 1 for a missing level so that the division in showPlayerLevelInfo never divides by
	/// zero.
	/// </summary>
	int getLevelExp(int level)
	{
		var levelObj = getLevelObject(level);
		if (levelObj == null)
			return 1;

		return ((LevelRewardDataInfo)levelObj).exp;
	}

	private void showGold()
	{
		UInt64 gold = (UInt64)KBEngine.KBEngineApp.app.player().getDefinedPropterty("money");
		goldObj.transform.FindChild("Text").GetComponent<Text>().text = gold.ToString();
	}

	void updateShopInfo(int index)
	{
		// The controller is looked up on the given page index; the method returns early with a log
		// line if none is found.
		ShopPanelCtrl shopPanelCtrl = scrollPanels.getPanel<ShopPanelCtrl>(index);
		if (null == shopPanelCtrl)
		{
			print("shopPanelCtrl == null " + index);
			return;
		}

		if (shopTabType.HasValue)
		{
			shopPanelCtrl.toggleShopInfo(shopTabType.Value, goldVerticalNormalizedPosition);
			// The pending tab is used once; a later plain swipe to the shop opens the tank tab
			// scrolled to 1.
			shopTabType = null;
		}
		else
		{
			shopPanelCtrl.toggleShopInfo(ShopTabType.ShopTabType_tank, 1f);
		}
	}
	
	public void enterMainPanel(GameObject go, bool isHall)
	{
		// Moves the pager to the hall page and sets the hall tab's icon to the hall or room
		// sprite.
		moveToPanel(BottomBtnType.BottomBtnType_main);
		bottomBtnList[(int)BottomBtnType.BottomBtnType_main].transform.
			FindChild("img_hall").GetComponent<Image>().sprite = isHall ? spriteBtnHall:spriteBtnRoom;
	}
	
	/// <summary>
	/// Returns the diamond bar's position in this panel's space: (this panel's size minus the top
	/// panel's size) times the diamond pivot, plus the bar's anchoredPosition. With both panels
	/// 1334 wide and a pivot x of 0.5, the x offset is 0, so x equals anchoredPosition.x.
	/// </summary>
	public Vector2 getDiamondUIPos()
	{
		Transform tf = topPanelObj.transform.FindChild("bar_diamond");
		if (null != tf)
		{
			RectTransform baseRT = transform as RectTransform;
			RectTransform topPanelRT = topPanelObj.transform as RectTransform;
			RectTransform diamondRT = tf as RectTransform;
			float x1 =  baseRT.rect.width * diamondRT.pivot.x;
			float y1 = baseRT.rect.height * diamondRT.pivot.y; ;
			float x2 = topPanelRT.rect.width * diamondRT.pivot.x;
			float y2 = topPanelRT.rect.height * diamondRT.pivot.y;
			x1 -= x2;
			y1 -= y2;
			x1 += diamondRT.anchoredPosition.x ;
			y1 += diamondRT.anchoredPosition.y ;
			return new Vector2(x1,  y1 );
		}

		return Vector2.zero;
	}

	/// <summary>
	/// 资源提示
	/// </summary>
	/// <param name="iType"></param>
	/// <param name="args">其他值 暂时记录index， 记录index是为了获取对应的数值</param>
	public void onBtnResTips(int iType, string args = "")
	{
		// posX is the local x of the control the tip belongs to; types outside 0 to 3 use the exp
		// bar.
		float posX = 0;
		if(iType == 0)
		{
			posX = scoreObj.transform.localPosition.x;
		}
		else if(iType == 1)
		{
			posX = topPanelObj.transform.FindChild("bar_taskreward").localPosition.x;
		}
		else if(iType == 2)
		{
			posX = goldObj.transform.localPosition.x;
		}
		else if(iType == 3)
		{
			posX = diamondObj.transform.localPosition.x;
		}
		else
		{
			posX = topPanelObj.transform.FindChild("bg_player_exp").transform.localPosition.x;
		}

		Transform trans = UIManager.instance.getTipUIRoot();
		MainBtnTipCtrl mbt = UIManager.instance.getPanelInTip<MainBtnTipCtrl>();
		// An existing tip panel is reused, otherwise the prefab is loaded; either way it is sized
		// to the tip root's parent before setTipsType gets the type, args and x.
		if (null != mbt)
		{
			mbt.transform.GetComponent<RectTransform>().sizeDelta = trans.parent.transform.GetComponent<RectTransform>().sizeDelta;
			mbt.setTipsType(iType, args, posX);
		}
		else
		{
			ResourceLoader.loadResource("Prefabs/UI/MainBtnTipPanel.prefab", typeof(GameObject), (obj)=> {
				GameObject newGO = obj as GameObject;
				newGO.transform.SetParent(trans);
				newGO.transform.localScale = Vector3.one;
        		newGO.transform.localPosition = Vector3.zero;
        		newGO.transform.GetComponent<RectTransform>().sizeDelta = trans.parent.transform.GetComponent<RectTransform>().sizeDelta;

				MainBtnTipCtrl mbc = newGO.GetComponent<MainBtnTipCtrl>();
				mbc.setTipsType(iType, args, posX);
			});
		}
	}

	/// <summary>
	/// Stores the flag so that later page changes use it, then applies it to the current page.
	/// </summary>
	public void onRefreshRoom(bool show)
	{
		showBackEffect = show;
		showBackRoomEffect(show);
	}

	/// <summary>
	/// When the flag is set: on the hall page all markers are hidden; on mail or rank the hall
	/// effect and the left tip show; on store or daily the hall effect and the right tip show.
	/// </summary>
	private void showBackRoomEffect(bool show)
	{
		if (false == showBackEffect)
		{
			backRoomLeftObj.SetActive(false);
			backRoomRightObj.SetActive(false);
			backRoomObjEffect.SetActive(false);
			return;
		}
		
		int index = scrollPanels.getCurIndex();
		BottomBtnType type =  getBottomBtnType(index);
		if (type == BottomBtnType.BottomBtnType_main)
		{
			backRoomLeftObj.SetActive(false);
			backRoomRightObj.SetActive(false);
			backRoomObjEffect.SetActive(false);
		}
		else
		{
			backRoomObjEffect.SetActive(true);
			if (type == BottomBtnType.BottomBtnType_mail || type == BottomBtnType.BottomBtnType_rankPanel)
			{
				backRoomLeftObj.SetActive(true);
				backRoomRightObj.SetActive(false);
			}
			else if(type == BottomBtnType.BottomBtnType_store || type == BottomBtnType.BottomBtnType_daily)
			{
				backRoomLeftObj.SetActive(false);
				backRoomRightObj.SetActive(true);
			}
		}
	}

	public void onLoadDailytaskTipsPanel()
	{
		// Without the login flag, or with no unfinished daily tasks, the panel is not shown and
		// loadUIEnd is fired with its name.
		if(TaskInfoMgr.Instance.getLoginFlag() == false || TaskInfoMgr.Instance.getUnfinishDailyNum() <= 0)
		{
			KBEngine.Event.fireOut("loadUIEnd", "DailytaskTipsPanel");
		}
		else
		{
			UIManager.instance.showUI("DailytaskTipsPanel", UIManager.instance.getTipUIRoot());
		}
	}

	private void onBackRoomLeftClick()
	{
		// Returns to the hall; showBackRoomEffect then rereads the current page to hide the
		// markers.
		moveToPanel(BottomBtnType.BottomBtnType_main);
		showBackRoomEffect(false);
	}

	private void onBackRoomRightClick()
	{
		// Same action as the left tip: back to the hall and refresh the markers.
		moveToPanel(BottomBtnType.BottomBtnType_main);
		showBackRoomEffect(false);
	}
}
