/*
 * Drives the in-match turn overlay. When a turn starts, it shows a two-second banner for the local
 * player, a teammate (same camp) or an enemy. On the local player's turn it runs a countdown that
 * fires nextTurn when it runs out. A result ends the countdown and shows a victory or defeat
 * banner, then the results panel. A result cached in RoomManager before Awake is shown at once, in
 * place of registering for onBalanceResult.
 */
using KBEngine;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;


public class RoundPanelCtrl : MonoBehaviour
{
	private GameObject myselfTurnTip;
	private GameObject mateTurnTip;
	private GameObject enemyTurnTip;
    private GameObject turnEndSucceed;
    private GameObject turnEndFailed;

	private GameObject 	balanceObj;
	/// <summary>
	/// These hold a result that arrives before the asynchronously loaded panel exists, so Start's
	/// load callback can still show it.
	/// </summary>
	private bool 		balanceShow;
	private List<object> balanceResult;

	private Text 		countDownText;
	private Coroutine 	countDownCorotine;

	/// <summary>
	/// When false, the countdown text is no longer written.
	/// </summary>
	private bool 		showCountDown = true;

	void Awake ()
	{
		myselfTurnTip 		= transform.Find ("turn_begin/myself").gameObject;
		mateTurnTip 		= transform.Find ("turn_begin/mate").gameObject;
		enemyTurnTip 		= transform.Find ("turn_begin/enemy").gameObject;
        turnEndSucceed      = transform.Find("turn_end_succeed").gameObject;
        turnEndFailed       = transform.Find("turn_end_failed").gameObject;

		countDownText 		= transform.Find ("txt_countdown").GetComponent<Text>();

		// Handlers are bound by method-name strings, so these names must match the public methods
		// below; OnDestroy deregisters them all together.
		KBEngine.Event.registerOut ("turnStartMoveEnd", this, "turnStartMoveEnd");
		KBEngine.Event.registerOut ("turnStart", this, "turnStart");
		KBEngine.Event.registerOut ("turnEnd", this, "turnEnd");
		KBEngine.Event.registerOut ("powerButtonPressed", this, "powerButtonPressed");

		if(RoomManager.instance.cacheResult != null)
		{
			BalanceResultInfo info = RoomManager.instance.cacheResult.Value;
			onBalanceResult(info.isWin, info.result);
			// The cache is cleared after use, so a later panel does not show the same result
			// again.
			RoomManager.instance.cacheResult = null;
		}
		else
		{
			KBEngine.Event.registerOut("onBalanceResult", this, "onBalanceResult");
		}
	}
	

	void Start()
	{
		ResourceLoader.loadUIResource("BalancePanel", (GameObject go) => {
			balanceObj = go;
			
			balanceObj.transform.SetParent(UIManager.instance.getTipUIRoot(), false);
			// The balance panel loads asynchronously, so it takes the visibility stored in
			// balanceShow rather than assuming hidden, and a result that came first.
			balanceObj.SetActive(balanceShow);
			if (balanceShow)
				balanceObj.GetComponent<BalancePanelCtrl>().onBalanceResult(balanceResult, false);
		});
	}

	void OnDestroy()
	{
		KBEngine.Event.deregisterOut (this);
    }


    public void turnStartMoveEnd(int id)
    {
        StartCoroutine(startTurnTip(id));
    }

	public void turnStart(int id)
	{
		// Only the local player's own turn gets a countdown; turns for other ids are ignored here.
		if(KBEngineApp.app.entity_id == id)
		{
			showCountDown = true;
			countDownCorotine = StartCoroutine(startCountDown());
        }
    }

	IEnumerator startCountDown()
	{
		// The countdown starts five seconds short of the turn time: 30 gives 25 one-second ticks.
		// A turn time under 5 gives 2 ticks.
		int leftSecs = RoomManager.instance.turnTime;
		leftSecs -= 5;

		if( leftSecs < 0)
			leftSecs = 2;

		for(int i =0; i < leftSecs; ++i)
		{
			if( showCountDown)
				countDownText.text = (leftSecs - i) + "";

			yield return new WaitForSeconds(1.0f);
		}

		// This is reached only if the countdown was not stopped, so turnEnd, powerButtonPressed or
		// a result prevents nextTurn from firing.
		countDownText.text = "";

		// 倒计时结束
		KBEngine.Event.fireIn("nextTurn", 0.0f);
	}

	public void turnEnd(int id)
	{
		stopCountDown ();
    }

    IEnumerator startTurnTip(int id)
    {
        var tip = getTurnTip(id);

        if (!tip)
            yield break;

        tip.SetActive(true);

        yield return new WaitForSeconds(2.0f);

        tip.SetActive(false);        
    }

    GameObject getTurnTip(int id)
    {
		// The local entity is read with the indexer, so it must exist. The target id uses
		// TryGetValue, and a missing id gives no tip.
		Entity self = KBEngineApp.app.entities[KBEngineApp.app.entity_id];

        Entity ent = null;

        if (!KBEngineApp.app.entities.TryGetValue(id, out ent))
        {
            return null;
        }

        if(self == ent)
        {
            return myselfTurnTip;
        }

        // Teammate or enemy is decided by comparing both entities' camp property as a byte.
        if ((byte)self.getDefinedPropterty("camp") == (byte)ent.getDefinedPropterty("camp"))
        {
            return mateTurnTip;
        }

        return enemyTurnTip;
    }

	public void onBalanceResult(bool isWin, List<object> result)
	{
		// The countdown stops first, so nextTurn cannot fire during the result sequence.
		stopCountDown ();
		StartCoroutine (balancing (isWin, result));
    }

    IEnumerator balancing(bool isWin, List<object> result)
    {
        GameObject banner = null;

        if (isWin)
        {
            banner = turnEndSucceed;

			AkSoundEngine.PostEvent("Music_Victory", gameObject);
        }
        else
        {
            banner = turnEndFailed;

			AkSoundEngine.PostEvent("Music_Defeat", gameObject);
        }

        // Victory or defeat banner shows for 2 s before the results panel; if the panel has not
        // finished loading it shows the result once it has.
        banner.SetActive(true);
        yield return new WaitForSeconds(2.0f);
        banner.SetActive(false);

		// 展示结算界面
		balanceShow = true;
		balanceResult = result;
		// If the panel has not loaded yet, Start's callback shows the stored result once it does.
		if(balanceObj != null)
		{
			balanceObj.SetActive(true);
			balanceObj.GetComponent<BalancePanelCtrl>().onBalanceResult(result, false);
		}
	}

	public void powerButtonPressed()
	{
		showCountDown = false;

		stopCountDown ();
	}

	void stopCountDown()
	{
		// Works with no countdown running; the text is cleared either way.
		if( countDownCorotine != null)
		{
			StopCoroutine (countDownCorotine);
			countDownCorotine = null;
		}
		countDownText.text = "";
	}


	/////////// for test ////////

	void Update()
	{
		/// for test
		if(Input.GetKeyDown(KeyCode.Alpha1))
		{
			StartCoroutine(test(myselfTurnTip));
		}
		else if(Input.GetKeyDown(KeyCode.Alpha2))
		{
			StartCoroutine(test(mateTurnTip));
		}
		else if(Input.GetKeyDown(KeyCode.Alpha3))
		{
			StartCoroutine(test(enemyTurnTip));
        }
    }

	IEnumerator test(GameObject go)
	{
		go.SetActive(true);
        yield return new WaitForSeconds(2.0f);
        go.SetActive(false);
    }
}
