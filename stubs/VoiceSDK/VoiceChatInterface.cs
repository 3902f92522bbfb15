// Stand-in for the voice SDK's Java side on the phone (com.dalvetra.voicechat.vcinterface.VoiceChatInterface and
// the com.youan.voicechat.callback.* listeners it calls back), put on the phone behind the Android bridge
// stand-in at start. No microphone, speaker or voice server here: recording from beginRecordingOnMoreThan10s
// to stopAudioOnCompletion gives a silent clip as long as that hold (game time; under the minimum time the
// stop answers 207 and the clip is dropped, at the maximum time the time-out listener gets onTimeUp(206));
// sendAudioOnCompletion uploads it: the stand-in keeps it under the next id and answers onSend(401, {id,
// duration}); speech-to-text hears no words in a silent clip and answers its length, e.g. "(2.5s)";
// playAudio finds the clip by id and reports onStart, then onCompleted when its length has passed
// (onError(304) for an id it does not keep). Each step is written as one log line.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VoiceSDK
{
	public static class VoiceChatInterface
	{
		const string ClassName = "com.dalvetra.voicechat.vcinterface.VoiceChatInterface";
		const string BundleClass = "android.os.Bundle";

		static float minTime, maxTime = 10f;
		static float recordStart = -1f;
		static int recordSerial;
		static float stoppedClip = -1f;
		static long lastId;
		static readonly Dictionary<long, float> clips = new Dictionary<long, float>();
		static VoiceSDKTimer timer;

#pragma warning disable CA2255 // the stand-in puts itself on the phone when the game's assembly loads
		[System.Runtime.CompilerServices.ModuleInitializer]
#pragma warning restore CA2255
		internal static void Register()
		{
			AndroidJavaObject.RegisterClass(ClassName, Answer);
			AndroidJavaObject.RegisterClass(BundleClass, (self, member, args) =>
			{
				var values = (Dictionary<string, object>)self.value;
				if (member == "getLong" || member == "getFloat")
					return values.ContainsKey((string)args[0]) ? values[(string)args[0]] : 0;
				throw AndroidJavaObject.NoMember(BundleClass, member);
			});
		}

		static object Answer(AndroidJavaObject self, string member, object[] args)
		{
			switch (member)
			{
				case "initWithGameId":
					return true;
				case "setVoice2Word":
				case "setVoiceLanguage":
				case "setRecordSolo":
					return null;
				case "setRecordMinTime":
					minTime = (float)args[0];
					return null;
				case "setRecordMaxTime":
					maxTime = (float)args[0];
					return null;
				case "beginRecordingOnMoreThan10s":
					return begin((AndroidJavaProxy)args[0]);
				case "stopAudioOnCompletion":
					return stop((AndroidJavaProxy)args[0]);
				case "sendAudioOnCompletion":
					return send((AndroidJavaProxy)args[0]);
				case "convertVoice2Word":
					return toWords((long)args[0], (AndroidJavaProxy)args[1]);
				case "playAudio":
					return play((long)args[0], (AndroidJavaProxy)args[1]);
			}
			throw AndroidJavaObject.NoMember(ClassName, member);
		}

		static int begin(AndroidJavaProxy timeListener)
		{
			recordStart = Time.realtimeSinceStartup;
			stoppedClip = -1f;
			int serial = ++recordSerial;
			Debug.Log("VoiceSDK recording");
			Later(maxTime, () =>
			{
				if (recordStart >= 0f && serial == recordSerial)
					timeListener.Invoke("onTimeUp", new object[] { 206 });
			});
			return 201;
		}

		static int stop(AndroidJavaProxy stopListener)
		{
			if (recordStart < 0f)
				return 0;
			float length = Mathf.Min(Time.realtimeSinceStartup - recordStart, maxTime);
			recordStart = -1f;
			if (length < minTime)
			{
				Debug.Log("VoiceSDK recording too short: " + length.ToString("0.0") + " s");
				return 207;
			}
			stoppedClip = length;
			Debug.Log("VoiceSDK recorded a silent clip of " + length.ToString("0.0") + " s");
			stopListener.Invoke("totalTime", new object[] { length });
			return 204;
		}

		static int send(AndroidJavaProxy listener)
		{
			var values = new Dictionary<string, object>();
			int status = 405;
			if (stoppedClip >= 0f)
			{
				status = 401;
				values["id"] = ++lastId;
				values["duration"] = stoppedClip;
				clips[lastId] = stoppedClip;
				Debug.Log("VoiceSDK uploaded clip " + lastId + " (" + stoppedClip.ToString("0.0") + " s)");
				stoppedClip = -1f;
			}
			listener.Invoke("onSend", new object[] { status, AndroidJavaObject.Wrap(BundleClass, values) });
			return status;
		}

		static int toWords(long id, AndroidJavaProxy listener)
		{
			float length;
			if (clips.TryGetValue(id, out length))
				listener.Invoke("onSuccess", new object[] { id, "(" + length.ToString("0.0") + "s)" });
			else
				listener.Invoke("onError", new object[] { id, "no voice " + id });
			return 0;
		}

		static int play(long id, AndroidJavaProxy listener)
		{
			float length;
			if (!clips.TryGetValue(id, out length))
			{
				Debug.Log("VoiceSDK has no clip " + id);
				listener.Invoke("onError", new object[] { 304, 0 });
				return 304;
			}
			Debug.Log("VoiceSDK playing clip " + id + " (" + length.ToString("0.0") + " s)");
			listener.Invoke("onStart", new object[0]);
			Later(length, () =>
			{
				Debug.Log("VoiceSDK played clip " + id);
				listener.Invoke("onCompleted", new object[0]);
			});
			return 0;
		}

		static void Later(float seconds, System.Action action)
		{
			if (timer == null)
			{
				GameObject go = new GameObject("[VoiceSDK]");
				Object.DontDestroyOnLoad(go);
				timer = go.AddComponent<VoiceSDKTimer>();
			}
			timer.StartCoroutine(After(seconds, action));
		}

		static IEnumerator After(float seconds, System.Action action)
		{
			yield return new WaitForSecondsRealtime(seconds);
			action();
		}
	}

	internal sealed class VoiceSDKTimer : MonoBehaviour
	{
	}
}
