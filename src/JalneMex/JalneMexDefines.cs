/// <summary>
/// Defines the voice feature's state values and, inside the JalneMex namespace, an internal enum
/// that names callable methods. Neither enum sets explicit values, so both count up from zero in
/// declaration order.
/// </summary>
public enum VoiceState
{
    Init,
    Ready,
    PrepareRecord,
    Recording,
    PrepareStop,
    SendToServer,
    AudioToText
}

namespace JalneMex
{
    /// <summary>
    /// Each member joins a method name to its parameter type names, which keeps overloads apart,
    /// for example playAudio_long and playAudio_long_PlayCallBackListener. The 38 members are
    /// numbered 0 to 37, so inserting one shifts every later value.
    /// </summary>
    internal enum Method_Enum
    {
        initWithGameId_Context_int_int_int_String_String,
        setAudioStreamType_int,
        getAppName,
        getAppVersion,
        systemGC,
        setVoice2Word_boolean_String,
        isVoice2WordOpen,
        setLogDebug_boolean,
        setServerAddress_String_int,
        setSocketReadTimeOut_int,
        setPlayVolume_float,
        setChannelVolume_float_float,
        setRecordMaxTime_float,
        setRecordMinTime_float,
        setRecordSolo_boolean,
        beginRecordingOnMoreThan10s_TimeOutCallBackListsener_VolumeCallBackListener,
        stopAudioOnCompletion_StopCallBackListener,
        sendAudioOnCompletion_SendCallBackListener,
        cancelRecordingOnCompletion,
        getVoiceNameByID_long,
        isVoiceFileExist_long,
        deleteVoiceFileByID_long,
        downloadVoiceFile_long_DownloadCallBackListener,
        setPlayCallBackListener_PlayCallBackListener,
        getCurrentPlayPosition,
        playAudio_long,
        playAudio_long_PlayCallBackListener,
        convertVoice2Word_long_VoiceToWordCallBackListener,
        getAudioSpeakerOn,
        setAudioSpeakerOn_boolean,
        isAudioPause,
        isAudioPlaying,
        resumeAudioPlay,
        pauseAudioPlay,
        stopAudioPlay,
        clearAllAudioFile,
        getRecognizerStr_RecognizerResult,
        setVoiceLanguage,
    };
}
