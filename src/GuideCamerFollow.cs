/*
 * Guide step that, on entry, finds a scene object by name and makes the camera follow it over the
 * configured duration with drag mode on; leaving clears the follow target and turns drag mode off.
 * A missing object leaves the camera untouched.
 */
using UnityEngine;
using KBEngine;

public class GuideCamerFollow : GuideBase
{
    #region public param
    public string followPerfabName;
    public float duration = 0;
    #endregion

	// Use this for initialization
    void Start()
    {
		
	}

    public override void onEnter()
    {
        base.onEnter();
        guideCameraFollow();
    }

    public void guideCameraFollow()
    {
        GameObject target = GameObject.Find(followPerfabName);
        if (target == null)
            return;
        CameraController.instance.dragMode = true;
        CameraController.instance.follow(target.transform, duration);
	}

    public override void onLeave()
    {
        base.onLeave();
        CameraController.instance.dragMode = false;
        CameraController.instance.follow(null, 0f);
    }
	// Update is called once per frame
	void Update ()
    {
	
	}
	
}
