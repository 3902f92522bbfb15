// Stand-in for the AppsFlyer attribution SDK: each call is accepted and written as one log line; nothing
// is sent and no conversion data comes back.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AppsFlyer
{
	public static void init(string devKey)
	{
		Debug.Log("AppsFlyer init " + devKey);
	}

	public static void setAppID(string appID)
	{
		Debug.Log("AppsFlyer setAppID " + appID);
	}

	public static void loadConversionData(string callbackObject, string callbackMethod, string callbackFailedMethod)
	{
		Debug.Log("AppsFlyer loadConversionData " + callbackObject + " " + callbackMethod + " " + callbackFailedMethod);
	}

	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
		Debug.Log("AppsFlyer trackRichEvent " + eventName + " " + string.Join(", ", eventValues.Select(p => p.Key + "=" + p.Value)));
	}
}
