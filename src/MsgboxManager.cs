/*
 * Shows a single shared message box that is loaded lazily from the MsgboxPanel UI resource.
 * Callers store text, callbacks, an icon type and an optional countdown here, and the panel's
 * controller receives them through updateAfterCreate. Once creation is marked finished, later
 * requests go straight to the controller. Server events for message tips and game invitations
 * arrive through KBEngine event registration and are turned into boxes.
 */
using UnityEngine;
using System;
using KBEngine;
using System.Collections.Generic;

public class MsgboxManager : MonoBehaviour
{
    public static MsgboxManager instance;
    /// <summary>
    /// Set only by updateAfterCreate; until then, new requests are stored but not pushed to the
    /// panel.
    /// </summary>
    private bool createPenelFinish = false;
    private GameObject msgObject = null;
    /// <summary>
    /// Stops a second load from starting while the first is in flight.
    /// </summary>
    private bool loadingPanel = false;
    string desc;
    string title;
    string txtButton;
    UnityEngine.Events.UnityAction cbEnsure;
    UnityEngine.Events.UnityAction cbCancle;
    int iconType;
    uint countDown;
    UnityEngine.Events.UnityAction cbTimeFinish;

    void Awake()
    {
        instance = this;
        msgObject = null;
    }

    void Start()
    {
        KBEngine.Event.registerOut("eventMsgTips", this, "onMsgTips");
        KBEngine.Event.registerOut("eventInviteToGame", this, "onInviteToGame");
    }

    void OnDestroy()
    {
        KBEngine.Event.deregisterOut(this);
    }

    void Update()
    {
    }

    public void onMsgTips(uint msgID)
    {
        string txt = LocalUtil.transformMsg(msgID);

        setMsgboxInfo(LocalUtil.getText("Common.Sure"), LocalUtil.getText("Common.Tip"), txt, null, null);
    }

    public void showIcon(int iType)
    {
        iconType = iType;
    }

    public void setMsgboxInfo(string strBtn, string strTitle, string description,
        UnityEngine.Events.UnityAction callbackEnsure = null, UnityEngine.Events.UnityAction callbackCancle = null)
    {
        txtButton = strBtn;
        title = strTitle;
        desc = description;

        cbEnsure = callbackEnsure;
        cbCancle = callbackCancle;

        // While the panel is loading, a repeat call returns after overwriting the stored fields,
        // so only the latest request is shown.
        if (msgObject == null)
        {
            if (loadingPanel)
                return;
            loadingPanel = true;
            ResourceLoader.loadUIResource("MsgboxPanel", (GameObject go) =>
            {
                msgObject = go;
                loadingPanel = false;
                Transform coverUIRoot = UIManager.instance.getCoverUIRoot();
                msgObject.transform.SetParent(coverUIRoot);
                msgObject.transform.localScale = Vector3.one;
                msgObject.transform.localPosition = Vector3.zero;
                // Moving the loading child to last sibling keeps it drawn above the newly attached
                // message box.
                Transform loading = coverUIRoot.FindChild("loading");
                if (loading != null)
                {
                    loading.SetAsLastSibling();
                }
            });
        }
        else if (createPenelFinish)
        {
            updateAfterCreate();
        }
    }

    public void setMsgboxCountDown(uint count, UnityEngine.Events.UnityAction cbFinish = null)
    {
        // A count of zero is ignored; otherwise the count is held until creation finishes, or
        // applied to the live panel at once.
        if (count > 0)
        {
            if (!createPenelFinish || msgObject == null)
            {
                countDown = count;
                cbTimeFinish = cbFinish;
            }
            else
            {
                msgObject.transform.GetComponent<MsgboxPanelCtrl>().setTimeCountDown(count, cbFinish);
            }
        }
    }

    public void updateAfterCreate()
    {
        createPenelFinish = true;
        // The pending icon and countdown are consumed here and reset, so they apply to one box
        // only.
        MsgboxPanelCtrl ctrl = msgObject.transform.GetComponent<MsgboxPanelCtrl>();
        ctrl.setItemIcon(iconType);
        iconType = 0;
        ctrl.setMsgboxInfo(txtButton, title, desc, cbEnsure, cbCancle);
        if (countDown > 0)
        {
            msgObject.transform.GetComponent<MsgboxPanelCtrl>().setTimeCountDown(countDown, cbTimeFinish);
            countDown = 0;
            cbTimeFinish = null;
        }
    }

    string getIconName()
    {
        if (iconType == 1)
        {
            return "Art/UI/Common/icon_diamond.png";
        }

        if (iconType == 1)
        {
            return "Art/UI/Common/icon_gold.png";
        }

        return string.Empty;
    }

    public void onInviteToGame(UInt64 playerID, UInt32 roomID)
    {
        List<friendDataInfo> friends = ChatFriendManager.instance.getFriendInfo();

        friendDataInfo info = friends.Find((friendDataInfo friend) =>
        {
            return friend.friendID == playerID;
        });

        // The name stays empty unless the found entry's ID matches the inviter.
        string name = info.friendID == playerID ? info.name : string.Empty;

        UnityEngine.Events.UnityAction callAccept = () =>
        {
            callbackInviteToGame(playerID, roomID, true);
        };
        UnityEngine.Events.UnityAction callReject = () =>
        {
            callbackInviteToGame(playerID, roomID, false);
        };

        // Accept and reject labels are passed as one string joined by a colon.
        string buttonText = LocalUtil.getText("Common.accept") + ":" + LocalUtil.getText("Common.reject");
        setMsgboxInfo(buttonText, LocalUtil.getText("Common.Tip"), LocalUtil.getText("Room.inviteGame", name), callAccept, callReject);
        // Letting the countdown of 20 run out has the same effect as pressing reject.
        setMsgboxCountDown(20, callReject);
    }

    public void callbackInviteToGame(UInt64 playerID, UInt32 roomID, bool bAccept)
    {
        KBEngine.Event.fireIn("replyInviteFriendJoin", playerID, roomID, bAccept ? 1 : 0);
    }
}
