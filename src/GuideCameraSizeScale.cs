/*
 * Guide step that, on entry, asks the camera controller to change its size to destSize over
 * duration; leaving does only the base cleanup, so the new size stays.
 */
using UnityEngine;


public class GuideCameraSizeScale : GuideBase
{
    #region public param
    public float destSize;
    public float duration = 0;
    #endregion

	// Use this for initialization
	void Start ()
    {
		
	}

    public override void onEnter()
    {
        base.onEnter();
        guideCameraSizeScale();
    }

    public void guideCameraSizeScale()
    {
        CameraController.instance.cameraSizeScale(destSize, duration);
	}

    public override void onLeave()
    {
        base.onLeave();
    }
	// Update is called once per frame
	void Update ()
    {
	
	}
	
}
