/*
 * Defines the integer status codes exchanged with the Java voice layer, grouped by hundreds: 2xx
 * recording, 3xx playback, 4xx sending, 5xx downloading and 6xx conversion.
 * DownloadCallBackListener.onFailed reports DOWNLOAD_FAILED (506) whatever reason Java gives.
 */
namespace JalneMex {
    //java状态码
    public class StatusCode
    {
        //录音开始
        public const int RECORD_START = 201;
        
        //录音忙
        public const int RECORD_OCCUPIED = 202;

        /// <summary>
        /// 203 sits between the busy code (202) and the end code (204) in the recording range.
        /// </summary>
        public const int RECORD_NOT_PREPARED = 203;

        //录音结束
        public const int RECORD_END = 204;

        //录音取消
        public const int RECORD_CANCEL = 205;

        //时间到了没有结束录音
        public const int RECORD_TIMEUP = 206;

        //时间太短
        public const int RECORD_TOO_SHORT = 207;

        //录制并发送完成
        public const int RECORD_SEND_END = 210;
        //录音播放出错，仅支持声音文件或流或绝对或相对路径下的MP3,OGG,VAV格式音频
        public const int RECORD_NOT_BE = 211;

        /// <summary>
        /// The recording range is not contiguous: 208 and 209 have no constant, and 212 and 213
        /// follow RECORD_NOT_BE.
        /// </summary>
        public const int RECORD_DELETE_FAILED = 212;
        
        public const int RECORD_START_FAIL = 213;
        
        
        
		//开始播放
		public const int PLAY_START = 301;


        //播放失败
        public const int PLAY_FAILED = 302;
		
		//通话后无录音文件播放返回
		public const int PLAY_NO_FILE = 304;
        /// <summary>
        /// 303 and 305 are not defined, so a playback code in those slots matches no constant here.
        /// </summary>
        public const int PLAY_SUCCESS = 306;

		//录音发送成功
		public const int SEND_SUCCESS = 401;

		//发送失败，没有获取到服务器IP
		public const int SEND_FAILED_NO_IP = 402;

		//发送失败，验签失败
		public const int SEND_FAILED_VERFY = 403;

		//发送失败，没有网络
		public const int SEND_FAILED_NO_NETWORK = 404;

		//发送失败，录音不存在
		public const int SEND_FAILED_NO_RECORD = 405;

		//发送失败
		public const int SEND_FAILED = 406;
		//发送取消
		public const int SEND_CANCEL = 407;


		//下载声音片段成功
		public const int DOWNLOAD_SUCCESS = 501;

		//下载失败，没有获取到服务器IP
		public const int DOWNLOAD_FAILED_NO_IP = 502;

        //下载录音片段失败
        public const int DOWNLOAD_FAILED = 506;
        //取消下载
		public const int DOWNLOAD_CANCEL = 507;

        //开始下载
        public const int DOWNLOAD_START = 508;

		//转换成功
		public const int CONVERT_SUCCESS = 600;

		//转换出错
		public const int CONVERT_ERROR = 603;
   		//开始转换
		public const int CONVERT_START = 604;

    }
}
