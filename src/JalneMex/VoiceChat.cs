/*
 * Binds a fixed table of static Java methods and exposes each one as a static C# wrapper that
 * packs its arguments into a jvalue array and calls the bound method. Create turns the Java class
 * into a global reference, caches the current Unity activity, and fills a dictionary keyed by
 * method enum. Every wrapper looks its method up in that dictionary, so a call made before Create
 * or after Destroy only logs a message and returns a default. The Java strings and listener
 * proxies a wrapper creates are local references, and it deletes them as soon as the call returns;
 * the activity context is passed in without being freed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace JalneMex {
	/// <summary>
	/// Static JNI bridge to the Java class com/dalvetra/voicechat/vcinterface/VoiceChatInterface.
	/// Call Create once before any other member; until then the method dictionary is empty, so
	/// every wrapper logs a failure and returns its default (false, 0 or null).
	/// </summary>
	public class VoiceChat {
		private static List<JavaMethodInfo> _methodInfoList = new List<JavaMethodInfo>()
		{
			new JavaMethodInfo("initWithGameId",
				Method_Enum.initWithGameId_Context_int_int_int_String_String,
				typeof(bool),
				//(Landroid/content/Context;IIILjava/lang/String;Ljava/lang/String;)Z
				"(Landroid/content/Context;IIILjava/lang/String;Ljava/lang/String;)Z"
			),

			new JavaMethodInfo("setAudioStreamType",
				Method_Enum.setAudioStreamType_int,
				typeof(void),
				//(I)V
				"(I)V"
			),

			new JavaMethodInfo("getAppName",
				Method_Enum.getAppName,
				typeof(string),
				//()Ljava/lang/String;
				"()Ljava/lang/String;"
			),
				
			new JavaMethodInfo("getAppVersion",
				Method_Enum.getAppVersion,
				typeof(string),
				//()Ljava/lang/String;
				"()Ljava/lang/String;"
			),

			new JavaMethodInfo("systemGC",
				Method_Enum.systemGC,
				typeof(void),
				//()V
				"()V"
			),
				
			new JavaMethodInfo("setVoice2Word",
				Method_Enum.setVoice2Word_boolean_String,
				typeof(void),
				//(ZLjava/lang/String;)V
				"(ZLjava/lang/String;)V"
			),
				
			new JavaMethodInfo("isVoice2WordOpen",
				Method_Enum.isVoice2WordOpen,
				typeof(bool),
				//()Z
				"()Z"
			),

			new JavaMethodInfo("setLogDebug",
				Method_Enum.setLogDebug_boolean,
				typeof(void),
				//(Z)V
				"(Z)V"
			),
				
			new JavaMethodInfo("setServerAddress",
				Method_Enum.setServerAddress_String_int,
				typeof(void),
				//(Ljava/lang/String;I)V
				"(Ljava/lang/String;I)V"
			),

			new JavaMethodInfo("setSocketReadTimeOut",
				Method_Enum.setSocketReadTimeOut_int,
				typeof(void),
				//(I)V
				"(I)V"
			),
				
			new JavaMethodInfo("setPlayVolume",
				Method_Enum.setPlayVolume_float,
				typeof(void),
				//(F)V
				"(F)V"
			),
				
			new JavaMethodInfo("setChannelVolume",
				Method_Enum.setChannelVolume_float_float,
				typeof(void),
				//(FF)V
				"(FF)V"
			),

			new JavaMethodInfo("setRecordMaxTime",
				Method_Enum.setRecordMaxTime_float,
				typeof(void),
				//(F)V
				"(F)V"
			),
				
			new JavaMethodInfo("setRecordMinTime",
				Method_Enum.setRecordMinTime_float,
				typeof(void),
				//(F)V
				"(F)V"
			),
				
			new JavaMethodInfo("setRecordSolo",
				Method_Enum.setRecordSolo_boolean,
				typeof(void),
				//(Z)V
				"(Z)V"
			),
				
			new JavaMethodInfo("beginRecordingOnMoreThan10s",
				Method_Enum.beginRecordingOnMoreThan10s_TimeOutCallBackListsener_VolumeCallBackListener,
				typeof(int),
				//(Lcom/dalvetra/voicechat/callback/TimeOutCallBackListsener;Lcom/dalvetra/voicechat/callback/VolumeCallBackListener;)I
				"(Lcom/dalvetra/voicechat/callback/TimeOutCallBackListsener;Lcom/dalvetra/voicechat/callback/VolumeCallBackListener;)I"
			),
				
			new JavaMethodInfo("stopAudioOnCompletion",
				Method_Enum.stopAudioOnCompletion_StopCallBackListener,
				typeof(int),
				//(Lcom/dalvetra/voicechat/callback/StopCallBackListener;)I
				"(Lcom/dalvetra/voicechat/callback/StopCallBackListener;)I"
			),

			new JavaMethodInfo("sendAudioOnCompletion",
				Method_Enum.sendAudioOnCompletion_SendCallBackListener,
				typeof(int),
				//(Lcom/dalvetra/voicechat/callback/SendCallBackListener;)I
				"(Lcom/dalvetra/voicechat/callback/SendCallBackListener;)I"
			),
				
			new JavaMethodInfo("cancelRecordingOnCompletion",
				Method_Enum.cancelRecordingOnCompletion,
				typeof(int),
				//()I
				"()I"
			),
				
			new JavaMethodInfo("getVoiceNameByID",
				Method_Enum.getVoiceNameByID_long,
				typeof(string),
				//(J)Ljava/lang/String;
				"(J)Ljava/lang/String;"
			),
				
			new JavaMethodInfo("isVoiceFileExist",
				Method_Enum.isVoiceFileExist_long,
				typeof(bool),
				//(J)Z
				"(J)Z"
			),
				
			new JavaMethodInfo("deleteVoiceFileByID",
				Method_Enum.deleteVoiceFileByID_long,
				typeof(bool),
				//(J)Z
				"(J)Z"
			),
				
			new JavaMethodInfo("downloadVoiceFile",
				Method_Enum.downloadVoiceFile_long_DownloadCallBackListener,
				typeof(int),
				//(JLcom/dalvetra/voicechat/callback/DownloadCallBackListener;)I
				"(JLcom/dalvetra/voicechat/callback/DownloadCallBackListener;)I"
			),
				
			new JavaMethodInfo("setPlayCallBackListener",
				Method_Enum.setPlayCallBackListener_PlayCallBackListener,
				typeof(void),
				//(Lcom/dalvetra/voicechat/callback/PlayCallBackListener;)V
				"(Lcom/dalvetra/voicechat/callback/PlayCallBackListener;)V"
			),
				
			new JavaMethodInfo("getCurrentPlayPosition",
				Method_Enum.getCurrentPlayPosition,
				typeof(int),
				//()I
				"()I"
			),
				
			new JavaMethodInfo("playAudio",
				Method_Enum.playAudio_long,
				typeof(int),
				//(J)I
				"(J)I"
			),
				
			new JavaMethodInfo("playAudio",
				Method_Enum.playAudio_long_PlayCallBackListener,
				typeof(int),
				//(JLcom/dalvetra/voicechat/callback/PlayCallBackListener;)I
				"(JLcom/dalvetra/voicechat/callback/PlayCallBackListener;)I"
			),
				
			new JavaMethodInfo("convertVoice2Word",
				Method_Enum.convertVoice2Word_long_VoiceToWordCallBackListener,
				typeof(int),
				//(JLcom/dalvetra/voicechat/callback/VoiceToWordCallBackListener;)I
				"(JLcom/dalvetra/voicechat/callback/VoiceToWordCallBackListener;)I"
			),
				
			new JavaMethodInfo("getAudioSpeakerOn",
				Method_Enum.getAudioSpeakerOn,
				typeof(bool),
				//()Z
				"()Z"
			),
				
			new JavaMethodInfo("setAudioSpeakerOn",
				Method_Enum.setAudioSpeakerOn_boolean,
				typeof(void),
				//(Z)V
				"(Z)V"
			),

			new JavaMethodInfo("isAudioPause",
				Method_Enum.isAudioPause,
				typeof(bool),
				//()Z
				"()Z"
			),
				
			new JavaMethodInfo("isAudioPlaying",
				Method_Enum.isAudioPlaying,
				typeof(bool),
				//()Z
				"()Z"
			),

			new JavaMethodInfo("resumeAudioPlay",
				Method_Enum.resumeAudioPlay,
				typeof(void),
				//()V
				"()V"
			),
				
			new JavaMethodInfo("pauseAudioPlay",
				Method_Enum.pauseAudioPlay,
				typeof(void),
				//()V
				"()V"
			),
				
			new JavaMethodInfo("stopAudioPlay",
				Method_Enum.stopAudioPlay,
				typeof(void),
				//()V
				"()V"
			),
				
			new JavaMethodInfo("clearAllAudioFile",
				Method_Enum.clearAllAudioFile,
				typeof(void),
				//()V
				"()V"
			),	
			
			new JavaMethodInfo("setVoiceLanguage",
				Method_Enum.setVoiceLanguage,
				typeof(void),
				//(Ljava/lang/String;)V
				"(Ljava/lang/String;)V"
			)
		};
	
		/// <summary>
		/// Global reference to the class FindClass finds in Create; every JniStaticMethod is built on
		/// it, so it is kept until Destroy.
		/// </summary>
		private static IntPtr _voiceChatJavaClassPtr;
		/// <summary>
		/// Unity's player class wrapper, kept so that Create can read currentActivity from it and
		/// Destroy can dispose it.
		/// </summary>
		private	static AndroidJavaClass _activityClass;
		/// <summary>
		/// The activity read once in Create; initWithGameId passes its raw object as the Java
		/// Context argument.
		/// </summary>
		private	static AndroidJavaObject _activityContext;

		/// <summary>
		/// Filled by Create and cleared by Destroy. Each wrapper looks up its method here.
		/// </summary>
		private static Dictionary<Method_Enum, JniStaticMethod> _jniMethodDict = new Dictionary<Method_Enum, JniStaticMethod>();

		/// <summary>
		/// Must run before any wrapper, and like any AndroidJNI call it needs a thread attached to
		/// the Java VM. It builds one JniStaticMethod per table entry, all on the same global class
		/// reference. If Create runs again without Destroy, the old dictionary entries stay in
		/// place, each key only logs the duplicate message, and the class pointer field is
		/// overwritten by a new global reference.
		/// </summary>
		public static void Create () {
			// FindClass takes the slash-separated JNI class name and returns a local reference.
			IntPtr classPtr = AndroidJNI.FindClass ("com/dalvetra/voicechat/vcinterface/VoiceChatInterface");
			// A local reference is only valid until the current native frame returns, so a global
			// reference is made to keep the class usable by later wrapper calls.
			_voiceChatJavaClassPtr = AndroidJNI.NewGlobalRef (classPtr);
			// The local reference is no longer needed once the global one exists.
			AndroidJNI.DeleteLocalRef (classPtr);
	
			// UnityPlayer's static currentActivity field gives the Android activity, which serves
			// as the Context for initWithGameId.
			_activityClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
			_activityContext = _activityClass.GetStatic<AndroidJavaObject> ("currentActivity");
			
			// Table order matters only when a key repeats: the first entry with a given enum is
			// the one kept.
			for(int i = 0; i < _methodInfoList.Count; ++ i)
			{
				JavaMethodInfo methodInfo = _methodInfoList[i];
				Debug.Log("Getting Method:" + methodInfo._methodName + " " + methodInfo._signature);
				// The method is bound on the global class reference, so the binding stays usable
				// until Destroy releases that reference.
				JniStaticMethod jniMethod = new JniStaticMethod(_voiceChatJavaClassPtr, methodInfo._methodName, methodInfo._signature, methodInfo._type);
				// The table uses a different enum name for each entry. The else branch only logs,
				// leaving the first binding for that key in place.
				if (!_jniMethodDict.ContainsKey(methodInfo._methodEnum))
				{
					_jniMethodDict.Add(methodInfo._methodEnum, jniMethod);
				}
				else
				{
					Debug.Log("jni Dict already exist key " + methodInfo._methodEnum.ToString() + " with method name " + methodInfo._methodName);
				}
			}
		}
		
		/// <summary>
		/// Releases the class reference and the activity class wrapper and clears the method
		/// dictionary, so wrappers called after this fail until Create binds them again.
		/// </summary>
		public static void Destroy() {
			// Cleared before the class reference is released, so no entry remains that was built
			// on the released reference; afterwards every wrapper takes its failure branch.
			_jniMethodDict.Clear ();
			// Balances the NewGlobalRef made in Create.
			AndroidJNI.DeleteGlobalRef (_voiceChatJavaClassPtr);
			_activityClass.Dispose ();
		}

		//<summary>
		//初始化 
		//@param GID
		//@param ZID
		//@param UID
		//@param clientName 客户端名字，比如：wechat_android_
		//@param clientVer 客户端版本：1.0
		//@return
		//</summary>
		public static bool initWithGameId(int GID, int ZID, int UID, String clientName, String clientVer) {
			JniStaticMethod jniMethod;
			// The enum key, not the Java name, selects the binding; here it picks the six-argument
			// descriptor.
			bool success = _jniMethodDict.TryGetValue(Method_Enum.initWithGameId_Context_int_int_int_String_String, out jniMethod);
			if (success)
			{
				jvalue[] arguments = null;
				// Six slots in descriptor order: Context, three ints, then two strings. Putting a
				// value in the wrong index or the wrong union field (.l versus .i) would pass
				// garbage to Java.
				arguments = new jvalue[6];
				// GetRawObject returns the handle owned by _activityContext, so unlike the two
				// strings it is not deleted after the call.
				arguments[0].l = _activityContext.GetRawObject();
				arguments[1].i = GID;
				arguments[2].i = ZID;
				arguments[3].i = UID;
				// NewStringUTF makes a new local reference for each string, and both are released
				// after the call.
				arguments[4].l = AndroidJNI.NewStringUTF(clientName);
				arguments[5].l = AndroidJNI.NewStringUTF(clientVer);

				// The cast matches typeof(bool) in the table. A false here from Java and a false
				// from the failure branch look the same to the caller.
				bool returnVal = (bool)jniMethod.Call(arguments);
				//Free the memory allocated for the strings.
				AndroidJNI.DeleteLocalRef (arguments[4].l);
				AndroidJNI.DeleteLocalRef (arguments[5].l);
				return returnVal;
			}
			else
			{
				Debug.Log("_jniMethodDict get method initWithGameId failed!");
				return false;
			}
		}

		//<summary>
		//Sets the audio stream type.设置播放声音通道，播放之前设置 
		//</summary>
		//<param name="streamType">Stream type.</param>
		public static void setAudioStreamType(int streamType) {
			JniStaticMethod jniMethod;
			bool success = _jniMethodDict.TryGetValue(Method_Enum.setAudioStreamType_int, out jniMethod);
			if (success)
			{
				jvalue[] arguments = null;
				arguments = new jvalue[1];
				// The int goes in the .i field to match the "(I)V" descriptor.
				arguments[0].i = streamType;
				jniMethod.Call(arguments);
			}
			else
			{
				Debug.Log("_jniMethodDict get method setAudioStreamType failed!");
			}
		}

		// <summary>
		//获取app名 
		//@return
		//</summary>
		public static string getAppName() {
			JniStaticMethod jniMethod;
			bool success = _jniMethodDict.TryGetValue(Method_Enum.getAppName, out jniMethod);
			if (success)
			{
				jvalue[] arguments = null;
				// The "()Ljava/lang/String;" descriptor takes no arguments, and the one-element
				// array is passed with its default content.
				arguments = new jvalue[1];
				// The cast relies on the table entry's typeof(string). The failure branch returns
				// null, so callers must treat null as a possible result.
				return (string)jniMethod.Call(arguments);
			}
			else
			{
				Debug.Log("_jniMethodDict get method getAppName failed!");
				return null;
			}
		}

		//<summary>
		//获取app版本 
		//@return
		//</summary>
		public static string getAppVersion() {
			JniStaticMethod jniMethod;
			bool success = _jniMethodDict.TryGetValue(Method_Enum.getAppVersion, out jniMethod);
			if (success)
			{
				jvalue[] arguments = null;
				arguments = new jvalue[1];
				// Same pattern as getAppName: no arguments, and the result is cast to string.
				return (string)jniMethod.Call(arguments);
			}
			else
			{
				Debug.Log("_jniMethodDict get method getAppVersion failed!");
				return null;
			}
		}

		//<summary>
		//强行去回收垃圾内存，程序卡死在上传下载的时候强行调用 
		//</summary>
		public static void systemGC() {
			JniStaticMethod jniMethod;
			bool success = _jniMethodDict.TryGetValue(Method_Enum.systemGC, out jniMethod);
			if (success)
			{
				jvalue[] arguments = null;
				arguments = new jvalue[1];
				// The method returns void, so the result of Call is discarded.
				jniMethod.Call(arguments);
			}
			else
			{
				Debug.Log("_jniMethodDict get method systemGC failed!");
			}
		}
	

		//<summary>
		//开启语音转文字功能
		//isOpen:标识开启转换功能，一般第一次语音聊天时开启
		//strappid：传入10位的讯飞id，可以去官网申请，如果为空，那么使用sdk自带的讯飞id（传入本游戏的）,
		//默认没有传入，会使用sdk自带的讯飞id，如果第一次在语音聊天之前开启转换，那么请调用这个方法传入自己的讯飞id
		//</summary>
		//<param name="isOpen"></param>
		//<param name="strappid"></param>
		public static void setVoice2Word(bool isOpen, String strappid) {
			JniStaticMethod jniMethod;
			bool success = _jniMethodDict.TryGetValue(Method_Enum.setVoice2Word_boolean_String, out jniMethod);
			if (success)
			{
				jvalue[] arguments = null;
				arguments = new jvalue[2];
				// A boolean goes in the .z field, matching the leading Z of
				// "(ZLjava/lang/String;)V".
				arguments[0].z = isOpen;
				arguments[1].l = AndroidJNI.NewStringUTF(strappid);
				jniMethod.Call(arguments);
				// Only slot 1 holds a reference that needs freeing; the boolean in slot 0 is a
				// plain value.
				AndroidJNI.DeleteLocalRef (arguments[1].l);
			}
			else
			{
				Debug.Log("_jniMethodDict get method setVoice2Word failed!");
			}
		}

		//<summary>
		//语音转文字功能是否开启
		//@return
		//</summary>
		public static bool getVoice2WordIsOpen() {
			JniStaticMethod jniMethod;
			// The C# method name differs from the Java one: this key binds the Java method
			// isVoice2WordOpen.
			bool success = _jniMethodDict.TryGetValue(Method_Enum.isVoice2WordOpen, out jniMethod);
			if (success)
			{
				jvalue[] arguments = null;
				arguments = new jvalue[1];
				return (bool)jniMethod.Call(arguments);
			}
			else
			{
				Debug.Log("_jniMethodDict get method getVoice2WordIsOpen failed!");
				return false;
			}
		}

		//<summary>
		//设置SDK打印log，发布的时候设置为：false
		//@param flag
		//</summary>
		public static void setLogDebug(bool flag) {
			JniStaticMethod jniMethod;
			bool success = _jniMethodDict.TryGetValue(Method_Enum.setLogDebug_boolean, out jniMethod);
			if (success)
			{
				jvalue[] arguments = null;
				arguments = new jvalue[1];
				// The flag is forwarded unchanged.
				arguments[0].z = flag;
				jniMethod.Call(arguments);
			}
			else
			{
				Debug.Log("_jniMethodDict get method setLogDebug failed!");
			}
		}

		//<summary>
		//设置服务器地址
		//@param ip
		//@param port
		//</summary>
		public static void setServerAddress(String ip, int port) {
			// Forwards the address only to Java. It does not change VoiceMessageParam.SERVER_IP or
			// SERVER_PORT, which have their own setter.
			JniStaticMethod jniMethod;
			bool success = _jniMethodDict.TryGetValue(Method_Enum.setServerAddress_String_int, out jniMethod);
			if (success)
			{
				jvalue[] arguments = null;
				arguments = new jvalue[2];
				// The string comes first and the int second, matching "(Ljava/lang/String;I)V";
				// only slot 0 holds a reference to free afterwards.
				arguments[0].l = AndroidJNI.NewStringUTF(ip);
				arguments[1].i = port;
				jniMethod.Call(arguments);
				AndroidJNI.DeleteLocalRef (arguments[0].l);
			}
			else
			{
				Debug.Log("_jniMethodDict get method setServerAddress failed!");
			}
		}

		//<summary>
		//设置socket读取服务器信息的时间，单位：毫秒，默认10s
		//@param milliseconds
		//</summary>
		public static void setSocketReadTimeOut(int milliseconds) {
			JniStaticMethod jniMethod;
			bool success = _jniMethodDict.TryGetValue(Method_Enum.setSocketReadTimeOut_int, out jniMethod);
			if (success)
			{
				jvalue[] arguments = null;
				arguments = new jvalue[1];
				// The value is passed through in milliseconds, so ten seconds is passed as 10000.
				arguments[0].i = milliseconds;
				jniMethod.Call(arguments);
			}
			else
			{
				Debug.Log("_jniMethodDict get method setSocketReadTimeOut failed!");
			}
		}

		//<summary>
		//设置播放音量0.0~1.0f
		//@param volume
		//</summary>
		public static void setPlayVolume(float volume) {
			JniStaticMethod jniMethod;
			bool success = _jniMethodDict.TryGetValue(Method_Enum.setPlayVolume_float, out jniMethod);
			if (success)
			{
				jvalue[] arguments = null;
				arguments = new jvalue[1];
				// The float goes through .f with no clamping here, so keeping it in 0.0 to 1.0 is
				// up to the caller.
				arguments[0].f = volume;
				jniMethod.Call(arguments);
			}
			else
			{
				Debug.Log("_jniMethodDict get method setPlayVolume failed!");
			}
		}

		//<summary>
		//左右声道设置，0.0~1.0f
		//@param left
		//@param right
		//</summary>
		public static void setChannelVolume(float left, float right) {
			JniStaticMethod jniMethod;
			bool success = _jniMethodDict.TryGetValue(Method_Enum.setChannelVolume_float_float, out jniMethod);
			if (success)
			{
				jvalue[] arguments = null;
				arguments = new jvalue[2];
				// Left goes first and right second, matching the order of the two F letters in
				// "(FF)V".
				arguments[0].f = left;
				arguments[1].f = right;
				jniMethod.Call(arguments);
			}
			else
			{
				Debug.Log("_jniMethodDict get method setChannelVolume failed!");
			}
		}

		//<summary>
		//设置最长录音时间，还意味着可以多长时间可以往服务器上传语音，默认10秒
		//@param maxtime
		//</summary>
		public static void setRecordMaxTime(float maxtime) {
			JniStaticMethod jniMethod;
			bool success = _jniMethodDict.TryGetValue(Method_Enum.setRecordMaxTime_float, out jniMethod);
			if (success)
			{
				jvalue[] arguments = null;
				arguments = new jvalue[1];
				// Not checked against the value given to setRecordMinTime; any float is forwarded.
				arguments[0].f = maxtime;
				jniMethod.Call(arguments);
			}
			else
			{
				Debug.Log("_jniMethodDict get method setRecordMaxTime failed!");
			}
		}

		//<summary>
		//设置最短录音时间
		//@param mintime
		//</summary>
		public static void setRecordMinTime(float mintime) {
			JniStaticMethod jniMethod;
			bool success = _jniMethodDict.TryGetValue(Method_Enum.setRecordMinTime_float, out jniMethod);
			if (success)
			{
				jvalue[] arguments = null;
				arguments = new jvalue[1];
				// Forwarded without checks, like setRecordMaxTime.
				arguments[0].f = mintime;
				jniMethod.Call(arguments);
			}
			else
			{
				Debug.Log("_jniMethodDict get method setRecordMinTime failed!");
			}
		}

		//<summary>
		//录音的是Solo版本，不用考虑是否与播放语音冲突（游戏避免语音与言同文），一下情况：
		//true:游戏不播放语音
		//false:播放语音文件
		//@param flag
		//</summary>
		public static void setRecordSolo(bool flag) {
			JniStaticMethod jniMethod;
			bool success = _jniMethodDict.TryGetValue(Method_Enum.setRecordSolo_boolean, out jniMethod);
			if (success)
			{
				jvalue[] arguments = null;
				arguments = new jvalue[1];
				// The flag is forwarded unchanged as a JNI boolean.
				arguments[0].z = flag;
				jniMethod.Call(arguments);
			}
			else
			{
				Debug.Log("_jniMethodDict get method setRecordSolo failed!");
			}
		}

		//<summary>
		//开始录音，时间>10s的录音方法，时间回调获取当前录音时间，音量回调获取当前声音大小
		//@param timeListener
		//@param volumeListener
		//@return
		//</summary>
		public static int beginRecordingOnMoreThan10s(TimeOutCallBackListsener timeListener, VolumeCallBackListener volumeListener) {
			JniStaticMethod jniMethod;
			bool success = _jniMethodDict.TryGetValue(Method_Enum.beginRecordingOnMoreThan10s_TimeOutCallBackListsener_VolumeCallBackListener, out jniMethod);
			if (success)
			{
				jvalue[] arguments = null;
				arguments = new jvalue[2];
				// Each listener becomes a Java proxy object through
				// AndroidJNIHelper.CreateJavaProxy, which hands back a local reference placed in
				// an object slot.
				arguments[0].l = AndroidJNIHelper.CreateJavaProxy (timeListener);
				arguments[1].l = AndroidJNIHelper.CreateJavaProxy (volumeListener);
				// The int result is passed back as is. The failure branch also returns 0, so a 0
				// alone does not show whether the method was bound.
				int returnVal = (int)jniMethod.Call(arguments);
				// Only the local handles to the two proxies are released here; the C# listener
				// objects are not touched.
				AndroidJNI.DeleteLocalRef (arguments[0].l);
				AndroidJNI.DeleteLocalRef (arguments[1].l);
				return returnVal;
			}
			else
			{
				Debug.Log("_jniMethodDict get method beginRecordingOnMoreThan10s failed!");
				return 0;
			}
		}

		//<summary>
		//停止录音，存储到本地，stopListener停止录音回调
		//@param stopListener
		//@return
		//</summary>
		public static int stopAudioOnCompletion(StopCallBackListener stopListener) {
			JniStaticMethod jniMethod;
			bool success = _jniMethodDict.TryGetValue(Method_Enum.stopAudioOnCompletion_StopCallBackListener, out jniMethod);
			if (success)
			{
				jvalue[] arguments = null;
				arguments = new jvalue[1];
				// The proxy fills the single object slot of the "(L...StopCallBackListener;)I"
				// descriptor.
				arguments[0].l = AndroidJNIHelper.CreateJavaProxy (stopListener);
				int returnVal = (int)jniMethod.Call(arguments);
				// The proxy's local handle is freed once the call has returned.
				AndroidJNI.DeleteLocalRef (arguments[0].l);
				return returnVal;
			}
			else
			{
				Debug.Log("_jniMethodDict get method stopAudioOnCompletion failed!");
				return 0;
			}
		}

		//<summary>
		//停止录音并发送至服务器，listener发送录音的回调
		//@param listener
		//@return
		//</summary>
		public static int sendAudioOnCompletion(SendCallBackListener listener) {
			JniStaticMethod jniMethod;
			bool success = _jniMethodDict.TryGetValue(Method_Enum.sendAudioOnCompletion_SendCallBackListener, out jniMethod);
			if (success)
			{
				jvalue[] arguments = null;
				arguments = new jvalue[1];
				// Same proxy pattern as stopAudioOnCompletion, with the send listener in slot 0.
				arguments[0].l = AndroidJNIHelper.CreateJavaProxy (listener);
				int returnVal = (int)jniMethod.Call(arguments);
				AndroidJNI.DeleteLocalRef (arguments[0].l);
				return returnVal;
			}
			else
			{
				Debug.Log("_jniMethodDict get method sendAudioOnCompletion failed!");
				return 0;
			}
		}

		//<summary>
		//录音过程中滑出控制区域，取消发送！
		//@return
		//</summary>
		public static int cancelRecordingOnCompletion() {
			JniStaticMethod jniMethod;
			bool success = _jniMethodDict.TryGetValue(Method_Enum.cancelRecordingOnCompletion, out jniMethod);
			if (success)
			{
				jvalue[] arguments = null;
				// No arguments are needed, and the failure branch's 0 cannot be told apart from a
				// 0 returned by Java.
				arguments = new jvalue[1];
				return (int)jniMethod.Call(arguments);
			}
			else
			{
				Debug.Log("_jniMethodDict get method cancelRecordingOnCompletion failed!");
				return 0;
			}
		}

		//<summary>
		//通过id获取Voice名字
		//@param id
		//@return
		//</summary>
		public static string getVoiceNameByID(long id) {
			JniStaticMethod jniMethod;
			bool success = _jniMethodDict.TryGetValue(Method_Enum.getVoiceNameByID_long, out jniMethod);
			if (success)
			{
				jvalue[] arguments = null;
				arguments = new jvalue[1];
				// The id goes in the 64-bit .j field, matching the J in "(J)Ljava/lang/String;".
				arguments[0].j = id;
				return (string)jniMethod.Call(arguments);
			}
			else
			{
				Debug.Log("_jniMethodDict get method getVoiceNameByID failed!");
				return null;
			}
		}

		//<summary>
		//此语音文件是否存在本地
		//@param id
		//@return
		//</summary>
		public static bool isVoiceFileExist(long id) {
			JniStaticMethod jniMethod;
			bool success = _jniMethodDict.TryGetValue(Method_Enum.isVoiceFileExist_long, out jniMethod);
			if (success)
			{
				jvalue[] arguments = null;
				arguments = new jvalue[1];
				arguments[0].j = id;
				// The same id layout as getVoiceNameByID; false is also the unbound result.
				return (bool)jniMethod.Call(arguments);
			}
			else
			{
				Debug.Log("_jniMethodDict get method isVoiceFileExist failed!");
				return false;
			}
		}

		//<summary>
		//通过id删除语音
		//@param id
		//@return
		//</summary>
		public static bool deleteVoiceFileByID(long id) {
			JniStaticMethod jniMethod;
			bool success = _jniMethodDict.TryGetValue(Method_Enum.deleteVoiceFileByID_long, out jniMethod);
			if (success)
			{
				jvalue[] arguments = null;
				arguments = new jvalue[1];
				arguments[0].j = id;
				// A false result covers both an unbound method and a false from Java.
				return (bool)jniMethod.Call(arguments);
			}
			else
			{
				Debug.Log("_jniMethodDict get method deleteVoiceFileByID failed!");
				return false;
			}
		}

		//<summary>
		//通过语音文件id，下载语音文件，进度通过DownloadCallBackListener回调
		//@param id
		//@param listener
		//@return
		//</summary>
		public static int downloadVoiceFile(long id, DownloadCallBackListener listener) {
			JniStaticMethod jniMethod;
			bool success = _jniMethodDict.TryGetValue(Method_Enum.downloadVoiceFile_long_DownloadCallBackListener, out jniMethod);
			if (success)
			{
				jvalue[] arguments = null;
				arguments = new jvalue[2];
				arguments[0].j = id;
				// The id is in slot 0 and the proxy in slot 1; only slot 1 is freed, because a
				// long is not a reference.
				arguments[1].l = AndroidJNIHelper.CreateJavaProxy (listener);
				int returnVal = (int)jniMethod.Call(arguments);
				AndroidJNI.DeleteLocalRef (arguments[1].l);
				return returnVal;
			}
			else
			{
				Debug.Log("_jniMethodDict get method downloadVoiceFile failed!");
				return 0;
			}
		}

		//<summary>
		//播放录音的监听器，是否播放完成
		//@param listener
		//</summary>
		public static void setPlayCallBackListener(PlayCallBackListener listener) {
			JniStaticMethod jniMethod;
			bool success = _jniMethodDict.TryGetValue(Method_Enum.setPlayCallBackListener_PlayCallBackListener, out jniMethod);
			if (success)
			{
				jvalue[] arguments = null;
				arguments = new jvalue[1];
				// The listener goes in as a proxy, and its local handle is freed right after the
				// call.
				arguments[0].l = AndroidJNIHelper.CreateJavaProxy (listener);
				jniMethod.Call(arguments);
				AndroidJNI.DeleteLocalRef (arguments[0].l);
			}
			else
			{
				Debug.Log("_jniMethodDict get method setPlayCallBackListener failed!");
			}
		}

		//<summary>
		//获取当前播放进度
		//@return
		//</summary>
		public static int getCurrentPlayPosition() {
			JniStaticMethod jniMethod;
			bool success = _jniMethodDict.TryGetValue(Method_Enum.getCurrentPlayPosition, out jniMethod);
			if (success)
			{
				jvalue[] arguments = null;
				arguments = new jvalue[1];
				// The int is returned without conversion; 0 is also the unbound result.
				return (int)jniMethod.Call(arguments);
			}
			else
			{
				Debug.Log("_jniMethodDict get method getCurrentPlayPosition failed!");
				return 0;
			}
		}

		//<summary>
		//播放语音文件方法
		//@param id
		//@return
		//</summary>
		public static int playAudio(long id) {
			JniStaticMethod jniMethod;
			// The playAudio_long key picks the "(J)I" overload; the other overload below uses its
			// own key and descriptor.
			bool success = _jniMethodDict.TryGetValue(Method_Enum.playAudio_long, out jniMethod);
			if (success)
			{
				jvalue[] arguments = null;
				arguments = new jvalue[1];
				arguments[0].j = id;
				return (int)jniMethod.Call(arguments);
			}
			else
			{
				Debug.Log("_jniMethodDict get method playAudio failed!");
				return 0;
			}
		}

		//<summary>
		//播放语音文件方法
		//@param id
		//@param listener
		//@return
		//</summary>
		public static int playAudio(long id, PlayCallBackListener listener) {
			JniStaticMethod jniMethod;
			// The playAudio_long_PlayCallBackListener key picks the overload that takes a
			// listener.
			bool success = _jniMethodDict.TryGetValue(Method_Enum.playAudio_long_PlayCallBackListener, out jniMethod);
			if (success)
			{
				jvalue[] arguments = null;
				arguments = new jvalue[2];
				arguments[0].j = id;
				arguments[1].l = AndroidJNIHelper.CreateJavaProxy (listener);
				int returnVal = (int)jniMethod.Call(arguments);
				AndroidJNI.DeleteLocalRef (arguments[1].l);
				return returnVal;
			}
			else
			{
				Debug.Log("_jniMethodDict get method playAudio failed!");
				return 0;
			}
		}

		//<summary>
		//@param id
		//@param listener
		//@return
		//</summary>
		public static int convertVoice2Word(long id, VoiceToWordCallBackListener listener) {
			JniStaticMethod jniMethod;
			bool success = _jniMethodDict.TryGetValue(Method_Enum.convertVoice2Word_long_VoiceToWordCallBackListener, out jniMethod);
			if (success)
			{
				jvalue[] arguments = null;
				arguments = new jvalue[2];
				arguments[0].j = id;
				// Same layout as downloadVoiceFile: the id in .j, and the proxy in slot 1, freed
				// after the call.
				arguments[1].l = AndroidJNIHelper.CreateJavaProxy (listener);
				int returnVal = (int)jniMethod.Call(arguments);
				AndroidJNI.DeleteLocalRef (arguments[1].l);
				return returnVal;
			}
			else
			{
				Debug.Log("_jniMethodDict get method convertVoice2Word failed!");
				return 0;
			}
		}

		//<summary>
		//判断是否正在通过扬声器放音
		//@return
		//</summary>
		public static bool getAudioSpeakerOn() {
			JniStaticMethod jniMethod;
			bool success = _jniMethodDict.TryGetValue(Method_Enum.getAudioSpeakerOn, out jniMethod);
			if (success)
			{
				jvalue[] arguments = null;
				arguments = new jvalue[1];
				// Returns false when unbound, which reads the same as the speaker being off.
				return (bool)jniMethod.Call(arguments);
			}
			else
			{
				Debug.Log("_jniMethodDict get method getAudioSpeakerOn failed!");
				return false;
			}
		}

		//<summary>
		//设置是否通过扬声器放音
		//（true:通过扬声器外音放音,false:通过听筒内音播放语音）
		//</summary>
		//<param name="on"></param>
		public static void setAudioSpeakerOn(bool on) {
			JniStaticMethod jniMethod;
			bool success = _jniMethodDict.TryGetValue(Method_Enum.setAudioSpeakerOn_boolean, out jniMethod);
			if (success)
			{
				jvalue[] arguments = null;
				arguments = new jvalue[1];
				// The flag is forwarded as the single Z argument.
				arguments[0].z = on;
				jniMethod.Call(arguments);
			}
			else
			{
				Debug.Log("_jniMethodDict get method setAudioSpeakerOn failed!");
			}
		}

		//<summary>
		//判断是否暂停正在播放语音文件
		//@return
		//</summary>
		public static bool isAudioPause() {
			JniStaticMethod jniMethod;
			bool success = _jniMethodDict.TryGetValue(Method_Enum.isAudioPause, out jniMethod);
			if (success)
			{
				jvalue[] arguments = null;
				arguments = new jvalue[1];
				// Returns false when unbound, which reads the same as not paused.
				return (bool)jniMethod.Call(arguments);
			}
			else
			{
				Debug.Log("_jniMethodDict get method isAudioPause failed!");
				return false;
			}
		}

		//<summary>
		//判断是否正在播放语音文件
		//@return
		//</summary>
		public static bool isAudioPlaying() {
			JniStaticMethod jniMethod;
			bool success = _jniMethodDict.TryGetValue(Method_Enum.isAudioPlaying, out jniMethod);
			if (success)
			{
				jvalue[] arguments = null;
				arguments = new jvalue[1];
				// Returns false when unbound, which reads the same as not playing.
				return (bool)jniMethod.Call(arguments);
			}
			else
			{
				Debug.Log("_jniMethodDict get method isAudioPlaying failed!");
				return false;
			}
		}

		//<summary>
		//继续播放语音文件
		//</summary>
		public static void resumeAudioPlay() {
			JniStaticMethod jniMethod;
			bool success = _jniMethodDict.TryGetValue(Method_Enum.resumeAudioPlay, out jniMethod);
			if (success)
			{
				jvalue[] arguments = null;
				arguments = new jvalue[1];
				// No arguments; the void result is ignored.
				jniMethod.Call(arguments);
			}
			else
			{
				Debug.Log("_jniMethodDict get method resumeAudioPlay failed!");
			}
		}

		//<summary>
		//暂停播放语音文件
		//</summary>
		public static void pauseAudioPlay() {
			JniStaticMethod jniMethod;
			bool success = _jniMethodDict.TryGetValue(Method_Enum.pauseAudioPlay, out jniMethod);
			if (success)
			{
				jvalue[] arguments = null;
				arguments = new jvalue[1];
				// No arguments; the void result is ignored.
				jniMethod.Call(arguments);
			}
			else
			{
				Debug.Log("_jniMethodDict get method pauseAudioPlay failed!");
			}
		}

		//<summary>
		//停止播放语音文件
		//</summary>
		public static void stopAudioPlay() {
			JniStaticMethod jniMethod;
			bool success = _jniMethodDict.TryGetValue(Method_Enum.stopAudioPlay, out jniMethod);
			if (success)
			{
				jvalue[] arguments = null;
				arguments = new jvalue[1];
				// No arguments; the void result is ignored.
				jniMethod.Call(arguments);
			}
			else
			{
				Debug.Log("_jniMethodDict get method stopAudioPlay failed!");
			}
		}

		//<summary>
		//清除本地历史缓存语音文件
		//</summary>
		public static void clearAllAudioFile() {
			JniStaticMethod jniMethod;
			bool success = _jniMethodDict.TryGetValue(Method_Enum.clearAllAudioFile, out jniMethod);
			if (success)
			{
				jvalue[] arguments = null;
				arguments = new jvalue[1];
				// No arguments; the void result is ignored.
				jniMethod.Call(arguments);
			}
			else
			{
				Debug.Log("_jniMethodDict get method clearAllAudioFile failed!");
			}
		}

		//<summary>
		//设置语言：暂时支持：语言 “zh_cn”，英语，粤语的设置可以修改常量Constant.LANGUAGE
		//</summary>
		//<param name="language"></param>
		public static void setVoiceLanguage(String language) {
			// Logged before the lookup, so the message appears even when the method is not bound.
			Debug.Log("setVoiceLanguage ............." + language);
			JniStaticMethod jniMethod;
			bool success = _jniMethodDict.TryGetValue(Method_Enum.setVoiceLanguage, out jniMethod);
			if (success)
			{
				jvalue[] arguments = null;
				arguments = new jvalue[1];
				// The language string becomes a local reference, which is freed once the call
				// returns.
				arguments[0].l = AndroidJNI.NewStringUTF(language);
				jniMethod.Call(arguments);
				AndroidJNI.DeleteLocalRef (arguments[0].l);
			}
			else
			{
				Debug.Log("_jniMethodDict get method setVoiceLanguage failed!");
			}
		}
	}
}
