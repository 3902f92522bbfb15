// Stand-in for the Bugly crash-report SDK: each call is accepted and written as one log line; nothing is
// reported.
using UnityEngine;

public class BuglyAgent
{
	public static void ConfigDebugMode(bool enable)
	{
		Debug.Log("Bugly ConfigDebugMode " + enable);
	}

	public static void InitWithAppId(string appId)
	{
		Debug.Log("Bugly InitWithAppId " + appId);
	}

	public static void EnableExceptionHandler()
	{
		Debug.Log("Bugly EnableExceptionHandler");
	}
}
