/*
 * Declares AndroidJavaProxy base classes that let C# objects stand in for the voice layer's Java
 * callback interfaces. Each constructor passes the Java interface name, and Java calls the C#
 * methods by matching their names and parameter types. The send, download and voice-to-word
 * listeners implement the Java-facing methods themselves: they log or unpack the arguments, then
 * forward them to abstract methods that game code overrides. The timer, volume, stop and play
 * listeners leave the Java-facing methods abstract, so subclasses receive the Java arguments
 * directly.
 */
namespace JalneMex
{
    using UnityEngine;
    
    //时间到了回掉通知
    public abstract class TimeOutCallBackListsener : AndroidJavaProxy
    {
	    /// <summary>
	    /// The string has to name the Java interface exactly, or Java calls cannot be routed to
	    /// this proxy.
	    /// </summary>
	    public TimeOutCallBackListsener() : base("com.youan.voicechat.callback.TimeOutCallBackListsener") { }
        
		/**
		 * 剩余时间回调
		 * @param time
		 */
		public abstract void onTimeRemain(float time);

		/**
		 * 时间到了回掉
		 * @param message
		 */
		public abstract void onTimeUp(int message);
    }
    
    //录音音量通知
    public abstract class VolumeCallBackListener :AndroidJavaProxy
    {
        public VolumeCallBackListener() : base("com.youan.voicechat.callback.VolumeCallBackListener") { }

		/**
		 * 回调录音音量大小，给UI显示语音或者波形。
		 * @param sound
		 */
		//注意是double 不是float
		public abstract void onVolume(double sound);
    }
    
	//录音结束回调
	public abstract class StopCallBackListener : AndroidJavaProxy
    {
        public StopCallBackListener() : base("com.youan.voicechat.callback.StopCallBackListener") { }

		/**
		 * 回调录音的时间
		 * @param time
		 */
		public abstract void totalTime(float time);
    }
    

    
    //上传回调
    public abstract class SendCallBackListener : AndroidJavaProxy
    {
        public SendCallBackListener() : base("com.youan.voicechat.callback.SendCallBackListener") { }
		
		/**
		 * 录制并发送完成之后调用的回调
		 * @param statusCode 状态码，参见{@link StatusCode#SEND_SUCCESS}
		 * @param bundle     存储录音发送成功之后返回的录音文件id和时长
		 * 其中key=id,是long类型 key=duration,是float类型
		 */
		public void onSend(int statusCode, AndroidJavaObject bundle)
		{
            // With a null bundle onAudioSend still gets the status code, with id and duration 0.
            if(bundle != null)
            {
                // The bundle is read through Java Bundle getters under the keys "id" and
                // "duration"; a missing key gives 0 instead of an error.
                long id = bundle.Call<long>("getLong","id");
                float duration = bundle.Call<float>("getFloat","duration");
    			onAudioSend(statusCode,id,duration);
                // Dispose runs only after onAudioSend returns, so an override must not keep the
                // bundle, and if onAudioSend throws, the bundle is never disposed.
                bundle.Dispose();
            }else {
              Debug.Log("SendCallBackListener onSend bundle is null");
              onAudioSend(statusCode,0,0);
            }
		}

		//statusCode 状态码
		//id  录音id
		public abstract void onAudioSend(int statusCode,long id,float duration);

    }
    
    //语音下载回调
    public abstract class DownloadCallBackListener : AndroidJavaProxy
    {
        public DownloadCallBackListener() : base("com.youan.voicechat.callback.DownloadCallBackListener") { }

		/// <summary>
		/// The Java reason string is only logged; the subclass receives the fixed code 506 and the
		/// id.
		/// </summary>
		public void onFailed(long id,string reason)
		{
            Debug.Log("DownloadCallBackListener onFailed id : "+id + "  reason: " +reason);
			onDownloadFailed(StatusCode.DOWNLOAD_FAILED,id);
		}

		public void onSuccess(long id)
		{
            Debug.Log("DownloadCallBackListener onSuccess id : "+id );
			onDownloadSuccess(id);
		}

		/**
		 * 下载声音片段失败回调
		 * @param statusCode 状态码，参见{@link StatusCode#DOWNLOAD_FAILED}
		 */
		public abstract void onDownloadFailed(int statusCode, long id);
		
		/**
		 * 下载声音片段成功之后的回调
		 */
		public abstract void onDownloadSuccess(long id);
    }
    
    //播放回调
    public abstract class PlayCallBackListener : AndroidJavaProxy
    {
        /// <summary>
        /// All six playback methods are abstract, so every subclass has to implement each one, even
        /// those it ignores.
        /// </summary>
        public PlayCallBackListener() : base("com.youan.voicechat.callback.PlayCallBackListener") { }

        /**
		 * 播放错误回调
		 * @param errcode
		 * @param errcode1
		 */
		public abstract void onError(int errcode, int errcode1);

		/**
		 * 播放开始回调
		 */
		public abstract void onStart();

		/**
		 * 播放暂停回调
		 */
		public abstract void onPause();

		/**
		 * 播放继续回调
		 */
		public abstract void onResume();

		/**
		 * 播放停止回调
		 */
		public abstract void onStop();

		/**
		 * 播放完成回调
		 */
		public abstract void onCompleted();

    }

    /// <summary>
    /// Unlike the download listener, onError passes the Java error text on to onVTWError, and
    /// onSuccess forwards without logging.
    /// </summary>
    public abstract class VoiceToWordCallBackListener : AndroidJavaProxy
    {
        public VoiceToWordCallBackListener() : base("com.youan.voicechat.callback.VoiceToWordCallBackListener") { }
        public void onError(long id,string error)
        {
            Debug.Log("VoiceToWordCallBackListener onError id : "+id + "  error : " +error);
            onVTWError(id,error);
        }

        public void onSuccess(long id,string words)
        {
            onVTWSuccess(id,words);
        }
        /**
		 * 语音转文字错误
		 * @param id 语音id
		 * @param error 错误信息
		 */
        public abstract void onVTWError(long id, string error);

        /**
		 * 对应的语音转文字结果
		 * @param id    语音id
		 * @param words 对应的文字信息
		 */
        public abstract void onVTWSuccess(long id, string words);


    }
}
