// Stand-in for the Wwise sound engine (AkSoundEngine, AkEvent): calls are accepted and the event names
// logged; nothing is heard.
using UnityEngine;

public class AkSoundEngine
{
	public static void PostEvent(string eventName, GameObject gameObject)
	{
		Debug.Log("Wwise PostEvent " + eventName + " on " + gameObject.name);
	}

	public static void Suspend()
	{
		Debug.Log("Wwise Suspend");
	}

	public static void WakeupFromSuspend()
	{
		Debug.Log("Wwise WakeupFromSuspend");
	}
}

/// <summary>A sound event placed on an object; its event is named after that object.</summary>
public class AkEvent : MonoBehaviour
{
	/// <summary>Post on the object given to HandleEvent instead of this one.</summary>
	public bool useOtherObject;

	public void HandleEvent(GameObject in_gameObject)
	{
		AkSoundEngine.PostEvent(gameObject.name, useOtherObject ? in_gameObject : gameObject);
	}
}
