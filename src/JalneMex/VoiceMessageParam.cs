/*
 * Holds process-wide static values for the voice message protocol: game, zone and user ids, the
 * server endpoint, request and reply command codes, status codes and timing values. Fields not
 * marked readonly can be changed at runtime by any code.
 */
namespace JalneMex {

	public class VoiceMessageParam {
		
		public static int GameID;
		public static int ZoneID;
		public static int UserID;

		/// <summary>
		/// A mutable default endpoint; setServerAddress overwrites both this and SERVER_PORT.
		/// </summary>
		public static string SERVER_IP = "203.0.113.147";
		public static int SERVER_PORT = 11660;

		public static readonly int VOICE_CHAT_VERSION = 20140403;
		public static readonly int VOICE_MESSAGE_USERCMD = 252;
		public static int SOCKET_READ_TIMEOUT = 10000;
		/// <summary>
		/// Command codes come in request/reply pairs, where each odd Req code is followed by its
		/// even Rtn code; for example, 7 is the upload request and 8 its reply.
		/// </summary>
		public static readonly int eVMP_ReqLoginVoiceMessageLoadServer = 1;
		public static readonly int eVMP_RtnLoginVoiceMessageLoadServer = 2;
		public static readonly int eVMP_ReqVoiceMessageServerAddr = 3;
		public static readonly int eVMP_RtnVoiceMessageServerAddr = 4;
		public static readonly int eVMP_ReqLoginVoiceMesageServer = 5;
		public static readonly int eVMP_RtnLoginVoiceMesageServer = 6;
		public static readonly int eVMP_ReqUploadVoiceMessage = 7;
		public static readonly int eVMP_RtnUploadVoiceMessage = 8;
		public static readonly int eVMP_ReqDownLoadVoiceMessage = 9;
		public static readonly int eVMP_RtnDownLoadVoiceMessage = 10;
		public static readonly int eVmp_ReqUserVerifyVoiceMessage = 11;
		public static readonly int eVmp_RtnUserVerifyVoiceMessage = 12;
		
		public static readonly int SERVER_TYPE_UPLOAD = 1;
		public static readonly int SERVER_TYPE_DOWNLOAD = 2;
		
		public static readonly int connect_Server = 900;
		public static readonly int req_ServerAddress = 901;
		public static readonly int connect_VoiceServer = 902;
		public static readonly int upload_Voice = 903;
		public static readonly int download_Voice = 904;
		public static readonly int verify_Version = 905;
		public static readonly int eVMP_Max = 8192;
		public static readonly int VOLUME_INTERVAL = 100;
		public static readonly int CONNECT_TIMEOUT = 10000;
		
		public static float record_short_time = 2;
		public static float record_long_time = 10;

		/// <summary>
		/// Separate from SERVER_IP and SERVER_PORT; setServerAddress does not touch voiceIp or
		/// voicePort.
		/// </summary>
		public static string voiceIp;

		public static int voicePort;

		public static void setServerAddress(string ip, int port) {
			VoiceMessageParam.SERVER_IP = ip;
			VoiceMessageParam.SERVER_PORT = port;
		}
	}

}
