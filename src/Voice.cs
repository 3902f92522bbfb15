/*
 * Runs push-to-talk voice messages through the Android JalneMex.VoiceChat SDK: recording,
 * uploading, converting speech to text, and playback. The state field gates the flow. It goes from
 * Ready to PrepareRecord, Recording, PrepareStop, SendToServer and AudioToText, then back to Ready
 * through recordSuccess or recordFail. Each step is driven either by a status code the SDK returns
 * at once or by the nested listener classes, which call back through the static instance. Results
 * go out as KBEngine events and as UIManager tips. Playback suspends AkSoundEngine until the audio
 * ends, stops or fails.
 */
using UnityEngine;
using System.Collections;
using KBEngine;
using System.Collections.Generic;

public class Voice : MonoBehaviour {
    /// <summary>
    /// gameID and zoneID are passed to the SDK as decimal strings during initialisation.
    /// </summary>
    private const uint gameID = 10022;
    private const uint zoneID = 1000;
    /// <summary>
    /// Handed to setVoice2Word once initialisation succeeds.
    /// </summary>
    private const string appid = "YOUR_VOICE2WORD_APP_ID";

    private const bool showIflyLog = true;

    /// <summary>
    /// Set in Start; the listener classes reach this object only through it, so SDK callbacks
    /// depend on it being set.
    /// </summary>
    public static Voice instance;
    /// <summary>
    /// beginRecord, playAudio and stopAudio proceed only in Ready, which is set by
    /// onInitVoiceServerSuccess, recordFail and recordSuccess.
    /// </summary>
    private VoiceState state;
    /// <summary>
    /// Realtime start of the latest recording; cleanDeadState compares against it to tell whether a
    /// newer recording has begun.
    /// </summary>
    private float recordTime;
    /// <summary>
    /// Kept from upload until conversion, because the conversion callback delivers only the text.
    /// </summary>
    private string audioID;

    private void Start() {
        instance = this;
        initVoiceServer(gameID, zoneID);
    }

    void OnDestroy() {
        // Releases the SDK object created in initVoiceServerForAD.
        JalneMex.VoiceChat.Destroy();
    }

    // 初始化
    void initVoiceServer(uint gameID , uint zoneID) {
        Debug.Log("连接声音服务器");
        // 安卓语音服务器初始化
        initVoiceServerForAD(gameID, zoneID);
    }

    // 初始化成功回调
    public void onInitVoiceServerSuccess(string msg) {
        Debug.Log("连接成功！");
        state = VoiceState.Ready;
        // The configured language enum's name, lowercased, is handed to the SDK.
        string language = GlobalConfig.instance.Language.ToString().ToLower();
        JalneMex.VoiceChat.setVoice2Word(true, appid);
        JalneMex.VoiceChat.setVoiceLanguage(language);
        JalneMex.VoiceChat.setRecordMinTime(JalneMex.VoiceMessageParam.record_short_time);
        JalneMex.VoiceChat.setRecordMaxTime(JalneMex.VoiceMessageParam.record_long_time);
    }

    // 初始化失败回调
    public void onInitVoiceServerFailed(string msg) {
        // The message is shown as plain text (isLocalKey false). State is not changed, so
        // recording stays blocked unless it was already Ready.
        UIManager.instance.showTip(msg, false);
    }

    // 开始录音
    public void beginRecord() {
        Debug.Log("开始录音 ======= " + state);
        // Presses while any earlier recording, upload or conversion is pending are ignored.
        if (state != VoiceState.Ready) {
            return;
        }
        state = VoiceState.PrepareRecord;
        // The timestamp and watchdog are set before the SDK call, so failures reported at once are
        // covered too.
        recordTime = Time.realtimeSinceStartup;
        StartCoroutine(cleanDeadState());

        beginRecordForAD();
    }

    // 20秒后，如果录音和上传仍未结束，就清理僵尸状态
    IEnumerator cleanDeadState() {
        yield return new WaitForSeconds(20);
        // A newer recording moves recordTime forward. For example, with a start at t=0, a failure
        // at 5 and a new start at 10, the first watchdog runs at t=20 with an elapsed time of 10,
        // below 19.9, and leaves the new recording alone.
        if (Time.realtimeSinceStartup - recordTime >= 19.9 && state != VoiceState.Ready) {
            Debug.Log("cleanDeadState " + state);
            recordFail();
        }
    }

    // 结束录音
    public void endRecord() {
        Debug.Log("结束录音 ======= " + state);
        // State moves to PrepareStop before the SDK call, because stopRecordForAD may call
        // onRecordEnd at once, which moves it on to SendToServer.
        if (state != VoiceState.Recording) {
            return;
        }
        state = VoiceState.PrepareStop;
        stopRecordForAD();
    }

    // 取消录音
    public void cancelRecord() {
        Debug.Log("取消录音 ======= " + state);
        // State is not changed here; it returns to Ready only through a later failure callback or
        // the 20-second watchdog.
        if (state != VoiceState.Recording) {
            return;
        }
        cancelRecordForAD();
    }

    // 开始录音回调
    public void onRecordStart(string msg) {
        Debug.Log("回调开始录音 ======= " + state);
        // Reached from the RECORD_START code in beginRecordForAD.
        state = VoiceState.Recording;
        KBEngine.Event.fireOut("onVoiceRecordBegin");
    }

    // 录音设备被占用
    public void onRecordOccupied(string msg) {
        Debug.Log("onRecordOccupied " + msg);
        UIManager.instance.showTip("Voice.RecordOccupied", true);
        recordFail();
    }

    // 没有准备就录了
    public void onRecordNotPerpared(string msg) {
        Debug.Log("onRecordNotPerpared " + msg);
        UIManager.instance.showTip("Voice.RecordNotPerpared", true);
        recordFail();
    }

    // 录音正常结束
    public void onRecordEnd(string msg) {
        Debug.Log("回调结束录音，准备上传 ======= msg: " + msg + "   state :" + state);
        // Reached both when stopping returns RECORD_END and when starting returns it straight
        // away.
        sendRecordToServer();
    }

    // 录音被取消了
    public void onRecordCancel(string msg) {
        Debug.Log("onRecordCancel " + msg);
        UIManager.instance.showTip("Voice.RecordCancel", true);
        recordFail();
    }

    // 超过最大录音时间
    public void onRecordTimeUp(string msg) {
        Debug.Log("达以最大录音长度，准备上传 ======= msg:" + msg + " state: " + state);
        UIManager.instance.showTip("Voice.RecordTimeUp", true);
        // Hitting the time limit still uploads what was recorded, rather than failing.
        sendRecordToServer();
    }
    
    // 按下麦克风太短，没有播放
    public void onRecordMinTime(string msg) {
        Debug.Log("onRecordMinTime" + msg);
        UIManager.instance.showTip("Voice.RecordMinTime", true);
        recordFail();
    }

    // 没有麦克风权限
    public void onRecordNoPermission(string msg) {
        Debug.Log("onRecordNoPermission" + msg);
        UIManager.instance.showTip("Voice.RecordNoPermission", true);
        recordFail();
    }


    // 录音过程中返回的音量大小，相当于按钮上红色波纹的变化。
    public void onRecording(string volumn) {
        print("onRecording..................");
        // Throws if the SDK sends a volume string that float.Parse cannot read; its '.' is read as the
        // decimal point whatever the device locale.
        KBEngine.Event.fireOut("onVoiceRecording", float.Parse(volumn, System.Globalization.CultureInfo.InvariantCulture));
    }


    // 录音失败了
    void recordFail() {
        Debug.Log("录音失败了！！！   state: " + state);
        // Any failure returns to Ready, so the next beginRecord can start.
        state = VoiceState.Ready;
        KBEngine.Event.fireOut("onVoiceRecordFailed");
    }

    // 录音成功了（包括语音转化）
    void recordSuccess(string audioID, string text) {
        state = VoiceState.Ready;
        KBEngine.Event.fireOut("onVoiceRecordEnd", audioID, text);
    }

    // 发送语音到服务器
    void sendRecordToServer() {
        // The upload result arrives later through VoiceSendCallBackListener.
        state = VoiceState.SendToServer;
        sendRecordForAD();
    }

    // 录音成功上传到服务器了
    public void onSendRecordSuccess(string audioID) {
        Debug.Log("录音上传成功啦！ ======= state :" + state + "  audioID :" + audioID);

        // 保存audioID，语音转文字时，仍需要使用audioID
        this.audioID = audioID;

        // A successful upload leads straight into speech-to-text for the same id.
        audioToText(audioID);
    }

    // 录音上传失败了
    public void onSendRecordFailed(string errorCode) {
        Debug.Log("录音上传失败啦！ ======= errorCode: " + errorCode + "  state: " + state);
        UIManager.instance.showTip("Voice.SendRecordFailed", true);
        recordFail();
    }

    // 语音转文字
    void audioToText(string audioID) {
        Debug.Log("正在转化语音呢！ ======= " + state);
        state = VoiceState.AudioToText;
        voice2TextForAD(audioID);
    }

    // 语音转文字成功了
    public void onAudioToTextSuccess(string text) {
        Debug.Log("语音转化成功啦！ ======= " + state + "  text : " + text);
        // Pairs the text with the id saved at upload, so only one conversion can be in flight at a
        // time.
        recordSuccess(audioID, text);
    }

    // 语音转文字失败了
    public void onAudioToTextFailed(string errorMsg) {
        Debug.Log("语音转化失败啦！ ======= errorMsg " + errorMsg + " state: " + state);
        UIManager.instance.showTip("Voice.AudioToTextFailed", true);
        recordFail();
    }

    // 播放录音
    public void playAudio(string audioID) {
        // Playback is refused while a recording, upload or conversion is in progress.
        if (state != VoiceState.Ready) {
            return;
        }

        playAudioForAD(audioID);
    }

    // 停止播放录音
    public void stopAudio() {
        if (state != VoiceState.Ready) {
            return;
        }

        stopAudioForAD();
    }

    // 播放开始
    public void onPlayAudioStart(string msg) {
        // Game sound is suspended while a voice clip plays; it is woken on end, stop or failure.
        AkSoundEngine.Suspend();
    }

    // 播放结束
    public void onPlayAudioEnd(string msg) {
        AkSoundEngine.WakeupFromSuspend();
    }

    // 播放失败
    public void onPlayAudioFailed(string errorMsg) {
        UIManager.instance.showTip("Voice.PlayAudioFailed", true);
        AkSoundEngine.WakeupFromSuspend();
    }

    void initVoiceServerForAD(uint gameID, uint zoneID) {
        // 对于某些老的手机可能是必须的。确保与java层的通信不被Manner所使用的garbage collector打断。
        AndroidJNI.AttachCurrentThread();

        JalneMex.VoiceChat.Create();
        // The result is known at once: true calls the success handler, false calls the failure
        // handler.
        bool result = JalneMex.VoiceChat.initWithGameId(100, 100, 100, gameID.ToString(), zoneID.ToString());
        if (result) {
            onInitVoiceServerSuccess("初始化成功");
        } else {
            onInitVoiceServerFailed("语音初始化失败");
        }
    }

    void beginRecordForAD() {
        // Solo mode is switched on for the recording and switched off again in stopRecordForAD.
        JalneMex.VoiceChat.setRecordSolo(true);
        int ret = JalneMex.VoiceChat.beginRecordingOnMoreThan10s(new VoiceTimeOutCallBackListsener(), new VoiceVolumeCallBackListener());
        // Status codes not listed leave state at PrepareRecord until the watchdog resets it.
        switch(ret) {
            case JalneMex.StatusCode.RECORD_START:
                onRecordStart("开始录音");
            break;
            
            case JalneMex.StatusCode.RECORD_OCCUPIED:
                onRecordOccupied("录音设备被占用");
            break;

            case JalneMex.StatusCode.RECORD_NOT_PREPARED:
            onRecordNotPerpared("亲，我还没准备好嘛");
            break;

            case JalneMex.StatusCode.RECORD_END:
                onRecordEnd("录好了，再见");
            break;

            case JalneMex.StatusCode.RECORD_CANCEL:
                onRecordCancel("是你取消了录音，怪我咯");
            break;

            case JalneMex.StatusCode.RECORD_TIMEUP:
                onRecordTimeUp("录音超过最大时长，已经停止");
            break;

            case JalneMex.StatusCode.RECORD_TOO_SHORT:
                onRecordMinTime("亲，你等我反应过来吧，我只需要0.5秒钟准备");
            break;
            
            case JalneMex.StatusCode.RECORD_START_FAIL:
                UIManager.instance.showTip("Voice.StartFail", true);
                recordFail();
                break;
        }
    }

    /// <summary>
    /// Also called by the time-out listener, which skips endRecord; in that case state is still
    /// Recording when RECORD_END moves it to SendToServer.
    /// </summary>
    public void stopRecordForAD() {
        int ret = JalneMex.VoiceChat.stopAudioOnCompletion(new VoiceStopCallBackListener());
        // Other codes leave state unchanged, but solo mode is still turned off below.
        switch (ret) {
            case JalneMex.StatusCode.RECORD_END:
                onRecordEnd("录音结束");
                break;

            case JalneMex.StatusCode.RECORD_TOO_SHORT:
                onRecordMinTime("录音时间太短");
                break;
        }
        JalneMex.VoiceChat.setRecordSolo(false);
    }

    void sendRecordForAD() {
        JalneMex.VoiceChat.sendAudioOnCompletion(new VoiceSendCallBackListener());
    }

    void cancelRecordForAD() {
        JalneMex.VoiceChat.cancelRecordingOnCompletion();
    }

    void playAudioForAD(string audioID) {
        // The id comes from the send callback's long formatted as a string, so it parses back; a
        // non-numeric string would throw.
        JalneMex.VoiceChat.playAudio(long.Parse(audioID), new VoicePlayCallBackListener());
    }

    void stopAudioForAD() {
        JalneMex.VoiceChat.stopAudioPlay();
    }

    void voice2TextForAD(string audioID) {
        JalneMex.VoiceChat.convertVoice2Word(long.Parse(audioID),  new VoiceVoiceToWordCallBackListener());
    }

    class VoiceStopCallBackListener : JalneMex.StopCallBackListener {
        public override void totalTime(float time) {
            Debug.Log("VoiceStopCallBackListener 录音总时间：" + time);
        }

    }

    class VoiceTimeOutCallBackListsener : JalneMex.TimeOutCallBackListsener {
        public override void onTimeRemain(float time) {
        }

        public override void onTimeUp(int message) {
            // Only RECORD_TIMEUP acts, stopping through stopRecordForAD so the recording is still
            // handled as an end.
            if (message == JalneMex.StatusCode.RECORD_TIMEUP) {
                Debug.Log("达到" + JalneMex.VoiceMessageParam.record_long_time + "秒录音的最大时间，已自动停止录音");

                Voice.instance.stopRecordForAD();
            }
        }

    }

    class VoiceVolumeCallBackListener : JalneMex.VolumeCallBackListener {
        public override void onVolume(double sound) {
        }

    }

    class VoiceSendCallBackListener : JalneMex.SendCallBackListener {
        public override void onAudioSend(int statusCode, long id, float duration) {
            switch (statusCode) {
                case JalneMex.StatusCode.SEND_SUCCESS:
                    // 语音上传成功
                    Voice.instance.onSendRecordSuccess(id.ToString());
                    return;

                case JalneMex.StatusCode.SEND_FAILED_NO_IP:
                    Voice.instance.onSendRecordFailed("没获取到语音服务器的地址，语音服务器的过程在初始化的时候完成，所以有可能是初始化失败了");
                    return;

                case JalneMex.StatusCode.SEND_FAILED_NO_NETWORK:
                    Voice.instance.onSendRecordFailed("没网？！呵呵哒");
                    return;

                case JalneMex.StatusCode.SEND_FAILED_NO_RECORD:
                    Voice.instance.onSendRecordFailed("没录音文件上传个毛线啊");
                    return;
            }
            // Any other status code reports failure with the code itself.
            Voice.instance.onSendRecordFailed(statusCode + "");
        }
    }

    class VoicePlayCallBackListener : JalneMex.PlayCallBackListener {

        /// <summary>
        /// The second code is shown only for error codes not matched below.
        /// </summary>
        public override void onError(int errcode, int errcode1) {
            switch (errcode) {
                case JalneMex.StatusCode.PLAY_FAILED:
                    Voice.instance.onPlayAudioFailed("播放失败");
                    return;

                case JalneMex.StatusCode.PLAY_NO_FILE:
                    Voice.instance.onPlayAudioFailed("没文件，播放什么哒");
                    return;

                case JalneMex.StatusCode.DOWNLOAD_FAILED:
                    Voice.instance.onPlayAudioFailed("播放失败：下载失败");
                    return;
            }

            // Any other error code reports failure with both codes.
            Voice.instance.onPlayAudioFailed(errcode + " " + errcode1);
        }

        public override void onStart() {
            Voice.instance.onPlayAudioStart("播放开始");
        }

        /// <summary>
        /// Pause and resume do nothing, so the sound engine stays suspended while playback is
        /// paused.
        /// </summary>
        public override void onPause() {
        }

        public override void onResume() {
        }

        public override void onStop() {
            // Stop and completion both wake the sound engine.
            Voice.instance.onPlayAudioEnd(null);
        }

        public override void onCompleted() {
            Voice.instance.onPlayAudioEnd(null);
        }
    }

    class VoiceVoiceToWordCallBackListener : JalneMex.VoiceToWordCallBackListener {

        /// <summary>
        /// The id argument is not used; the Voice instance pairs results with its stored audioID.
        /// </summary>
        public override void onVTWError(long id, string error) {
            Voice.instance.onAudioToTextFailed(error);
        }

        public override void onVTWSuccess(long id, string words) {
            Voice.instance.onAudioToTextSuccess(words);
        }
    }

}
