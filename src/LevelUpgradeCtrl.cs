/*
 * Shows the player's level, experience progress and the rewards listed in LevelRewardTable for
 * that level, and sends the "upgradeLevel" request. Awake registers two KBEngine out-events and
 * caches every child control; OnDestroy deregisters them. showUpgradeInfo reads level and exp from
 * the player entity, then fills the level text, the experience bar and the reward slots in that
 * order. The real upgrade button works only once exp reaches the table value for the level. Below
 * that, an overlay button is shown instead, and it only reports the click to the guide. A refresh
 * pushed from the server redraws everything and plays a two-second success effect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/*
 * 功能：玩家升级界面
 */

public class LevelUpgradeCtrl : MonoBehaviour
{
    /// <summary>
    /// Inspector-assigned icons for the three reward kinds; showReward places them into the slot
    /// images.
    /// </summary>
    public Sprite diamondImg;
    public Sprite goldImg;
    public Sprite taskImg;

    /// <summary>
    /// The two images swapped onto the upgrade button when showPlayerExp enables or disables it.
    /// </summary>
    public Sprite btnNormalImg;
    public Sprite btnDisableImg;

    /// <summary>
    /// The three reward slots map to children "bg/reward0" to "bg/reward2"; the index in each array
    /// is the slot number.
    /// </summary>
    private Image[] backImg = new Image[3];
    private Image[] rewardImg = new Image[3];
    private Text[] numText = new Text[3];

    private Text playerLevelText;
    private Slider playerExpSlider;
    private Button upgradeBtn;
    private Button upgradeBtnImp;
    private Text expText;

    private GameObject expEffect;
    private GameObject successEffect;
    
    /// <summary>
    /// Handlers and controls are set up in Awake, not Start, so showUpgradeInfo and the refresh
    /// events already work when they arrive before the first frame.
    /// </summary>
    void Awake()
    {
        KBEngine.Event.registerOut("onRefreshPlayerLevel", this, "onRefreshPlayerLevel");
        KBEngine.Event.registerOut("onRefreshPlayerExp", this, "onRefreshPlayerExp");
        gameObject.AddComponent<DisableEasytouch>();
        gameObject.AddComponent<BlurBackground>();

        initControl();
    }

    void Start()
    {
    }

    void initControl()
    {
        GetComponent<Button>().onClick.AddListener(onClosePanelClick);

        upgradeBtn = transform.FindChild("bg/upgrade").GetComponent<Button>();
        upgradeBtn.onClick.AddListener(onUpgradeClick);

        upgradeBtnImp = transform.FindChild("bg/upgradeImp").GetComponent<Button>();
        upgradeBtnImp.onClick.AddListener(onUpgradeImpClick);

        // The paths are built from the index, e.g. i = 1 gives "bg/reward1", "bg/reward1/img1" and
        // "bg/reward1/num1".
        for (int i = 0; i < 3; ++i)
        {
            string backImgName = "bg/reward" + i;
            backImg[i] = transform.FindChild(backImgName).GetComponent<Image>();

            string rewardImgName = "bg/reward" + i + "/img" + i;
            rewardImg[i] = transform.FindChild(rewardImgName).GetComponent<Image>();

            string numTextImgName = "bg/reward" + i + "/num" + i;
            numText[i] = transform.FindChild(numTextImgName).GetComponent<Text>();
        }

        playerLevelText = transform.FindChild("bg/level").GetComponent<Text>();
        playerExpSlider = transform.FindChild("bg/exp").GetComponent<Slider>();
        expText = transform.FindChild("bg/expText").GetComponent<Text>();

        expEffect = transform.FindChild("bg/exp/expEffect").gameObject;
        // Both effects start hidden; the success effect is shown only by playSuccessEffect.
        expEffect.SetActive(false);

        successEffect = transform.FindChild("bg/levelup_eff").gameObject;
        successEffect.SetActive(false);
    }

    void OnDestroy()
    {
        // Removes every handler registered for this object, so the event system no longer calls
        // into a destroyed component.
        KBEngine.Event.deregisterOut(this);
    }

    /// <summary>
    /// The panel is only deactivated, so it can be shown again without rebuilding. In guide mode
    /// the guide is told about the close first.
    /// </summary>
    void onClosePanelClick()
    {
        //引导：通知关闭升级界面
        if (RoomManager.instance.isGuideMode())
        {
            string event_id = "guide_event_close_level_upgrade_ui";
            GuideSectionManager.instance.fireOutGuideEvent(event_id);
        }

        gameObject.SetActive(false);
    }
   
    public void showUpgradeInfo()
    {
        // Level and exp are read fresh from the player entity on every call, with no cached copy.
        UInt32 level = (UInt32)KBEngine.KBEngineApp.app.player().getDefinedPropterty("level");
        UInt32 exp = (UInt32)KBEngine.KBEngineApp.app.player().getDefinedPropterty("exp");

        showPlayerLevel(level);
        showPlayerExp(level, exp);
        showReward(level);
    }

    void showPlayerLevel(UInt32 level)
    {
        playerLevelText.text = level.ToString();
    }

    void showPlayerExp(UInt32 level, UInt32 exp)
    {
        float expValue = 0;
        // getExp gives 1 for a level with no table row (the top level), so the division stays
        // finite.
        Int32 maxExp = getExp(level);

        // Example: exp 150 against a table value of 200 gives 0.75. An exp of 250 gives 1.25,
        // which is capped to 1, while the text still reads "250/200".
        expValue = (float)exp / maxExp;
        expValue = expValue > 1 ? 1 : expValue;
        
        playerExpSlider.value = expValue;
        expText.text = exp + "/" + maxExp;

        // Below a full bar, the overlay button covers the upgrade button. The real Button
        // component is disabled and given the grey sprite, so no upgrade request can be sent.
        if (expValue < 1)
        {
            upgradeBtnImp.gameObject.SetActive(true);
            upgradeBtn.enabled = false;
            upgradeBtn.GetComponent<Image>().sprite = btnDisableImg;
        }
        else
        {
            upgradeBtnImp.gameObject.SetActive(false);
            upgradeBtn.enabled = true;
            upgradeBtn.GetComponent<Image>().sprite = btnNormalImg;
        }
    }

    void showReward(UInt32 level)
    {
        // The number of reward kinds the level grants, 0 to 3, selects the slot layout below.
        int rewardCount = 0;
        bool hasDiamond = hasDiamondReward(level);
        bool hasGold = hasGoldReward(level);
        bool hasTask = hasTaskReward(level);

        if (hasDiamond)
            rewardCount++;
        if (hasGold)
            rewardCount++;
        if (hasTask)
            rewardCount++;

        // The button is shown here and hidden again only when there are no rewards. Because
        // showReward runs after showPlayerExp, a level without rewards hides it whatever the exp.
        upgradeBtn.gameObject.SetActive(true);
        switch (rewardCount)
        {
            case 0:
                {
                    for (int i = 0; i < 3; ++i)
                    {
                        backImg[i].gameObject.SetActive(false);
                    }

                    upgradeBtn.gameObject.SetActive(false);
                    break;
                }
            case 1:
                {
                    // A single reward is centred in the middle slot, slot 1.
                    backImg[0].gameObject.SetActive(false);
                    backImg[1].gameObject.SetActive(true);
                    backImg[2].gameObject.SetActive(false);

                    if (hasDiamond)
                    {
                        rewardImg[1].sprite = diamondImg;
                        numText[1].gameObject.SetActive(true);
                        numText[1].text = getDiamondNum(level).ToString();
                    }
                    else if (hasGold)
                    {
                        rewardImg[1].sprite = goldImg;
                        numText[1].gameObject.SetActive(true);
                        numText[1].text = getGoldNum(level).ToString();
                    }
                    else if (hasTask)
                    {
                        rewardImg[1].sprite = taskImg;
                        numText[1].gameObject.SetActive(false);
                    }

                    break;
                }
            case 2:
                {
                    // Two rewards use slots 0 and 1: diamond goes first, gold goes to slot 0 or 1
                    // depending on whether diamond took slot 0, and task always lands in slot 1.
                    // Example: gold plus task gives gold in 0 and task in 1.
                    backImg[0].gameObject.SetActive(true);
                    backImg[1].gameObject.SetActive(true);
                    backImg[2].gameObject.SetActive(false);

                    bool hasFirst = false;
                    if (hasDiamond)
                    {
                        rewardImg[0].sprite = diamondImg;
                        numText[0].gameObject.SetActive(true);
                        numText[0].text = getDiamondNum(level).ToString();
                        hasFirst = true;
                    }
                    if (hasGold)
                    {
                        if (hasFirst)
                        {
                            rewardImg[1].sprite = goldImg;
                            numText[1].gameObject.SetActive(true);
                            numText[1].text = getGoldNum(level).ToString();
                        }
                        else
                        {
                            rewardImg[0].sprite = goldImg;
                            numText[0].gameObject.SetActive(true);
                            numText[0].text = getGoldNum(level).ToString();
                        }
                    }
                    if (hasTask)
                    {
                        rewardImg[1].sprite = taskImg;
                        // A task reward has no amount, so its number text is hidden.
                        numText[1].gameObject.SetActive(false);
                    }

                    break;
                }
            case 3:
                {
                    // With all three rewards the order is fixed: diamond, gold, task.
                    backImg[0].gameObject.SetActive(true);
                    backImg[1].gameObject.SetActive(true);
                    backImg[2].gameObject.SetActive(true);

                    rewardImg[0].sprite = diamondImg;
                    numText[0].gameObject.SetActive(true);
                    numText[0].text = getDiamondNum(level).ToString();

                    rewardImg[1].sprite = goldImg;
                    numText[1].gameObject.SetActive(true);
                    numText[1].text = getGoldNum(level).ToString();

                    rewardImg[2].sprite = taskImg;
                    numText[2].gameObject.SetActive(false);

                    break;
                }
            default:
                {
                    break;
                }
        }
    }

    /// <summary>
    /// Each has- and get- helper fetches the row again. A level with no row counts as no reward,
    /// with an amount of 0.
    /// </summary>
    bool hasDiamondReward(UInt32 level)
    {
        object dataInfo = getTableObject(level);
        if (dataInfo == null)
        {
            return false;
        }

        LevelRewardDataInfo info = (LevelRewardDataInfo)dataInfo;

        return info.diamond != 0;
    }

    bool hasGoldReward(UInt32 level)
    {
        object dataInfo = getTableObject(level);
        if (dataInfo == null)
        {
            return false;
        }

        LevelRewardDataInfo info = (LevelRewardDataInfo)dataInfo;

        return info.gold != 0;
    }

    bool hasTaskReward(UInt32 level)
    {
        object dataInfo = getTableObject(level);
        if (dataInfo == null)
        {
            return false;
        }

        LevelRewardDataInfo info = (LevelRewardDataInfo)dataInfo;

        // task is a flag, not an amount, which is why no number is ever shown for it.
        return info.task;
    }

    int getDiamondNum(UInt32 level)
    {
        object dataInfo = getTableObject(level);
        if (dataInfo == null)
        {
            return 0;
        }

        LevelRewardDataInfo info = (LevelRewardDataInfo)dataInfo;

        return info.diamond;
    }

    int getGoldNum(UInt32 level)
    {
        object dataInfo = getTableObject(level);
        if (dataInfo == null)
        {
            return 0;
        }

        LevelRewardDataInfo info = (LevelRewardDataInfo)dataInfo;

        return info.gold;
    }

    object getTableObject(UInt32 level)
    {
        // The table is keyed by a signed int, so the level is cast from UInt32 for the lookup.
        Dictionary<Int32, object> table = TableDataManager.instance.getTableData("LevelRewardTable");
        
        // A level with no row returns null; every caller checks for this.
        if(!table.ContainsKey((int)level))
        {
            return null;
        }

        object levelObj;
        table.TryGetValue((int)level, out levelObj);

        return levelObj;
    }

    int getExp(UInt32 level)
    {
        // The exp value stored in the level's row is the amount needed to fill the bar at that
        // level.
        object dataInfo = getTableObject(level);
        if (dataInfo == null)
        {
            return 1;
        }

        LevelRewardDataInfo info = (LevelRewardDataInfo)dataInfo;

        return info.exp;
    }

    /// <summary>
    /// The overlay button sends no upgrade request; in guide mode it only fires the same guide
    /// event as the real button.
    /// </summary>
    void onUpgradeImpClick()
    {
        //引导：升级按钮置灰
        if (RoomManager.instance.isGuideMode())
        {
            string event_id = "guide_event_click_level_upgrade";
            GuideSectionManager.instance.fireOutGuideEvent(event_id);
        }
    }

    void onUpgradeClick()
    {
        //引导：升级按钮
        if (RoomManager.instance.isGuideMode())
        {
            string event_id = "guide_event_click_level_upgrade";
            GuideSectionManager.instance.fireOutGuideEvent(event_id);
        }

        UInt32 level = (UInt32)KBEngine.KBEngineApp.app.player().getDefinedPropterty("level");

        bool hasTask = hasTaskReward(level);
        // When the level's reward includes a task and getAllDailyNum(true) returns exactly 3, a
        // message box asks for confirmation first. Confirming runs onCallBackUpgrade, and the
        // cancel callback is null.
        int taskNum = TaskInfoMgr.Instance.getAllDailyNum(true);
        if (hasTask && taskNum == 3)
        {
            MsgboxManager.instance.setMsgboxInfo(LocalUtil.getText("Level.UpgradeOrCancel"), LocalUtil.getText("Level.TaskFull"), LocalUtil.getText("Level.ContinueUpgrade"), () => 
            {
                onCallBackUpgrade();
            }, null);
        }
        else
        {
            // Only the request is sent here. The panel redraws when the server answers through
            // onRefreshPlayerLevel or onRefreshPlayerExp.
            KBEngine.Event.fireIn("upgradeLevel");
        }
    }

    public void onCallBackUpgrade()
    {
        KBEngine.Event.fireIn("upgradeLevel");
    }

    public void onRefreshPlayerLevel(UInt32 level)
    {
        // The effect is switched off and any running playSuccessEffect is stopped, so a pending
        // two-second hide from an earlier level-up cannot cut the new effect short.
        successEffect.SetActive(false);

        StopAllCoroutines();

        showUpgradeInfo();
        // A closed panel can start no coroutine; its effect stays off.
        if (gameObject.activeInHierarchy)
            StartCoroutine(playSuccessEffect());
    }

    IEnumerator playSuccessEffect()
    {
        // Shows the level-up effect for two seconds, then hides it.
        successEffect.SetActive(true);
        yield return new WaitForSeconds(2);
        successEffect.SetActive(false);
    }

    public void onRefreshPlayerExp(UInt32 exp)
    {
        // Redraws the whole panel from the player's current properties, so the bar, the text and
        // the button state follow the new exp.
        showUpgradeInfo();
    }
}
