/*
 * Runs a one-to-one chat window on top of ChatCtrlBase, with each message history keyed by
 * friendID in ChatFriendManager. onChatWith sets the friend, moves that friend's unviewed p2p
 * messages into the history, and redraws. Sending stores a local copy of the message, or an
 * offline notice, before calling sendChat. Incoming messages are kept only when the window is
 * active and the sender is this friend or the local player. Hiding the window raises closeEvent.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class FriendChatCtrl : ChatCtrlBase
{

    public event System.Action closeEvent;

    public ulong friendID { get; set; }

    private Text titleTxt;

    /// <summary>
    /// closeEvent is invoked without a null check, so a subscriber has to be attached before the
    /// window can be disabled.
    /// </summary>
    void OnDisable()
    {
        closeEvent();
    }

    protected override void Awake()
    {
        base.Awake();
        transform.Find("btn_black").GetComponent<Button>().onClick.AddListener(()=>
        {
            gameObject.SetActive(false);
        });
        titleTxt = transform.Find("txt_title").GetComponent<Text>();
    }

    protected override void onBtnInputChange()
    {
        
    }

    protected override bool checkSend()
    {
        return true;
    }

    public override void onReciveMsg(EnumChatType chatType, uint sendID, ulong sendDBID, string sender, string content, string audioStr)
    {

        print("onReciveMsg " + chatType);
        // Messages that reach an inactive window, or that belong to another chat type or another
        // conversation, are not added here.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        if (curChatType != chatType)
        {
            return;
        }
        if (!ChatFriendManager.instance.isSelf(sendDBID) && sendDBID != friendID)
        {
            return;
        }
        // By the guard above, a message that is not from the player comes from friendID, so both
        // branches store it under friendID. Example: the player sends, which gives keyID =
        // friendID; the friend sends, which gives keyID = sendDBID = friendID.
        ulong keyID = ChatFriendManager.instance.isSelf(sendDBID) ? friendID : sendDBID;
        ChatFriendManager.instance.addP2PMsg(keyID, chatType, sendID, sendDBID, sender, content, audioStr, false);
        ChatFriendManager.instance.removeUnviewMsg(chatType, sendDBID);
        tryUpdateContent();
    }

    protected override int getMsgCount()
    {
        var msgs = ChatFriendManager.instance.getP2PMsg(friendID);
        return msgs == null ? 0 : msgs.Count;
    }

    protected override chatDataInfo? getchatDataInfo()
    {
        // Asks ChatFriendManager for the history entry one past endIdx.
        return ChatFriendManager.instance.getP2PMsgData(friendID, endIdx + 1);
    }

    protected override void sendTextChat()
    {
        string content = inputChat.text;
        if (string.IsNullOrEmpty(content))
        {
            return;
        }
        uint selfId = (uint)KBEngine.KBEngineApp.app.player().id;
        ulong sendDBID = KBEngine.KBEngineApp.app.player().playerDBID;
        // Null when friendID is missing from the friend list, which takes the branch below.
        friendDataInfo? friendInfo = ChatFriendManager.instance.getFriendInfo().Where(a => { return a.friendID == friendID; }).Cast<friendDataInfo?>().FirstOrDefault();
        // If the friend is offline or not in the list, the local history gets a localized offline
        // notice flagged true instead of the typed text. Even so, sendChat below is still called
        // with the real content.
        if (friendInfo != null)
        {
            if (friendInfo.Value.state == EnumFriendState.EnumFriendState_off)
            {
                ChatFriendManager.instance.addP2PMsg(friendID, curChatType, selfId, sendDBID, string.Empty, LocalUtil.getText("Firend.FriendOffline", friendInfo.Value.name), string.Empty, true);
            }
            else
            {
                ChatFriendManager.instance.addP2PMsg(friendID, curChatType, selfId, sendDBID, string.Empty, content, string.Empty, false);
            }
        }
        else
        {
            ChatFriendManager.instance.addP2PMsg(friendID, curChatType, selfId, sendDBID, string.Empty, LocalUtil.getText("Firend.FriendOffline", string.Empty), string.Empty, true);
        }
        // friendID is narrowed to uint for sendChat.
        sendChat((uint)curChatType, content, "sendChat", "name", (uint)friendID, string.Empty);
        tryUpdateContent();
    }

    protected override void sendVoiceChat(string audioText, string audioStr)
    {
        uint selfId = (uint)KBEngine.KBEngineApp.app.player().id;
        ulong sendDBID = KBEngine.KBEngineApp.app.player().playerDBID;
        // Follows the same offline and missing-friend rules as sendTextChat. For an online friend,
        // both the transcript text and the audio data are stored.
        friendDataInfo? friendInfo = ChatFriendManager.instance.getFriendInfo().Where(a => { return a.friendID == friendID; }).Cast<friendDataInfo?>().FirstOrDefault();
        if (friendInfo != null)
        {
            if (friendInfo.Value.state == EnumFriendState.EnumFriendState_off)
            {
                ChatFriendManager.instance.addP2PMsg(friendID, curChatType, selfId, sendDBID, string.Empty, LocalUtil.getText("Firend.FriendOffline", friendInfo.Value.name), string.Empty, true);
            }
            else
            {
                ChatFriendManager.instance.addP2PMsg(friendID, curChatType, selfId, sendDBID, string.Empty, audioText, audioStr, false);
            }
        }
        else
        {
            ChatFriendManager.instance.addP2PMsg(friendID, curChatType, selfId, sendDBID, string.Empty, LocalUtil.getText("Firend.FriendOffline", string.Empty), string.Empty, true);
        }
        sendChat((uint)curChatType, audioText, "sendChat", "name", (uint)friendID, audioStr);
        tryUpdateContent();
    }

    private void updateChatContent()
    {
        // Clears what is displayed, then sets the title from the first friend entry that matches
        // friendID. If none matches, the title keeps its old text.
        clearChatInfo();
        var friends = ChatFriendManager.instance.getFriendInfo();
        foreach (var friend in friends)
        {
            if (friend.friendID == friendID)
            {
                titleTxt.text = LocalUtil.getText("Firend.Chating", friend.name);
                break;
            }
        }
        reviewHistory();
        int inputType = ChatFriendManager.instance.getInputTypeP2P(friendID);
        // An input type of 0 means text; any other value means voice. The input mode is switched
        // only when it differs from the current bInputVoice.
        bool inputVoice = inputType == 0 ? false : true;
        if (inputVoice != bInputVoice)
        {
            onBtnInputChange();
        }
    }

    private void reviewHistory()
    {
        // Copies every unviewed p2p message sent by this friend into the p2p history. It then
        // clears the friend's unviewed entries so the same messages are not copied twice, and
        // redraws everything.
        var unviewMsg = ChatFriendManager.instance.getUnviewMsg(EnumChatType.EnumChatType_p2p).Where(a => { return a.sendDBID == friendID; }).ToList();
        unviewMsg.ForEach(a => {
            ChatFriendManager.instance.addP2PMsg(a.sendDBID, a.chatType, a.sendID, a.sendDBID, a.sender, a.content, a.audioData, false);
        });
        ChatFriendManager.instance.removeUnviewMsg(EnumChatType.EnumChatType_p2p, friendID);
        updateAllContent();
    }

    public void onChatWith(ulong playerID)
    {
        // friendID has to be set before updateChatContent, because the title, history and input
        // mode are all looked up by it. curChatFriendID is updated only after the redraw.
        friendID = playerID;
        updateChatContent();
        ChatFriendManager.instance.curChatFriendID = friendID;
    }
}
