/*
 * Guide step that ends the tutorial with a scripted result screen. On entry it switches off drag
 * mode, builds two result rows (the player as winner with the configured score, exp and gold, and
 * an AI opponent as loser with zero gains) and hands them to the balance panel. It then fires an
 * event carrying the rewards, and leaving hides the panel again.
 */
using System.Collections.Generic;
using UnityEngine;
using KBEngine;

public class GuideBalance : GuideBase 
{
    #region public param
    public int score = 0;
    public int exp = 0;
    public int gold = 0;
    public int tankID;
    public int aiTankID;
    #endregion

    #region private param
    GameObject balanceObj;
    #endregion

	// Use this for initialization
    void Start()
    {
		
	}

    /// <summary>
    /// Fires the reward event only when the base UI has a balance panel, so without one nothing is
    /// shown or posted.
    /// </summary>
    void showBalance(List<object> result)
    {
        BalancePanelCtrl panel = UIManager.instance.getPanelInBase<BalancePanelCtrl>();
        if (panel != null)
        {
            balanceObj = panel.gameObject;
            // The panel is shown here; onBalanceResult gets the rows and the true flag.
            balanceObj.SetActive(true);
            panel.GetComponent<BalancePanelCtrl>().onBalanceResult(result, true);
            KBEngine.Event.fireIn("addGuideBalance", score, exp, gold);
        }
    }

    public override void onEnter()
    {
        base.onEnter();
        KBEngine.Event.fireOut("onRefreshDragMode", false);
        KBEngine.Event.fireOut("onAddCanvas");

        showGuideBalance();
    }

    public void showGuideBalance()
    {
        Dictionary<string, object> selfKv = new Dictionary<string, object>();
        // dbID 0 and level 1 are fixed for both rows; isWin 1 marks the winner and -1 the loser.
        selfKv["dbID"] = 0UL;
        selfKv["isWin"] = 1;
        selfKv["tankID"] = tankID;
        selfKv["score"] = score;
        selfKv["name"] = (string)KBEngineApp.app.player().getDefinedPropterty("name");
        selfKv["level"] = 1;
        selfKv["deltaScore"] = score;
        selfKv["deltaExp"] = exp;
        selfKv["deltaCoins"] = gold;

        Dictionary<string, object> enemyKv = new Dictionary<string, object>();
        enemyKv["dbID"] = 0UL;
        enemyKv["isWin"] = -1;
        enemyKv["tankID"] = aiTankID;
        enemyKv["score"] = 0;
        string enemyName = "Enemy";
        // The Chinese name is used only when the config exists and the language is zh_CN;
        // otherwise the English default stays.
        if (GlobalConfig.instance != null && GlobalConfig.instance.Language == LanguageType.zh_CN)
            enemyName = "敌人";
        enemyKv["name"] = enemyName;
        enemyKv["level"] = 1;
        enemyKv["deltaScore"] = 0;
        enemyKv["deltaExp"] = 0;
        enemyKv["deltaCoins"] = 0;

        List<object> results = new List<object>();
        results.Add(selfKv);
        results.Add(enemyKv);

        showBalance(results);
    }

    public override void onLeave()
    {
        base.onLeave();
        // balanceObj stays null when no panel was found on entry.
        if(balanceObj != null)
            balanceObj.SetActive(false);
    }
	// Update is called once per frame
	void Update ()
    {
	
	}
	
}
