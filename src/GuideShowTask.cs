/*
 * Tutorial step that turns TaskInfoMgr's guideShowTaskTips flag on at enter and off at leave. Each
 * change fires updateTaskTipInfo so listeners see the new value.
 */
using UnityEngine;
using KBEngine;

public class GuideShowTask : GuideBase
{

    // Use this for initialization
    void Start()
    {

    }

    public override void onEnter()
    {
        base.onEnter();
        TaskInfoMgr.Instance.guideShowTaskTips = true;
        KBEngine.Event.fireOut("updateTaskTipInfo");
    }

    public override void onLeave()
    {
        base.onLeave();
        TaskInfoMgr.Instance.guideShowTaskTips = false;
        KBEngine.Event.fireOut("updateTaskTipInfo");
    }

    // Update is called once per frame
    void Update()
    {

    }
}
