/*
 * Drives the in-game voice chat UI: recording with a countdown, and up to three received voice
 * messages that can be replayed. VoiceInputTipsCtrl only fills its child "tip" text with a
 * localized string. VoicePanelCtrl wires the quit, record and three play buttons in Start and
 * subscribes to the voice events, and OnDestroy removes those subscriptions. Received messages go
 * into audioInfo newest-first. A coroutine refreshes the display slots every second until ten
 * seconds pass without a new message. Update retries onInit until the main role and its
 * PlayerController exist, and the quit button does nothing before that.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Puts the localized speaking prompt into the child "tip" text; initTipsInfo may be called again
/// to refresh it, and it returns early if called before Start has found the child.
/// </summary>
public class VoiceInputTipsCtrl: MonoBehaviour {
    GameObject txtTips;

	void Start () {
        txtTips = transform.FindChild("tip").gameObject;
        initTipsInfo();
    }

	void onDestroy () {
		
	}

    public void initTipsInfo()
    {
        if (txtTips == null) { return; };
        txtTips.GetComponent<Text>().text = LocalUtil.getText("Chat.Speaking");
    }
    void Update(){}
}

public class VoicePanelCtrl : MonoBehaviour {

    private PlayerController tankController;
    private bool isInit = false;
    private Button btVoice;
    private GameObject voiceRecordPanel;

    /// <summary>
    /// Time of the latest received message; voicePanelHiding keeps the slots visible until ten
    /// seconds have passed since this time.
    /// </summary>
    private float voicePanelShowTime;
    private const int voiceShowMax = 3;
    private GameObject[] voiceShowPanel = new GameObject[voiceShowMax];

    /// <summary>
    /// Received messages with the newest at index 0; entry i is shown in voiceShowPanel[i] and
    /// played by that slot's button, so the list is kept at three or fewer entries.
    /// </summary>
    private List<AudioDataRecive> audioInfo = new List<AudioDataRecive>();

    /// <summary>
    /// Countdown value read and decremented once per second by voiceRecordUpdate.
    /// </summary>
    private int voiceRecordPanelTime;

    void Start()
    {
        Button quitBt = transform.Find("bt_quit").GetComponent<Button>();
        btVoice = transform.Find("bt_voice").GetComponent<Button>();
        voiceRecordPanel = transform.Find("VoiceRecordPanel").gameObject;
        voiceRecordPanel.SetActive(false);

        for (int i = 0; i < voiceShowMax; i++)
        {
            voiceShowPanel[i] = transform.Find("VoiceShowPanel" + i).gameObject;
            voiceShowPanel[i].SetActive(false);
        }

        // Each play button gets its own wrapper so that its slot index reaches onPlayerAudio;
        // these three lines must match voiceShowMax.
        voiceShowPanel[0].transform.Find("bt_play").GetComponent<Button>().onClick.AddListener(onPlayerAudio_0);
        voiceShowPanel[1].transform.Find("bt_play").GetComponent<Button>().onClick.AddListener(onPlayerAudio_1);
        voiceShowPanel[2].transform.Find("bt_play").GetComponent<Button>().onClick.AddListener(onPlayerAudio_2);


        EventTriggerListener.Get(quitBt.gameObject).onDown = onQuitBtnDown;
        EventTriggerListener.Get(btVoice.gameObject).onDown = onStartRecord;

        // The handlers are given as method name strings, so these five public methods must keep
        // their names; OnDestroy deregisters all of them.
        KBEngine.Event.registerOut("onVoiceRecordBegin", this, "onVoiceRecordBegin");
        KBEngine.Event.registerOut("onVoiceRecordEnd", this, "onVoiceRecordEnd");
        KBEngine.Event.registerOut("onVoiceRecording", this, "onVoiceRecording");
        KBEngine.Event.registerOut("onVoiceRecordFailed", this, "onVoiceRecordFailed");
        KBEngine.Event.registerOut("onVoiceReceived", this, "onVoiceReceived");
    }

    void OnDestroy()
    {
        KBEngine.Event.deregisterOut(this);
    }

    /// <summary>
    /// Returns true only when the main role and its PlayerController both exist.
    /// </summary>
    bool onInit()
    {
        GameObject playerTank = RoomManager.instance.getMainRole();
        if (playerTank == null)
            return false;

        tankController = playerTank.GetComponent<PlayerController>();
        if (tankController == null)
            return false;

        return true;
    }

    // ------------------------退出按钮------------------------------
    void onQuitBtnDown(GameObject go)
    {
        if (tankController == null)
            return;
        if (!tankController.canOperatorTank())
            return;

        KBEngine.Event.fireIn("exitGame");
    }

    // ------------------------开始语音------------------------------
    void onStartRecord(GameObject go)
    {
        // The pointer-down listener fires even while the button is disabled.
        if (!btVoice.interactable)
            return;

        voiceRecordPanel.SetActive(true);
        // Seven gives six ticks of the coroutine: values 7 to 3 show a remaining count of 5 down
        // to 1, and value 2 shows the sending text and stops the recording.
        voiceRecordPanelTime = 7;

        StartCoroutine(voiceRecordUpdate());

        // The button stays disabled until the coroutine ends about nine seconds later (six
        // one-second ticks plus a three-second pause), which blocks a second recording from
        // starting meanwhile.
        btVoice.GetComponent<Button>().interactable = false;

        //语音节点控制
        Voice.instance.beginRecord();
    }

    //更新语音信息
    void UpdateVoiceTips(int second)
    {
        if (second > 2)
        {
            voiceRecordPanel.transform.Find("tip").GetComponent<Text>().text = LocalUtil.getText("Chat.SpeakingSecond", second - 2);
        }
        else
        {
            voiceRecordPanel.transform.Find("tip").GetComponent<Text>().text = LocalUtil.getText("Chat.Sending");
        }

        // This happens on the sixth tick, about five seconds after recording began.
        if (second == 2)
        {
            Voice.instance.endRecord();
        }
    }

    IEnumerator voiceRecordUpdate()
    {
        while (voiceRecordPanelTime > 1)
        {
            // Post-decrement passes the current value and then lowers the counter, so the loop
            // handles 7 down to 2 and exits at 1.
            UpdateVoiceTips(voiceRecordPanelTime--);
            yield return new WaitForSeconds(1);
        }

        voiceRecordPanel.SetActive(false);
        voiceRecordPanel.transform.Find("tip").GetComponent<Text>().text = string.Empty;

        // Cooldown before the record button becomes usable again.
        yield return new WaitForSeconds(3);
        //结束
        btVoice.GetComponent<Button>().interactable = true;
    }
    
    // -------------------------播放语音--------------------
    void onPlayerAudio_0()
    {
        onPlayerAudio(0);
    }
    void onPlayerAudio_1()
    {
        onPlayerAudio(1   );
    }
    void onPlayerAudio_2()
    {
        onPlayerAudio(2   );
    }
    void onPlayerAudio(int id)
    {
        // Slots that have no message yet are ignored.
        if (audioInfo.Count > id)
            Voice.instance.playAudio(audioInfo[id].audioStr);
    }

    // --------------------------语音信息服务器回调------------------------
    ///<summary>
    ///开始录音后回调
    ///当开始录音了就会连接语音录制启动语音跳动条（服务器相应过程）
    ///</summary>
    public void onVoiceRecordBegin()
    {
        voiceRecordPanel.SetActive(true);
    }

    ///<summary>
    ///录音结束后会回调，需要该回调关闭录音图片以及语音录制启动语音跳动条
    ///</summary>
    public void onVoiceRecordEnd(string audioID, string text)
    {
        voiceRecordPanel.SetActive(false);
        KBEngine.Event.fireIn("voiceRecordSuccess", audioID, text);
    }

    ///<summary>
    ///录音过程中会不停回调这个接口, 让玩家知道自己的录音被语音sdk听到，通过不停调整滑动图标来通知用户当前自己的录音声音大小。
    ///</summary>
    ///<param name="volumn">可能为0</param>
    public void onVoiceRecording(float volumn)
    {
        Slider sliderComp = voiceRecordPanel.transform.Find("director").GetComponent<Slider>();
        sliderComp.value = volumn;
    }

    ///<summary>
    ///语音识别出错的情况下回调
    ///</summary>
    public void onVoiceRecordFailed()
    {
        voiceRecordPanel.SetActive(false);
    }
    
    //接收语音信息
    /// <summary>
    /// 接收语音消息（有聊天框显示等）
    /// </summary>
    /// <param name="playerName">玩家名称</param>
    /// <param name="audioStr">语音流（播放时使用）</param>
    /// <param name="text">文本（聊天框中显示）</param>
    public void onVoiceReceived(uint id, string playerName, string audioStr, string text)
    {
        // Trims before inserting: with three or more entries, everything from index 2 on is
        // removed. For example, Count 4 gives removeCount 1 and RemoveRange(2, 2), which leaves 2
        // entries, and 3 after the insert.
        int removeCount = audioInfo.Count - voiceShowMax;
        if (removeCount >= 0)
        {
            audioInfo.RemoveRange(voiceShowMax - 1, removeCount + 1);
        }


        voicePanelShowTime = Time.realtimeSinceStartup;

        AudioDataRecive info = new AudioDataRecive();
        info.leftTime = Time.realtimeSinceStartup;
        info.sender = playerName;
        info.senderID = id;
        info.audioStr = audioStr;
        info.content = text;
        audioInfo.Insert(0, info);
        // Slot 0 becomes active on the first refresh, so an inactive slot 0 means no refresh
        // coroutine is running. StartCoroutine runs the coroutine up to its first yield, so the
        // message appears at once. Otherwise the running coroutine sees the new voicePanelShowTime
        // and keeps going for another ten seconds.
        if (!voiceShowPanel[0].activeSelf)
        {
            StartCoroutine(voicePanelHiding());
        }
    }

    IEnumerator voicePanelHiding()
    {
        while (Time.realtimeSinceStartup - voicePanelShowTime < 10)
        {
            voiceReciveUpdate(Time.realtimeSinceStartup);
            yield return new WaitForSeconds(1);
        }
        // After ten quiet seconds every slot is hidden, but audioInfo keeps its entries.
        for (int i = 0; i < voiceShowMax; i++)
        {
            voiceShowPanel[i].SetActive(false);
        }
    }

    //更新聊天框
    void voiceReciveUpdate(float curStartTime)
    {
        // Seconds after receipt at which a message is dropped.
        int disappearStrTime = 15;
        
        //多余数量检测
        int removeCount = audioInfo.Count - voiceShowMax;
        // Only when there are more than three entries: removing everything from index 2 on leaves
        // the two newest.
        if (removeCount > 0)
        {
            audioInfo.RemoveRange(voiceShowMax - 1, removeCount + 1);
        }

        //超出时间检测
        for (int i = audioInfo.Count - 1; i >= 0; i--)
        {
            // Walks backwards so that RemoveAt does not shift entries still to be checked; for
            // example, a message received at 100 s is dropped on a refresh at 115 s or later.
            if (curStartTime - audioInfo[i].leftTime >= disappearStrTime)
            {
                audioInfo.RemoveAt(i);
            }
        }
        
        for (int i = 0; i < audioInfo.Count; ++i)
        {
            if (!voiceShowPanel[i].activeSelf) { voiceShowPanel[i].SetActive(true); }
            // The local player's own messages get the "you say" prefix, and other messages get the
            // sender's name.
            bool local = (long)audioInfo[i].senderID == KBEngine.KBEngineApp.app.player().id;
            string sender = local ? LocalUtil.getText("Chat.YouSay") : LocalUtil.getText("Chat.HimSay", audioInfo[i].sender);
            // One colour for the local player, one for senders RoomManager reports as enemies, and
            // a default for everyone else.
            Color name_c = new Color32(80, 255, 101, 255);
            if (local)
            {
                name_c = new Color32(185, 255, 134, 255);
            }
            else if (RoomManager.instance.isEnemy(audioInfo[i].senderID))
            {
                name_c = new Color32(255, 88, 61, 255);
            }
            else
            {
                name_c = new Color32(80, 255, 101, 255);
            }
            voiceShowPanel[i].transform.Find("content").GetComponent<Text>().text = sender + audioInfo[i].content;
            voiceShowPanel[i].transform.Find("content").GetComponent<Text>().color = name_c;
        }
        // Slots beyond the current count are hidden; for example, when an expiry drops the list
        // from three to two, slot 2 is turned off.
        for (int i = audioInfo.Count; i < voiceShowMax; i++)
        {
            if (voiceShowPanel[i].activeSelf)
            {
                voiceShowPanel[i].SetActive(false);
            }
        }
    }

	// Update is called once per frame
	void Update () {
        // Until onInit succeeds, tankController stays null and the quit button is ignored.
        if (!isInit)
        {
            isInit = onInit();
        }
	}
}
