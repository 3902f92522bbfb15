/*
 * Plays a reward animation that splits a currency amount over several flying icons and reports
 * when they have all finished. setAnimData stores the start point, end point, sum and icon type,
 * loads the icon prefab, then starts startProcessAnim. startProcessAnim splits the sum with
 * calcAnimNum and spawns one icon per split value, each driven by a DiamondCreateCtrl.
 * addDestoryNum counts finished icons down from the split count; at zero it runs the finish
 * callback and fires eventDiamondUpdate. Call setFInishCallback after setAnimData, because
 * setAnimData clears the callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using System;
using UnityEngine.Events;

public class MoneyAnimMgr : MonoBehaviour
{

	/// <summary>
	/// Icons spawned by the current animation; cleared on each setAnimData.
	/// </summary>
	private List<GameObject> objList = new List<GameObject>();
	/// <summary>
	/// Assigned in Start, so Instance returns null until this component has started.
	/// </summary>
	private static MoneyAnimMgr m_instance;
	private GameObject moneyPrefab;
	
	/// <summary>
	/// Value given to each spawned icon, in spawn order; filled by calcAnimNum.
	/// </summary>
	private List<ulong> addNumList = new List<ulong>();
	private UnityAction onCallbackFinish;
    /// <summary>
    /// Icons still pending: set to the split count, then lowered by addDestoryNum.
    /// </summary>
    private int destroyAnimNum = 0;
    private int imageType = 0;

    public static MoneyAnimMgr Instance
    {
        get { return m_instance; }
    }

    private Vector3 startPos = Vector3.zero;
    private Vector3 endPos = Vector3.zero;
    private uint addSum = 0;
    //金币类型  0： 钻石    1:：金币

    private void Start()
    {
        m_instance = this;
    }

    void Destroy()
    {

    }
    // Update is called once per frame
    void Update()
    {

    }

    public void setAnimData(Vector3 stPos, Vector3 destPos, uint sumNum, int iconType=0)
    {
        // A zero sum starts nothing and leaves the previous state as it was.
        if (sumNum == 0)
            return;
        startPos = stPos;
        endPos = destPos;
        addSum = sumNum;
        imageType = iconType;
        addNumList.Clear();
        objList.Clear();
        onCallbackFinish = null;

        ResourceLoader.loadResource("Prefabs/UI/imgDiamond.prefab", typeof(GameObject), delegate(System.Object obj) 
        {
            moneyPrefab = obj as GameObject;
            StartCoroutine(startProcessAnim());
        });
    }

    private void startAnim()
    {
        
    }

    public void setFInishCallback(UnityAction action)
    {
        onCallbackFinish = action;
    }

    public void addDestoryNum()
    {
        destroyAnimNum--;
        if (destroyAnimNum <= 0)
        {
            destroyAnimNum = 0;
            if (onCallbackFinish != null)
                onCallbackFinish();
            KBEngine.Event.fireOut("eventDiamondUpdate");
        }
    }

    IEnumerator startProcessAnim()
    {
        yield return new WaitForSeconds(0.1f);
        // If the load callback gave no prefab, loads it directly and waits once for a pending load
        // before giving up.
        if (moneyPrefab == null)
        {
            ResourceLoader res = new ResourceLoader("Prefabs/UI/imgDiamond.prefab", typeof(GameObject));
            if (res.resource != null)
            {
                moneyPrefab = (GameObject)res.resource;
            }
            else
            {
                yield return res;
                if (res.resource != null)
                {
                    moneyPrefab = (GameObject)res.resource;
                }
            }
        }
        if (moneyPrefab == null)
            yield break;

        calcAnimNum();
        Vector2 stPos = new Vector2();
        stPos.x = startPos.x;
        stPos.y = startPos.y;

        Transform transParent = UIManager.instance.getTipUIRoot();
        for(int i=0; i<addNumList.Count; i++)
        {
            GameObject animObj = Instantiate<GameObject>(moneyPrefab);
            animObj.transform.SetParent(transParent);
            animObj.layer = LayerMask.NameToLayer("UI");
            animObj.transform.name = moneyPrefab.name;
            animObj.transform.localScale = Vector3.one;
            animObj.transform.localPosition = startPos;

            Vector2 spreadDir = UnityEngine.Random.insideUnitCircle;
            animObj.transform.GetComponent<DiamondCreateCtrl>().setInitData(endPos, addNumList[i], spreadDir.normalized, imageType);
            animObj.transform.GetComponent<DiamondCreateCtrl>().enabled = true;

            objList.Add(animObj);
            // Random gap between spawns; draws above 0.04 skip the wait, so some icons appear in
            // the same frame.
            float createSleep = UnityEngine.Random.Range(0.01f, 0.06f);
            if(createSleep <= 0.04f)
                yield return new WaitForSeconds(createSleep);
        }

        Destroy(moneyPrefab); 
    }

    /// <summary>
    /// Splits addSum into 5, 6 or 10 entries by size. The earlier entries are running totals that
    /// start from the player's balance minus addSum; the last entry is whatever remains. Example:
    /// addSum 7 with cash 100 gives chunk 2 and start 93, so the entries are 95, 97, 99, 100, then
    /// the remainder 0.
    /// </summary>
    private void calcAnimNum()
    {
        //钻石：1~9个：5个  10~99个：6个 100~XX个：10个
        //金币：1~9个：5个  10~99个：6个 100~XX个：10个
        uint remainSum = addSum;
        uint animNum = 0;
        uint oneAnimNum = 1;
        if (addSum < 10)
        {
            animNum = 5;
            // For sums of 6 to 9 the chunk is 2, otherwise 1.
            oneAnimNum = remainSum > animNum ? 2u : 1u;
        }
        else if (addSum < 100)
        {
            animNum = 6;
            oneAnimNum = addSum/animNum;
        }
        else
        {
            animNum = 10;
            oneAnimNum = addSum / animNum;
        }

        // Diamond animations read the cash property; type 1 reads money.
        ulong startNum = (ulong)KBEngine.KBEngineApp.app.player().getDefinedPropterty("cash");
        if (imageType == 1)
        {
            startNum = (ulong)KBEngine.KBEngineApp.app.player().getDefinedPropterty("money");
        }
        // Subtracts the sum only when the balance is larger, so the running totals climb back to
        // the current balance; otherwise they start from the balance itself.
        if(startNum > remainSum)
            startNum = startNum - remainSum;
        for (int i = 0; i < animNum - 1; i++)
        {
            uint value = remainSum > oneAnimNum ? oneAnimNum : remainSum;
            startNum = startNum + value;
            addNumList.Add(startNum);
            remainSum = remainSum - value;
        }
        addNumList.Add(remainSum);
        destroyAnimNum = addNumList.Count;
    }

}
