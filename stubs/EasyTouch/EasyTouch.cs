// Stand-in for EasyTouch (touch gesture library): the component with its static gesture events and
// settings, Gesture and BaseFinger. No touches are read; SimulateSwipe raises a swipe.
// The types are in the global namespace (src's Finger.cs, DisableEasytouch.cs and GuideSectionManager.cs
// name them without a using); the namespace is declared for ScrollPanels.cs's using.
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
}

/// <summary>The touch state of one finger.</summary>
public class BaseFinger
{
	public Vector2 startPosition;
	public Vector2 deltaPosition;
}

/// <summary>The gesture handed to the event handlers.</summary>
public class Gesture : BaseFinger
{
	public EasyTouch.SwipeDirection swipe;
}

public class EasyTouch : MonoBehaviour
{
	/// <summary>Only named as a field type by src.</summary>
	public enum GestureType
	{
	}

	public enum SwipeDirection
	{
		Left,
		Right
	}

	public delegate void SwipeStartHandler(Gesture gesture);
	public delegate void SwipeHandler(Gesture gesture);
	public delegate void SwipeEndHandler(Gesture gesture);
	public delegate void TouchUpHandler(Gesture gesture);

	public static event SwipeStartHandler On_SwipeStart;
	public static event SwipeHandler On_Swipe;
	public static event SwipeEndHandler On_SwipeEnd;
	public static event TouchUpHandler On_TouchUp;

	public static EasyTouch instance;

	private bool enable = true;

	private void Awake()
	{
		instance = this;
	}

	public static void SetEnabled(bool enable)
	{
		if (instance != null)
			instance.enable = enable;
	}

	public static bool GetEnabled()
	{
		return instance != null && instance.enable;
	}

	// Touch-reading settings: accepted; the stand-in reads no touches.
	public static void SetEnableAutoSelect(bool enable)
	{
	}

	public static void SetEnable2FingersGesture(bool enable)
	{
	}

	public static void SetUICompatibily(bool value)
	{
	}

	public static void SetStationaryTolerance(float tolerance)
	{
	}

	/// <summary>
	/// Stand-in only: one finger swipes 300 px from the screen centre in dir (Left: towards -x), raising
	/// On_SwipeStart, On_Swipe, On_SwipeEnd and On_TouchUp. Nothing is raised without an enabled, active instance.
	/// </summary>
	public static void SimulateSwipe(SwipeDirection dir)
	{
		if (instance == null || !instance.enable || !instance.enabled || !instance.gameObject.activeInHierarchy)
			return;
		Gesture gesture = new Gesture();
		gesture.startPosition = new Vector2(Screen.width / 2f, Screen.height / 2f);
		gesture.deltaPosition = new Vector2(dir == SwipeDirection.Left ? -300f : 300f, 0f);
		gesture.swipe = dir;
		if (On_SwipeStart != null)
			On_SwipeStart(gesture);
		if (On_Swipe != null)
			On_Swipe(gesture);
		if (On_SwipeEnd != null)
			On_SwipeEnd(gesture);
		if (On_TouchUp != null)
			On_TouchUp(gesture);
	}
}
