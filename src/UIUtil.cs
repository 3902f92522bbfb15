/*
 * Scales UI rectangles by the ratio of screen width to the canvas reference width, and rounds
 * floats to int.
 */
using UnityEngine;
using UnityEngine.UI;

public static class UIUtil
{
	public static float getReferenceResolutionScale ()
	{
		return (float) Screen.width / UIManager.instance.getUIRoot ().GetComponent<CanvasScaler> ().referenceResolution.x;
	}

	public static Rect scaleRect (this Rect rect)
	{
		float scale = getReferenceResolutionScale ();
		return new Rect (rect.xMin * scale, rect.yMin * scale, rect.width * scale, rect.height * scale);
	}

	public static int roundToInt (this float value)
	{
		// The cast truncates toward zero, and halves then round away from zero: 2.5 gives 3, -2.5
		// gives -3, -2.4 gives -2.
		int ivalue = (int) value;
		if (value >= 0) {
			if ((value - ivalue) >= 0.5f) {
				ivalue++;
			}
		} else {
			if ((value - ivalue) <= -0.5f) {
				ivalue--;
			}
		}

		return ivalue;
	}
}
