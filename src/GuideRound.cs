/*
 * Tutorial step that shows the shared GuideRoundPanel under the base UI root with one turn-start
 * tip chosen by type, and hides both turn-end results. MyTurnEffect, EnemyEffect and TeachEffect
 * each show their matching tip. StartBattleEffect hides all three, and any other value leaves them
 * as they were. The step also makes sure a BalancePanel exists: one found by UIManager is reused,
 * otherwise one is loaded, parented to the base root and kept hidden. onLeave hides the round
 * panel but keeps the balance panel.
 */
using UnityEngine;
using KBEngine;

public class GuideRound : GuideBase
{
    public EffectType type;

    private GameObject roundObj;
    private GameObject myselfTurnTip;
    private GameObject teachTurnTip;
    private GameObject enemyTurnTip;
    private GameObject turnEndSucceed;
    private GameObject turnEndFailed;
    private GameObject balanceObj;

    // Use this for initialization
    void Start()
    {
    }

    public override void onEnter()
    {
        base.onEnter();

        Transform rootTrans = UIManager.instance.getBaseUIRoot();
        // GuideRoundPanel and each child path below must already exist under the base UI root
        // before this step is entered.
        roundObj = rootTrans.Find("GuideRoundPanel").gameObject;
        roundObj.SetActive(true);
        myselfTurnTip = roundObj.transform.Find("turn_begin/myself").gameObject;
        teachTurnTip = roundObj.transform.Find("turn_begin/teach").gameObject;
        enemyTurnTip = roundObj.transform.Find("turn_begin/enemy").gameObject;

        turnEndSucceed = roundObj.transform.Find("turn_end_succeed").gameObject;
        turnEndFailed = roundObj.transform.Find("turn_end_failed").gameObject;
        turnEndSucceed.SetActive(false);
        turnEndFailed.SetActive(false);

        switch (type)
        {
            case EffectType.MyTurnEffect:
                {
                    myselfTurnTip.SetActive(true);
                    enemyTurnTip.SetActive(false);
                    teachTurnTip.SetActive(false);
                }
                break;
            case EffectType.EnemyEffect:
                {
                    myselfTurnTip.SetActive(false);
                    enemyTurnTip.SetActive(true);
                    teachTurnTip.SetActive(false);
                }
                break;
            case EffectType.TeachEffect:
                {
                    myselfTurnTip.SetActive(false);
                    enemyTurnTip.SetActive(false);
                    teachTurnTip.SetActive(true);
                }
                break;
            case EffectType.StartBattleEffect:
                {
                    myselfTurnTip.SetActive(false);
                    enemyTurnTip.SetActive(false);
                    teachTurnTip.SetActive(false);
                }
                break;
            default:
                break;
        }

        // balanceObj is kept on this step, so the lookup or load happens only while it is still
        // unset.
        if(balanceObj == null)
            loadGuideBalancePanel();
    }


    public override void onLeave()
    {
        base.onLeave();
        roundObj.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {

    }


    void loadGuideBalancePanel()
    {
        BalancePanelCtrl balanceCtrl = UIManager.instance.getPanelInBase<BalancePanelCtrl>();
        if (balanceCtrl != null)
        {
            balanceObj = balanceCtrl.gameObject;
        }
        else
        {
            // The load is asynchronous; balanceObj stays null until this callback runs.
            ResourceLoader.loadUIResource("BalancePanel", delegate (GameObject go) {
                balanceObj = go;
                balanceObj.transform.SetParent(UIManager.instance.getBaseUIRoot(), false);
                balanceObj.SetActive(false);
            });
        }
    }
}
