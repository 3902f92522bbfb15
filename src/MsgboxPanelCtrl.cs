/*
 * Drives a reusable message box with either one OK button or a Yes/Cancel pair, an optional
 * currency icon on the confirm button, and an optional countdown in the title. Start caches child
 * widgets by path and wires every button, then asks MsgboxManager to apply its data once those
 * references exist. Callers set the icon with setItemIcon, fill the box with setMsgboxInfo, then
 * start a countdown with setTimeCountDown. This order matters because setMsgboxInfo uses up the
 * icon choice and stops any running countdown. Hiding the box through setPanelActive clears the
 * icons and the countdown.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using UnityEngine.Events;

public class MsgboxPanelCtrl : MonoBehaviour 
{
    public static MsgboxPanelCtrl instance;
    
    private Text txtTitle;
    private Text txtDesc;
    private GameObject btnOK;
    private GameObject btnYes;
    private GameObject btnCancle;
    private GameObject btnClose;
    private UnityAction onCallbackOK;
    private UnityAction onCallbackYes;
    private UnityAction onCallbackCancle;
    private UnityAction onCallbackCountDown;

    private GameObject imgIconOK;
    private GameObject imgIconYes;
    private GameObject imgIconCancle;
    public Sprite spDiamond;
    public Sprite spGold;
    //type  1: 钻石     2:金币
    private int curIconType = 0;

    void Awake()
    {
        // Always added in Awake; AutoSortLayer is added only when not already present.
        gameObject.AddComponent<DisableEasytouch>();

        AutoSortLayer autoSortLayer = GetComponent<AutoSortLayer>();
        if (autoSortLayer == null)
        {
            gameObject.AddComponent<AutoSortLayer>();
        }
    }
	
	void Start () 
	{
        instance = this;
        // Paths must match the prefab hierarchy; a missing child throws here and leaves the later
        // fields unset.
        txtTitle = transform.Find("img_bg/txt_title").GetComponent<Text>();
        txtDesc = transform.Find("img_bg/txt_desc").GetComponent<Text>();
        btnOK = transform.Find("img_bg/bt_ok").gameObject;
        btnYes = transform.Find("img_bg/bt_ensure").gameObject;
        btnCancle = transform.Find("img_bg/bt_cancle").gameObject;
        btnClose = transform.Find("img_bg/bt_close").gameObject;
        imgIconOK = transform.Find("img_bg/bt_ok/img_icon").gameObject;
        imgIconYes = transform.Find("img_bg/bt_ensure/img_icon").gameObject;
        imgIconCancle = transform.Find("img_bg/bt_cancle/img_icon").gameObject;
        // Icons start hidden; updateItemIcon shows them for each message.
        imgIconOK.SetActive(false);
        imgIconYes.SetActive(false);
        imgIconCancle.SetActive(false);

        btnOK.GetComponent<Button>().onClick.AddListener(delegate { 
            onBtnOK();
        });
        btnYes.GetComponent<Button>().onClick.AddListener(delegate { 
            onBtnYes();
        });
        btnCancle.GetComponent<Button>().onClick.AddListener(delegate { 
            onBtnCancle();
        });
        btnClose.GetComponent<Button>().onClick.AddListener(delegate { 
            onBtnClose();
        });
        // A click on the panel's own Button closes the box without running any callback.
        gameObject.transform.GetComponent<Button>().onClick.AddListener(delegate
        {
            onBtnClose();
        });
        StartCoroutine(getDataInfo());
	}

    void OnEnable()
    {
        if (transform.parent != null)
        {
            // Keeps a sibling named loading drawn above this box whenever the box is shown.
            Transform loading = transform.parent.FindChild("loading");
            if (loading != null)
            {
                loading.SetAsLastSibling();
            }
        }
    }

	void OnDestroy()
	{
        KBEngine.Event.deregisterOut(this);
        KBEngine.Event.deregisterIn(this);
        // Stops the countdown coroutine before the object goes away.
        if (coroutineCountHandle != null)
            StopCoroutine(coroutineCountHandle);
		Destroy(this.gameObject);
	}

    /// <summary>
    /// Waits briefly after Start so MsgboxManager fills the box only after the widget references
    /// are cached.
    /// </summary>
    IEnumerator getDataInfo()
    {
        yield return new WaitForSeconds(0.02f);
        MsgboxManager.instance.updateAfterCreate();
    }

    private void setPanelActive(bool active)
    {
        // This is the only place the countdown callback and remaining time are cleared; every
        // button handler and the end of the countdown pass through here.
        this.gameObject.SetActive(active);
        imgIconOK.GetComponent<Image>().sprite = null;
        imgIconYes.GetComponent<Image>().sprite = null;
        imgIconCancle.GetComponent<Image>().sprite = null;
        closeCountDownCoroutine();
        onCallbackCountDown = null;
        timeCountDown = 0;
    }

    /// <summary>
    /// Handle of the running updateCountDown, or null when none runs; closeCountDownCoroutine stops
    /// it and clears it.
    /// </summary>
    Coroutine coroutineCountHandle;
    private void closeCountDownCoroutine()
    {
        if (coroutineCountHandle != null)
        {
            StopCoroutine(coroutineCountHandle);
            coroutineCountHandle = null;
        }
    }

    #region 界面事件处理
    /// <summary>
    /// Each handler hides the box before running its callback, so a callback that reopens the box
    /// keeps it open.
    /// </summary>
    public void onBtnOK()
    {
        setPanelActive(false);
        if (onCallbackOK != null)
            onCallbackOK();
    }
    public void onBtnYes()
    {
        setPanelActive(false);
        if (onCallbackYes != null)
            onCallbackYes();
    }

    public void onBtnCancle()
    {
        setPanelActive(false);
        if (onCallbackCancle != null)
            onCallbackCancle();
    }

    public void onBtnClose()
    {
        setPanelActive(false);
    }
    #endregion

    #region set信息
    //设置奖励y弹窗
    public void setMsgboxInfo(string strBtn, string title, string desc, UnityAction cbEnsure=null, UnityAction cbCancle=null)
    {
        txtTitle.text = title;
        txtDesc.text = desc;
        this.strTitle = title;

        // One segment gives the OK layout; two or more give Yes/Cancel using the first two
        // segments, and any extra segments are ignored. Example: "Buy:Cancel" labels Yes as Buy
        // and Cancel as Cancel. An empty string yields one empty segment.
        string[] buttonTexts = strBtn.Split(':');
        if (buttonTexts.Length == 1)
        {                  
            btnOK.transform.Find("Text").GetComponent<Text>().text = buttonTexts[0]; 
            btnOK.SetActive(true);
            btnYes.SetActive(false);
            btnCancle.SetActive(false);
            imgIconOK.SetActive(false);
            // cbCancle is dropped in the single-button layout.
            onCallbackOK = cbEnsure;
            onCallbackYes = null;
            onCallbackCancle = null;
        }
        else
        {
            btnYes.transform.Find("Text").GetComponent<Text>().text = buttonTexts[0];
            btnCancle.transform.Find("Text").GetComponent<Text>().text = buttonTexts[1];
            btnOK.SetActive(false);
            btnYes.SetActive(true);
            btnCancle.SetActive(true);
            imgIconYes.SetActive(false);
            imgIconCancle.SetActive(false);
            onCallbackOK = null;
            onCallbackYes = cbEnsure;
            onCallbackCancle = cbCancle;
        }
        // Must run after the buttons are toggled, since it checks which one is active.
        updateItemIcon();
        gameObject.SetActive(true);
        gameObject.transform.SetAsLastSibling();
        // Stops any countdown left from a previous message, so setTimeCountDown has to follow this
        // call.
        closeCountDownCoroutine();
    }
    //type  1: 钻石     2:金币
    public void setItemIcon(int iconType = 0)
    {
        // Values outside 1..2 leave the previous choice in place.
        if (iconType <= 0 || iconType > 2)
            return;
        curIconType = iconType;
    }

    /// <summary>
    /// Applies the pending icon type to whichever of OK or Yes is visible, then resets it to 0. The
    /// next message therefore has no icon unless setItemIcon is called again. The Cancel icon is
    /// never shown here.
    /// </summary>
    private void updateItemIcon()
    {
        if (curIconType <= 0 || curIconType > 2)
            return;

        Sprite sp = spDiamond;
        if (curIconType == 2)
            sp = spGold;
        if (curIconType > 0 && btnOK.activeSelf)
        {
            Image img = imgIconOK.GetComponent<Image>();
            // Reassigns the sprite only when its name differs.
            if (img.sprite == null || img.sprite.name != sp.name)
                img.sprite = sp;
            imgIconOK.SetActive(true);
            float textWidth = btnOK.transform.Find("Text").GetComponent<Text>().preferredWidth;
            textWidth += imgIconOK.GetComponent<RectTransform>().sizeDelta.x;
            Vector3 iconPos = imgIconOK.transform.localPosition;
            // Places the icon right of centre by half of text width plus icon width, plus 10.
            // Example: text 80 wide and icon 40 wide gives x = 70.
            imgIconOK.transform.localPosition = new Vector3(textWidth * 0.5f + 10, iconPos.y, iconPos.z);
        }
        if (curIconType > 0 && btnYes.activeSelf)
        {
            Image img = imgIconYes.GetComponent<Image>();
            if (img.sprite == null || img.sprite.name != sp.name)
                img.sprite = sp;
            imgIconYes.SetActive(true);
            float textWidth = btnYes.transform.Find("Text").GetComponent<Text>().preferredWidth;
            textWidth += imgIconYes.GetComponent<RectTransform>().sizeDelta.x;
            Vector3 iconPos = imgIconYes.transform.localPosition;
            imgIconYes.transform.localPosition = new Vector3(textWidth * 0.5f + 10, iconPos.y, iconPos.z);
        }
        curIconType = 0;
    }

    private uint timeCountDown;
    private string strTitle;
    public void setTimeCountDown(uint timeCount, UnityAction cbFunc = null)
    {
        // Zero starts nothing and leaves any current countdown running.
        if (timeCount <= 0)
            return;

        onCallbackCountDown = cbFunc;
        timeCountDown = timeCount;
        closeCountDownCoroutine();
        // Started by name; the returned handle still lets closeCountDownCoroutine stop it.
        coroutineCountHandle = StartCoroutine("updateCountDown");
    }

    IEnumerator updateCountDown()
    {
        // Waits for Start to cache the title if the countdown begins before then.
        while (txtTitle == null)
            yield return new WaitForSeconds(0.1f);
        while (timeCountDown > 0)
        {
            // Post-decrement shows the current value first. Example: 3 shows 3s, 2s, 1s, one
            // second apart, and the box closes one second after 1s.
            txtTitle.text = string.Format("{0}: {1}s", strTitle, timeCountDown--);
            yield return new WaitForSeconds(1);
        }

        // Hides the box and then runs the timeout callback, which hiding clears.
        UnityAction cbCountDown = onCallbackCountDown;
        setPanelActive(false);
        if (cbCountDown != null)
            cbCountDown();
    }
    #endregion
}
