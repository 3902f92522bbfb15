/*
 * Drives the friend entry button and a short message pop-up. The button shows how many friends are
 * online and shows a flag when there are unviewed messages or pending applications. It refreshes
 * on enable and on the KBEngine events friendInfoFlush and friendStateChange, at the end of the
 * frame, and not while the friend panel is visible. An incoming friend message either points an
 * open friend panel at its sender or shows a shortened "sender:content" pop-up. Clicking the
 * button or the pop-up opens the friend panel, reusing it or loading it, and passes on the
 * pop-up's sender.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using UnityEngine.UI;

public class FriendTipsCtrl : MonoBehaviour
{
    GameObject friendObj;           //好友入口
    GameObject msgTipsObj;          //消息提示
    FriendPanelCtrl friendPanelCtrl; //好友面板

    /// <summary>
    /// Database id of the sender of the latest pop-up, or 0 for none. loadFriendPanel reads it and
    /// resets it. hideMsg leaves it set, so the button still opens that sender's chat after the
    /// pop-up fades.
    /// </summary>
    ulong curTipsOwner = 0;

    /// <summary>
    /// Handle of the running hide timer, kept so a newer message can stop it.
    /// </summary>
    Coroutine fadeMsgTips;          //消息提示的隐藏

    Text olNumText;                 //在线好友数量信息
    GameObject flagTip;             //是否有新的好友消息
    Text msgText;                   //消息文本

	// Use this for initialization
    void Awake()
    {
        // Runs before OnEnable, whose refresh needs the child references found here.
        initControl();
    }

    void OnEnable()
    {
        onRefresFriendInfoList();
    }
	
    void OnDisable()
    {
        // Also cancels any refresh coroutine that is still waiting.
        StopAllCoroutines();
        hideMsg();
    }

	void Start () {
        // Event handlers are registered once here and removed in OnDestroy.
        initEvent();
	}

    void initEvent()
    {
        KBEngine.Event.registerOut("friendInfoFlush", this, "onRefresFriendInfoList");
        KBEngine.Event.registerOut("friendStateChange", this, "onRefresFriendInfoList");
    }

    void initControl()
    {
        friendObj = transform.FindChild("bt_friend").gameObject;
        msgTipsObj = transform.FindChild("msg_tips").gameObject;

        olNumText = friendObj.transform.findChild<Text>("Text");
        flagTip = friendObj.transform.Find("img_flag").gameObject;
        msgText = msgTipsObj.transform.findChild<Text>("txt_msg_tips");

        friendObj.GetComponent<Button>().onClick.AddListener(onBtnFriendPanel);
        msgTipsObj.GetComponent<Button>().onClick.AddListener(onBtnMsgTips);
    }

    void OnDestroy()
    {
        KBEngine.Event.deregisterOut(this);
    }

    void onBtnMsgTips()
    {
        loadFriendPanel( false );
        msgTipsObj.SetActive(false);
        msgText.text = string.Empty;
    }

    public void onBtnFriendPanel()
    {
        RoomInfoPanelCtrl roomInfoPanel = UIManager.instance.getPanelInBase<RoomInfoPanelCtrl>();
        // Invite mode is used when the room info panel is showing. In that mode no chat is opened,
        // but curTipsOwner is still reset.
        bool inviteFriend = (roomInfoPanel != null && roomInfoPanel.gameObject.activeInHierarchy);
        loadFriendPanel( inviteFriend );
    }

    void loadFriendPanel( bool inviteFriendGame )
    {
        // Copied before the reset so the asynchronous load callback still gets the sender.
        ulong chatFriendID = curTipsOwner;
        curTipsOwner = 0;

        if (friendPanelCtrl == null)
        {
            friendPanelCtrl = UIManager.instance.getPanelInTip<FriendPanelCtrl>();
        }

        if ( friendPanelCtrl == null)
        {
            // Asynchronous load: the new panel is parented to the tip root, stretched to fill it
            // with zero offsets, and cached.
            ResourceLoader.loadUIResource("FriendPanel",(go)=>{
                go.transform.SetParent(UIManager.instance.getTipUIRoot());
                go.transform.localScale = Vector3.one;
                RectTransform rectTrans = go.transform as RectTransform;
                rectTrans.offsetMin = Vector2.zero;
                rectTrans.offsetMax = Vector2.zero;
                friendPanelCtrl = go.GetComponent<FriendPanelCtrl>();
                if (!inviteFriendGame)
                {
                    friendPanelCtrl.chatWithFriend( chatFriendID );
                }
            });
        }
        else
        {
            friendPanelCtrl.gameObject.SetActive(true);
            // Moves the panel above the other tip panels.
            friendPanelCtrl.transform.SetAsLastSibling();

            if (!inviteFriendGame)
            {
                friendPanelCtrl.chatWithFriend( chatFriendID );
            }
        }

        // Runs right away, before an asynchronous load has finished.
        hideMsg();
    }

    public void checkFriendMsg( ulong sendDBID, string sender, string content )
    {
        // While hidden, a message neither refreshes the button nor shows a pop-up.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        onRefresFriendInfoList();

        // If the friend panel is open but its chat view is hidden, the chat view is pointed at
        // this sender and no pop-up shows. If the chat view is visible, the pop-up still appears.
        if (friendPanelCtrl && friendPanelCtrl.gameObject.activeInHierarchy && friendPanelCtrl.friendChatCtrl && !friendPanelCtrl.friendChatCtrl.gameObject.activeInHierarchy)
        {
            friendPanelCtrl.friendChatCtrl.friendID = sendDBID;
            return;
        }
       //msg_tips
       string showText = string.Format( "{0}:{1}", sender, content );
       string finalText = showText;
       // Example: sender "Amy" with content "hello there friend" makes 22 characters, which are
       // cut to "Amy:hello there...".
       if ( showText.Length > 15 )
       {
           finalText = showText.Substring(0, 15) + "...";
       }
       msgText.text = finalText;
       msgTipsObj.SetActive(true);
       curTipsOwner = sendDBID;
       // Hides the pop-up after 2 seconds; a newer message restarts the wait, and OnDisable stops
       // this coroutine and hides it at once.
       if (fadeMsgTips != null)
       {
           StopCoroutine(fadeMsgTips);
       }
       fadeMsgTips = StartCoroutine(onFadeMsgTips(2));
    }

    IEnumerator onFadeMsgTips(int iWait)
    {
        yield return new WaitForSeconds(iWait);
        hideMsg();
    }

    public void onRefresFriendInfoList()
    {

        // Unity's overloaded == makes a destroyed component compare equal to null, so a call on a
        // destroyed component returns here.
        if( (this == null) ||  (gameObject == null) || ( !gameObject.activeInHierarchy ))
        {
            return;
        }
        
        if (checkFriendPanelIsActive())
        {
            return;
        }
        
        // Each call starts its own coroutine, so several events in one frame each run an update.
        StartCoroutine(updateFriendInfoState());
    }


    IEnumerator updateFriendInfoState()
    {
        yield return new WaitForEndOfFrame();
      
        if(!ChatFriendManager.instance){
            yield break;
        }

        if(!flagTip){yield break;}

        if(!olNumText){yield break;}

        bool bShow;
        // The flag shows when the unviewed message count is above zero; otherwise it shows if any
        // entry is an application.
        if (ChatFriendManager.instance.getLastUnviewMsg() > 0)
        {
            bShow = true;
        }
        else
        {
            bShow = ChatFriendManager.instance.getFriendInfo().Any((friendDataInfo a) => { return a.isApply; });
        }

        flagTip.SetActive(bShow);

        // A friend counts as online when it is not an application and its state is anything other
        // than off.
        int onlineNum = ChatFriendManager.instance.getFriendInfo().Count((friendDataInfo a) => { return !a.isApply && a.state != EnumFriendState.EnumFriendState_off; });
        olNumText.text = onlineNum.ToString();
    }

    bool checkFriendPanelIsActive()
    {
        // Also caches the panel found under the tip root for later use by loadFriendPanel.
        if (friendPanelCtrl == null)
        {
            friendPanelCtrl = UIManager.instance.getPanelInTip<FriendPanelCtrl>();
        }

        return ( friendPanelCtrl != null && friendPanelCtrl.gameObject.activeInHierarchy );
    }


    void hideMsg()
    {
        msgTipsObj.SetActive(false);
        msgText.text = string.Empty;
    }
}
