// Stand-in for the AnySDK starter (InitAnySDK, the class the SDK ships to start its framework and plugins):
// there is nothing to start; the first call logs the channel.
using UnityEngine;

public class InitAnySDK
{
	private static InitAnySDK instance;

	public static InitAnySDK getInstance()
	{
		if (instance == null)
		{
			instance = new InitAnySDK();
			Debug.Log("AnySDK started, channel " + anysdk.AnySDK.getInstance().getChannelId());
		}
		return instance;
	}
}
