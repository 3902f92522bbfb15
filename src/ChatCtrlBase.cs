/*
 * Shows a chat channel's messages as a scrolling list and sends text or voice chat through
 * KBEngine events. Incoming messages are filtered by curChatType and stored in ChatFriendManager.
 * The view then pulls entries from that store in order, using endIdx as a cursor and a task
 * counter to decide how many to add. New items go to the top of the scroll content, and hidden
 * items are pooled for reuse. Awake must run before any update, because it finds the scroll view
 * and input field that the other methods use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using KBEngine;
using System;

public class ChatCtrlBase : MonoBehaviour
{
    private const bool enableVoiceChat = false; // 临时关闭语音聊天
    public Sprite inputTextSprite, inputTextPressedSprite, inputTextDisableSprite, inputVoiceSprite, inputVoicePressedSprite, inputVoiceDisableSprite; // 输入方式切换按键表情
    public GameObject emotionPerfab;
    public EnumChatType curChatType; // 聊天类型
    public GameObject contentItemPrefab; // 内容子项预制

    protected ScrollRect scrollRect; // 滚动条
    /// <summary>
    /// Index in the stored message list of the last message already shown; -1 means none are shown,
    /// and the next message to show is at endIdx + 1.
    /// </summary>
    protected int endIdx = -1; // 当前子项尾索引
    protected bool bInputVoice = false; // 当前语音输入方式
    protected InputField inputChat; // 聊天输入框
    protected GameObject voiceChat; // 语音聊天按钮
    protected string chatContentItemPrefabPath; // 子项预制路径
    /// <summary>
    /// Items hidden by clearChatInfo are kept here and reactivated before any new prefab is
    /// instantiated.
    /// </summary>
    protected Queue<ChatContentItem> cacheItemQueue = new Queue<ChatContentItem>(); // 子项缓存队列
    protected List<ChatContentItem> curItemList = new List<ChatContentItem>(); // 当前子项列表

#region private fields
    /// <summary>
    /// Minimum seconds between sends; chatLastTime is set on each successful send and compared by
    /// checkChatCD.
    /// </summary>
    private float chatCD = 3f, chatLastTime = 0; // C/D时间
    private bool bInVoiceing; // 是否处于正在发送语音状态
    private byte itemLimitCount = 20;
    private int chatContentMax = 300; // 聊天内容字符数
    private Queue<bool> taskQueue = new Queue<bool>(); // 子项执行队列
    private float scrollHeight; // 滚动区域的高度
    private GameObject voiceTipsObj; // 语音输入提示
    private bool isInTop = false;
    /// <summary>
    /// Number of items still to be added; updateContent drains it and may reset it to 0 when the
    /// store runs out.
    /// </summary>
    private int taskCount = 0; // 子项添加的任务数
    private FriendTipsCtrl friendTipsCtrl;
    private Button changeInputTypeBtn;
#endregion

    /// <summary>
    /// A new SpriteState is built on every read from the assigned pressed and disabled sprites.
    /// </summary>
    private SpriteState inputTextSpriteState { get { return new SpriteState() { pressedSprite = inputTextPressedSprite, disabledSprite = inputTextDisableSprite }; } }

    private SpriteState inputVoiceSpriteState { get { return new SpriteState() { pressedSprite = inputVoicePressedSprite, disabledSprite = inputVoiceDisableSprite }; } }

    /// <summary>
    /// A normalized position of 1 is the top, where the newest items sit, so 0.99 or more counts as
    /// viewing the latest messages.
    /// </summary>
    private bool scrollOnTop { get { return scrollRect.verticalNormalizedPosition >= 0.99; } }

    /// <summary>
    /// New messages are also pulled while fewer than 16 items are shown (endIdx up to 14), whatever
    /// the scroll position.
    /// </summary>
    private bool needUpdateContent { get { return scrollOnTop || endIdx < 15; } }

    void OnEnable()
    {
        // Game and team channels skip the full refresh and are filled only by incoming messages.
        if (!isInGame())
        {
            updateAllContent();
        }
    }

    void OnDestroy()
    {
        KBEngine.Event.deregisterOut(this);
    }

    protected virtual void Awake()
    {
        // The scroll view must be resolved first because scrollOnTop, InstantiateItem and
        // clearChatInfo all read it.
        scrollRect = transform.FindChild("scrollView_chat").GetComponent<ScrollRect>();

        if (!isInGame())
        {
            scrollRect.verticalNormalizedPosition = 1f;
            scrollRect.onValueChanged.AddListener(delegate(Vector2 position)
            {
                if (needUpdateContent)
                {
                    updateAllContent();
                }
            });
        }

        inputChat = GetComponentInChildren<InputField>();
        inputChat.text = string.Empty;

        // Pressing enter or leaving the field sends the text only if the cooldown allows it;
        // otherwise the text stays in the field.
        inputChat.onEndEdit.AddListener(delegate(string str)
        {
            if (checkSend())
            {
                sendTextChat();
            }
        });

        changeInputTypeBtn = TransformUtil.findChild<Button>(transform, "bt_input_change");
        changeInputTypeBtn.onClick.AddListener(onBtnInputChange);

        voiceChat = transform.Find("bt_downvoice").gameObject;
        voiceChat.SetActive(false);

        // Pressing the voice button starts recording and marks a send in progress. It then shows
        // the tip panel by reusing the cached one, an existing tip panel, or a prefab loaded
        // asynchronously and placed under the tip root at unit scale.
        EventTriggerListener.Get(voiceChat).onDown += (GameObject go) =>
        {
            Voice.instance.beginRecord();
            bInVoiceing = true;
            if (voiceTipsObj)
            {
                voiceTipsObj.SetActive(true);
            }
            else
            {
                VoiceInputTipsCtrl vit = UIManager.instance.getPanelInTip<VoiceInputTipsCtrl>();
                if (vit != null)
                {
                    voiceTipsObj = vit.gameObject;
                    voiceTipsObj.SetActive(true);
                    return;
                }
                string path = "Prefabs/UI/VoiceInputTips.prefab";
                ResourceLoader.loadResource(path, typeof(GameObject), delegate(object voiceGO)
                {
                    if (voiceGO != null)
                    {
                        voiceTipsObj = voiceGO as GameObject;
                        voiceTipsObj.transform.SetParent(UIManager.instance.getTipUIRoot());
                        voiceTipsObj.transform.localScale = Vector3.one;
                        voiceTipsObj.transform.localPosition = Vector3.zero;
                    }
                });
            }
        };

        EventTriggerListener.Get(voiceChat).onUp += (GameObject go) =>
        {
            Voice.instance.endRecord();

            if (voiceTipsObj)
            {
                voiceTipsObj.SetActive(false);
            }
        };

        chatContentItemPrefabPath = "Prefabs/UI/ChatContentItem.prefab";

        // Handlers are bound by method-name strings, so renaming onReciveMsg or onVoiceRecordEnd
        // requires changing these strings too.
        KBEngine.Event.registerOut("eventReciveMsg", this, "onReciveMsg");
        KBEngine.Event.registerOut("onVoiceRecordEnd", this, "onVoiceRecordEnd");
    }

    // 切换输入方式
    virtual protected void onBtnInputChange() { }

    //语音结束事件处理
    public void onVoiceRecordEnd(string audioStr, string audioText)
    {
        print("onVoiceRecordEnd audioStr:" + audioStr + "  audioText :" + audioText + "  bInputVoice:" + bInputVoice + "  bInVoiceing:" + bInVoiceing);
        // Only sends while the voice input mode is active and a recording was started from this
        // panel's button. Clearing bInVoiceing means a second end event cannot resend the same
        // recording.
        if (!bInputVoice)
        {
            return;
        }

        if (!bInVoiceing)
        {
            return;
        }
        bInVoiceing = false;
        sendVoiceChat(audioText, audioStr);
    }

    /// <summary>
    /// Returns every shown item to the pool and resets the cursor, so the next update rebuilds the
    /// list starting from stored message 0.
    /// </summary>
    public void clearChatInfo()
    {
        foreach (var item in curItemList)
        {
            item.gameObject.SetActive(false);
            cacheItemQueue.Enqueue(item);
        }
        curItemList.Clear();
        scrollRect.verticalNormalizedPosition = 1f;
        endIdx = -1;
        taskCount = 0;
    }

    virtual protected bool checkSend()
    {
        return checkChatCD();
    }

    virtual public void onReciveMsg(EnumChatType chatType, uint sendID, ulong sendDBID,
                                    string sender, string content, string audioStr)
    {
        print("onReciveMsg ");
        // World messages go to the friend tips panel before the channel filter. The panel is
        // looked up first in the main UI, then under ControlPanel, and is cached once found.
        if (chatType == EnumChatType.EnumChatType_World)
        {
            if (friendTipsCtrl == null)
            {
                friendTipsCtrl = UIManager.instance.getPanelInMain<FriendTipsCtrl>();
            }
            if (friendTipsCtrl == null)
            {
                Transform uiRoot = UIManager.instance.getBaseUIRoot().FindChild("ControlPanel");
                if (uiRoot != null)
                {
                    friendTipsCtrl = uiRoot.GetComponentInChildren<FriendTipsCtrl>();
                }
            }
            if (friendTipsCtrl != null)
            {
                friendTipsCtrl.checkFriendMsg(sendDBID, sender, content);
            }
        }
        // 不是当前聊天类型 返回
        if (chatType != curChatType)
        {
            return;
        }
        // The message is stored even when the panel is inactive, so it can be shown later by
        // updateAllContent from OnEnable or a scroll.
        ChatFriendManager.instance.addCommonMsg(chatType, sendID, sendDBID, sender, content, audioStr);
        ChatFriendManager.instance.removeUnviewMsg(chatType, sendDBID);
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        tryUpdateContent();
    }

    virtual protected void sendTextChat()
    {
        sendChat((uint)curChatType, inputChat.text);
    }

    virtual protected void sendVoiceChat(string audioText, string audioStr)
    {
        print("sendVoiceChat");
        sendChat((uint)curChatType, audioText, "sendChat", "name", 0, audioStr);
    }

    protected void sendChat(uint sendChannel, string content, string sendFun = "sendChat"
                            , string sendNamePropterty = "name", uint recvID = 0, string audioStr = "")
    {
        if (string.IsNullOrEmpty(content))
        {
            return;
        }
        // The name property passed in is replaced: "name" is used for a Player entity and "nameC"
        // for any other class, with "Guest" as the fallback.
        sendNamePropterty = KBEngineApp.app.player().className.Equals("Player") ? "name" : "nameC";
        string senderName = (string)KBEngineApp.app.player().getDefinedPropterty(sendNamePropterty);
        if (string.IsNullOrEmpty(senderName))
        {
            senderName = "Guest";
        }
        print("sendChat fireIn sendFun：" + sendFun + " recvID : " + recvID + " sendChannel: " + sendChannel + "  sendName :" + senderName + " content " + content);
        KBEngine.Event.fireIn(sendFun, recvID, sendChannel, senderName, content, audioStr);

        // Clearing the input and stamping the time happen only after an event was fired, so empty
        // content neither resets the field nor starts the cooldown.
        inputChat.text = string.Empty;
        chatLastTime = Time.time;
    }

    virtual protected int getMsgCount()
    {
        List<chatDataInfo> list = ChatFriendManager.instance.getCommonMsgList(curChatType);
        if (list != null)
        {
            return list.Count;
        }
        return 0;
    }

    /// <summary>
    /// Returns the next unshown message, the entry at endIdx + 1, or null once the cursor has
    /// passed the end of the list.
    /// </summary>
    virtual protected chatDataInfo? getchatDataInfo()
    {
        List<chatDataInfo> list = ChatFriendManager.instance.getCommonMsgList(curChatType);
        int Idx = endIdx + 1;
        if (list == null || Idx < 0 || Idx >= list.Count)
        {
            return null;
        }
        return list[Idx];
    }

    protected void tryUpdateContent()
    {
        print(" tryUpdateContent   " + needUpdateContent);
        if (needUpdateContent)
        {
            // One task is added per received message, and the view jumps back to the top so the
            // new item is visible.
            updateContent(1, true);
        }
    }

    protected void updateAllContent()
    {
        // Requests one more task than there are unshown messages. For example, 5 stored with
        // endIdx -1 gives 6 tasks: 5 items are added, then the null lookup zeroes the remainder.
        updateContent(getMsgCount() - endIdx);
    }

    protected ChatContentItem InstantiateItem()
    {
        // The ChatContentItem component is added to each fresh instance, which is sized for the
        // current channel.
        ChatContentItem item = Instantiate(contentItemPrefab).AddComponent<ChatContentItem>();
        item.transform.SetParent(scrollRect.content.transform);
        item.transform.localScale = Vector3.one;
        item.setSize(curChatType);
        return item;
    }

    // 聊天C/D
    private bool checkChatCD()
    {
        return (Time.time - chatLastTime) >= chatCD;
    }

    private void onBtnEmotion()
    {
    }

    private void updateContent(int taskCount, bool forceToTop = false)
    {
        // Exits when everything is already shown, so no tasks are queued and forceToTop is not
        // applied.
        if (endIdx >= getMsgCount() - 1)
        {
            return;
        }
        addTask(taskCount);
        print("      taskCount " + taskCount);
        updateContent(forceToTop);
    }

    #region 子项刷新
    private void updateContent(bool forceToTop = false)
    {
        while (taskCount > 0)
        {
            chatDataInfo? info = getchatDataInfo();
            print("updateContent chatDataInfo " + info.HasValue);
            if (info == null)
            {
                taskCount = 0;
                break;
            }
            ChatContentItem item = null;
            if (cacheItemQueue.Count > 0)
            {
                item = cacheItemQueue.Dequeue();
                item.gameObject.SetActive(true);
            }
            else
            {
                item = InstantiateItem();
            }
            // Each new item becomes the first child, so later messages appear above earlier ones.
            item.transform.SetAsFirstSibling();
            item.updateInfo((chatDataInfo)info);
            curItemList.Add(item);
            endIdx++;
            taskCount--;

            // Shown messages are removed from the unviewed set using the sender's database id.
            ChatFriendManager.instance.removeUnviewMsg(curChatType, ((chatDataInfo)info).sendDBID);
        }
        if (forceToTop)
        {
            scrollRect.verticalNormalizedPosition = 1f;
        }
    }

    private void addTask(int count)
    {
        taskCount += count;
    }
    #endregion

    private bool isInGame()
    {
        // Game and team channels count as in-game; they skip auto-loading on enable and on scroll.
        return curChatType == EnumChatType.EnumChatType_Game || curChatType == EnumChatType.EnumChatType_Team;
    }
}
