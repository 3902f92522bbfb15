// Stand-in for the AnySDK framework (anysdk): the channel query, and in-app purchase, which is not rebuilt:
// every purchase answers unpaid (the listener gets IAP_RESULT_FAIL) unless a test let the next one succeed.
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace anysdk
{
	public class AnySDK
	{
		private static AnySDK instance;

		public static AnySDK getInstance()
		{
			if (instance == null)
				instance = new AnySDK();
			return instance;
		}

		/// <summary>The channel of this build: a plain one (not the Google Play channel "600001").</summary>
		public string getChannelId()
		{
			return "000000";
		}
	}

	public enum AnySDKEnum
	{
		IAP_RESULT_SUCCESS,
		IAP_RESULT_FAIL,
		IAP_RESULT_CANCEL,
		IAP_RESULT_NETWORK_ERROR,
		IAP_RESULT_TIME_OUT,
		IAP_RESULT_REQUEST
	}

	public class AnySDKIAP
	{
		/// <summary>Stand-in only: a test sets this to let the next purchase succeed (it is cleared by that purchase).</summary>
		public static bool nextPaymentSucceeds;

		private static AnySDKIAP instance;
		private const string pluginId = "iap";
		private MonoBehaviour listener;
		private string listenerMethod;
		private string orderId = string.Empty;
		private int orderCount;

		public static AnySDKIAP getInstance()
		{
			if (instance == null)
				instance = new AnySDKIAP();
			return instance;
		}

		/// <summary>Results are given to the method of that name on the listener, with the result text.</summary>
		public void setListener(MonoBehaviour gameObject, string functionName)
		{
			listener = gameObject;
			listenerMethod = functionName;
		}

		public List<string> getPluginId()
		{
			return new List<string> { pluginId };
		}

		public string getOrderId(string pluginId)
		{
			return orderId;
		}

		public void resetPayState()
		{
		}

		/// <summary>
		/// Answers on the next frame with the text {"code": "&lt;AnySDKEnum&gt;", "msg": "&lt;json&gt;"}: FAIL, or
		/// SUCCESS with msg {"productId": Product_Id} when a test set nextPaymentSucceeds.
		/// </summary>
		public void payForProduct(Dictionary<string, string> info, string pluginId)
		{
			bool paid = nextPaymentSucceeds;
			nextPaymentSucceeds = false;
			string productId;
			info.TryGetValue("Product_Id", out productId);
			JsonData result = new JsonData();
			if (paid)
			{
				orderCount++;
				orderId = "order" + orderCount;
				JsonData msg = new JsonData();
				msg["productId"] = productId ?? string.Empty;
				result["code"] = ((int)AnySDKEnum.IAP_RESULT_SUCCESS).ToString();
				result["msg"] = msg.ToJson();
			}
			else
			{
				result["code"] = ((int)AnySDKEnum.IAP_RESULT_FAIL).ToString();
				result["msg"] = "{}";
			}
			Debug.Log("AnySDK payForProduct " + productId + ": " + (paid ? "paid (set by a test)" : "unpaid"));
			listener.StartCoroutine(answer(listener, listenerMethod, result.ToJson()));
		}

		private static IEnumerator answer(MonoBehaviour target, string method, string msg)
		{
			yield return null;
			target.gameObject.SendMessage(method, msg, SendMessageOptions.RequireReceiver);
		}
	}

	public static class AnySDKUtil
	{
		/// <summary>Reads a result text (a JSON object of strings) into its members.</summary>
		public static Dictionary<string, string> stringToDictionary(string text)
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();
			JsonData data = JsonMapper.ToObject(text);
			foreach (string key in data.Keys)
				dict[key] = (string)data[key];
			return dict;
		}
	}
}
