/*
 * Tutorial step that reuses GuideRoundPanel to show the battle result. All three turn-start tips
 * are hidden, and either the success or the failure banner is shown according to victory. The
 * matching Music_Victory or Music_Defeat event is posted to the sound engine on this object.
 * onLeave hides the whole panel, banner included. The panel and its children must already exist
 * under the base UI root.
 */
using UnityEngine;
using KBEngine;

public class GuideVictory : GuideBase
{
    private GameObject roundObj;
    private GameObject myselfTurnTip;
    private GameObject teachTurnTip;
    private GameObject enemyTurnTip;
    private GameObject turnEndSucceed;
    private GameObject turnEndFailed;

    public bool victory = true;

    // Use this for initialization
    void Start()
    {
    }

    public override void onEnter()
    {
        base.onEnter();

        Transform rootTrans = UIManager.instance.getBaseUIRoot();
        roundObj = rootTrans.Find("GuideRoundPanel").gameObject;
        roundObj.SetActive(true);
        myselfTurnTip = roundObj.transform.Find("turn_begin/myself").gameObject;
        myselfTurnTip.SetActive(false);
        teachTurnTip = roundObj.transform.Find("turn_begin/teach").gameObject;
        teachTurnTip.SetActive(false);
        enemyTurnTip = roundObj.transform.Find("turn_begin/enemy").gameObject;
        enemyTurnTip.SetActive(false);

        turnEndSucceed = roundObj.transform.Find("turn_end_succeed").gameObject;
        turnEndFailed = roundObj.transform.Find("turn_end_failed").gameObject;

        if (victory)
        {
            turnEndSucceed.SetActive(true);
            turnEndFailed.SetActive(false);
            AkSoundEngine.PostEvent("Music_Victory", this.gameObject);
        }
        else
        {
            turnEndSucceed.SetActive(false);
            turnEndFailed.SetActive(true);
            AkSoundEngine.PostEvent("Music_Defeat", this.gameObject);
        }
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

}
