/*
 * In-game chat strip built on ChatCtrlBase. Text and voice are sent through "sendChatGameing" on
 * the team channel (type 1) or the world channel (type 0). Lines received through
 * "eventReciveGameingChat" become ChatContentItems, taken from the cache or newly instantiated.
 * Touching the input, the voice button, the scroll view or the channel toggle calls fadeOutItem,
 * which reactivates every current line and fades it again. Items report back through
 * recoveryEvent, and recoveryItem hides each one and recycles it only when more than stayCount
 * lines are kept.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
public class GameChatCtrl : ChatCtrlBase
{
    /// <summary>
    /// Number of lines kept in curItemList, so fadeOutItem can replay them, before hidden ones are
    /// recycled.
    /// </summary>
    const byte stayCount = 5;

    Image chatBackground;
    IEnumerator Start()
    {
        // The size of 400 by 60 and the position (0, 125) are applied one frame after Start
        // begins.
        yield return null;
        RectTransform rectTrans = transform as RectTransform;
        rectTrans.sizeDelta = new Vector2(400, 60);
        rectTrans.anchoredPosition = new Vector2(0, 125);
    }

    //频道
    bool teamChannel = true;

    protected override void Awake()
    {
        base.Awake();

        GameObject inputChatObj = transform.FindChild("input_chat").gameObject;
        EventTriggerListener.Get(inputChatObj).onDown += (go) =>
        {
            fadeOutItem();
        };

        // Leaving the field also deactivates it.
        EventTriggerListener.Get(inputChatObj).onDeselect += (go) => { inputChat.DeactivateInputField(); };

        Button channelBtn = transform.Find("bt_channeltype").GetComponent<Button>();
        channelBtn.onClick.AddListener(() =>
        {
            teamChannel = !teamChannel;
            // The label switches to the text for the new channel.
            channelBtn.GetComponentInChildren<Text>().text = LocalUtil.getText(teamChannel ? "Chat.Team" : "Chat.All");
            fadeOutItem();
        });

        EventTriggerListener.Get(voiceChat).onDown += (go) =>
        {
            fadeOutItem();
        };

        EventTriggerListener.Get(scrollRect.gameObject).onDown += (go) =>
        {
            fadeOutItem();
        };

        chatBackground = scrollRect.GetComponent<Image>();
        // The background stays hidden until the first line arrives.
        chatBackground.enabled = false;

        KBEngine.Event.registerOut("eventReciveGameingChat", this, "onChatRecive");
    }

    Queue<chatDataInfo> chatDataQueue = new Queue<chatDataInfo>();

    protected override void onBtnInputChange()
    {
        base.onBtnInputChange();
        fadeOutItem();
    }

    protected override void sendTextChat()
    {
        // Channel 1 is team and 0 is world, the same mapping onChatRecive reads back.
        sendChat((uint)(teamChannel ? 1 : 0), inputChat.text, "sendChatGameing",
            "nameC", (uint)ChatFriendManager.instance.getMyPlayerDBID(),string.Empty);
    }

    protected override void sendVoiceChat(string audioText,string audioStr)
    {
        sendChat((uint)(teamChannel ? 1 : 0), audioText, "sendChatGameing",
            "nameC", (uint)ChatFriendManager.instance.getMyPlayerDBID(),audioStr);
    }

    //获取好友或自己或他人的名称颜色
    string getNameColor(ulong sendDBID,float contentAlpha)
    {
        string finalColor = string.Empty;
        if (ChatFriendManager.instance.getMyPlayerDBID() == sendDBID)
        {
            finalColor = "<color=#50F9FE";
        }
        else if(ChatFriendManager.instance.isFriend(sendDBID))
        {
            finalColor = "<color=#CAFF8C";
        }
        else
        {
            finalColor = "<color=#FEFEFE";
        }

        // Alpha becomes two hex digits. For example, 0.5 gives (int)127.5 = 127, which is "7F", so
        // a friend's tag is "<color=#CAFF8C7F>".
        return finalColor + string.Format("{0:X2}>", (int)(contentAlpha * 255));
    }

    //获取聊天的颜色
    string getContentColor(uint chatType,float contentAlpha)
    {
        // Team chat (type 1) is green and every other type is blue, with the same alpha suffix.
        string finalColor = chatType == 1 ? "<color=#4AAF4A" : "<color=#0099FF";
        return finalColor + string.Format("{0:X2}>", (int)(contentAlpha * 255));
    }

    void updateContent()
    {
        // One call drains every queued entry.
        chatBackground.enabled = chatDataQueue.Count > 0;
        while (chatDataQueue.Count > 0)
        {
            chatDataInfo chatData = chatDataQueue.Dequeue();
            ChatContentItem ci = null;
            if (cacheItemQueue.Count > 0)
            {
                ci = cacheItemQueue.Dequeue();
                ci.gameObject.SetActive(true);
            }
            else
            {
                ci = InstantiateItem();
                // The handler is subscribed only when an item is created, so a recycled item keeps
                // exactly one handler.
                ci.recoveryEvent += recoveryItem;
            }
            ci.transform.SetAsLastSibling();
            ci.updateInfo(chatData);
            curItemList.Add(ci);
        }
    }

    void recoveryItem(ChatContentItem item)
    {
        item.gameObject.SetActive(false);
        // anyShown is true while any line is still active; the background is hidden only when none
        // are.
        bool anyShown = curItemList.Any((ChatContentItem a) => { return a.gameObject.activeInHierarchy; });
        if (!anyShown)
        {
            chatBackground.enabled = false;
        }

        // With five or fewer lines, a hidden item stays in curItemList so fadeOutItem can show it
        // again. Beyond five, the item is cleared, removed and cached for reuse.
        if (curItemList.Count <= stayCount)
        {
            return;
        }

        item.Clear();
        curItemList.Remove(item);
        cacheItemQueue.Enqueue(item);
    }

    void fadeOutItem()
    {
        if (curItemList.Count > 0)
        {
            curItemList.ForEach((ChatContentItem a) =>
            {
                a.gameObject.SetActive(true);
                a.fadeOut();
            });

            chatBackground.enabled = true;
        }
    }
    public void onChatRecive(ulong senddbid, uint chatType, string sender, string content, string audioStr)
    {
        // Only world (0) and team (1) messages are shown.
        if (chatType != 0 && chatType != 1)
        {
            return;
        }

        chatDataInfo data = new chatDataInfo();
        data.chatType = chatType == 0 ? EnumChatType.EnumChatType_World : EnumChatType.EnumChatType_Team;
        data.sendDBID = senddbid;
        data.sender = sender;
        data.content = content;
        data.audioData = audioStr;
        if (chatDataQueue.Count > stayCount)
        {
            chatDataQueue.Dequeue();
        }

        chatDataQueue.Enqueue(data);
        updateContent();
    }
}
